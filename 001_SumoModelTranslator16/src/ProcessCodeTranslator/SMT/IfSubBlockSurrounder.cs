/*
 * Emits one branch of a conditional chain around model code. The branch is made of its keyword,
 * the optional condition, and a braced body whose closing brace is indented one level below the
 * body. The constructor rewrites single "=" comparisons in the condition to the C++ "==" form.
 * Indent and IndentBody turn the nesting level into spaces taken from a fixed buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SumoModelTranslator16;
using SumoModelTranslator16.Interfaces;
using Utl;

namespace ProcessCodeTranslator.SMT
{
    class IfSubBlockSurrounder : ICodeSurrounder, INamespaceProvider
    {
        #region ICodeSurrounder
        // if ( <condition> )         Level = 0
        // {                          Level = 0
        //                            Level = 1
        //                            Level = 1
        // }                          Level = 0
        public int Level
        {
            get;
            private set;
        }

        public System.Collections.Generic.IList<LoopExpression> LoopExpressions
        {
            get;
            private set;
        }

        public bool CreateLoopExpressions()
        {
            return true;
        }

        public void Surround(ISortableModelCode modelCode, ref StringBuilder strBuilder)
        {
            strBuilder.Append(this.keyWord);
            // A missing condition, as for an "else" branch, appends nothing; any other condition
            // goes through WrapIn with '(' and ')'.
            strBuilder.Append(String.IsNullOrEmpty(condition) ? condition : condition.WrapIn('(', ')'));
            strBuilder.Append("{\r\n");
            modelCode.ToCPPString(ref strBuilder);
            
            // The closing brace uses Indent, which is one level less than the body's IndentBody.
            strBuilder.Append(Indent());
            strBuilder.Append("}\r\n");
        }

        public INamespaceProvider Parent
        {
            get;
            set;
        }

        public string GetNamespace()
        {
            return "";
        }

        public IntegratedModel GetContainerIntegratedModel()
        {
            return null;
        }

        public SumoModelTranslator16.ProcessUnit GetContainerProcessUnit()
        {
            return null;
        }
        #endregion ICodeSurrounder end

        static public IfSubBlockSurrounder Create(string keyWord, string condition, int level)
        {
            return new IfSubBlockSurrounder(keyWord, condition, level);
        }

        /// <summary>
        /// With IndentSize 4, Level 2 gives 4 spaces here and 8 spaces for the body; negative
        /// levels give none. The buffer holds 40 spaces, so Substring throws for levels above 10 in
        /// IndentBody and above 11 in Indent.
        /// </summary>
        public string Indent() => Indentation.Substring(0, Math.Max(Level - 1, 0) * IndentSize);
        public string IndentBody() => Indentation.Substring(0, Math.Max(Level, 0) * IndentSize);

        private IfSubBlockSurrounder(string keyWord, string condition, int level)
        {
            this.keyWord = keyWord;
            this.Level = level;
            // With no condition, the condition field stays null.
            if (string.IsNullOrEmpty(condition))
                return;

            this.condition = RegexToCStyleEquality.Replace(condition, "==");
        }

        private const int IndentSize = 4;

        private static string Indentation = new string(Enumerable.Range(0, 10 * IndentSize).Select(n => ' ').ToArray());
        /// <summary>
        /// Matches a "=" that is neither preceded by "=", "&lt;", "&gt;" or "!" nor followed by
        /// "=". "a=1" becomes "a==1", while "a&lt;=1", "a!=1" and "a==1" stay as they are.
        /// </summary>
        private static Regex RegexToCStyleEquality = new Regex(@"(?<![=<>!])=(?!=)", RegexOptions.Compiled);

        private readonly string keyWord;
        private readonly string condition;
    }
}
