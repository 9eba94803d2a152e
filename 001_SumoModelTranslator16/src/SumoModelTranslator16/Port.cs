using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
    /// <summary>
    /// A port of a process unit. A connected port is renamed to the connection it belongs to, so
    /// the units on both sides of a connection address the same variables.
    /// </summary>
    [ComVisible(false)]
    public class Port
    {
        public string InternalName { get; set; }

        public ConnectionDirection Direction { get; set; }

        public string RenamedTo { get; private set; }

        public void SetRenamedTo(string name)
        {
            RenamedTo = name;
        }
    }
}
