/*
 * Named property bag: lists the names, reads a value by name and sets one.
 */
namespace ProcessCodeReader
{
    using System.Collections.Generic;

    public interface IProvideSumoProperty<T>
    {
        IEnumerable<string> PropertyNames { get; }
        void SetProperty(string propertyName, T propertyValue);
        T GetProperty(string propertyName);
    }
}
