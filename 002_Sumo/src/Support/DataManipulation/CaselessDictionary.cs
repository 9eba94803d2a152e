using System;
using System.Collections.Generic;

namespace Sumo.Support.DataManipulation
{
    /// <summary>
    /// A dictionary with string keys compared without regard to case.
    /// </summary>
    class CaselessDictionary<T> : Dictionary<string, T>
    {
        public CaselessDictionary()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
