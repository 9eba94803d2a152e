using System;

namespace Sumo.Support.Conversion
{
    /// <summary>
    /// Implementors of this interface shall be used by ITwoWayAccess, that it may represent the
    /// value in manner that user can easily read. A good example is table to text converter:
    /// encoding & decoding of table as text.
    /// 
    /// The result should be discriminative, so that for a => b <=> a.Equals(b).
    /// </summary>
    interface IFormatter
    {
        /// <summary>
        /// How many decimals are formated.
        /// </summary>
        int Decimals { get; set; }

        /// <summary>
        /// Format a value 
        /// </summary>
        /// <param name="value">Value to format</param>
        /// <returns>Readable string.</returns>
        string Format(double value);

        /// <summary>
        /// Clones self for independent decimals add/substraction. Used across libraries.
        /// </summary>
        /// <returns>Deeply cloned IFormatter</returns>
        IFormatter Clone();
    }
}
