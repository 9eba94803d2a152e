// ReSharper disable once CheckNamespace
namespace ProcessCodeLexer
{
    using System.Collections.Generic;
    using System.Linq;
    using ProcessCodeReader;
    using Utl;

    /// <summary>
    /// Copies properties between items that share the same Symbol value.
    /// </summary>
    public static class Substitution
    {   
        /// <summary>
        /// Matches the named properties of corresponding source item to the target item. If the item is
        /// not found, it is added to the target list.
        /// </summary>
        public static void MatchPropertyBySymbol<T>(
            IEnumerable<T> source,
            IList<T> target,
            params string[] propertyNames) where T : IProvideSumoProperty<string>, IClone<T>
        {
            foreach (var shc in source)
            {
                // Symbols are compared with string ==, so case counts; only the first target with
                // that symbol is updated.
                var newShc = target.FirstOrDefault(t => t.GetProperty("Symbol") == shc.GetProperty("Symbol"));
                if (newShc == null)
                {
                    // An unmatched item is cloned and appended, so a later source item with the
                    // same symbol finds this clone and overwrites its listed properties.
                    newShc = shc.Clone();
                    target.Add(newShc);
                    continue;
                }
                foreach (var pName in propertyNames)
                {
                    // Values are passed exactly as GetProperty returns them, with no null check.
                    newShc.SetProperty(pName, shc.GetProperty(pName));
                }
            }
        }

        public static void MatchGroupedPropertyBySymbol<T>(
            GroupedList<T> source,
            GroupedList<T> target,
            params string[] propertyNames) where T : IProvideSumoProperty<string>, IClone<T>
        {
            foreach (var name in source.GroupNames)
            {
                var sourceGroup = source.GetRange(name);
                var targetGroup = target.GetRange(name);
                // A group missing from target is added whole as clones; otherwise its items are
                // matched by symbol within that group.
                if (targetGroup == null)
                {
                    target.AddRange(name, sourceGroup.Select(sh => sh.Clone()));
                    continue;
                }
                MatchPropertyBySymbol(sourceGroup, targetGroup, propertyNames);
            }
        }
    }
}
