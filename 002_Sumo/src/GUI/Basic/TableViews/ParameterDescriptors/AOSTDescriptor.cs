/*
 * Singleton descriptor for the editable checkbox column that toggles a parameter's AOST flag.
 * Reading gives the flag as Boolean text, and writing converts text back with
 * SumoConverter.ToBool. Highlighting and errors are not about the flag: they mark rows whose value
 * differs from the default and rows the parameter reports as erroneous.
 */
using System.Text;
using Sumo.Support.Conversion;
using Sumo.GUI.Basic.TableViews.Interfaces;
namespace Sumo.GUI.Basic.TableViews.ParameterDescriptors
{
    class AOSTDescriptor : DescriptorBase<ITableViewParameter>
    {
        private static StringBuilder _sb = new StringBuilder();

        public static readonly AOSTDescriptor Instance = new AOSTDescriptor();

        private AOSTDescriptor()
        {
            ColumnWidth = 60;
        }

        public override string Title
        {
            get
            {
                return "@TR_TABLEVIEW_HEADER_AOST";
            }
        }

        public override bool Editable
        {
            get
            {
                return true;
            }
        }

        public override bool Formatable
        {
            get
            {
                return false;
            }
        }

        public override bool CustomSort
        {
            get
            {
                return false;
            }
        }

        public override ColumnType ColumnType
        {
            get
            {
                return ColumnType.CheckBox;
            }
        }

        public override string GetStringValue(ITableViewParameter parameter, IFormatter format, IUnitConverter conv)
        {
            return parameter.AOST.ToString();
        }

        public override SetEvent SetStringValue(ITableViewParameter parameter, IFormatter format, IUnitConverter conv, string value)
        {
            var b = SumoConverter.ToBool(value);
            // Failed here only means nothing changed: writing the flag's current value leaves the
            // parameter untouched.
            if (b != parameter.AOST)
            {
                parameter.AOST = b;
                return SetEvent.Succeed;
            }
            else
            {
                return SetEvent.Failed;
            }
        }

        public override bool Highlighted(ITableViewParameter parameter)
        {
            // Arrays highlight when any element differs from Default; a NaN element also counts,
            // since NaN compares unequal to everything.
            if (parameter.IsArray)
            {
                foreach (var val in parameter.ArrayValues)
                {
                    if (val != parameter.Default)
                    {
                        return true;
                    }
                }

                return false;
            }
            else
            {
                // For scalars a NaN value likewise highlights, whatever the default.
                return parameter.Default != parameter.Value;
            }
        }
        public override bool Errorous(ITableViewParameter parameter)
        {
            return parameter.Errorous;
        }

        /// <summary>
        /// Only array parameters offer expansion in this column.
        /// </summary>
        public override bool Extendable(ITableViewParameter parameter)
        {
            return parameter.IsArray;
        }
    }
}
