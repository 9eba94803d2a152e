/*
 * Holds one user-adjustable numeric parameter of a general equation, with flags for whether it can
 * be switched on and whether it is on, and writes and reads those three values as an eqparam XML
 * element. Each setter raises its change event only when the new value differs from the stored
 * one, so listeners such as the scheme handlers that push values to the engine are not called for
 * assignments that change nothing. Parent is set from outside, and the event handlers use it to
 * reach the equation.
 */
using Sumo.Support.Undomanager;
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Sumo.Support.DataManipulation;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Basic.EquationDefinitions.Generalized
{
    class EqParameter
    {
        private double _value;
        private bool _checked;
        private bool _checkable;

        public GeneralEquation Parent { get; set; }

        public event EventHandler ValueChanged;
        public event EventHandler CheckableChanged;
        public event EventHandler CheckedChanged;

        public string TranslatedText
        {
            // RawText is passed both as the entry to look up and as the fallback, with no format
            // arguments.
            get { return Support.Conversion.LanguageSupport.Instance().EntryWithFallback(RawText, RawText, new string[0]); }
        }

        public string RawText { get; set; }

        public double Value
        {
            get { return _value; }
            set
            {
                // Doubles are compared exactly, so any change, however small, raises ValueChanged,
                // while assigning the same value again raises nothing.
                if (value != _value)
                {
                    _value = value;
                    if (ValueChanged != null)
                    {
                        ValueChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (value != _checked)
                {
                    _checked = value;
                    if (CheckedChanged != null)
                    {
                        CheckedChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public bool Checkable
        {
            get { return _checkable; }
            set
            {
                if (value != _checkable)
                {
                    _checkable = value;
                    if (CheckableChanged != null)
                    {
                        CheckableChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one self-closing eqparam element after the given indentation; RawText and Parent
        /// are not saved.
        /// </summary>
        public void ObjectXml(IStringBuilder sbuilder, string tab)
        {
            sbuilder.Append(tab);
            ProjectXmlHelper.StartXmlTag(sbuilder, "eqparam");

            ProjectXmlHelper.AddXmlParam(sbuilder, "checkable", Checkable.ToString());
            ProjectXmlHelper.AddXmlParam(sbuilder, "checked", Checked.ToString());
            ProjectXmlHelper.AddXmlParam(sbuilder, "value", SumoConverter.ToString(Value));

            sbuilder.Append("/>\n");
        }

        /// <summary>
        /// Each attribute falls back to the current property value when it is missing. The values
        /// are assigned through the setters, so loading raises change events for values that
        /// differ. Checkable is read first, then Checked, then Value.
        /// </summary>
        public void FromXml(XmlNode node)
        {
            this.Checkable = ProjectXmlHelper.ReadParamBool(node, "checkable", this.Checkable);
            this.Checked = ProjectXmlHelper.ReadParamBool(node, "checked", this.Checked);
            this.Value = ProjectXmlHelper.ReadParamDouble(node, "value", this.Value);
        }
    }
}
