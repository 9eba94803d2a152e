using Sumo.Support.Conversion;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Sumo.Support.Conversion
{
    ///<summary>
    /// Class for performing unit conversions.
    ///
    /// Implemented as a singleton.
    ///</summary>
    internal class UnitConverter : IUnitConverter
    {

        /// <summary>
        /// One entry maps a single native unit to one target unit within one unit system. Both
        /// directions use the same Factor, so the mapping is always linear with no offset.
        /// </summary>
        public class Conversion
        {
            /// <summary>
            /// The native unit of measurement
            /// </summary>
            public string NativeUnit;
            /// <summary>
            /// The unit of measurement to convert to / from
            /// </summary>
            public string UnitName;
            /// <summary>
            /// The unit system to which the unit belongs
            /// </summary>
            public string System;
            /// <summary>
            /// Thee factor to convert from / to NAtiveUnit to / from Unit
            /// </summary>
            public double Factor;
            /// <summary>
            /// Convert a value to the native value
            /// </summary>
            /// <param name="value">The value</param>
            /// <returns>The converted value</returns>
            public virtual double ConvertToNative(double value)
            {
                // Factor is the number of target units per native unit, so dividing undoes it; for
                // "d" to "h" the factor is 24 and 48 h gives 2 d. A zero factor yields infinity or
                // NaN rather than an exception.
                return value / this.Factor;
            }
            /// <summary>
            /// Convert a native value to this unit value
            /// </summary>
            /// <param name="native">The native value</param>
            /// <returns>The converted value</returns>
            public virtual double ConvertFromNative(double native)
            {
                // Inverse of ConvertToNative: 2 d with factor 24 gives 48 h, and 1.5 d with factor
                // 86400 gives 129600 sec.
                return native * this.Factor;
            }
            /// <summary>
            /// Initializes a new instance of the Conversion class
            /// </summary>
            /// <param name="native">The native unit</param>
            /// <param name="unit">The unit to convert to/from</param>
            /// <param name="system">The unit system</param>
            /// <param name="factor">The factor specifying the conversion</param>
            public Conversion(string native, string unit, string system, double factor)
            {
                this.NativeUnit = native;
                this.UnitName = unit;
                this.System = system;
                this.Factor = factor;
            }
            /// <summary>
            /// Iinitialize an empty conversion
            /// </summary>
            public Conversion()
            {
            }
        }

        /// <summary>
        /// Keyed first by native unit, then by system name. Only one conversion is kept per system,
        /// so a later Add for the same native unit and system replaces the earlier one.
        /// </summary>
        Dictionary<string, Dictionary<string, Conversion>> _bysystem = new Dictionary<string, Dictionary<string, Conversion>>();
        /// <summary>
        /// Keyed first by native unit, then by target unit name. This is the table that ToNative,
        /// FromNative, GetConversion and CanConvert consult.
        /// </summary>
        Dictionary<string, Dictionary<string, Conversion>> _byunit = new Dictionary<string, Dictionary<string, Conversion>>();
        HashSet<string> _allunits = new HashSet<string>();
        /// <summary>
        /// Caches the pixel width per font for GetWidestUnit. The cache is never cleared, so units
        /// added after a font was first measured do not change its cached width.
        /// </summary>
        Dictionary<Font, int> _widest = new Dictionary<Font, int>();
        string _currentsystem = "";

        /// <summary>
        /// Gets the conversion master instance
        /// </summary>
        public static readonly UnitConverter MasterInstance = new UnitConverter();

        /// <summary>
        /// Initializes a new instance of the UnitConverterClass
        /// </summary>
        public UnitConverter()
        {
            UnitSystems = new System.Collections.Generic.List<string>();

            // The current system starts as "In code". It only resolves to a unit when Add has
            // registered a conversion under that exact system name.
            this._currentsystem = "In code";
            
            // The day-based time conversions go only into _byunit. They can be converted
            // explicitly, but they never appear in GetAvailableConversions or in system-default
            // lookups. Each factor is the number of units per day, for example 1440 min.
            _byunit["d"] = new Dictionary<string, Conversion>();
            _byunit["d"]["msec"] = new Conversion("d", "msec", "", 8.64e7);
            _byunit["d"]["sec"] = new Conversion("d", "sec", "", 86400);
            _byunit["d"]["min"] = new Conversion("d", "min", "", 1440);
            _byunit["d"]["h"] = new Conversion("d", "h", "", 24);
        }

        /// <summary>
        /// Gets the available unit systems
        /// </summary>
        public System.Collections.Generic.List<string> UnitSystems { get; private set; }

        /// <summary>
        /// Gets a list of available conversions for a given unit
        /// </summary>
        /// <param name="nativeUnit">The native unit</param>
        /// <returns>A list containing all conversions</returns>
        public List<string> GetAvailableConversions(string nativeunit)
        {
            var lst = new List<string>();

            // "?" marks a value with an unknown unit and is never looked up. The list is built
            // from _bysystem, so it has at most one unit per system.
            if (nativeunit != "?" && this._bysystem.ContainsKey(nativeunit))
                foreach (var c in this._bysystem[nativeunit])
                    if (!lst.Contains(c.Value.UnitName))
                        lst.Add(c.Value.UnitName);

            // With no known conversions, the native unit itself is returned, so callers always
            // receive at least one entry.
            if (lst.Count < 1) //nativeunit could not be in the Dictionary if set to "?"
                lst.Add(nativeunit);

            return lst;
        }

        /// <summary>
        /// Gets a conversion object matching the given nativeUnit and targetUnit
        /// </summary>
        /// <param name="nativeunit">The native unit</param>
        /// <param name="targetunit">The target unit; by default the unit of the current unit system</param>
        /// <returns>The matching conversion, or null</returns>
        public Conversion GetConversion(string nativeUnit, string targetUnit = "!!SystemDefault!!")
        {
            // Identical units and a null native unit both get a fresh identity conversion with
            // Factor 1. A null unit is reported as "?" in both fields.
            if (nativeUnit == targetUnit || nativeUnit == null)
            {
                var c = new Conversion();
                c.Factor = 1;
                if (nativeUnit == null)
                { nativeUnit = "?"; targetUnit = "?"; }
                c.NativeUnit = nativeUnit;
                c.UnitName = targetUnit;
                return c;
            }
            else
            {
                // "!!SystemDefault!!" resolves to the current system's unit for this native unit.
                // If none is registered, it falls back to the native unit, which then hits the
                // identity branch above.
                if (targetUnit == "!!SystemDefault!!")
                    return GetConversion(nativeUnit, GetCurrentUnitForInCodeUnit(nativeUnit));

                if (this._byunit.ContainsKey(nativeUnit))
                {
                    if (this._byunit[nativeUnit].ContainsKey(targetUnit))
                        return this._byunit[nativeUnit][targetUnit];
                }

                // Null means no conversion is registered. The "!!SystemDefault!!" branch never
                // reaches this point.
                return null;
            }
        }

        /// <summary>
        /// Determines if the nativeunit can be converted to tounit
        /// </summary>
        /// <param name="nativeunit">The native unit</param>
        /// <param name="tounit">The unit of measurement to convert to</param>
        /// <returns>True if the unitOfMeasurement can be converted to unitSystem</returns>
        public bool CanConvert(string nativeunit, string tounit)
        {
            // "!!SystemDefault!!" always reports true, because resolution falls back to the native
            // unit when no system entry exists.
            if (tounit == "!!SystemDefault!!")
                return true;
            else if (nativeunit == tounit)
                return true;
            else if (!this._byunit.ContainsKey(nativeunit))
                return false;
            else
                return this._byunit[nativeunit].ContainsKey(tounit);
        }

        /// <summary>
        /// Gets or sets the system unit system
        /// 
        /// </summary>
        public string CurrentUnitSystem
        {
            get { return _currentsystem; }
            set
            {
                _currentsystem = value;
                if (CurrentUnitSystemChanged != null)
                    CurrentUnitSystemChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler CurrentUnitSystemChanged;



        /// <summary>
        /// Returns the unit used for nativeunit in the current system. The native unit itself is
        /// returned for "?", for unknown units, and when the current system has no entry.
        /// </summary>
        public string GetCurrentUnitForInCodeUnit(string nativeunit)
        {
            if (nativeunit == "?")
                return nativeunit;

            if (!this._bysystem.ContainsKey(nativeunit))
                return nativeunit;

            if (!this._bysystem[nativeunit].ContainsKey(_currentsystem))
                return nativeunit;

            return _bysystem[nativeunit][_currentsystem].UnitName;
        }

        public void Add(string nativeunit, string system, string unit, double factor)
        {
            Conversion c = new Conversion();
            c.Factor = factor;
            c.NativeUnit = nativeunit;
            c.System = system; //In code, US, SI (HTML formatted string)
            c.UnitName = unit;


            if (!this._byunit.ContainsKey(nativeunit))
            {
                _byunit[nativeunit] = new Dictionary<string, Conversion>();
            }
            if (!this._bysystem.ContainsKey(nativeunit))
            {
                _bysystem[nativeunit] = new Dictionary<string, Conversion>();
            }

            // Re-adding the same unit with the same factor is allowed and overwrites the entry.
            // Adding it with a different factor throws, so the earlier mapping is kept.
            if (_byunit[nativeunit].ContainsKey(unit) && _byunit[nativeunit][unit].Factor != c.Factor)
                throw new System.InvalidOperationException(unit + " unit is added more than once to native unit " + nativeunit + "with different factors");

            _byunit[nativeunit][unit] = c;
            // This overwrites any previous conversion registered for the same native unit and
            // system.
            _bysystem[nativeunit][system] = c;
            _allunits.Add(nativeunit);
            // Both names feed the width measurement in GetWidestUnit. Because _widest is not reset
            // here, fonts measured earlier keep their old width.
            _allunits.Add(unit);

            if (!UnitSystems.Contains(system))
                UnitSystems.Add(system);
        }

        /// <summary>
        /// Unlike FromNative, this has no existence checks. An unknown native or source unit throws
        /// KeyNotFoundException from the dictionary lookup.
        /// </summary>
        public double ToNative(double value, string sourceUnit, string nativeUnit)
        {
            if (sourceUnit == nativeUnit)
                return value;

            // The recursion ends after one step, because the resolved unit is either a registered
            // unit or the native unit itself.
            if (sourceUnit == "!!SystemDefault!!")
                return ToNative(value, GetCurrentUnitForInCodeUnit(nativeUnit), nativeUnit); //This means the value is given in the current unit system

            //else
            return this._byunit[nativeUnit][sourceUnit].ConvertToNative(value);

        }

        public double FromNative(double value, string targetUnit, string nativeUnit)
        {
            if (targetUnit == nativeUnit)
                return value;

            if (targetUnit == "!!SystemDefault!!")
                return FromNative(value, GetCurrentUnitForInCodeUnit(nativeUnit), nativeUnit); //This means the value is given in the current unit system

            // Both failure cases are reported as FormatException, not KeyNotFoundException, so
            // callers catching format errors also catch unknown units.
            if (!_byunit.ContainsKey(nativeUnit))
                throw new System.FormatException(string.Format("Native unit '{0}' does not exists (tried to convert to '{1}'", nativeUnit, targetUnit));

            if (!_byunit[nativeUnit].ContainsKey(targetUnit))
                throw new System.FormatException(string.Format("DEBUG Target Unit '{0}' does not exist (tried to convert from '{1}'", targetUnit, nativeUnit));

            return _byunit[nativeUnit][targetUnit].ConvertFromNative(value);
        }

        /// <summary>
        /// Returns the pixel width of the widest registered unit name in font f, with 0 when no
        /// units are known. The result is computed once per Font instance and then cached.
        /// </summary>
        public int GetWidestUnit(Font f)
        {
            if (this._widest.ContainsKey(f))
                return this._widest[f];

            int res = 0;
            foreach (var unit in this._allunits)
            {
                var w = TextRenderer.MeasureText(unit, f);
                if (w.Width > res)
                    res = w.Width;
            }
            this._widest[f] = res;
            return res;

        }
    }
}
