using System;
using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
    /// <summary>
    /// One cell of an equilibrium matrix row: the state variable of its column and its expression.
    /// </summary>
    [ComVisible(false)]
    public class EMRowElement : ICloneable
    {
        public string StateVariable { get; set; }
        public string Expression { get; set; }

        public object Clone()
        {
            return new EMRowElement { StateVariable = StateVariable, Expression = Expression };
        }
    }
}
