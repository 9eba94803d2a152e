/*
 * Provides the unit and value columns for table views of ITableViewParameter objects, each used
 * through a shared Instance. The unit column shows CurrentUnit, resolving the "!!SystemDefault!!"
 * marker through the converter. It offers the convertible units in a combo box whose translated
 * system-default entry maps back to the marker. The value column converts between the stored
 * native value and the display unit, renders arrays as a braced list, and treats rules containing
 * "dimension" as whole numbers. It clamps edits to LowLimit and HighLimit with a message box and
 * records the clamp in the parameter's Errorous flag, which it also reports for display.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Sumo.GUI.Basic.TableViews.Interfaces;
using Sumo.Support.Conversion;
using Sumo.Support.Logging;

namespace Sumo.GUI.Basic.TableViews.ParameterDescriptors
{
    class UnitDescriptor : DescriptorBase<ITableViewParameter>
    {
        private UnitDescriptor()
        {
            ColumnWidth = 80;
            // The column starts as a combo box; setting ShowComboBox to false turns it into plain
            // text.
            ShowComboBox = true;
        }

        public static readonly UnitDescriptor Instance = new UnitDescriptor();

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

        public override string GetStringValue(ITableViewParameter parameter, IFormatter format, IUnitConverter conv)
        {
            // The marker is replaced by the converter's current unit for the parameter's native
            // unit.
            if (parameter.CurrentUnit == "!!SystemDefault!!")
                return conv.GetCurrentUnitForInCodeUnit(parameter.NativeUnit);
            return parameter.CurrentUnit;
        }

        public override List<string> GetComboBox(ITableViewParameter parameter, IUnitConverter conv)
        {
            List<string> data = conv.GetAvailableConversions(parameter.NativeUnit);
            // The translated system-default entry is put first only when more than one unit is
            // available.
            if (data.Count > 1)
                data.Insert(0, LanguageSupport.Instance().Translate("@TR_UNITCONVERSION_SYSTEMDEFAULT"));
            return data;
        }

        public override SetEvent SetStringValue(ITableViewParameter parameter, IFormatter format, IUnitConverter conv, string value)
        {
            // Compares against the current translation, so the match follows the active language;
            // both branches report UnitChanged.
            if (value == LanguageSupport.Instance().Translate("@TR_UNITCONVERSION_SYSTEMDEFAULT"))
                parameter.CurrentUnit = "!!SystemDefault!!";
            else
                parameter.CurrentUnit = value;
            return SetEvent.UnitChanged;
        }
    }

    class ValueDescriptor : DescriptorBase<ITableViewParameter>
    {
        private ValueDescriptor()
        {
            ColumnWidth = 100;
        }

        public static readonly ValueDescriptor Instance = new ValueDescriptor();
        /// <summary>
        /// One builder for every ValueDescriptor call; GetStringValue clears it before joining each
        /// array.
        /// </summary>
        private static StringBuilder _sb = new StringBuilder();

        public override int AutoSizeColumnMinWidth
        {
            get { return 50; }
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

        public override string GetStringValue(ITableViewParameter parameter, IFormatter format, IUnitConverter conv)
        {
            // NaN shows as an empty cell before any conversion is attempted.
            if (double.IsNaN(parameter.Value)) return "";
            // Dimension values skip unit conversion and are truncated toward zero, so 3.7 shows as
            // "3".
            if (parameter.Rule.Contains("dimension")) return ((int)parameter.Value).ToString();
            // Unconvertible units show the translated error text for both scalars and arrays.
            if (!conv.CanConvert(parameter.NativeUnit, parameter.CurrentUnit))
                return LanguageSupport.Instance().Translate("@ERROR_UNITCONVERSION_NOTAVAILABLE_VALUE", DConv.ToSafeString(parameter.NativeUnit, ""), DConv.ToSafeString(parameter.CurrentUnit, ""));
            if (parameter.IsArray)
            {
                if (parameter.ArrayValues.Count > 0)
                {
                    _sb.Clear();
                    foreach (double value in parameter.ArrayValues)
                    {
                        // Each element is prefixed with "; ", and Substring(2) removes the first
                        // prefix, so elements formatted as "1" and "2" build "; 1; 2" and display
                        // as "{1; 2}".
                        _sb.Append("; ");
                        _sb.Append(format.Format(conv.FromNative(value, parameter.CurrentUnit, parameter.NativeUnit)));
                    }
                    return "{" + _sb.ToString().Substring(2) + "}";
                }
                // An array with no elements shows "{empty}" rather than "{}".
                return "{empty}";
            }
            else
            {
                double val = conv.FromNative(parameter.Value, parameter.CurrentUnit, parameter.NativeUnit);
                return format.Format(val);
            }
        }
        public override SetEvent SetStringValue(ITableViewParameter parameter, IFormatter format, IUnitConverter conv, string value)
        {
            double val = 0;

            // Resets to Default only when the entry is empty and the units cannot be converted; an
            // empty entry with convertible units goes on to DoubleTryParse like any other text.
            if (value == "" && !conv.CanConvert(parameter.NativeUnit, parameter.CurrentUnit))
            {
                parameter.Value = parameter.Default;
                parameter.Errorous = false;
                return SetEvent.ValueChanged;
            }

            if (SumoConverter.DoubleTryParse(value, out val))
            {                
                string unit = parameter.CurrentUnit;
                if (unit == "!!SystemDefault!!")
                    unit = conv.GetCurrentUnitForInCodeUnit( parameter.NativeUnit );

                // Converted to native before the limit checks, because the limits and the stored
                // value are native.
                val = conv.ToNative(val, parameter.CurrentUnit, parameter.NativeUnit);

                // Cleared first so that a valid entry removes the mark left by an earlier clamped
                // one.
                parameter.Errorous = false;
                // A NaN limit means no bound. A value past either limit is replaced by that limit,
                // flagged, and reported with the limit converted to the display unit and the
                // resolved unit name.
                if (!double.IsNaN(parameter.LowLimit) && val < parameter.LowLimit)
                {
                    parameter.Errorous = true;
                    val = parameter.LowLimit;
                    SumoMessageBox.Show(LanguageSupport.Instance().Translate("@ERROR_TABLEVIEW_LOWLIMIT", format.Format(conv.FromNative(parameter.LowLimit, parameter.CurrentUnit, parameter.NativeUnit)) + " " + unit),
                        LanguageSupport.Instance().Translate("@ERROR_GUI_TITLE"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                else if (!double.IsNaN(parameter.HighLimit) && val > parameter.HighLimit)
                {
                    parameter.Errorous = true;
                    val = parameter.HighLimit;
                    SumoMessageBox.Show(LanguageSupport.Instance().Translate("@ERROR_TABLEVIEW_HIGHLIMIT", format.Format(conv.FromNative(parameter.HighLimit, parameter.CurrentUnit, parameter.NativeUnit)) + " " + unit),
                        LanguageSupport.Instance().Translate("@ERROR_GUI_TITLE"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }

                // Truncated after clamping, so a value clamped to 2.5 is stored as 2.
                if (parameter.Rule.Contains("dimension")) val = (int)val;

                parameter.Value = val;

                // Widens the formatter when the entry has more decimals than it shows, then trims
                // the trailing zeros of the formatted value; if the result falls below the old
                // count, that count is kept and only ValueChanged is returned.
                int newDecimals = value.IndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                int oldDecimals = format.Decimals;
                newDecimals = newDecimals >= 0 ? value.Length - newDecimals : 0;

                if (newDecimals > oldDecimals)
                {
                    format.Decimals = newDecimals;
                    string fullFormatted = format.Format(conv.FromNative(parameter.Value, parameter.CurrentUnit, parameter.NativeUnit));
                    newDecimals = fullFormatted.IndexOf('E');
                    newDecimals = newDecimals < 0 ? fullFormatted.Length - 1 : newDecimals - 1;
                    int removes = 0;
                    while (newDecimals > 0 && fullFormatted[newDecimals] == '0')
                    {
                        newDecimals--;
                        removes++;
                    }
                    format.Decimals -= removes;
                    if (format.Decimals < oldDecimals)
                        format.Decimals = oldDecimals;
                    else
                        return SetEvent.ValueChanged | SetEvent.FormatChanged;
                }
                return SetEvent.ValueChanged;
            }
            return SetEvent.Failed;
        }

        public override IComparable GetSortingValue(ITableViewParameter parameter, IUnitConverter conv)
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

        public override bool Highlighted(ITableViewParameter parameter)
        {
            // An array is highlighted when any element differs from the single Default; an empty
            // array is not.
            if (parameter.IsArray)
            {
                foreach (double val in parameter.ArrayValues)
                    if (val != parameter.Default) 
                        return true;
                return false;
            }
            return parameter.Default != parameter.Value;
        }

        public override bool Errorous(ITableViewParameter parameter)
        {
            // Reports the flag that SetStringValue sets when it clamps and clears on a valid entry
            // or an empty-entry reset.
            return parameter.Errorous;
        }

        public override bool Extendable(ITableViewParameter parameter)
        {
            // Only array parameters can be extended.
            return parameter.IsArray;
        }
    }
}
