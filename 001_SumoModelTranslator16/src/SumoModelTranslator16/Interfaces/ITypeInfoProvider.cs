/*
 * Describes a value's data type, its scalar or array shape, the variables naming each array
 * dimension, and its initial dimensions; ValueType is the translator's SCALAR/ARRAY enum.
 */
namespace SumoModelTranslator16.Interfaces
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using ValueType = ValueType;

    [ComVisible(false)]
    public interface ITypeInfoProvider
    {
        DataType DataType { get; }
        ValueType ValueType { get; }
        IList<string> ArrayDimensionVariables { get; }
        IList<string> InitialDimensions { get; }
    }
}
