/*
 * Models a variable whose value is built from a table of expression rows, with one loop expression
 * per column. A Symbol containing "[]" makes it an array, and the Rules decide the data type and
 * the dimension variables. DetermineRowExpressions first aligns all rows to the same columns and
 * takes the headers from the first row. FillIntegratedModelCode then builds one assignment per
 * column whose right-hand side adds up that column's non-empty cells, using a
 * CodeArrayTableIndexed per column to index the symbol and rewrite indices. With a "sum" rule the
 * block is preceded by an assignment of 0 to the symbol.
 */
using System.Collections.Generic;
using System.Linq;
using SumoModelTranslator16.Interfaces;
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
     [ComVisible(false)]
    public class CodeArrayTable : ITypeInfoProvider, INamespaceProvider, IModelCodeProvider, ICodeNestingId, IGroupInfoProvider
    {
        public CodeArrayTable()
        {
            ExpressionHeaders = new List<LoopExpression>();
            CodeArrayRows = new List<CodeArrayRow>();
        }

        private string _symbol = string.Empty;
        public string Symbol
        {
            get { return _symbol; }
            set
            {
                // IsArray is only recomputed when the symbol changes; "x[]" is an array, "x" a
                // scalar.
                if (!_symbol.Equals(value))
                {
                    _symbol = value;
                    if (_symbol.Contains("[]"))
                    {
                        IsArray = true;
                    }
                    else
                    {
                        IsArray = false;
                    }
                }
            }
        }

        private IList<string> _rules = new List<string>();
        public IList<string> Rules
        { 
            get { return _rules; }
            set
            {
                // Only assigning a new list refreshes the dimension variables and the data type;
                // adding to the current list in place does not.
                _rules = value;
                _arrayDimensionVariables = Common.GetArrayRules(Rules);
                SetTypeInfo();
            }
        }

        private IList<string> _arrayDimensionVariables = new List<string>();

        private bool IsArray { get; set; }

        public CodeLocation CodeLocation { get; set; }

        public IList<LoopExpression> ExpressionHeaders { get; set; }
        public List<CodeArrayRow> CodeArrayRows { get; set; }

        private DataType _dataType;
        private void SetTypeInfo()
        {
            // Precedence: Integer or Dimension gives INT before Boolean, then String, and anything
            // else is REAL, so ["Boolean", "Integer"] yields INT. Until Rules is first assigned,
            // _dataType holds the enum's default value.
            _dataType = DataType.REAL;
            if (Rules.Contains("Integer") || Rules.Contains("Dimension"))
            {
                _dataType = DataType.INT;
            }
            else if (Rules.Contains("Boolean"))
            {
                _dataType = DataType.BOOL;
            }
            else if (Rules.Contains("String"))
            {
                _dataType = DataType.STRING;
            }
        }

        public DataType DataType
        {
            get { return _dataType; }
        }

        public ValueType ValueType
        {
            get
            {
                if (IsArray)
                {
                    return ValueType.ARRAY;
                }
                else
                {
                    return ValueType.SCALAR;
                }
            }
        }

        public IList<string> ArrayDimensionVariables
        {
            get
            {
                IList<string> variableList = new List<string>();
                // Each dimension variable gets the C++ form of the namespace in front. If the
                // first one already contains that prefix, the list comes back empty; only the
                // first entry is checked.
                if (_arrayDimensionVariables.Count > 0 && !_arrayDimensionVariables[0].Contains(Common.StringToCPP(this.GetNamespace())))
                {
                    for (int i = 0; i < _arrayDimensionVariables.Count; i++)
                    {
                        variableList.Add(Common.StringToCPP(this.GetNamespace()) + _arrayDimensionVariables[i]);
                    }
                }
                return variableList;
            }
        }

        public IList<string> InitialDimensions
        {
            get 
            {
                IList<string> dimensionList = new List<string>();

                foreach (var arrayDimensionVariable in _arrayDimensionVariables)
                {
                    // This only works when the parent's parent is a ProcessUnit; otherwise nothing
                    // is added. Every parameter list is searched, so a symbol found in two lists
                    // adds two values.
                    ProcessUnit processUnit = this.Parent.Parent as ProcessUnit;
                    if (processUnit != null)
                    {
                        foreach (var parameterList in processUnit.Parameters.ParameterEntries)
                        {
                            Parameter p = parameterList.FirstOrDefault(parameter => parameter.Symbol.Equals(arrayDimensionVariable));
                            if (p != null)
                            {
                                dimensionList.Add(p.Value);
                            }
                        }
                    }
                }

                return dimensionList;
            }
        }

        public INamespaceProvider Parent { get; set; }

        public string GetNamespace()
        {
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

        public void FillIntegratedModelCode(ref ModelCodeContainer codeContainer)
        {
            foreach (string locName in StringConstants.CodeLocations)
            {
                // The symbol-only row goes in at index 0 once per instance, guarded by
                // _checkedSum, so later passes of this loop and later calls do not add it again.
                if (Rules.Contains("sum") && !_checkedSum)
                {
                    CodeArrayRow firstRow = new CodeArrayRow();
                    firstRow.Expressions.Insert(0, this.Symbol);
                    this.CodeArrayRows.Insert(0,firstRow);
                    _checkedSum = true;
                }

                // Code is emitted only on the pass whose name equals CodeLocation.CodeBlockName.
                if (this.CodeLocation.CodeBlockName.Equals(locName))
                {
                    IList<ISortableModelCode> modelCodes = new List<ISortableModelCode>();

                    // The column count comes from the first row, so every row needs at least that
                    // many expressions, which DetermineRowExpressions provides. The table also
                    // needs at least one row.
                    for (int j = 0; j < CodeArrayRows[0].Expressions.Count; j++)
                    {
                        StringBuilder calculation = new StringBuilder();

                        for (int i = 0; i < CodeArrayRows.Count; i++)
                        {
                            // Empty cells are skipped; for a column with cells "a", "" and "b" the
                            // sum is " + (a) + (b)".
                            if (!CodeArrayRows[i].Expressions.ElementAt(j).Equals(string.Empty))
                            {
                                calculation.Append(" + ");
                                calculation.Append("(");
                                calculation.Append(CodeArrayRows[i].Expressions.ElementAt(j));
                                calculation.Append(")");

                                if (calculation.ToString().Equals(string.Empty))
                                {
                                    calculation.Append("0.0");
                                }
                            }
                        }
                        // The indexed view namespaces the shared headers. For an array, the
                        // column's indexer is placed right after '[', so "x[]" with indexer "i"
                        // becomes "x[i]".
                        var arrayTableIndexed = new CodeArrayTableIndexed(this, j);
                        var symbol = Symbol;
                        if (IsArray)
                        {
                            symbol = symbol.Insert(Symbol.IndexOf('[') + 1, arrayTableIndexed.GetIndexer());
                        }
                        // Each column becomes a system-state assignment whose right-hand side has
                        // its array indices rewritten by Reindex.
                        modelCodes.Add(new ModelCode(new LeftHandSide(symbol, arrayTableIndexed, arrayTableIndexed.Rules, this, VariableType.SystemState, string.Empty), arrayTableIndexed.Reindex(calculation.ToString()), this.CodeLocation, this));
                    }

                    if (Rules.Contains("sum"))
                    {
                        // The outer block has no surrounder: first the symbol is set to "0", then
                        // the per-column block runs.
                        var modelCodeBlock = new ModelCodeBlock(modelCodes, new ArrayCodeSurrounder(), this, CodeLocation);
                        var symbol = Symbol;
                        IList<ISortableModelCode> sumBlocks = new List<ISortableModelCode>();
                        sumBlocks.Add(new ModelCode(new LeftHandSide(symbol, null, Rules, this, VariableType.SystemState, string.Empty), "0", CodeLocation, this));
                        sumBlocks.Add(modelCodeBlock);
                        codeContainer.Add(CodeLocation.CodeBlockName, CodeLocation.Section, new ModelCodeBlock(sumBlocks, null, this, CodeLocation));
                    }
                    else
                    {
                        var modelCodeBlock = new ModelCodeBlock(modelCodes, new ArrayCodeSurrounder(), this, CodeLocation);
                        codeContainer.Add(CodeLocation.CodeBlockName, CodeLocation.Section, modelCodeBlock);
                    }
                }
            }
        }

        private string _groupInfo = String.Empty;
        public string GroupInfo
        {
            get{ return _groupInfo; }
            set { _groupInfo = value; }
        }

        private string _nestingId = string.Empty;
        public string NestingId
        {
            get { return _nestingId; }
            set { _nestingId = value; }
        }

        internal bool ContainsIndexer(string indexerExpression)
        {
            // Compares only the part of each indexer before the first '+' or '-', so "i+1" matches
            // "i".
            return ExpressionHeaders.Select(e => e.Indexer.Split(new char[]{'+','-'},StringSplitOptions.RemoveEmptyEntries)[0]).ToList().Any(ehId => ehId == indexerExpression);
        }

        internal void DetermineRowExpressions()
        {
            // With no rows, the columns and headers stay as they are.
            if (!CodeArrayRows.Any())
            {
                return;
            }
            // Every row is widened to the union of all column keys, so the headers taken from the
            // first row cover every column.
            var allExpressionColumn = CodeArrayRows.SelectMany(row => row.ExpressionsWithColumn, (row, ec) => ec.Key).Distinct().ToArray();
            foreach (var row in CodeArrayRows)
            {
                row.ExtendExpressions(allExpressionColumn);
            }
            ExpressionHeaders = CodeArrayRows.First().CreateExpressionHeaders().ToList();
        }

        private bool _checkedSum = false;
    }
}
