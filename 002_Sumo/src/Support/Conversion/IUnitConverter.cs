using System;
using System.Collections.Generic;

namespace Sumo.Support.Conversion
{
    /// <summary>
    /// Handle against Converter class (Adjustable Data Tables): controls 
    /// current (user-viewable) unit system, and converts in those, and store
    /// in "native" units - i.e. underlying code units.
    /// </summary>
    interface IUnitConverter
    {
        /// <summary>
        /// Unit names the native unit can be shown in.
        /// </summary>
        List<string> GetAvailableConversions(string nativeUnit);

        /// <summary>
        /// Inverse pair: FromNative(ToNative(v, u, n), u, n) should give back v.
        /// </summary>
        double ToNative(double value, string sourceUnit, string nativeUnit);
        double FromNative(double value, string targetUnit, string nativeUnit);

        List<string> UnitSystems { get; }
        string CurrentUnitSystem { get; set; }
        event EventHandler CurrentUnitSystemChanged;

        /// <summary>
        /// Get the name in current System Unit for Units in code (i.e. SI)
        /// </summary>
        /// <param name="nativeunit">A unit in Native system</param>
        /// <returns></returns>
        string GetCurrentUnitForInCodeUnit(string nativeunit);

        /// <summary>
        /// Check if there exists conversion between units
        /// At first tenp is checked against K and C
        /// If not found, then FAILED is returned
        /// </summary>
        /// <param name="nativeunit"></param>
        /// <param name="tounit"></param>
        /// <returns></returns>
        bool CanConvert(string nativeunit, string tounit);
    }
}
