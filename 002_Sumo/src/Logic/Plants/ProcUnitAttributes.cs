using System;
using System.Collections.Generic;

namespace Sumo.Logic.Plants
{
    /// <summary>
    /// The attributes required for setting up a proc unit in ProcUnit class.
    /// </summary>
    class ProcUnitAttributes
    {
        /// <summary>
        /// Attributes with their overridden values ( i.e. ' symbol with (attr value ) ')
        /// </summary>
        public Dictionary<string, Attribute<string>> CustomSVHandling { get; private set; }

        /// <summary>
        /// Valid PU level attributes ( i.e. from legend list)
        /// </summary>
        public Dictionary<string, Attribute<bool>> PULevelAttributes { get; private set; }

        /// <summary>
        /// Attribute groupings
        /// </summary>
        public Dictionary<string, AttributeGroup> AttributeGroups { get; private set; }

        /// <summary>
        /// contructor
        /// </summary>
        public ProcUnitAttributes()
        {
            // The setters are private and every dictionary is created here, so the dictionaries
            // are never null after construction.
            CustomSVHandling = new Dictionary<string, Attribute<string>>();
            PULevelAttributes = new Dictionary<string, Attribute<bool>>();
            AttributeGroups = new Dictionary<string, AttributeGroup>();
        }

        /// <summary>
        /// Creates a clone / deep copy
        /// </summary>
        /// <returns></returns>
        public ProcUnitAttributes Clone()
        {
            // A freshly constructed instance has empty dictionaries, so CloneTo cannot meet a
            // duplicate key.
            var pa = new ProcUnitAttributes();
            CloneTo(pa);
            return pa;
        }

        /// <summary>
        /// Used to check if an attribute is present in DB  
        /// </summary>
        /// <param name="key">Attribute name (symbol, type, etc.)</param>
        /// <returns>Status</returns>
        public AttributePresent IsAttributePresent(string key)
        {
            // A PU-level attribute is reported ahead of any group that holds the same key.
            if (PULevelAttributes.ContainsKey(key))
                return AttributePresent.AsAttribute;

            // When more than one group holds the key, the first one found in dictionary
            // enumeration order decides the result.
            foreach (var ag in AttributeGroups.Values)
                if (ag.Values.ContainsKey(key))
                    return ag.Rule_GUIGroup ? AttributePresent.InGUIGroup : AttributePresent.InAttributeGroup;

            return AttributePresent.NotPresent;
        }


        /// <summary>
        /// creates a copy of attributes
        /// </summary>
        /// <param name="pa">Copy destination</param>
        public void CloneTo(ProcUnitAttributes pa)
        {
            // Add throws ArgumentException if the destination already holds a key copied here. The
            // destination should start empty, as the one made in Clone does. Entries already in
            // the destination that are not being copied are kept.
            foreach (var kvp in CustomSVHandling)
                pa.CustomSVHandling.Add(kvp.Key, kvp.Value.Clone());

            foreach (var kvp in PULevelAttributes)
                pa.PULevelAttributes.Add(kvp.Key, kvp.Value.Clone());

            foreach (var kvp in AttributeGroups)
                pa.AttributeGroups.Add(kvp.Key, kvp.Value.Clone());
        }

        /// <summary>
        /// Adds copies of the attributes of pa that this one does not hold yet, so the attributes
        /// already here take precedence.
        /// </summary>
        /// <param name="pa">Attributes to add</param>
        /// <returns>This instance</returns>
        public ProcUnitAttributes Merge(ProcUnitAttributes pa)
        {
            foreach (var kvp in pa.CustomSVHandling)
                if (!CustomSVHandling.ContainsKey(kvp.Key))
                    CustomSVHandling.Add(kvp.Key, kvp.Value.Clone());

            foreach (var kvp in pa.PULevelAttributes)
                if (!PULevelAttributes.ContainsKey(kvp.Key))
                    PULevelAttributes.Add(kvp.Key, kvp.Value.Clone());

            foreach (var kvp in pa.AttributeGroups)
                if (!AttributeGroups.ContainsKey(kvp.Key))
                    AttributeGroups.Add(kvp.Key, kvp.Value.Clone());

            return this;
        }
    }

    /// <summary>
    /// Attribute Group 
    /// </summary>
    class AttributeGroup
    {
        /// <summary>
        /// Name ( i.e. 'PERTURBATIONLOSS' )
        /// </summary>
        public string Name { get; set; }


        /// <summary>
        /// true -> an attribute in a GUI Group ( shows as a pick list )
        /// </summary>
        public bool Rule_GUIGroup { get; set; }

        /// <summary>
        /// Attribute list ( i.e.. PERTGROUP1=Type1 )
        /// </summary>
        public Dictionary<string, AttributeGroupEntry> Values { get; private set; }

        /// <summary>
        /// selected value in the GUI group if any.
        /// </summary>
        public AttributeGroupEntry Selected { get; set; }

        /// <summary>
        ///  constructor
        /// </summary>
        /// <param name="name">Name of group</param>
        public AttributeGroup(string name)
        {
            Name = name;
            Values = new Dictionary<string, AttributeGroupEntry>();
        }

