/*
 * Surrounds array code with nothing: Surround writes the model code's own C++ text into the
 * builder and adds no loop header or tail, and no loop expressions are reported. CodeArrayTable
 * uses it as the surrounder of each array ModelCodeBlock it builds.
 */
using System.Collections.Generic;
using System.Linq;
using SumoModelTranslator16.Interfaces;
using System.Collections;
using System.Text;
using System;
using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
     [ComVisible(false)]
    public class ArrayCodeSurrounder : ICodeSurrounder
    {
        public int Level { get; private set; }

        #region ICodeSurrounder Members

        public ArrayCodeSurrounder()
        {

        }

        public IList<LoopExpression> LoopExpressions
        {
            get
            {
                // Each read builds a new empty list, so items added to the result are not kept.
                return new List<LoopExpression>();
            }
        }

        public bool CreateLoopExpressions()
        {
            return true;
        }

        public void Surround(ISortableModelCode modelCode, ref StringBuilder strBuilder)
        {
            modelCode.ToCPPString(ref strBuilder);
        }

        private bool DefinesFirstElementCalculation(IEnumerable<LoopExpression> iList)
        {
            // True when any expression is a single element: empty From and To with indexer "0".
            return iList.Any(le => le.From.Equals(string.Empty) && le.To.Equals(string.Empty) && le.Indexer.Equals("0"));
        }
        #endregion

        #region IModelCodeProvider Members


        public string Indent()
        {
            throw new NotImplementedException();
        }

        public string IndentBody()
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
