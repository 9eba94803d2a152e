/*
 * Indexes Parameter objects under several names, groups them into named ParameterTables, and loads
 * and saves their values as XML. Add files each parameter by Key. When the parameter is active,
 * Add also files it by Symbol, by SumoSymbol and by the underscore-translated form of each.
 * UpdateParametersFromXMLNode writes values from an XML node into the parameters matched by Symbol
 * or SumoSymbol. ObjectXml writes the non-default values back keyed by SumoSymbol, so its output
 * is read back with useSumoSymbol set to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.Interfaces;
using System.Xml;
using Sumo.Support.Conversion;

namespace Sumo.Support.DataManipulation
{
    internal class ParameterCollection
    {
        public string Name { get; set; }

        public string LanguagePrefix { get; set; }

        public List<ParameterTable> Tables { get; private set; }

        /// <summary>
        /// Each dictionary maps one kind of name to its Parameter. A later Add under the same name
        /// replaces the earlier entry.
        /// </summary>
        public Dictionary<string, Parameter> ParameterBySymbol { get; private set; }
        public Dictionary<string, ParameterTable> ParameterTables { get; private set; }
        public Dictionary<string, Parameter> ParameterBySumoSymbol { get; private set; }
        public Dictionary<string, Parameter> ParameterByKey { get; private set; }
        public Dictionary<string, Parameter> ParameterByCppSymbol { get; private set; }
        public Dictionary<string, Parameter> ParameterByCppSumoSymbol { get; private set; }

        public void Add(Parameter p, bool active = true)
        {
            // An inactive parameter can be reached only by Key. It is neither loaded from XML nor
            // written to it, because both XML methods use only the symbol dictionaries.
            ParameterByKey[p.Key] = p;

            if (active)
            {
                ParameterBySymbol[p.Symbol] = p;
                ParameterBySumoSymbol[p.SumoSymbol] = p;
                ParameterByCppSymbol[HumanToAsciiConversion.Translate(p.Symbol, "_")] = p;
                ParameterByCppSumoSymbol[HumanToAsciiConversion.Translate(p.SumoSymbol, "_")] = p;

                // If the table already holds this Symbol, whether for this parameter or another
                // one, the parameter is not added to Rows again.
                if (p.Table != null && !p.Table.Table.ContainsKey(p.Symbol))
                {
                    p.Table.Rows.Add(p);
                    p.Table.Table.Add(p.Symbol, p);
                }
            }
        }

        public ParameterTable GetParameterTable(String name, bool createIfNeeded=true)
        {
            // By default a table is created on first request and added to both the Tables list and
            // the name index. With createIfNeeded false, an unknown name returns null.
            if (ParameterTables.ContainsKey(name))
                return ParameterTables[name];
            if (createIfNeeded)
            {
                ParameterTable pt = new ParameterTable(this);
                pt.Name = name;
                Tables.Add(pt);
                ParameterTables.Add(name, pt);
                return pt;
            }
            return null;
        }

        public ParameterCollection(string name, string languagePrefix)
        {
            Tables = new List<ParameterTable>();
            ParameterBySymbol = new Dictionary<string, Parameter>();
            ParameterTables = new Dictionary<string, ParameterTable>();
            ParameterBySumoSymbol = new Dictionary<string, Parameter>();
            ParameterByKey = new Dictionary<string, Parameter>();
            ParameterByCppSumoSymbol = new Dictionary<string, Parameter>();
            ParameterByCppSymbol = new Dictionary<string, Parameter>();
            Name = name;
            LanguagePrefix = languagePrefix;
        }

        public void UpdateParametersFromXMLNode(XmlNode node, BasicProjectErrorManager errors, string blamename, bool useSumoSymbol)
        {
            Dictionary<string, Parameter> PBKS = useSumoSymbol ? ParameterBySumoSymbol : ParameterBySymbol;

            foreach (XmlNode child in node.ChildNodes)
                if (child.Name == "parameter")
                {
                    String key = child.ReadParamString("key", "");
                    String value = child.ReadParamString("value", "");
                    String comment = child.ReadParamString("comment", null);
                    // A parameter element whose value is empty or missing is read as a group, and
                    // each of its child elements carries its own key and value. The comment
                    // attribute is used only in the single-value form.
                    if (String.IsNullOrEmpty(value))
                    {
                        foreach (XmlNode subchild in child.ChildNodes)
                        {
                            String subkey = subchild.ReadParamString("key", "");
                            String subvalue = subchild.ReadParamString("value", "");
                            // An unknown key is reported as a warning and skipped, so loading
                            // continues past it.
                            if (!PBKS.ContainsKey(subkey))
                                errors.AddError(BasicErrorTypes.Warning,
                                    LanguageSupport.Instance().Translate("@PROJECTISSUE_PARAMETER_SUMOSYMBOLMISSING", subkey, blamename, subvalue),
                                    LanguageSupport.Instance().Translate("@PROJECTISSUE_PARAMETER_SUMOSYMBOLMISSING_SUGGESTION"), 5);
                            else
                                PBKS[subkey].Value = subvalue;
                        }
                    }
                    else
                    {
                        if (!PBKS.ContainsKey(key))
                            errors.AddError(BasicErrorTypes.Warning,
                                LanguageSupport.Instance().Translate("@PROJECTISSUE_PARAMETER_SUMOSYMBOLMISSING", key, blamename, value),
                                LanguageSupport.Instance().Translate("@PROJECTISSUE_PARAMETER_SUMOSYMBOLMISSING_SUGGESTION"), 5);
                        else
                        {
                            PBKS[key].Value = value;
                            if (comment != null) PBKS[key].Comment = comment;
                        }
                    }
                }
            // Once all values are set, every parameter in the SumoSymbol index rebuilds its array
            // values, even if the XML named none of them.
            foreach (KeyValuePair<string, Parameter> kv in ParameterBySumoSymbol)
                kv.Value.CreateArrayValues(true);
        }

        public void ObjectXml(IStringBuilder sbuilder, string tab)
        {
            sbuilder.Append(tab);
            sbuilder.StartXmlTag("parameterset");
            sbuilder.AddXmlParam("name", Name);
            sbuilder.Append(">\n");
            // Only enabled parameters whose value differs from the default are written, so a
            // parameter left at its default does not appear in the output.
            foreach (KeyValuePair<string, Parameter> kvp in ParameterBySumoSymbol)
                if (!kvp.Value.Disabled && !kvp.Value.IsDefault())
                {
                    sbuilder.Append(tab + "  ");
                    sbuilder.StartXmlTag("parameter");
                    sbuilder.AddXmlParam("key", kvp.Key);
                    sbuilder.AddXmlParam("value", kvp.Value.Value);
                    if (kvp.Value.Comment != kvp.Value.DefaultComment)
                        sbuilder.AddXmlParam("comment", kvp.Value.Comment);
                    sbuilder.Append("/>\n");
                }
            sbuilder.Append(tab);
            sbuilder.CloseXmlTag("parameterset");
        }
    }
}
