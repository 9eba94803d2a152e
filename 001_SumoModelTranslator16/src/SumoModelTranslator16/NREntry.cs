/*
 * Represents one variable of a Newton-Raphson solve: the symbol solved for, its target, its
 * initial value, optional bounds and rules. FillIntegratedModelCode builds one model code that
 * assigns the initial value. It adds that code to the ZeroTime block and also to the solver
 * configuration of the enclosing NRBlock's location, together with the Target. The namespace and
 * container queries pass straight through to Parent, which must be set before they are called.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    /// <summary>
    /// A Newton-Raphson entry: the variable solved for, the target it is solved against, its
    /// initial value and bounds.
    /// </summary>
    [ComVisible(false)]
    public class NREntry : INamespaceProvider, IModelCodeProvider, ICloneable
    {
        public NREntry(string symbol, string target, string initialValue)
        {
            Symbol = symbol;
            Target = target;
            InitialValue = initialValue;
            // Rules starts empty, so Clone and FillIntegratedModelCode can copy and pass it
            // without a null check.
            Rules = new List<string>();
        }

        public string Symbol { get; set; }
        public string Target { get; set; }
        public string InitialValue { get; set; }
        public string Minimum { get; set; }
        public string Maximum { get; set; }
        public List<string> Rules { get; set; }

        /// <summary>
        /// The initial value is set at zero time, and the line joins the solver configuration of
        /// the block it was read in.
        /// </summary>
        public void FillIntegratedModelCode(ref ModelCodeContainer codeContainer)
        {
            var block = Parent as NRBlock;
            // When the parent is not an NRBlock or has no location, the entry goes to the
            // "Equilibrium" block.
            var location = block == null || block.CodeLocation == null ? new CodeLocation("Equilibrium") : block.CodeLocation;
            // The variable is algebraic, and one ModelCode object is shared by both registrations
            // below.
            var modelCode = new ModelCode(new LeftHandSide(Symbol, null, Rules, this, VariableType.Algebraic), InitialValue, new CodeLocation("ZeroTime"), this);
            codeContainer.Add("ZeroTime", "1", modelCode);
            // Target goes with the code, so the solver pairs the variable with what it is solved
            // against.
            codeContainer.AddToSolverConfiguration(location.CodeBlockName, location.Section, modelCode, Target);
        }

        public object Clone()
        {
            // Rules is copied into a new list, so edits to the clone's rules leave the original
            // alone; Parent is shared.
            return new NREntry(Symbol, Target, InitialValue)
            {
                Minimum = Minimum,
                Maximum = Maximum,
                Rules = new List<string>(Rules),
                Parent = Parent
            };
        }

        #region INamespaceProvider Members

        public INamespaceProvider Parent { get; set; }

        public string GetNamespace()
        {
            // With Parent unset this throws a NullReferenceException; the other delegating members
            // behave the same.
            return Parent.GetNamespace();
        }

        public IntegratedModel GetContainerIntegratedModel()
        {
            return Parent.GetContainerIntegratedModel();
        }

        public ProcessUnit GetContainerProcessUnit()
        {
            return Parent.GetContainerProcessUnit();
        }

        #endregion
    }
}
