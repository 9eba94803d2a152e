using System.Collections.Generic;
using Sumo.Plugins.Interfaces;
using Sumo.Plugins.PRITAVIK;
using Sumo.Plugins.PUConverter;
using Sumo.Plugins.RecycleChecker;
using Sumo.Plugins.Testing;
using Sumo.Plugins.XmlDebugger;

namespace Sumo.Plugins
{
    /// <summary>
    /// The program's own plugins and the loader of the external ones. Program.Main loads them once
    /// at startup; MainForm calls their hooks in list order.
    /// </summary>
    internal static class PluginList
    {
        private static List<ISumoPlugin> _plugins = new List<ISumoPlugin>();

        public static IEnumerable<ISumoPlugin> Plugins
        {
            get { return _plugins; }
        }

        public static RecycleCheckerMain RecycleChecker { get; private set; }

        public static TestingMain Testing { get; private set; }

        public static void LoadPlugins()
        {
            _plugins.Clear();

            RecycleChecker = new RecycleCheckerMain();
            Testing = new TestingMain();

            _plugins.Add(new PUConverterMain());
            _plugins.Add(RecycleChecker);
            _plugins.Add(Testing);
            _plugins.Add(new PRITAVIKMain());
            _plugins.Add(new XmlDebuggerPlugin());
            _plugins.Add(new ExternalPlugins());
        }
    }
}
