using Sumo.Support.DataManipulation;

namespace Sumo.GUI.Basic.EquationDefinitions.Generalized
{
    /// <summary>
    /// Registry of equation templates by name; lookups are case-insensitive.
    /// </summary>
    static class SchemeStore
    {
        static CaselessDictionary<IEqScheme> _schemes;

        static SchemeStore()
        {
            _schemes = new CaselessDictionary<IEqScheme>();

            RegisterScheme("SRT", new SRTScheme());
            RegisterScheme("SUM", new SumScheme());
            RegisterScheme("RATIO", new RatioScheme());
            RegisterScheme("FLOWDEPENDENCE", new FlowDependenceScheme());
        }

        /// <summary>
        /// Returns the scheme with the given name or null if the scheme does not exist.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static IEqScheme GetScheme(string name)
        {
            if (_schemes.ContainsKey(name))
            {
                return _schemes[name];
            }
            return null;
        }

        /// <summary>
        /// Registers a new equation scheme with a given name.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="scheme"></param>
        public static void RegisterScheme(string name, IEqScheme scheme)
        {
            // Re-registering the same name replaces the earlier scheme without an error.
            _schemes[name] = scheme;
        }
    }
}
