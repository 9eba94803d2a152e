/*
 * Resolves path-style tokens, whose parts are separated by "..", into a symbol plus the namespace
 * and pipe name of the process unit or internal connection the path names. PathToNamespace splits
 * the token, and ProcessPrefixes walks the prefixes down from the given unit with
 * FindProcessUnitLocal, leaving the final prefix to ProcessLastPathElement. Any step that finds
 * nothing yields an empty namespace and pipe name.
 */
namespace ProcessCodeTranslator
{
    using ProcessCodeLexer;

    using Utl;

    using System;
    using System.Linq;
    using System.Collections.Generic;

    public static class SumoNamespaceUtl
    {
        public struct SumoVariable
        {
            public string Namespace;
            public string Symbol;
            public string PipeName;
        }

        struct PathInfo
        {
            public string Namespace;
            public string PipeName;
        }

        /// <summary>
        /// A token without ".." has no prefixes, so "x" gives Symbol "x" with empty Namespace and
        /// PipeName; an empty token leaves nothing for Last and throws.
        /// </summary>
        public static SumoVariable PathToNamespace(string token, ProcessUnit context)
        {
            var path = token.Split(new string[] { ".." }, StringSplitOptions.RemoveEmptyEntries);

            SumoVariable sumoVariable;
            sumoVariable.Symbol = path.Last();

            var pi = context.ProcessPrefixes(path.Take(path.Length - 1));
            sumoVariable.Namespace = pi.Namespace;
            sumoVariable.PipeName = pi.PipeName;

            return sumoVariable;
        }

        private static PathInfo ProcessPrefixes(this ProcessUnit context, IEnumerable<string> path)
        {
            List<string> ns = new List<string>();
            var currentPu = context;
            var pathLenghtMinosOne = path.Count() - 1;
            foreach (var prefix in path.Take(pathLenghtMinosOne))
            {
                currentPu = currentPu.FindProcessUnitLocal(prefix);
                if (currentPu == null)
                    return ToPathInfo("", "");

                ns.Add(currentPu.Name);
            }

            var result = currentPu.ProcessLastPathElement(path);
            if (string.IsNullOrEmpty(result.Namespace))
                return ToPathInfo("", "");

            ns.Clear();
            ns.Add(result.Namespace);

            // result.Namespace already runs from the root through every prefix, so only the
            // closing "__" is added: "Plant1__A__B" gives "Plant1__A__B__".
            return ToPathInfo(string.Join("__", ns) + "__", result.PipeName);
        }

        /// <summary>
        /// The last prefix is tried first as a child unit, giving its full name, then as an
        /// internal connection, which also reports that prefix as the pipe name.
        /// </summary>
        private static PathInfo ProcessLastPathElement(this ProcessUnit context, IEnumerable<string> path)
        {
            if (!path.Any()) return ToPathInfo("", "");

            var last = path.Last();

            var pu = context.FindProcessUnitLocal(last);
            if (pu != null)
            {
                return ToPathInfo(pu.ParentNamespace() + pu.Name, "");
            }

            pu = context.FindInternalConnectionLocal(last);
            if (pu != null)
            {
                return ToPathInfo(pu.ParentNamespace() + pu.Name + "__" + last, last);
            }

            return ToPathInfo("", "");
        }

        private static PathInfo ToPathInfo(string ns, string pipeName)
        {
            PathInfo pi;
            pi.Namespace = ns;
            pi.PipeName = pipeName;
            return pi;
        }

        /// <summary>
        /// Joins the names from GetParents with "__", turns spaces into underscores and adds a
        /// trailing "__"; parents "Area 1" and "Unit" give "Area_1__Unit__", and no parents give
        /// "".
        /// </summary>
        public static string ParentNamespace(this ProcessUnit pu)
        {
            var parents = pu.GetParents();
            var sns = string.Join("__", parents.Select(p => p.Name));
            if (!string.IsNullOrEmpty(sns))
                return sns.Replace(" ", "_") + "__";

            return "";
        }

    }

}