        /// <summary>
        /// creates a deep copy
        /// </summary>
        /// <returns>deep copy of this object</returns>
        public AttributeGroup Clone()
        {
            var ag = new AttributeGroup(Name) { Rule_GUIGroup = Rule_GUIGroup };
            // The indexer is used rather than Add. The source is itself a dictionary, so its keys
            // are already unique.
            foreach (var kvp in Values)
                ag.Values[kvp.Key] = kvp.Value.Clone();
            // The copy's Selected points at the entry with the same Symbol in the copy's own
            // Values, not at the source's entry, so a selection change in one copy does not reach
            // the other. A Selected whose Symbol is not a key in Values makes this throw
            // KeyNotFoundException.
            ag.Selected = Selected == null ? null : ag.Values[Selected.Symbol];
            return ag;
        }
    }

    /// <summary>
    /// One entry of an attribute group
    /// </summary>
    class AttributeGroupEntry
    {
        /// <summary>
        /// Attribute name
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        ///  Attribute value string
        /// </summary>
        public string Name { get; set; }


        /// <summary>
        /// priority ( used to figure out which one to use in case both LANGUAGE and TYPE imply same type)
        /// </summary>
        public int Priority { get; set; }


        /// <summary>
        /// True - used by Custom Symbols
        /// </summary>
        public bool Used { get; set; }


        /// <summary>
        /// The constraints
        /// </summary>
        public string Rule { get; set; }


        /// <summary>
        ///  Language Prefix used in MU tables for LANGUAGE based attribute groups.
        /// </summary>
        public string MULanguagePrefix { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="symbol">symbol name</param>
        /// <param name="name">value</param>
        /// <param name="rule">rule expression</param>
        /// <param name="langprefix"> language prefix</param>
        public AttributeGroupEntry(string symbol, string name, string rule, string langprefix)
        {
            Symbol = symbol;
            Name = name;
            Rule = rule;
            MULanguagePrefix = langprefix;

            // The search is case-sensitive, so "priority(" is not found. With no "Priority(" in
            // the rule, Priority keeps its default of 0, the same as "normal". A null rule throws
            // here.
            var pos = rule.IndexOf("Priority(");
            if (pos >= 0)
            {
                // Skips the 9 characters of "Priority(", so the text left starts right after the
                // opening parenthesis.
                rule = rule.Substring(pos + 9);
                pos = rule.IndexOf(')');
                if (pos >= 0)
                {
                    // Takes the text up to the first ')' and trims it. For example, "X Priority(
                    // High ) Y" gives "High", and the priority becomes 100. Without a closing ')',
                    // Priority stays 0.
                    rule = rule.Substring(0, pos).Trim();
                    // Names are matched without regard to case. The order is fallback (-1000) <
                    // low (-100) < normal (0) < high (100).
                    switch (rule.ToLowerInvariant())
                    {
                        case "normal":
                            Priority = 0;
                            break;
                        case "high":
                            Priority = 100;
                            break;
                        case "low":
                            Priority = -100;
                            break;
                        case "fallback":
                            Priority = -1000;
                            break;
                        default:
                            // Any other text is read as a number, so "Priority(250)" gives 250.
                            // This can place an entry between or beyond the named levels.
                            Priority = Sumo.Support.Conversion.SumoConverter.ToInt(rule, 0);
                            break;
                    }
                }
            }
            Used = true;
        }

        /// <summary>
        /// Clone the object
        /// </summary>
        /// <returns> a copy of this object </returns>
        public AttributeGroupEntry Clone()
        {
            // Rebuilding through the constructor parses the priority again from Rule, so a copy's
            // Priority always follows its Rule text.
            return new AttributeGroupEntry(Symbol, Name, Rule, MULanguagePrefix) { Used = Used };
        }

        /// <summary>
        /// returns the attribute name as string
        /// </summary>
        /// <returns> name string </returns>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Attribute with value and rules
    /// </summary>
    /// <typeparam name="T">type of the attribute (i.e. string, int, etc.)</typeparam>
    class Attribute<T>
    {
        /// <summary>
        /// Value of the attribute
        /// </summary>
        public T Value { get; set; }


        /// <summary>
        /// true - can't be changed
        /// </summary>
        public bool Rule_Constant { get; set; }

        /// <summary>
        /// false - local control
        /// </summary>
        public bool Rule_Inherit { get; set; }

        /// <summary>
        /// True ? must be present in the definition
        /// </summary>
        public bool Rule_Required { get; set; }

        /// <summary>
        /// True - does not have to be in the definition
        /// </summary>
        public bool Rule_IfExists { get; set; }

        /// <summary>
        /// The name of the attribute (symbol, type ) for example
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        ///  The name shown for GUI
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Constructor -- must have a no param constructor for type matching using reflection
        /// </summary>
        public Attribute()
        {
            // Rule_Required and Rule_IfExists are left at false.
            Rule_Constant = false;
            Rule_Inherit = false;
        }

        /// <summary>
        /// Constructor2
        /// </summary>
        /// <param name="symbol">Attribute name for GUI</param>
        /// <param name="name">Attribute name to parse from the symbol</param>
        /// <param name="value">default</param>
        public Attribute(string symbol, string name, T value)
        {
            Rule_Constant = false;
            Rule_Inherit = false;
            Value = value;
            Name = name;
            Symbol = symbol;
        }

        /// <summary>
        /// clone ( make a deep copy )
        /// </summary>
        /// <returns>cloned attribute</returns>
        public Attribute<T> Clone()
        {
            // Value is assigned directly. For a reference type T, the copy and the source share
            // the same Value object.
            return new Attribute<T>
            {
                Rule_Constant = Rule_Constant,
                Rule_Inherit = Rule_Inherit,
                Rule_Required = Rule_Required,
                Rule_IfExists = Rule_IfExists,
                Name = Name,
                Symbol = Symbol,
                Value = Value
            };
        }
    }
}
