using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    /// <summary>
    /// The connections of a composite unit.
    /// </summary>
    [ComVisible(false)]
    public class ConnectionList : IModelCodeProvider
    {
        public ConnectionList()
        {
            ConnectionEntries = new List<Connection>();
        }

        public List<Connection> ConnectionEntries { get; set; }

        public INamespaceProvider Parent { get; set; }

        /// <summary>
        /// The connection leaving the given "Unit..port" from the given port, or null.
        /// </summary>
        public Connection GetConnection(string fromPort, string fromPortInternalName)
        {
            return ConnectionEntries.FirstOrDefault(c => c.FromPort == fromPort && c.FromPortInternalName == fromPortInternalName);
        }

        /// <summary>
        /// Connected ports are renamed to their connection, so both units already share the
        /// variables: a connection adds no code of its own.
        /// </summary>
        public void FillIntegratedModelCode(ref ModelCodeContainer codeContainer)
        {
        }
    }
}
