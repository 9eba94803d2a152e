/*
 * Name column for state-variable rows. It always shows the owner's name with the symbol as
 * tooltip, ignoring the identifier setting that the parameter name column follows, and its rows
 * never offer expansion.
 */
using System;
using Sumo.Support.Conversion;
using Sumo.GUI.Basic.TableViews.Interfaces;

namespace Sumo.GUI.Basic.TableViews.StateVariableDescriptors
{
    class NameDescriptor : DescriptorBase<StateVariableRow>
    {
        public static readonly NameDescriptor Instance = new NameDescriptor();

        private NameDescriptor()
        {
            ColumnWidth = 150;
        }

        public override string Title
        {
            get
            {
                return "@TR_TABLEVIEW_HEADER_NAME";
            }
        }

        public override string GetStringValue(StateVariableRow parameter, IFormatter format, IUnitConverter conv)
        {
            return parameter.Owner.Name;
        }

        public override string GetToolTip(StateVariableRow parameter)
        {
            return parameter.Owner.Symbol;
        }

        /// <summary>
        /// The auto-size floor equals the initial width of 150.
        /// </summary>
        public override int AutoSizeColumnMinWidth
        {
            get
            {
                return 150;
            }
        }

        public override Boolean Extendable(StateVariableRow parameter)
        {
            return false;
        }
    }
}
