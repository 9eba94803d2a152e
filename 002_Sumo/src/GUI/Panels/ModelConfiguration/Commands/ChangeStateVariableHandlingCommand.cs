/*
 * Undoable command that changes how a state variable is handled, either globally or for one
 * process unit. Without a unit it sets the variable's ChosenHandling. With a unit it edits the
 * unit's CustomSVHandling map, keyed by the variable's SumoSymbol, where the string "default"
 * means no entry and the unit follows the global choice. Execute and redo carry the same logic,
 * and undo writes back the value captured in the constructor the same way.
 */
using System;
using System.Collections.Generic;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Panels.ModelConfiguration.Commands
{
    class ChangeStateVariableHandlingCommand : Logic.Projects.PlantModifyingCommand
    {
        private string _oldvalue;
        private string _newvalue;
        private Logic.Models.StateVariable _variable;
        private Logic.Plants.ProcUnit _localunit;

        /// <summary>
        /// pu is optional; passing null selects the global path in every method.
        /// </summary>
        public ChangeStateVariableHandlingCommand(Logic.Projects.V1.BasicProject project, Logic.Models.StateVariable variable, string newvalue, Logic.Plants.ProcUnit pu = null)
            : base(project)
        {
            _variable = variable;
            _localunit = pu;
            if (_localunit == null)
            {
                _oldvalue = _variable.ChosenHandling;
            }            
            else
            {
                if (_localunit.Attributes.CustomSVHandling.ContainsKey(_variable.SumoSymbol))
                {
                    _oldvalue = _localunit.Attributes.CustomSVHandling[_variable.SumoSymbol].Value;
                }
                else
                {
                    // A unit without an entry is recorded as "default", so undo removes any entry
                    // the command added instead of storing the literal text.
                    _oldvalue = "default";
                }
            }
            _newvalue = newvalue;
        }

        protected override void doExecute()
        {
            if (_localunit == null)
            {
                _variable.ChosenHandling = _newvalue;
            }
            else
            {
                // Choosing "default" deletes the unit's entry rather than storing it; nothing
                // happens if there is no entry.
                if (_newvalue == "default")
                {
                    if (_localunit.Attributes.CustomSVHandling.ContainsKey(_variable.SumoSymbol))
                    {
                        _localunit.Attributes.CustomSVHandling.Remove(_variable.SumoSymbol);
                    }
                }
                else
                {
                    // An existing attribute is updated in place; otherwise a new Attribute is
                    // created from the variable's symbol, its name and the chosen value.
                    if (_localunit.Attributes.CustomSVHandling.ContainsKey(_variable.SumoSymbol))
                    {
                        _localunit.Attributes.CustomSVHandling[_variable.SumoSymbol].Value = _newvalue;
                    }
                    else
                    {
                        Logic.Plants.Attribute<string> attr = new Logic.Plants.Attribute<string>(_variable.SumoSymbol, _variable.Name, _newvalue);
                        _localunit.Attributes.CustomSVHandling[_variable.SumoSymbol] = attr;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same steps as doExecute; the two must stay in step for redo to reproduce the
        /// original change.
        /// </summary>
        protected override void doRedo()
        {
            if (_localunit == null)
            {
                _variable.ChosenHandling = _newvalue;                
            }
            else
            {
                if (_newvalue == "default")
                {
                    if (_localunit.Attributes.CustomSVHandling.ContainsKey(_variable.SumoSymbol))
                    {
                        _localunit.Attributes.CustomSVHandling.Remove(_variable.SumoSymbol);
                    }
                }
                else
                {
                    if (_localunit.Attributes.CustomSVHandling.ContainsKey(_variable.SumoSymbol))
                    {
                        _localunit.Attributes.CustomSVHandling[_variable.SumoSymbol].Value = _newvalue;
                    }
                    else
                    {
                        _localunit.Attributes.CustomSVHandling[_variable.SumoSymbol] = new Logic.Plants.Attribute<string>(_variable.SumoSymbol, _variable.Name, _newvalue);
                    }
                }
            }
        }

        protected override void doUndo()
        {
            if (_localunit == null)
            {
                _variable.ChosenHandling = _oldvalue;                
            }
            else
            {
                // Restoring "default" removes the unit's entry, returning the unit to the global
                // handling.
                if (_oldvalue == "default")
                {
                    _localunit.Attributes.CustomSVHandling.Remove(_variable.SumoSymbol);
                }
                else
                {
                    if (_localunit.Attributes.CustomSVHandling.ContainsKey(_variable.SumoSymbol))
                    {
                        _localunit.Attributes.CustomSVHandling[_variable.SumoSymbol].Value = _oldvalue;
                    }
                    else
                    {
                        _localunit.Attributes.CustomSVHandling[_variable.SumoSymbol] = new Logic.Plants.Attribute<string>(_variable.SumoSymbol, _variable.Name, _oldvalue);
                    }
                }
            }
        }

        public override string Message()
        {
            // The translation key is chosen by the upper-cased new value, for example "default"
            // gives a key ending in _DEFAULT, and the variable name is passed as an argument.
            return LanguageSupport.Instance().Translate("@TR_MODELSETUP_UNDO_SVPHASE_" + _newvalue.ToUpperInvariant(), _variable.Name);
        }
    }
}
