/*
 * Lays out a matrix table in which each column is one array parameter and each row selects the
 * same position in every array. Rows with Index 1 or more map to ArrayValues[Index - 1]. A row
 * with Index 0 or less shows "-" in the index column and each column's display unit in the value
 * columns, and it refuses edits. One MatrixColumn is built per parameter and reads and writes that
 * parameter object for every row. Edits parse the text, convert it to native units, clamp it to
 * the parameter's limits and may widen the caller's formatter.
 */
using System;
using System.Linq;
using Sumo.GUI.Basic.TableViews.Interfaces;
using Sumo.Support.Conversion;
using Sumo.Support.Logging;

namespace Sumo.GUI.Basic.TableViews.MatrixView
{
    class IndexColumn : DescriptorBase<MatrixRow>
    {
        public static readonly IndexColumn Instance = new IndexColumn();

        public IndexColumn()
        {
            ColumnWidth = 50;
        }

        public override string Title
        {
            get { return "Index"; }
        }

        public override string GetStringValue(MatrixRow parameter, IFormatter format, IUnitConverter conv)
        {
            // Positive indexes show as "#3" and so on; zero or below marks the unit row, shown as
            // "-".
            if (parameter.Index > 0)
                return "#" + parameter.Index.ToString();
            else
                return "-";
        }
    }

    class MatrixColumn : DescriptorBase<MatrixRow>
    {
        /// <summary>
        /// The parameter whose array this column shows; every row reads and writes this same
        /// object.
        /// </summary>
        public TableViewParameter Parameter { get; set; }

        public MatrixColumn(TableViewParameter param)
        {
            Parameter = param;
        }

        public override string Title
        {
            get { return Parameter.Name; }
        }

        public override bool Editable
        {
            get { return true; }
        }

        public override SetEvent SetStringValue(MatrixRow parameter, IFormatter format, IUnitConverter conv, string value)
        {
            // Edits on the unit row, or with units that cannot be converted, fail without changing
            // anything.
            if (parameter.Index <= 0 || !conv.CanConvert(Parameter.NativeUnit, Parameter.CurrentUnit))
                return SetEvent.Failed;

            double val = 0;

            if (value == "")
            {
                // An empty entry puts the parameter's single Default into this element and clears
                // the error flag.
                Parameter.ArrayValues[parameter.Index - 1] = Parameter.Default;
                Parameter.Errorous = false;
                return SetEvent.ValueChanged;
            }

            if (SumoConverter.DoubleTryParse(value, out val))
            {
                string unit = Parameter.CurrentUnit;
                if (unit == "!!SystemDefault!!")
                    unit = conv.GetCurrentUnitForInCodeUnit( Parameter.NativeUnit );

                // The typed number is in the display unit and is converted to native, the unit the
                // limits use, before the checks.
                val = conv.ToNative(val, Parameter.CurrentUnit, Parameter.NativeUnit);

                // Cleared first so that a valid entry removes the mark left by an earlier clamped
                // one.
                Parameter.Errorous = false;
                // A NaN limit means no bound. A value below LowLimit is replaced by the limit,
                // flagged, and reported with the limit converted to the display unit and the
                // resolved unit name.
                if (!double.IsNaN(Parameter.LowLimit) && val < Parameter.LowLimit)
                {
                    Parameter.Errorous = true;
                    val = Parameter.LowLimit;
                    SumoMessageBox.Show(LanguageSupport.Instance().Translate("@ERROR_TABLEVIEW_LOWLIMIT", format.Format(conv.FromNative(Parameter.LowLimit, Parameter.CurrentUnit, Parameter.NativeUnit)) + " " + unit),
                        LanguageSupport.Instance().Translate("@ERROR_GUI_TITLE"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                else if (!double.IsNaN(Parameter.HighLimit) && val > Parameter.HighLimit)
                {
                    Parameter.Errorous = true;
                    val = Parameter.HighLimit;
                    SumoMessageBox.Show(LanguageSupport.Instance().Translate("@ERROR_TABLEVIEW_HIGHLIMIT", format.Format(conv.FromNative(Parameter.HighLimit, Parameter.CurrentUnit, Parameter.NativeUnit)) + " " + unit),
                        LanguageSupport.Instance().Translate("@ERROR_GUI_TITLE"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }

                // Stored even when clamped, so the element holds the limit rather than the typed
                // value.
                Parameter.ArrayValues[parameter.Index - 1] = val;

                // Widens the formatter when the entry has more decimals than it shows, then trims
                // the trailing zeros of the formatted value; if the result falls below the old
                // count, that count is kept and only ValueChanged is returned.
                int newDecimals = value.IndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                int oldDecimals = format.Decimals;
                newDecimals = newDecimals >= 0 ? value.Length - newDecimals : 0;

                if (newDecimals > oldDecimals)
                {
                    format.Decimals = newDecimals;
                    string fullFormatted = format.Format(conv.FromNative(Parameter.ArrayValues[parameter.Index - 1], Parameter.CurrentUnit, Parameter.NativeUnit));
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

        public override bool Highlighted(MatrixRow parameter)
        {
            // The unit row is never highlighted; an element row is highlighted when it differs
            // from the parameter's Default.
            return parameter.Index > 0 && Parameter.Default != Parameter.ArrayValues[parameter.Index - 1];
        }

        public override string GetStringValue(MatrixRow parameter, IFormatter format, IUnitConverter conv)
        {
            if (parameter.Index > 0)
            {
                try
                {
                    return format.Format(conv.FromNative(Parameter.ArrayValues[parameter.Index - 1], Parameter.CurrentUnit, Parameter.NativeUnit));
                }
                catch (System.Exception)
                { 
                    return LanguageSupport.Instance().Translate("@ERROR_UNITCONVERSION_NOTAVAILABLE_VALUE", DConv.ToSafeString(Parameter.NativeUnit,""), DConv.ToSafeString(Parameter.CurrentUnit,"")); 
                }
            }
            else
            {
                // The unit row shows the display unit and resolves the system-default marker
                // through the converter.
                if (Parameter.CurrentUnit == "!!SystemDefault!!")
                    return conv.GetCurrentUnitForInCodeUnit(Parameter.NativeUnit);
                return Parameter.CurrentUnit;
            }
        }
    }

    class MatrixDescriptor : IParameterDescriptor<MatrixRow>
    {
        public static readonly MatrixDescriptor Instance = new MatrixDescriptor();

        private MatrixDescriptor()
        {
        }

        /// <summary>
        /// Resetting a matrix row changes nothing.
        /// </summary>
        public void Reset(MatrixRow param)
        {
        }

        public IFormatter Format(MatrixRow param)
        {
            // A negative Decimals gives no formatter (null); otherwise a new formatter is built
            // with that count.
            if (param.Decimals < 0)
                return null;
            return new DecimalFormatter()
            {
                Decimals = param.Decimals
            };
        }
    }

    class MatrixRow
    {
        /// <summary>
        /// One-based position in each array; 0 or below marks the unit row.
        /// </summary>
        public int Index { get; set; }

        public int Decimals { get; set; }

        public MatrixRow()
        {
            Decimals = 3;
        }
    }

}
