/*
 * Singleton descriptor for the unit column of output tables, showing each row's current unit and
 * letting the user pick another from the converter's list. The choice is stored on the row as
 * CurrentUnit, which the value columns then use for conversion. ShowComboBox lives on the shared
 * instance, so changing it switches the column type for every table using it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sumo.Support.Conversion;
using Sumo.Logic.Projects;
using Sumo.GUI.Basic.TableViews.Interfaces;
using Sumo.Logic.Plants;
using Sumo.Logic.Models;
using Constants = Sumo.Support.DataManipulation.Constants;

namespace Sumo.GUI.Basic.TableViews.OutputDescriptors
{
    class UnitDescriptor : DescriptorBase<OutputRow>
    {
        public static readonly UnitDescriptor Instance = new UnitDescriptor();

        private UnitDescriptor()
        {
            ColumnWidth = 80;
            ShowComboBox = true;
        }

        public Boolean ShowComboBox { get; set; }

        public override string Title
        {
            get
            {
                return "@TR_TABLEVIEW_HEADER_UNIT";
            }
        }

        public override ColumnType ColumnType
        {
            get
            {
                return ShowComboBox ? ColumnType.ComboBox : ColumnType.Text;
            }
        }

        public override bool Editable
        {
            get
            {
                return false;
            }
        }

        public override string GetStringValue(OutputRow parameter, IFormatter format, IUnitConverter conv)
        {
            // The sentinel is resolved through the converter for the row's native unit before
            // RemoveUnknown is applied; a concrete unit is passed straight through.
            return Constants.UnitConversion.RemoveUnknown(parameter.CurrentUnit == "!!SystemDefault!!" ? conv.GetCurrentUnitForInCodeUnit(parameter.NativeUnit) : parameter.CurrentUnit);
        }

        public override List<string> GetComboBox(OutputRow parameter, IUnitConverter conv)
        {
            var list = conv.GetAvailableConversions(parameter.NativeUnit);
            // The system-default entry is prepended only when there is more than one choice, so a
            // unit with a single conversion gets none.
            if (list.Count > 1)
                list.Insert(0, LanguageSupport.Instance().Translate("@TR_UNITCONVERSION_SYSTEMDEFAULT"));

            return list;
        }

        public override SetEvent SetStringValue(OutputRow parameter, IFormatter format, IUnitConverter conv, string value)
        {
            if (value == LanguageSupport.Instance().Translate("@TR_UNITCONVERSION_SYSTEMDEFAULT"))
            {
                // Choosing system default stores "!!SystemDefault!!", which GetStringValue maps
                // back to the default unit.
                parameter.CurrentUnit = "!!SystemDefault!!";
            }
            else
            {
                parameter.CurrentUnit = value;

            }

            // Reports a unit change even when the chosen unit equals the current one.
            return SetEvent.UnitChanged;
        }
    }
}
