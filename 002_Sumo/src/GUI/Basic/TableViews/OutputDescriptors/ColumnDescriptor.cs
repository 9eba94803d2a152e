/*
 * Describes one value column of an output table, turning each row's cell into display text and a
 * sort key. The descriptor instance itself is the key into OutputRow.Cells, so a row shows a value
 * here only if a cell was stored under this very object. Numeric cells are converted from the
 * row's native unit to its current unit and then formatted, while strings and booleans bypass
 * conversion.
 */
using System;
using System.Windows;
using Sumo.Support.Conversion;
using Sumo.Logic.Projects;
using Sumo.GUI.Basic.TableViews.Interfaces;
using Sumo.Engine;

namespace Sumo.GUI.Basic.TableViews.OutputDescriptors
{
    class ColumnDescriptor : DescriptorBase<OutputRow>
    {
        string _title = "";
        public ColumnDescriptor(string title, VariableItem reference, int index, int arrayindex)
        {
            _title = title;
            Reference = reference;
            ColumnIndex = index;
            ArrayIndex = arrayindex;
        }

        public override bool Formatable
        {
            get
            {
                return true;
            }
        }
        public override string Title
        {
            get
            {
                return _title;
            }
        }

        public override bool CustomSort
        {
            get
            {
                return true;
            }
        }

        public int ColumnIndex
        {
            get;
            set;
        }

        public int ArrayIndex
        {
            get;
            set;
        }

        public VariableItem Reference { get; set; }

        public override string GetStringValue(OutputRow parameter, IFormatter format, IUnitConverter conv)
        {
            // The cell type picks the branch; the dictionary indexer throws if the row holds no
            // cell for this descriptor.
            var type = parameter.Cells[this].Type;
            switch (type)
            {
                case CType_e.STRING:
                    return parameter.Cells[this].StringValue;
                case CType_e.BOOL:
                    // Exactly 0.0 shows the translated false text; any other value, such as 1.0,
                    // shows true.
                    if (parameter.Cells[this].Value == 0.0)
                    {
                        return LanguageSupport.Instance().Translate("TR_GUI_GENERAL_FALSE");
                    }
                    else
                    {
                        return LanguageSupport.Instance().Translate("TR_GUI_GENERAL_TRUE");
                    }
                // NumOfTypes is the unset type an OutputCell starts with, so an empty cell shows
                // blank.
                case CType_e.NumOfTypes:
                    return string.Empty;
                default:
                    if (double.IsNaN(parameter.Cells[this].Value))
                        return "NaN";
                    try
                    {
                        // Any conversion failure is reported as translated text naming both units
                        // instead of propagating.
                        var conv2 = conv.FromNative(parameter.Cells[this].Value, parameter.CurrentUnit, parameter.NativeUnit);
                        return format.Format(conv2);
                    }
                    catch (Exception)
                    {
                        return LanguageSupport.Instance().Translate("@ERROR_UNITCONVERSION_NOTAVAILABLE_VALUE", DConv.ToSafeString(parameter.NativeUnit, "SameType"), DConv.ToSafeString(parameter.CurrentUnit, "System Default"));
                    }
            }
        }

        /// <summary>
        /// Sorts by the converted number only, ignoring the cell type; when conversion throws the
        /// key becomes 0.0, so failing rows sort among zero values.
        /// </summary>
        public override System.IComparable GetSortingValue(OutputRow parameter, IUnitConverter conv)
        {
            try
            {
                return (IComparable)conv.FromNative(parameter.Cells[this].Value, parameter.CurrentUnit, parameter.NativeUnit);
            }
            catch (Exception)
            {
                return (IComparable)0.0;
            }
        }

        public void SetTitle(string title)
        {
            _title = title;
        }

        public override int AutoSizeColumnMinWidth
        {
            get
            {
                return 20;
            }
        }

        public float StartX { get; set; }
        public float EndX { get; set; }
    }
}
