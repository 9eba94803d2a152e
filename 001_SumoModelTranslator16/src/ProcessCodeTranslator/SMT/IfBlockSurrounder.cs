/*
 * Surrounds model code with the C++ comment lines "// if block start" and "// if block end",
 * without emitting any condition. As a namespace provider it gives an empty namespace, no
 * containers, level 0 and no indentation.
 */
using System.Collections.Generic;
using System.Text;
using SumoModelTranslator16;
using SumoModelTranslator16.Interfaces;

namespace ProcessCodeTranslator.SMT
{
    class IfBlockSurrounder : ICodeSurrounder, INamespaceProvider
    {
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

        public int Level
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// This property is never assigned in this class, so it stays null.
        /// </summary>
        public System.Collections.Generic.IList<LoopExpression> LoopExpressions
        {
            get;
            private set;
        }

        public bool CreateLoopExpressions()
        {
            return true;
        }

        /// <summary>
        /// Each marker is followed by "\n". The body is written between the markers exactly as the
        /// model code renders it.
        /// </summary>
        public void Surround(ISortableModelCode modelCode, ref StringBuilder strBuilder)
        {
            strBuilder.Append("// if block start");
            strBuilder.Append("\n");
            modelCode.ToCPPString(ref strBuilder);
            strBuilder.Append("// if block end");
            strBuilder.Append("\n");
        }

        public string Indent()
        {
            return "";
        }

        public string IndentBody()
        {
            return "";
        }
    }
}
