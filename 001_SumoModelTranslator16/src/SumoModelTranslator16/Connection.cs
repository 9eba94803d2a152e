using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
    /// <summary>
    /// A connection of a plant structure, from a port of one unit to a port of another.
    /// FromPort and ToPort read "Unit..port"; a connection to the outside of the composite unit
    /// names the outer port itself.
    /// </summary>
    [ComVisible(false)]
    public class Connection
    {
        public string Name { get; set; }

        public string CPPName
        {
            get { return Common.StringToCPP(Name); }
        }

        public ProcessUnit FromPU { get; set; }
        public ProcessUnit ToPU { get; set; }
        public string FromPort { get; set; }
        public string ToPort { get; set; }
        public string FromPortInternalName { get; set; }
        public string ToPortInternalName { get; set; }
    }
}
