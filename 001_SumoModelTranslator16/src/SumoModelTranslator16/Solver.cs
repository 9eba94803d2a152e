using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
    /// <summary>
    /// The solver set for a code location in the system settings.
    /// </summary>
    [ComVisible(false)]
    public class Solver
    {
        public string Name { get; set; }
    }
}
