/*
 * Combo-box column for choosing how a state variable is handled, used both for table-wide rows and
 * for rows flagged LocalToPU. Entries are translated names of the handling keywords, and
 * SetStringValue maps the picked text back to a keyword stored in the row's ChosenHandling. Local
 * rows use an empty entry in place of "default" and show blank until a handling is chosen.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sumo.Support.Conversion;
using Sumo.GUI.Basic.TableViews.Interfaces;

namespace Sumo.GUI.Basic.TableViews.StateVariableDescriptors
{
    class HandlingDescriptor : DescriptorBase<StateVariableRow>
    {
        public static readonly HandlingDescriptor Instance = new HandlingDescriptor();

        /// <summary>
        /// Index 0 is the "default" keyword, handled separately from the other entries in the combo
        /// box and when setting a value.
        /// </summary>
        private static string[] _phases = new[] { "default", "integrated", "set", "algebraic", "balancing" };

        public override string Title
        {
            get
            {
                return "@TR_TABLEVIEW_HEADER_VALUE";
            }
        }

        public override ColumnType ColumnType
        {
            get
            {
                return ColumnType.ComboBox;
            }
        }

        public override string GetStringValue(StateVariableRow parameter, IFormatter format, IUnitConverter conv)
        {
            var currentHandling = parameter.Owner.CurrentHandling(parameter.Table).ToUpperInvariant();

            // Local rows show their own choice, or blank when there is none, instead of the
            // owner's current handling.
            if (parameter.LocalToPU)
            {
                if (string.IsNullOrEmpty(parameter.ChosenHandling))
                {
                    return "";
                }
                currentHandling = parameter.ChosenHandling.ToUpperInvariant();
            }
            
            return LanguageSupport.Instance().Translate("@TR_MODELSETUP_PHASE_" + currentHandling);
        }

        public override List<string> GetComboBox(StateVariableRow parameter, IUnitConverter conv)
        {
            List<string> lst = new List<string>();
            if (parameter.LocalToPU)
            {
                lst.Add("");
            }
            else
            {
                lst.Add(LanguageSupport.Instance().Translate("@TR_MODELSETUP_PHASE_" + _phases[0].ToUpperInvariant()));
            }
            for (int i = 1; i < _phases.Length; i++)
            {
                lst.Add(LanguageSupport.Instance().Translate("@TR_MODELSETUP_PHASE_" + _phases[i].ToUpperInvariant()));
            }
            return lst;
        }

        public override SetEvent SetStringValue(StateVariableRow parameter, IFormatter format, IUnitConverter conv, string value)
        {
            if (parameter.NonModifiable)
            {
                return SetEvent.Failed;
            }

            // Matches the chosen text against the translated names from index 1 on, so picking the
            // translated text for set stores "set".
            for (int i = 0+1; i < _phases.Length; i++)
            {
                if (LanguageSupport.Instance().Translate("@TR_MODELSETUP_PHASE_" + _phases[i].ToUpperInvariant()) == value)
                {
                    parameter.ChosenHandling = _phases[i];
                    return SetEvent.ValueChanged;
                }
            }

            // Unmatched text, including the blank entry, is rejected on local rows; on other rows
            // it resets the choice to "default".
            if (parameter.LocalToPU)
            {
                return SetEvent.Failed;
            }

            parameter.ChosenHandling = _phases[0];
            return SetEvent.ValueChanged;
        }

        public override bool Highlighted(StateVariableRow parameter)
        {
            if (parameter.NonModifiable)
            {
                return false;
            }

            // Local rows always highlight unless they are non-modifiable.
            if (parameter.LocalToPU)
            {
                return true;
            }

            // Reads the owner's ChosenHandling, not this row's. For a gas variable in a table
            // whose GasPhase is "set", an owner choice of "set" is not highlighted, while
            // "integrated" is.
            return parameter.Owner.ChosenHandling != "default" && parameter.Owner.ChosenHandling != GetDefaultHandling(parameter);
        }

        /// <summary>
        /// Applies the same rule DefaultHandlingDescriptor uses for its displayed value.
        /// </summary>
        private string GetDefaultHandling(StateVariableRow parameter)
        {
            if (parameter.Table.GasPhase != "default" && parameter.Owner.Phase == "G")
            {
                return parameter.Table.GasPhase;
            }
            else
            {
                return parameter.Owner.Handling;
            }
        }

    }
}
