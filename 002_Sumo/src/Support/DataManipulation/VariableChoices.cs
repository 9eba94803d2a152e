/*
 * A named list of choices where one is selected, or a free custom text is used instead. Each
 * choice may have its own secondary list. SelectedIndex equal to Choices.Count stands for the
 * custom case. ObjectXml and FromXml save and restore the selection by the choices' CppSumoSymbol
 * values, not by position. FromXml matches only against choices already present, so Choices must
 * be filled before it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Sumo.Support.Conversion;

namespace Sumo.Support.DataManipulation
{
    internal class VariableChoices
    {
        public bool AllowCustom { get; set; }

        public string CustomChoice { get; set; }

        public List<VariableChoice> Choices { get; private set; }

        public Action<String> Action { get; set; }

        /// <summary>
        /// Values 0 to Choices.Count-1 select a choice; the value Choices.Count means CustomChoice
        /// is in use.
        /// </summary>
        public int SelectedIndex { get; set; }

        public string Name { get; set; }

        public string TranslatedName { get { return LanguageSupport.Instance().TranslateEntryWithDefault(Name, Name); } }

        public VariableChoices(string name, bool allowcustom, Action<string> action)
        {
            Name = name;
            AllowCustom = allowcustom;
            Action = action;
            Choices = new List<VariableChoice>();
        }

        public void ObjectXml(IStringBuilder sbuilder, string tab)
        {
            sbuilder.Append(tab);
            sbuilder.StartXmlTag("variablechoices");
            sbuilder.AddXmlParam("name", Name);
            sbuilder.AddXmlParam("custom", CustomChoice);
            // Any index at or past Choices.Count is saved as the "!!custom!!" marker. index2 holds
            // the selected secondary symbol when that choice has secondaries.
            if (SelectedIndex < Choices.Count)
            {
                sbuilder.AddXmlParam("index1", Choices[SelectedIndex].CppSumoSymbol);
                if (Choices[SelectedIndex].SecondaryChoices.Count > 0)
                    sbuilder.AddXmlParam("index2", Choices[SelectedIndex].SecondaryChoices[Choices[SelectedIndex].SecondaryIndex].CppSumoSymbol);
            }
            else
                sbuilder.AddXmlParam("index1", "!!custom!!");
            sbuilder.Append("/>\n");
        }
        public void FromXml(XmlNode node)
        {
            CustomChoice = node.ReadParamString("custom", "");
            string ix1 = node.ReadParamString("index1", "!!custom!!");
            string ix2 = node.ReadParamString("index2", "");
            if (ix1 == "!!custom!!")
            {
                // A missing index1 also defaults to the marker, so the custom case is chosen.
                SelectedIndex = Choices.Count;
                return;
            }
            bool success = false;
            for (int i = 0; i < Choices.Count; i++)
            {
                if (Choices[i].CppSumoSymbol == ix1)
                {
                    SelectedIndex = i;
                    success = true;
                    // Without index2 the loop keeps going, so if two choices share a symbol the
                    // last match wins. With index2, the first match decides.
                    if (!String.IsNullOrEmpty(ix2))
                    {
                        success = false;
                        for (int j = 0; j < Choices[i].SecondaryChoices.Count; j++)
                            if (Choices[i].SecondaryChoices[j].CppSumoSymbol == ix2)
                            {
                                success = true; Choices[i].SecondaryIndex = j; break;
                            }
                        break;
                    }
                }
            }
            // An unmatched symbol falls back to custom and is kept as the custom text. For
            // example, index1 "A" with an index2 "Z" that is not among A's secondaries selects
            // custom with CustomChoice "Z".
            if (!success)
            {
                SelectedIndex = Choices.Count;
                CustomChoice = String.IsNullOrEmpty(ix2) ? ix1 : ix2;
            }
        }
    }

    internal class VariableChoice
    {
        public string Name { get; set; }

        public string CppSumoSymbol { get; set; }

        public List<VariableChoice> SecondaryChoices { get; set; }

        public int SecondaryIndex { get; set; }

        public string TranslatedName { get { return LanguageSupport.Instance().TranslateEntryWithDefault(Name, Name); } }

        public VariableChoice(string cppSumoSymbol, string name)
        {
            Name = name;
            CppSumoSymbol = cppSumoSymbol;
            SecondaryChoices = new List<VariableChoice>();
        }

        public override string ToString()
        {
            return TranslatedName;
        }
    }
}
