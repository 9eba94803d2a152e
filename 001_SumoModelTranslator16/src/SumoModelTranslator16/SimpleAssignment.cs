/*
 * Represents one assignment line, with its symbol, expression, unit and rules. Its location is its
 * own when one is set and otherwise its AssignmentBlock's. FillIntegratedModelCode falls back to
 * the LoadBlock "setvalues" section and picks the variable type from the block name. As the
 * ICodeSurrounder for its own code, it builds loop expressions lazily from the array rules and the
 * namespace, and Surround wraps the code in them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    /// <summary>
    /// One "Symbol = Expression" line of a code table. An array rule such as "[n]" makes it a
    /// loop over the array, which the assignment itself writes around its code.
    /// </summary>
    [ComVisible(false)]
    public class SimpleAssignment : INamespaceProvider, IModelCodeProvider, ICodeSurrounder
    {
        /// <summary>
        /// The location set explicitly; while null, the CodeLocation getter uses the parent block's
        /// location.
        /// </summary>
        private CodeLocation _codeLocation;
        /// <summary>
        /// Stays null until LoopExpressions or CreateLoopExpressions is first used.
        /// </summary>
        private IList<LoopExpression> _loopExpressions;

        public SimpleAssignment(string symbol, string expression)
        {
            Symbol = symbol;
            Expression = expression;
            Unit = string.Empty;
            Rules = new List<string>();
        }

        public string Symbol { get; set; }
        public string Expression { get; set; }
        public string Unit { get; set; }
        public List<string> Rules { get; set; }
        public string NamespaceInsertionString { get; set; }

        /// <summary>
        /// Without a location of its own, the assignment is located where its block is.
        /// </summary>
        public CodeLocation CodeLocation
        {
            get
            {
                if (_codeLocation != null)
                    return _codeLocation;
                var block = Parent as AssignmentBlock;
                // Null when the parent is not an AssignmentBlock or has no location.
                return block == null ? null : block.CodeLocation;
            }
            set { _codeLocation = value; }
        }

        /// <summary>
        /// DataComm and Final code gives algebraic variables, every other block system state.
        /// </summary>
        public static VariableType VarTypeFromCodeBlock(string codeBlockName)
        {
            // Exact, case-sensitive names; any other block name, including an unknown one, gives
            // SystemState.
            switch (codeBlockName)
            {
                case "DataComm":
                case "Final":
                    return VariableType.Algebraic;
                default:
                    return VariableType.SystemState;
            }
        }

        public void FillIntegratedModelCode(ref ModelCodeContainer codeContainer)
        {
            // Default when no location is found; "LoadBlock" is not DataComm or Final, so the
            // variable becomes a SystemState.
            var location = CodeLocation ?? new CodeLocation("LoadBlock", "setvalues");
            // This assignment is passed both as the second argument and as the owner argument.
            var modelCode = new ModelCode(new LeftHandSide(Symbol, this, Rules, this, VarTypeFromCodeBlock(location.CodeBlockName), Unit), Expression, location, this);
            codeContainer.Add(location.CodeBlockName, location.Section, modelCode);
        }

        public SimpleAssignment Clone()
        {
            // Only the explicit location is copied, so a clone without one follows whatever block
            // its Parent is. Loop expressions are not copied and are rebuilt on first use.
            return new SimpleAssignment(Symbol, Expression)
            {
                Unit = Unit,
                Rules = new List<string>(Rules),
                NamespaceInsertionString = NamespaceInsertionString,
                _codeLocation = _codeLocation,
                Parent = Parent
            };
        }

        #region INamespaceProvider Members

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

        #endregion

        #region ICodeSurrounder Members

        public int Level { get; private set; }

        public IList<LoopExpression> LoopExpressions
        {
            get
            {
                // Builds the loop expressions on first access.
                if (_loopExpressions == null)
                {
                    CreateLoopExpressions();
                }
                return _loopExpressions;
            }
        }

        /// <summary>
        /// One loop per dimension of the first array rule: "[n][m]" loops i over n and j over m.
        /// </summary>
        public bool CreateLoopExpressions()
        {
            // An empty result is rebuilt on every call, so an assignment without array rules calls
            // ForArrayRules each time; GetNamespace needs Parent set.
            if (_loopExpressions == null || !_loopExpressions.Any())
            {
                _loopExpressions = LoopExpression.ForArrayRules(Rules, GetNamespace());
            }
            // True only when at least one loop was built.
            return _loopExpressions.Any();
        }

        public void Surround(ISortableModelCode modelCode, ref StringBuilder strBuilder)
        {
            // Goes through the property, so the loops are built before surrounding.
            LoopExpression.Surround(LoopExpressions, modelCode, ref strBuilder);
        }

        public string Indent()
        {
            // Both indent methods return empty strings, adding no indentation of their own.
            return "";
        }

        public string IndentBody()
        {
            return "";
        }

        #endregion

        public override string ToString()
        {
            // Text form "Symbol = Expression", without unit or rules.
            return Symbol + " = " + Expression;
        }
    }
}
