using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
    /// <summary>
    /// Links a port of a composite unit to the port of the inner unit it leads to.
    /// </summary>
    [ComVisible(false)]
    public class ExternalConnectionMapping
    {
        public string ExternalPortName { get; set; }

        /// <summary>
        /// "Unit..port" of the inner unit.
        /// </summary>
        public string InternalPUAndPortName { get; set; }

        public ProcessUnit InternalProcessUnit { get; set; }
    }
}
