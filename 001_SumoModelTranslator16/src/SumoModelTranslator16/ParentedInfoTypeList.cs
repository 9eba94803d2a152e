using System.Runtime.InteropServices;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    /// <summary>
    /// A parented list that also carries the group info text and the parameter type of the table
    /// it was read from.
    /// </summary>
    [ComVisible(false)]
    public class ParentedInfoTypeList<T> : ParentedList<T>, IGroupInfoProvider
    {
        public ParentedInfoTypeList()
        {
        }

        public ParentedInfoTypeList(INamespaceProvider parent) : base(parent)
        {
        }

        public string GroupInfo { get; set; }

        public ParameterType Type { get; set; }
    }
}
