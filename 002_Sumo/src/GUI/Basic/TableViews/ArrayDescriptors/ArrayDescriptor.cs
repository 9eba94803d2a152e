/*
 * Describes how the elements of one array appear in a table view. ArrayRow holds one element's
 * value, default, units and decimal count. ArrayDescriptor resets a row and builds its number
 * formatter, and four shared column descriptors render, sort and edit the index, default, unit and
 * value columns. Values are stored in NativeUnit and converted into CurrentUnit for display, and
 * back again for edits, through the IUnitConverter the caller supplies. CurrentUnit may hold the
 * "!!SystemDefault!!" marker, which the unit column resolves to the converter's current unit and
 * maps to and from a translated combo-box entry.
 */
using System;
using System.Collections.Generic;
using Sumo.GUI.Basic.TableViews.Interfaces;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Logging;

namespace Sumo.GUI.Basic.TableViews.ArrayDescriptors
{
    class ArrayDescriptor : IParameterDescriptor<ArrayRow>
    {
        /// <summary>
        /// Single shared instance; the constructor is private, so callers use Instance.
        /// </summary>
        public static readonly ArrayDescriptor Instance = new ArrayDescriptor();

        private ArrayDescriptor()
        {
        }

        /// <summary>
        /// Restores the element to its default, the same state that an empty entry in the value
        /// column produces.
        /// </summary>
        public void Reset(ArrayRow param)
        {
            param.Value = param.Default;
        }

        public IFormatter Format(ArrayRow param)
        {
            // A negative Decimals means no formatter, and the caller gets null; otherwise a new
            // formatter is built on every call.
            if (param.Decimals < 0)
                return null;
            return new DecimalFormatter()
            {
                Decimals = param.Decimals
            };
        }
    }

    /// <summary>
    /// One array element as a table row; Value and Default are held in NativeUnit, while
    /// CurrentUnit is the unit shown or the system-default marker.
    /// </summary>
    class ArrayRow
    {
        public int Index { get; set; }

        public double Value { get; set; }

        public double Default { get; set; }

        public string NativeUnit { get; set; }

        public string CurrentUnit { get; set; }

        public Parameter Owner { get; set; }

        public int Decimals { get; set; }

        public ArrayRow()
        {
            // Three decimals unless the caller sets another count; a negative count makes
            // ArrayDescriptor.Format return null.
            Decimals = 3;
        }
    }

    class ArrayDefaultDescriptor : DescriptorBase<ArrayRow>
    {
        public static readonly ArrayDefaultDescriptor Instance = new ArrayDefaultDescriptor();

        private ArrayDefaultDescriptor()
        {
            ColumnWidth = 100;
        }

        public override string Title
        {
            get { return "@TR_TABLEVIEW_HEADER_DEFAULT"; }
        }

        public override bool CustomSort
        {
            get { return true; }
        }

        public override string GetStringValue(ArrayRow parameter, IFormatter format, IUnitConverter conv)
        {
            try
            {
                // Converts the stored default from native into the display unit before formatting;
                // any exception from conversion or formatting falls through to the translated
                // error text.
                return format.Format(conv.FromNative(parameter.Default, parameter.CurrentUnit, parameter.NativeUnit));
            }
            catch (System.Exception)
            { 
                return LanguageSupport.Instance().Translate("@ERROR_UNITCONVERSION_NOTAVAILABLE_VALUE", parameter.NativeUnit, parameter.CurrentUnit); 
            }
        }

        public override IComparable GetSortingValue(ArrayRow parameter, IUnitConverter conv)
        {
            try
            {
                // Sorts on the converted number rather than the display text; a conversion that
                // throws sorts as 0.0.
                return conv.FromNative(parameter.Default, parameter.CurrentUnit, parameter.NativeUnit);
            }
            catch (System.Exception)
            {
                return 0.0;
            }
        }
    }

    class ArrayIndexDescriptor : DescriptorBase<ArrayRow>
    {
        public static readonly ArrayIndexDescriptor Instance = new ArrayIndexDescriptor();

