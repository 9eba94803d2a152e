/*
 * Preprocesses named properties on one item or a list, rewrites a string through Replace, and
 * tests a key with Contains.
 */
namespace ProcessCodeReader
{
    using System.Collections.Generic;
    using Utl;

    public interface IPreProcess
    {
        void ExecuteOn<T>(
            T source,
            params string[] propertyNames) where T : IProvideSumoProperty<string>, IClone<T>;

        void ExecuteOn<T>(
            IList<T> source,
            params string[] propertyNames) where T : IProvideSumoProperty<string>, IClone<T>;

        string Replace(string source);

        bool Contains(string key);
    }
}
