/*
 * Holds the equilibrium matrix rows of a process unit and turns them into model equations in an
 * "Equilibrium" section of a code container. In an ordinary row, each element with an expression
 * becomes an equation setting its state variable to that expression. A charge balance or IScalc
 * row instead becomes one equation for the row symbol that sums expression times state variable.
 * The namespace, process unit and integrated model come from Parent, unless
 * NamespaceInsertionString overrides the namespace. Type information is fixed as a real scalar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16 {
    [ComVisible(false)]
    public class EquilibriumMatrix : IModelCodeProvider, INamespaceProvider, ITypeInfoProvider, ICloneable {

        public string MatrixType { get; set; }

        public INamespaceProvider Model { get; set; }

        public IList<EMRow> Rows { get; set; }

        private string _NamespaceInsertionString = string.Empty;
        /// <summary>
        /// The setter strips one trailing "equPAR". For example, "unit1equPAR" is stored as
        /// "unit1", while "unit1" is stored unchanged.
        /// </summary>
        public string NamespaceInsertionString
        {
            get { return _NamespaceInsertionString; }
            set
            {
                _NamespaceInsertionString = value;
                if (!_NamespaceInsertionString.Equals(string.Empty) && _NamespaceInsertionString.EndsWith("equPAR")){
                    _NamespaceInsertionString = _NamespaceInsertionString.Substring(0, _NamespaceInsertionString.Length - "equPAR".Length);
                }
            }
        }

        public EquilibriumMatrix() {
            Rows = new List<EMRow>();
        }

        /// <summary>
        /// Fills the ModelCodes for the Equilibrium block.
        /// </summary>
        /// <param name="codeContainer">The CodeContainer in which the LHS and RHS Code will be filled.</param>
        public void FillIntegratedModelCode(ref ModelCodeContainer codeContainer)
        {
            // Every equation from this matrix goes under this one section key, built from the
            // namespace and the unit's C++ name.
            string equKey = Common.GetEquilibriumSection(GetNamespace(), GetContainerProcessUnit().CPPName);
            bool addAlkalinityError = false;
            foreach (EMRow row in this.Rows)
            {
                // Rows without elements add nothing. That includes a charge balance row, which
                // then does not trigger the alkalinity handling below.
                if (row.RowElements.Count > 0)
                {
                    //start processing normal code and ignore the charge balance and IS
                    if (!row.Symbol.Equals("chargebalance") && !row.Symbol.Equals("IScalc"))
                    {
                        foreach (EMRowElement rowElement in row.RowElements)
                        {
                            // Elements with an empty expression are skipped, so a state variable
                            // can be left without an equation from this row.
                            if (!rowElement.Expression.Equals(string.Empty))
                            {
                                codeContainer.Add("Equilibrium", equKey, new ModelCode(
                                    new LeftHandSide(rowElement.StateVariable, null, null, this, VariableType.SystemState, string.Empty),
                                    rowElement.Expression,
                                    new CodeLocation("Equilibrium", equKey), this));
                            }
                        }

                        continue;
                    }
                    if (row.Symbol.Equals("chargebalance") || row.Symbol.Equals("IScalc"))
                    {
                        addAlkalinityError = true;
                        // With elements (1, SNH4) and (-1, SNO3) this builds " + (1 * SNH4) + (-1
                        // * SNO3)", keeping the leading plus. Unlike ordinary rows, empty
                        // expressions are not skipped here.
                        StringBuilder chargeBalanceRightSide = new StringBuilder();
                        foreach (EMRowElement rowElement in row.RowElements)
                        {
                            chargeBalanceRightSide.Append(" + ");
                            chargeBalanceRightSide.Append("(");
                            chargeBalanceRightSide.Append(rowElement.Expression);
                            chargeBalanceRightSide.Append(" * ");
                            chargeBalanceRightSide.Append(rowElement.StateVariable);
                            chargeBalanceRightSide.Append(")");
                        }


                        codeContainer.Add("Equilibrium", equKey, new ModelCode(
                            new LeftHandSide(row.Symbol, null, null, this, VariableType.SystemState, string.Empty),
                            chargeBalanceRightSide.ToString(),
                            new CodeLocation("Equilibrium", equKey), this));
                    }
                }
            }
            // When the unit has both SALK and pH and no namespace override, SALK becomes a
            // computed SALK_calc, and alkalinityerror holds the gap to the given SALK.
            // This runs once, after all rows, when a non-empty charge balance or ionic
            // strength row exists.
            if (addAlkalinityError && GetContainerProcessUnit().Parameters.ContainsParameter("SALK") && GetContainerProcessUnit().Parameters.ContainsParameter("pH") && NamespaceInsertionString.Equals(string.Empty))
            {
                // This runs after the loop, so every equation for this section is already in the
                // container when the SALK symbol is changed.
                codeContainer.ChangeLHSSymbol("Equilibrium", equKey, "SALK", "SALK_calc");
                codeContainer.Add("Equilibrium", equKey, new ModelCode(
                    new LeftHandSide("alkalinityerror", null, null, this, VariableType.SystemState, string.Empty),
                    "SALK - SALK_calc",
                    new CodeLocation("Equilibrium", equKey), this));
            }
        }


        #region INamespaceProvider Members

        /// <summary>
        /// Parent is another name for Model. Namespace, unit and model lookups all go through it,
        /// so it must be set before FillIntegratedModelCode runs.
        /// </summary>
        public INamespaceProvider Parent
        {
            get { return Model; }
            set { this.Model = value; }
        }

        /// <summary>
        /// An empty override falls back to the parent's namespace. Otherwise the stripped override
        /// string is used.
        /// </summary>
        public string GetNamespace() {

            if (NamespaceInsertionString.Equals(string.Empty))
            {
                return Parent.GetNamespace();
            }
            return NamespaceInsertionString;
        }

        public IntegratedModel GetContainerIntegratedModel() {
            return Parent.GetContainerIntegratedModel();
        }

        public ProcessUnit GetContainerProcessUnit() {
            return Parent.GetContainerProcessUnit();
        }

        #endregion

        #region ITypeInfoProvider members

        public DataType DataType
        {
            get { return DataType.REAL; }
        }

        public ValueType ValueType
        {
            get { return ValueType.SCALAR; }
        }

        /// <summary>
        /// Both dimension lists are new and empty on every read, so changes made to them are not
        /// kept.
        /// </summary>
        public IList<string> ArrayDimensionVariables
        {
            get { return new List<string>(); }
        }

        public IList<string> InitialDimensions
        {
            get { return new List<string>(); }
        }
        #endregion


        /// <summary>
        /// Rows are cloned one by one, while the parent is shared with the original. Passing the
        /// already stripped insertion string through the setter leaves it unchanged.
        /// </summary>
        public object Clone() {
            EquilibriumMatrix newEquilibriumMatrix = new EquilibriumMatrix();
            foreach (EMRow row in Rows)
            {
                newEquilibriumMatrix.Rows.Add((EMRow) row.Clone());
            }
            newEquilibriumMatrix.Parent = Parent;
            newEquilibriumMatrix.NamespaceInsertionString = NamespaceInsertionString;
            return newEquilibriumMatrix;
        }
    }

}
