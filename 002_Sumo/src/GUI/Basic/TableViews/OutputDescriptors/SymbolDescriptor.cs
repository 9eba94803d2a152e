/*
 * Singleton descriptor for the name column of output tables, whose header key follows the
 * symbol-or-name setting.
 */
using System.Windows;
using Sumo.Support.DataManipulation;
using Sumo.Support.Conversion;
using Sumo.Logic.Projects;
using Sumo.GUI.Basic.TableViews.Interfaces;
using Sumo.Logic.Plants;
using Sumo.Logic.Models;

namespace Sumo.GUI.Basic.TableViews.OutputDescriptors
{
    class SymbolDescriptor : DescriptorBase<OutputRow>
    {
        public static SymbolDescriptor Instance = new SymbolDescriptor();

        private SymbolDescriptor()
        {

        }

        public override string Title
        {
            get
            {
                // Read on every access, so the header follows the current setting.
                switch (SumoSettings.GUISettings.VariableIdentifier)
                {
                    case SumoSettings.VarIdentifier_e.Symbol:
                        // These keys have a leading "@", like the other descriptors' titles.
                        return "@TR_TABLEVIEW_HEADER_SYMBOL";
                    default:
                        return "@TR_TABLEVIEW_HEADER_NAME";
                }
            }
        }

        /// <summary>
        /// Prefers the row's own FormattedName, then the variable's, and shows N/A when the row has
        /// neither, as rows built without a variable do. The displayed text therefore does not
        /// change with the setting that switches the header.
        /// </summary>
        public override string GetStringValue(OutputRow parameter, IFormatter format, IUnitConverter conv)
        {
            if (!string.IsNullOrEmpty(parameter.FormattedName)) return parameter.FormattedName;
            if (parameter.Variable != null) return parameter.Variable.FormattedName;
            return "N/A";
        }

        public override int AutoSizeColumnMinWidth
        {
            get
            {
                return 20;
            }
        }
    }
}
