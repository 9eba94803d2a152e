/*
 * Holds the static sorting configuration, meaning which block types are sorted and which other
 * blocks each one reads as already computed, and forwards log messages.
 */
using System.Collections.Generic;
using SumoModelTranslator16;

namespace ModelCodeSorter
{
    /// <summary>
    /// Init fills the table only on its first call; Get returns null for names not in the table,
    /// and callers leave those blocks unsorted.
    /// </summary>
    public static class SorterSettings
    {
		private static bool _initialized = false;
        private static Dictionary<string, BlockProperty> _blocks = new Dictionary<string, BlockProperty>();

        public static void Init()
        {
            if (!_initialized)
            {
                _initialized = true;
                // LoadBlock appears only as a known source and is never sorted itself.
                _blocks["ZeroTime"] = new BlockProperty("LoadBlock");
                _blocks["Algebraic"] = new BlockProperty("LoadBlock", "ZeroTime");
                _blocks["Equilibrium"] = new BlockProperty("LoadBlock", "ZeroTime", "Integrated", "DataComm", "Algebraic");
                _blocks["Integrated"] = new BlockProperty("LoadBlock", "ZeroTime", "DataComm");
                _blocks["DataComm"] = new BlockProperty("LoadBlock", "ZeroTime", "Integrated");
            }
        }
        public static BlockProperty Get(string name)
        {
            if (!_blocks.ContainsKey(name))
                return null;
            else
                return _blocks[name];
        }
        /// <summary>
        /// Forwards to ExcelParser.Log at the given level.
        /// </summary>
        public static void Log(string msg, int level = 1)
        {
            ExcelParser.Log(msg, level);
        }
    }
    /// <summary>
    /// Names of the blocks whose equations count as known inputs.
    /// </summary>
    public class BlockProperty
    {
        public List<string> Known = new List<string>();
        public BlockProperty(params string[] args)
        {
            foreach (string arg in args)
                Known.Add(arg);
        }
    }
}
