/*
 * Shows a state variable's default handling as translated text built from an @TR_MODELSETUP_PHASE_
 * key. Gas-phase variables, with Phase "G", take the table's GasPhase when it is not "default",
 * and all others use the owner's Handling. Highlighting marks exactly the rows where that
 * gas-phase override applies.
 */
using System;
using System.Windows;
using Sumo.Support.Conversion;
using Sumo.GUI.Basic.TableViews.Interfaces;

namespace Sumo.GUI.Basic.TableViews.StateVariableDescriptors
{
    class DefaultHandlingDescriptor : DescriptorBase<StateVariableRow>
    {
        public static readonly DefaultHandlingDescriptor Instance = new DefaultHandlingDescriptor();

        public override string Title
        {
            get
            {
                return "@TR_TABLEVIEW_HEADER_DEFAULT";
            }
        }

        public override bool Highlighted(StateVariableRow parameter)
        {
            return (parameter.Table.GasPhase != "default") && (parameter.Owner.Phase == "G");
        }

        public override string GetStringValue(StateVariableRow parameter, IFormatter format, IUnitConverter conv)
        {
            if (parameter.Table.GasPhase != "default" && parameter.Owner.Phase == "G")
            {
                // Uppercasing builds the key, so a GasPhase of "set" gives
                // @TR_MODELSETUP_PHASE_SET.
                return LanguageSupport.Instance().Translate("@TR_MODELSETUP_PHASE_" + parameter.Table.GasPhase.ToUpperInvariant());
            }
            else
            {
                return LanguageSupport.Instance().Translate("@TR_MODELSETUP_PHASE_" + parameter.Owner.Handling.ToUpperInvariant());
            }
        }
    }
}
