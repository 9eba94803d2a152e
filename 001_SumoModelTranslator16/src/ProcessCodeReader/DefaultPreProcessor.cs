/*
 * A preprocessor that does nothing to its input: both ExecuteOn overloads leave the source as it
 * is, Contains reports false for every key, and Replace only swaps the micro sign for the Greek
 * small mu.
 */
using System.Collections.Generic;
using Utl;

namespace ProcessCodeReader
{
    public class DefaultPreProcessor : IPreProcess
    {
        public void ExecuteOn<T>(IList<T> source, params string[] propertyNames) where T : IProvideSumoProperty<string>, IClone<T>
        {
        }

        public void ExecuteOn<T>(T source, params string[] propertyNames) where T : IProvideSumoProperty<string>, IClone<T>
        {
        }

        public string Replace(string source)
        {
            return source.Replace('µ', 'μ');
        }

        public bool Contains(string key)
        {
            return false;
        }
    }
}
