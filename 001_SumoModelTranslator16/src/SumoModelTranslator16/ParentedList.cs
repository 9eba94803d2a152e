using System.Collections.Generic;
using System.Runtime.InteropServices;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    /// <summary>
    /// A list that knows the model component owning it.
    /// </summary>
    [ComVisible(false)]
    public class ParentedList<T> : List<T>
    {
        public ParentedList()
        {
        }

        public ParentedList(INamespaceProvider parent)
        {
            Parent = parent;
        }

        public INamespaceProvider Parent { get; set; }
    }
}
