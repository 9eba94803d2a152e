/*
 * Two collection helpers: MergeLeft builds a new dictionary from several sources, and
 * GroupedList<T> keeps named lists of items, each list created on its group's first add.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utl
{
    public static class DictionaryExtension
    {
        public static T MergeLeft<T, K, V>(this T me, params IDictionary<K, V>[] others)
            where T : IDictionary<K, V>, new()
        {
            // Fills a fresh T and leaves all inputs unchanged; sources are applied in order, so a
            // later one wins on a shared key, e.g. me {a:1} with {a:2, b:3} gives {a:2, b:3}.
            T newMap = new T();
            List<IDictionary<K, V>> dictionaryListElement = new List<IDictionary<K, V>>();
            dictionaryListElement.Add(me);

            foreach (IDictionary<K, V> p in dictionaryListElement.Concat(others))
            {
                foreach (KeyValuePair<K, V> kvp in p)
                    newMap[kvp.Key] = kvp.Value;
            }
            return newMap;
        }
    }

    public class GroupedList<T>
    {
        private readonly Dictionary<string, List<T>> listGroups = new Dictionary<string, List<T>>();
        public IEnumerable<string> GroupNames { get { return listGroups.Keys; } }
        public int GroupCount { get { return listGroups.Keys.Count; } }
        public int TotalListCount { get { return listGroups.Sum(kvp => kvp.Value.Count); } }

        public void AddRange(string groupName, IEnumerable<T> elements)
        {
            if (elements == null) throw new ArgumentNullException();
            // A new group stores a copy made by ToList, so later changes to the source sequence
            // are not seen; further calls for the same group append.
            if (listGroups.Keys.Contains(groupName))
                listGroups[groupName].AddRange(elements);
            else
                listGroups[groupName] = elements.ToList();
        }

        public void Add(string groupName, T element)
        {
            if (listGroups.Keys.Contains(groupName))
                listGroups[groupName].Add(element);
            else
                listGroups[groupName] = new List<T> { element };
        }

        public IList<T> GetRange(string groupName)
        {
            // Returns the stored list itself, so edits through it change the group; an unknown
            // group gives null.
            return listGroups.Keys.Contains(groupName) ? listGroups[groupName] : null;
        }

        public IEnumerable<TTarget> RangeTo<TTarget>(string groupName, Func<T, TTarget> factory)
        {
            // Lazy projection: factory runs only when the result is enumerated; an unknown group
            // gives an empty sequence, not null as GetRange does.
            return listGroups.Keys.Contains(groupName) ? listGroups[groupName].Select(element => factory(element))
                : Empty<TTarget>.Elements;
        }
    }
}