        private ArrayIndexDescriptor()
        {
            ColumnWidth = 150;
        }

        public override string Title
        {
            get { return "Index"; }
        }

        public override int AutoSizeColumnMinWidth
        {
            get { return 20; }
        }

        public override bool CustomSort
        {
            get { return true; }
        }

        public override IComparable GetSortingValue(ArrayRow parameter, IUnitConverter conv)
        {
            // Sorting on the integer avoids text order, in which "X #10" would come before "X #2".
            return parameter.Index;
        }

        public override string GetStringValue(ArrayRow parameter, IFormatter format, IUnitConverter conv)
        {
            // An owner named X with Index 4 shows "X #4".
            return parameter.Owner.Name + " #" + parameter.Index;
        }
    }

    class ArrayUnitDescriptor : DescriptorBase<ArrayRow>
    {
        public static readonly ArrayUnitDescriptor Instance = new ArrayUnitDescriptor();

        private ArrayUnitDescriptor()
        {
            ColumnWidth = 80;
            // The column starts as a combo box; setting ShowComboBox to false turns it into plain
            // text.
            ShowComboBox = true;
        }

        public bool ShowComboBox { get; set; }

        public override string Title
        {
            get { return "@TR_TABLEVIEW_HEADER_UNIT"; }
        }

        public override ColumnType ColumnType
        {
            get
            {
                if (!ShowComboBox)
                    return ColumnType.Text;
                return ColumnType.ComboBox;
            }
        }

        public override bool Editable
        {
            get { return false; }
        }

        public override string GetStringValue(ArrayRow parameter, IFormatter format, IUnitConverter conv)
        {
            // The marker itself is never shown; it is replaced by the converter's current unit for
            // the native unit.
            if (parameter.CurrentUnit == "!!SystemDefault!!")
            {
                return conv.GetCurrentUnitForInCodeUnit(parameter.NativeUnit);
            }
            return parameter.CurrentUnit;
        }

        public override List<string> GetComboBox(ArrayRow parameter, IUnitConverter conv)
        {
            // Lists the units the native unit converts to; the translated system-default entry is
            // put first only when there is more than one choice.
            List<string> data = conv.GetAvailableConversions(parameter.NativeUnit);
            if (data.Count > 1)
                data.Insert(0, LanguageSupport.Instance().Translate("@TR_UNITCONVERSION_SYSTEMDEFAULT"));
            return data;
        }

        public override SetEvent SetStringValue(ArrayRow parameter, IFormatter format, IUnitConverter conv, string value)
        {
            // Compares against the current translation, so the match follows the active language.
            if (value == LanguageSupport.Instance().Translate("@TR_UNITCONVERSION_SYSTEMDEFAULT"))
            {
                // The default is stored as the "!!SystemDefault!!" marker that the display and
                // parse code check.
                parameter.CurrentUnit = "!!SystemDefault!!";
            }
            else
            {
                parameter.CurrentUnit = value;
            }

            // Both branches report UnitChanged, even when the same unit is chosen again.
            return SetEvent.UnitChanged;
        }
    }

    class ArrayValueDescriptor : DescriptorBase<ArrayRow>
    {
        public static readonly ArrayValueDescriptor Instance = new ArrayValueDescriptor();

        private ArrayValueDescriptor()
        {
            ColumnWidth = 100;
        }

        public override string Title
        {
            get { return "@TR_TABLEVIEW_HEADER_VALUE"; }
        }

        public override bool Editable
        {
            get { return true; }
        }

        public override bool Formatable
        {
            get { return true; }
        }

        public override bool CustomSort
        {
            get { return true; }
        }

        public override ColumnType ColumnType
        {
            get { return ColumnType.Text; }
        }

