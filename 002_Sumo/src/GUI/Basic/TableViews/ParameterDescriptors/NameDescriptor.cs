/*
 * Singleton descriptor for the name column of parameter tables. The identifier setting decides
 * which of symbol and name is shown in the cell and header, and the tooltip then shows the other,
 * so both stay reachable.
 */
using System;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.GUI.Basic.TableViews.Interfaces;

namespace Sumo.GUI.Basic.TableViews.ParameterDescriptors
{
    class NameDescriptor : DescriptorBase<ITableViewParameter>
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
                // Evaluated on every access, so the header follows setting changes without
                // rebuilding the descriptor.
                switch (SumoSettings.GUISettings.VariableIdentifier)
                {
                    case SumoSettings.VarIdentifier_e.Symbol:
                        return "@TR_TABLEVIEW_HEADER_SYMBOL";
                    default:
                        return "@TR_TABLEVIEW_HEADER_NAME";
                }
            }
        }

        public override string GetStringValue(ITableViewParameter parameter, IFormatter format, IUnitConverter conv)
        {
            switch (SumoSettings.GUISettings.VariableIdentifier)
            {
                case SumoSettings.VarIdentifier_e.Symbol:
                    return parameter.Symbol;
                default:
                    return parameter.Name;
            }
        }

        /// <summary>
        /// Mirror of GetStringValue: with Symbol chosen the tooltip gives the name, otherwise the
        /// symbol.
        /// </summary>
        public override string GetToolTip(ITableViewParameter parameter)
        {
            switch (SumoSettings.GUISettings.VariableIdentifier)
            {
                case SumoSettings.VarIdentifier_e.Symbol:
                    return parameter.Name;
                default:
                    return parameter.Symbol;
            }
        }

        /// <summary>
        /// A floor for auto-sizing, below the initial width of 150.
        /// </summary>
        public override int AutoSizeColumnMinWidth
        {
            get
            {
                return 100;
            }
        }

        /// <summary>
        /// Name cells never offer expansion, even for arrays.
        /// </summary>
        public override Boolean Extendable(ITableViewParameter parameter)
        {
            return false;
        }
    }
}
