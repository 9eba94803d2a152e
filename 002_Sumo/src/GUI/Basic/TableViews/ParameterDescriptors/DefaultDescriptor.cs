/*
 * Singleton descriptor for the default column, showing a parameter's default value in its current
 * unit and sorting by that converted number.
 */
using System;
using Sumo.Support.Conversion;
using Sumo.GUI.Basic.TableViews.Interfaces;

namespace Sumo.GUI.Basic.TableViews.ParameterDescriptors
{
    class DefaultDescriptor : DescriptorBase<ITableViewParameter>
    {
        public static readonly DefaultDescriptor Instance = new DefaultDescriptor();

        private DefaultDescriptor()
        {
            ColumnWidth = 100;
        }

        public override string Title
        {
            get
            {
                return "@TR_TABLEVIEW_HEADER_DEFAULT";
            }
        }

        public override bool CustomSort
        {
            get
            {
                return true;
            }
        }

        public override string GetStringValue(ITableViewParameter parameter, IFormatter format, IUnitConverter conv)
        {
            // Rules containing dimension show the default as a truncated integer without unit
            // conversion, so 3.7 becomes 3; TableViewParameter lowercases Rule, so the check
            // matches any casing of the source rule.
            if (parameter.Rule.Contains("dimension"))
            {
                return ((int)(parameter.Default)).ToString();
            }
            try
            {
                // Conversion failures become translated text naming both units.
                var val = conv.FromNative(parameter.Default, parameter.CurrentUnit, parameter.NativeUnit);
                return format.Format(val);
            }
            catch (Exception)
            {
                return LanguageSupport.Instance().Translate("@ERROR_UNITCONVERSION_NOTAVAILABLE_VALUE", DConv.ToSafeString(parameter.NativeUnit, "SameType"), DConv.ToSafeString(parameter.CurrentUnit, "System Default"));
            }
        }

        public override IComparable GetSortingValue(ITableViewParameter parameter, IUnitConverter conv)
        {
            try
            {
                // Sorting always uses the converted value, dimension rules included; a failed
                // conversion sorts as 0.0.
                return (IComparable)conv.FromNative(parameter.Default, parameter.CurrentUnit, parameter.NativeUnit);
            }
            catch (Exception)
            {
                return (IComparable)0.0;
            }
        }
    }
}