        public override string GetStringValue(ArrayRow parameter, IFormatter format, IUnitConverter conv)
        {
            try
            {
                // The stored value is native, so it is converted into the display unit before
                // formatting; any exception yields the translated error with null units shown as
                // empty text.
                double val = conv.FromNative(parameter.Value, parameter.CurrentUnit, parameter.NativeUnit);
                return format.Format(val);
            }
            catch (System.Exception)
            { 
                return LanguageSupport.Instance().Translate("@ERROR_UNITCONVERSION_NOTAVAILABLE_VALUE", DConv.ToSafeString(parameter.NativeUnit,""), DConv.ToSafeString(parameter.CurrentUnit,"")); 
            }
        }

        private bool DoubleTryParse(string value, out double parsed)
        {
            try
            {
                parsed = SumoConverter.ToDouble(value);
                return true;
            }
            catch (System.Exception)
            {
                parsed = 0;
                return false;
            }
        }

        public override SetEvent SetStringValue(ArrayRow parameter, IFormatter format, IUnitConverter conv, string value)
        {
            double val = 0;
            
            // Checked before anything else, so when the units cannot be converted even an empty
            // entry fails and nothing changes.
            if (!conv.CanConvert(parameter.NativeUnit, parameter.CurrentUnit))
            {
                return SetEvent.Failed;
            }

            // An empty entry restores Default and skips parsing.
            if (value == "")
            {
                parameter.Value = parameter.Default;
                return SetEvent.ValueChanged;
            }

            if (DoubleTryParse(value, out val))
            {
                string unit = parameter.CurrentUnit;
                if (unit == "!!SystemDefault!!")
                    unit = conv.GetCurrentUnitForInCodeUnit(parameter.NativeUnit);

                // The typed number is in the display unit and is converted back to native before
                // it is stored.
                val = conv.ToNative(val, parameter.CurrentUnit, parameter.NativeUnit);

                parameter.Value = val;

                // Counts the characters from the current culture's decimal separator to the end,
                // including the separator: "1.2500" with "." gives 6 - 1 = 5, and text without a
                // separator gives 0.
                int newDecimals = value.IndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                int oldDecimals = format.Decimals;
                newDecimals = newDecimals >= 0 ? value.Length - newDecimals : 0;

                // Only an entry wider than the formatter's current count can grow it; the
                // formatter passed in is changed in place.
                if (newDecimals > oldDecimals)
                {
                    format.Decimals = newDecimals;
                    string fullFormatted = format.Format(conv.FromNative(parameter.Value, parameter.CurrentUnit, parameter.NativeUnit));
                    // In exponent notation the trailing zeros sit just before 'E', so the scan
                    // starts there; otherwise it starts at the last character.
                    newDecimals = fullFormatted.IndexOf('E');
                    newDecimals = newDecimals < 0 ? fullFormatted.Length - 1 : newDecimals - 1;
                    int removes = 0;
                    // Walks back over trailing zeros, stopping at the first character, and counts
                    // each zero in removes.
                    while (newDecimals > 0 && fullFormatted[newDecimals] == '0')
                    {
                        newDecimals--;
                        removes++;
                    }
                    format.Decimals -= removes;
                    // If trimming drops below the old count, the old count is restored and only
                    // ValueChanged is reported. For example, old 3 and "1.2500" give 5; if the
                    // formatter renders "1.25000", three zeros are stripped, 5 - 3 = 2 < 3, and
                    // Decimals returns to 3.
                    if (format.Decimals < oldDecimals)
                        format.Decimals = oldDecimals;
                    else
                        return SetEvent.ValueChanged | SetEvent.FormatChanged;
                }
                return SetEvent.ValueChanged;
            }
            return SetEvent.Failed;
        }

        public override IComparable GetSortingValue(ArrayRow parameter, IUnitConverter conv)
        {
            try
            {
                // Sorts on the converted number; a conversion that throws sorts as 0.0.
                return conv.FromNative(parameter.Value, parameter.CurrentUnit, parameter.NativeUnit);
            }
            catch (System.Exception)
            {
                return 0.0;
            }
        }

        public override bool Highlighted(ArrayRow parameter)
        {
            // Exact double comparison, so any difference from the default marks the row.
            return parameter.Default != parameter.Value;
        }
    }
}
