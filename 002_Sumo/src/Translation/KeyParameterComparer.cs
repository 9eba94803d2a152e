/*
 * Orders parameters by Rule_KeyParameter from highest to lowest, since it compares y against x.
 */
using Sumo.Support.DataManipulation;
using System.Collections.Generic;

namespace Sumo.Translation
{
    class KeyParameterComparer : IComparer<Parameter>
    {
        public int Compare(Parameter x, Parameter y)
        {
            return y.Rule_KeyParameter.CompareTo(x.Rule_KeyParameter);
        }
    }
}
