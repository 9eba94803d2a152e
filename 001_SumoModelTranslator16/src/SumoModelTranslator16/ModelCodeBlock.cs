/*
 * Groups a list of sortable model code items into one block that behaves as a single
 * ISortableModelCode. It merges its children's left-hand and right-hand identifiers, normalizes
 * their code and writes them out as C++ text. Its sorting mode and the string literals it leaves
 * alone come from its parent: array tables and if-block entries disable sorting, and if-blocks
 * sort only children. NormalizeCode rewrites the parent entry's condition through AddNamespace and
 * runs at most once per instance. ToCPPString can let the code surrounder wrap the whole block in
 * loop code once, and otherwise appends the children directly.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;
using SumoModelTranslator16.Interfaces;


namespace SumoModelTranslator16
{
    public class ModelCodeBlock : ModelCodeBase, ISortableModelCode
    {
        /// <summary>
        /// This is to ensure that we are not executing the code considering for loop twice as GetLHSIdentifiers and GetRHSIdentifiers methods are not 
        /// executed twice.
        /// </summary>
        private bool isSurroundPerformed;

        public ICodeSurrounder CodeSurrounder;
        readonly IList<Identifier> _conditionalIdentifiers = new List<Identifier>();
        private CodeLocation _codeLocation;
        private bool _codeNormalized;

        /// <summary>
        /// Parent is assigned before SetUpStringConditions and the sorting checks, because both
        /// read it; this overload copies the list and sets CodeLocation.
        /// </summary>
        public ModelCodeBlock(IList<ISortableModelCode> modelCodes, ICodeSurrounder codeSurrounder, INamespaceProvider modelComponent, CodeLocation codeLocation)
        {
            ListOfStringValues = new List<string>();
            SortingMode = SortingMode.Sort;
            Parent = modelComponent;                        
            ModelCodes = modelCodes.ToList();
            CodeSurrounder = codeSurrounder;
            CodeLocation = codeLocation;
            SetUpStringConditions();
            if (Parent is CodeArrayTable || Parent is IfBlockEntry)
            {
                 SortingMode = SortingMode.NoSort;
            }
            // This check runs after the NoSort check, so an IfBlock parent always ends up with
            // SortOnlyChildren.
            if (Parent is IfBlock)
            {
                SortingMode = SortingMode.SortOnlyChildren;
            }

            RightHandSide = new RightHandSide();

        }

        /// <summary>
        /// Unlike the other constructor, this one keeps the caller's list instance and leaves
        /// CodeLocation unset.
        /// </summary>
        public ModelCodeBlock(IList<ISortableModelCode> modelCodes, ICodeSurrounder codeSurrounder, INamespaceProvider modelComponent)
        {
            ListOfStringValues = new List<string>();
            SortingMode = SortingMode.Sort;
            Parent = modelComponent;
            ModelCodes = modelCodes;
            CodeSurrounder = codeSurrounder;
            SetUpStringConditions();
            if (Parent is CodeArrayTable || Parent is IfBlockEntry )
            {
                SortingMode = SortingMode.NoSort;
            }
            if( Parent is IfBlock)
            {
                SortingMode = SortingMode.SortOnlyChildren;
            }
            RightHandSide = new RightHandSide();
        } // constructor


        public string ArrayIndexer { get; set; }
        public SortingMode SortingMode { get; set; }
        
        public bool CanBeLoopbreaker { get; set; }

        /// <summary>
        /// Collects the contents of quoted literals in the parent entry's condition, with the
        /// quotes removed and trimmed; the condition Mode == "On " yields "On".
        /// </summary>
        private void SetUpStringConditions()
        {
            var conditionValue = String.Empty;
            if (ModelComponent is IfBlockEntry && (Parent as IfBlockEntry).Condition != null && (Parent as IfBlockEntry).Condition != string.Empty)
            {
                conditionValue = (Parent as IfBlockEntry).Condition;
            }

            ListOfStringValues.Clear();
            foreach (Match matchItem in Regex.Matches(conditionValue, "\"[^\"]*\""))
            {
                ListOfStringValues.Add(matchItem.Value.Trim().Replace("\"", string.Empty).Trim());
            }
        }

        public IList<string> ListOfStringValues { get; set; }
  
        public CodeLocation CodeLocation
        {
            get { return _codeLocation; }
            // The value is replaced only if it differs, so an equal location keeps the existing
            // instance.
            set
            {
                if (_codeLocation == null || !_codeLocation.Equals(value))
                {
                    _codeLocation = value;
                }
            }
        }

        public IList<ISortableModelCode> ModelCodes { get; set; }

        #region ISortableModelCode Members

        /// <summary>
        /// For each ScalarCPPSymbol, the first identifier in child order is kept and later
        /// duplicates are dropped.
        /// </summary>
        public IList<TypedIdentifier> GetLHSIdentifiers()
        {
            List<TypedIdentifier> typedIds = new List<TypedIdentifier>();

            foreach (var c in ModelCodes)
            {
                foreach (var identifier in c.GetLHSIdentifiers())
                {
                    if (!typedIds.Any(id => id.ScalarCPPSymbol == identifier.ScalarCPPSymbol))
                        typedIds.Add(identifier);
                }
            }
            return typedIds;
        } // GetLHSIdentifiers

        /// <summary>
        /// Entries are keyed by ScalarCPPSymbol, so a later identifier overwrites an earlier one.
        /// Loop indexers and ArrayIndexer are removed before the if-block condition identifiers are
        /// added, so those condition identifiers are never removed.
        /// </summary>
        public IList<Identifier> GetRHSIdentifiers()
        {
            Dictionary<string, Identifier> ids = new Dictionary<string, Identifier>();

            foreach (var c in ModelCodes)
            {
                foreach (Identifier i in c.GetRHSIdentifiers())
                {
                    ids[i.ScalarCPPSymbol] = i;
                }                
            }

            if (_conditionalIdentifiers.Count == 0)
            {
                NormalizeCode();
            }

            foreach (Identifier i in _conditionalIdentifiers)
            {
                ids[i.ScalarCPPSymbol] = i;
            }

            //Remove the loop index
            var parent = Parent as CodeArrayTable;//hasloop
            if (parent != null)
            {
                foreach (LoopExpression lexp in parent.ExpressionHeaders)
                {
                    // Only headers with From, To and CPPIndexer all set count as loops whose
                    // indexer is removed.
                    if (!string.IsNullOrEmpty(lexp.From) &&
                        !string.IsNullOrEmpty(lexp.To) &&
                        !string.IsNullOrEmpty(lexp.CPPIndexer))
                    {
                        ids.Remove(lexp.CPPIndexer);
                    }
                }
            }

            if (ArrayIndexer != null && ArrayIndexer != string.Empty)
            {
                ids.Remove(ArrayIndexer);
            }

            var ifBlock = Parent as IfBlock;
            if (ifBlock != null)
            {
                foreach (IfBlockEntry entry in ifBlock.IfBlockEntries)
                    foreach (Identifier id in entry.GetConditionalIdentifiers())
                        ids[id.ScalarCPPSymbol] = id;
            }

            return ids.Values.ToList();
        } // GetRHSIdentifiers

        public void ToCPPString(ref StringBuilder strBuilder)
        {
            var codeSurrounder = CodeSurrounder;
            
            if(codeSurrounder==null)
            {
                AppendItems(strBuilder);
                return;
            }

            // The surrounder gets the whole block at most once; after that, or when
            // CreateLoopExpressions returns false, the children are appended directly.
            if (!isSurroundPerformed && codeSurrounder.CreateLoopExpressions())
            {
                isSurroundPerformed = true;
                codeSurrounder.Surround(this, ref strBuilder);
                return;
            }
            
            AppendItems(strBuilder);            
        }

        private void AppendItems(StringBuilder strBuilder)
        {
            foreach (var c in ModelCodes)
            {
                if (CodeSurrounder != null)
                {
                    // When a surrounder is present, each child is prefixed with its body
                    // indentation.
                    strBuilder.Append(CodeSurrounder.IndentBody());
                }
                c.ToCPPString(ref strBuilder);
            }
        }

        public void NormalizeCode()
        {
            // The flag makes the condition rewrite below happen only once per block, because the
            // rewritten condition is stored back into the parent entry.
            if (_codeNormalized) { return; }
            foreach (var c in ModelCodes)
            {
                c.NormalizeCode();
            }

            if (ModelComponent is IfBlockEntry && (Parent as IfBlockEntry).Condition != null && (Parent as IfBlockEntry).Condition != string.Empty)
            {
                string condition  = " (";
                // Each identifier in the condition is qualified and the result is wrapped, so x >
                // 0 becomes " (" + namespace + "x > 0) ".
                condition += IdentifierPattern.Replace((Parent as IfBlockEntry).Condition, new MatchEvaluator(ReplaceCondition));
                condition += ") ";
                (Parent as IfBlockEntry).Condition = condition;
            }

            // After the direct children, every ModelCode in nested blocks is normalized too.
            foreach (var c in GetAllModelCodesRec())
            {
                c.NormalizeCode();
            }
            _codeNormalized = true;
        }

        /// <summary>
        /// Check if the code contains string or Identifier and replaces accordingly with model namespace
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        private string ReplaceCondition(Match match)
        {
            // Uses the parent entry's list of string literals: in Mode == "On", "On" stays as
            // written while Mode is qualified.
            if (Parent is IfBlockEntry && (Parent as IfBlockEntry).ListOfStringValues.Contains(match.Value.Trim("\"".ToCharArray())))
                return match.Value;

            return AddNamespace(match);
        }

        public bool IsExtendable
        {
            // True if any direct child is extendable.
            get { return ModelCodes.Any(mc => mc.IsExtendable); }
        }

        public bool IsCodeNestingExpression
        {
            get { return ModelCodes.Any(mc => mc.IsCodeNestingExpression); }
        }

        #endregion

        /// <summary>
        /// Flattens nested blocks recursively; for a ModelCode child the `as` cast yields null when
        /// its left-hand identifier is not a TypedIdentifier.
        /// </summary>
        internal IEnumerable<TypedIdentifier> GetAllLHSIdentifiers()
        {
            var ids = new List<TypedIdentifier>();

            foreach (var item in ModelCodes)
            {
                if (item is ModelCode)
                {
                    ids.Add((item as ModelCode).LeftHandSide.LeftHandSideIdentifier as TypedIdentifier);
                }
                if (item is ModelCodeBlock)
                {
                    ids.AddRange((item as ModelCodeBlock).GetAllLHSIdentifiers());
                }
            }
            return ids;
        }

        /// <summary>
        /// Returns the ModelCode leaves in order, descending into nested blocks; other
        /// ISortableModelCode types are skipped.
        /// </summary>
        internal IEnumerable<ISortableModelCode> GetAllModelCodesRec()
        {
            var allModelCodes = new List<ISortableModelCode>();
            foreach (var item in ModelCodes)
            {
                if (item is ModelCode)
                {
                    allModelCodes.Add(item as ModelCode);
                }
                if (item is ModelCodeBlock)
                {
                    allModelCodes.AddRange((item as ModelCodeBlock).GetAllModelCodesRec());
                }
            }
            return allModelCodes;
        }

        public void ReplaceRightHandSideEquationVariable(string from, string to)
        {
            // Forwards the rename to each direct child, which handles its own nesting.
            foreach (var item in ModelCodes)
            {
                item.ReplaceRightHandSideEquationVariable(from, to);
            }
        }

        /// <summary>
        /// Writes a header line followed by one line per direct child.
        /// </summary>
        public override string ToString()
        {
            var returnString = new StringBuilder();
            returnString.AppendLine("ModelCodeBlock:");
            foreach (var item in ModelCodes)
            {
                returnString.AppendLine(item.ToString());
            }
            return returnString.ToString();
        }
    }
}
