/*
 * Reads a model XML file into an in-memory graph and reports ordering and declaration warnings for
 * its code. Load checks the top-level tags, then enters variables from system settings and
 * definitions into a name table and a namespace tree split on "__". Code blocks then become
 * sections, whose text is split into equations and nested brace sections. Each equation records
 * which declared variables it assigns and reads and links them with dependency objects; only after
 * every section is parsed does Check walk those links. All parsed state lives in the SumoXML
 * instance and is reset by each Load; fatal format errors clear most of it and throw
 * NotValidFileException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing.Design;

namespace SumoXMLDebugger
{
    class SumoBlock
    {
        public string Name;
        public SumoXML SumoXML;
        public List<SumoSection> Sections = new List<SumoSection>();
    }

    /// <summary>
    /// Links one assigned variable to one variable read in the same equation; Parse makes one of
    /// these for each left/right pair.
    /// </summary>
    class SumoDependency
    {
        public SumoVariable  DependsOn;
        public SumoVariable  Dependent;
        public SumoEquation  Equation;
    }

    class SumoEquation
    {
        /// <summary>
        /// Matches C-style identifiers; it is used both to find variable names in an equation and
        /// to name nested sections.
        /// </summary>
        public static Regex Identifier = new Regex("[a-zA-Z_][a-zA-Z0-9_]*");

        public string        Text;
        public SumoSection   Section;
        /// <summary>
        /// Index into the full line array of the top-level section text, so nested-section
        /// equations share one numbering with their enclosing sections.
        /// </summary>
        public int           LineInSection;
        public List<SumoVariable> LeftSide = new List<SumoVariable>();
        public List<SumoVariable> RightSide = new List<SumoVariable>();

        /// <summary>
        /// Searches every section of every block by plain name, so identifiers naming a section are
        /// not registered as undeclared variables.
        /// </summary>
        private bool IsSectionName(SumoXML sumoxml, string name)
        {
            foreach (SumoBlock block in sumoxml.Blocks)
                foreach (SumoSection section in block.Sections)
                    if (section.Name == name)
                        return true;
            return false;
        }

        /// <summary>
        /// Classifies identifiers by position relative to the first '='. Only a declared variable
        /// met before '=', with no other identifier ahead of it, becomes the left side; every later
        /// declared variable is a read. For "a = b + c", a is left and b, c are right; for "if (x)
        /// a = b", the unknown "if" closes the left side, so x, a and b are all right side. Lines
        /// without '=' record nothing and skip the bracket check.
        /// </summary>
        public void Parse()
        {
            int equalsign = Text.IndexOf('=');
            bool isleftside = true;
            if (equalsign < 0)
                return;
            SumoXML sumoxml = Section.Block.SumoXML;
            foreach (Match keyword in Identifier.Matches(Text))
            {
                // An unknown identifier with the "Sumo__" prefix is registered with type
                // "MISSING", so Check can report it wherever it is read.
                if (!sumoxml.Variables.ContainsKey(keyword.Value) && keyword.Value.StartsWith("Sumo__") && !IsSectionName(sumoxml, keyword.Value))
                    sumoxml.AddVariable(keyword.Value, "MISSING", "MISSING", "MISSING");
                if (sumoxml.Variables.ContainsKey(keyword.Value))
                {
                    // The identifier goes to the right side when it starts after '=' or when the
                    // left side is already closed.
                    if (!(equalsign >= keyword.Index) || !(isleftside))
                    {
                        // The right side keeps each variable once, so a repeated read yields a
                        // single dependency.
                        if (!RightSide.Contains(sumoxml.Variables[keyword.Value]))
                        {
                            RightSide.Add(sumoxml.Variables[keyword.Value]);
                            sumoxml.Variables[keyword.Value].OnRightSide.Add(this);
                        }
                    }
                    else
                    {
                        LeftSide.Add(sumoxml.Variables[keyword.Value]);
                        sumoxml.Variables[keyword.Value].OnLeftSide.Add(this);
                        if (Section.Name == "setvalues")
                            sumoxml.Variables[keyword.Value].DefaultValue = Text.Substring(equalsign);
                        isleftside = false;
                    }
                }
                else
                    isleftside = false;
            }
            // Creates one dependency per left/right pair, referenced from both ends: the assigned
            // variable's Dependent list and the read variable's DependsOnMe list.
            foreach (SumoVariable left in LeftSide)
            {
                foreach (SumoVariable right in RightSide)
                {
                    // dependency
                    SumoDependency dep = new SumoDependency();
                    dep.Dependent = left;
                    dep.DependsOn = right;
                    dep.Equation = this;
                    left.Dependent.Add(dep);
                    right.DependsOnMe.Add(dep);
                }
            }
            // Running count of open parentheses that stops at the first unmatched ')'. For
            // example, "f(a))(" ends at -1 and still warns; any non-zero final value means a
            // mismatch.
            int brackets = 0;
            for (int n=0; n<Text.Length; ++n)
            {
                if (Text[n] == '(')
                    ++brackets;
                else if (Text[n] == ')')
                {
                    --brackets;
                    if (brackets<0)
                        break;
                }
            }
            if (brackets != 0)
                Section.Errors.Add(new SumoWarning("Bracket mismatch in '" + Text + "'", Section));
        }
    }

    /// <summary>
    /// Node of the namespace tree built from "__"-separated variable names; FullName is the joined
    /// path and also the dictionary key.
    /// </summary>
    class SumoNamespace
    {
        public string Name;
        public string FullName;
        public SumoNamespace Parent;
        public List<SumoNamespace> Children = new List<SumoNamespace>();
        public List<SumoVariable> Variables = new List<SumoVariable>();

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Either a block's code section or a brace-delimited part nested in one; it holds its
    /// equations, the sections it relies on, and the warnings Check found.
    /// </summary>
    class SumoSection
    {
        public SumoBlock Block;
        public string Name;
        public string Text;
        /// <summary>
        /// For a nested section, the equation on the line that opened the brace; for a top-level
        /// section, the equation that calls it, set by another section's ParseLines.
        /// </summary>
        public SumoEquation Caller;
        public List<SumoEquation> Equations = new List<SumoEquation>();
        public List<SumoWarning> Errors = new List<SumoWarning>();
        /// <summary>
        /// Sections found in Check through assignments of this section's variables elsewhere;
        /// rebuilt on each Check and merged upward from inner sections.
        /// </summary>
        public List<SumoSection>  KnownSections = new List<SumoSection>();
        public XmlNode SectionNode;
        public XmlNode CodeNode;
        public List<SumoSection> InnerSections = new List<SumoSection>();
        public SumoVariable LoopBreaker;

        /// <summary>
        /// Turns lines from startfrom onward into equations until a lone "}" or the end, returning
        /// the index where it stopped so the caller continues after it. A line containing "{"
        /// starts an inner section, parsed recursively on the following lines. For
        /// ["a=1","if(b){","c=b","}","d=c"], the inner section receives "c=b" and returns 3, and
        /// the outer loop resumes at "d=c".
        /// </summary>
        public int ParseLines(string[] lines, int startfrom)
        {
            for (int n = startfrom; n < lines.Length; ++n)
            {
                SumoEquation equation = new SumoEquation();
                equation.Text = lines[n];
                equation.Section = this;
                equation.LineInSection = n;
                if (lines[n].Contains("{"))
                {
                    SumoSection section = new SumoSection();
                    section.Block = Block;
                    InnerSections.Add(section);
                    var match = SumoEquation.Identifier.Match(lines[n]);
                    if (match != null && match.Success)
                        section.Name = Name + "/" + match.Value + "#" + n;
                    else
                        section.Name = Name + "/line#" + n;
                    section.Caller = equation;
                    // The opening line stays in this section as an equation with "...}" appended
                    // and is parsed only after its inner section is built.
                    equation.Text = equation.Text + "...}";
                    n = section.ParseLines(lines, n + 1);
                    section.LoopBreaker = null;
                    equation.Parse();
                }
                else if (lines[n] == "}")
                {
                    // finished
                    return n;
                }
                else
                {
                    // A line exactly equal to a section's call key, such as "call_Pump_init();",
                    // marks this equation as that section's caller instead of being parsed for
                    // variables; this requires every section to exist before any is parsed.
                    if (Block.SumoXML.Sections.ContainsKey(lines[n]))
                        Block.SumoXML.Sections[lines[n]].Caller = equation;
                    else
                        equation.Parse();
                }
                this.Equations.Add(equation);
            }
            // Reached when no closing brace is found; an enclosing ParseLines then ends its own
            // loop as well.
            return lines.Length;
        }

        public void Init()
        {
            bool looping = Block.Name == "AlgebraicLoop";
            // Removes carriage returns and pulls a brace that starts a line up onto the previous
            // line, so "if (x)\n{" counts as one opening line.
            string[] lines = Text.Replace("\r", "").Replace("\n{", "{").Split('\n');
            ParseLines(lines,0);
            if (!looping)
                LoopBreaker = null;
        }

        /// <summary>
        /// For each variable an equation assigns, looks at the equations that assign that same
        /// variable. It warns when such an assignment sits at a later line of this section, or in
        /// the caller section before the call; assignments in other sections add those sections to
        /// KnownSections. Inner sections are then checked recursively and their findings merged
        /// here.
        /// </summary>
        public void Check()
        {
            SumoXML sumoxml = Block.SumoXML;
            Errors.Clear();
            KnownSections.Clear();
            if (LoopBreaker != null && LoopBreaker.DefaultValue == "N/A")
                Errors.Add(new SumoWarning("Loopbreaker " + LoopBreaker.FullName + " has no initial value", this));
            List<SumoSection> dependson = new List<SumoSection>();
            foreach (SumoEquation equation in Equations)
            {
                foreach (SumoVariable left in equation.LeftSide)
                {
                    dependson.Clear();
                    // Only the first assignment found in this same section is examined: the break
                    // after the checks ends the loop, and clearing dependson drops other-section
                    // entries gathered before it.
                    foreach (SumoDependency dep in left.Dependent)
                    {
                        if (dep.Equation.Section == this)
                        {
                            dependson.Clear();
                            // A warning needs the other assignment to be at a later line, its
                            // source not to be the loop breaker, and the variable not to depend on
                            // itself.
                            if (dep.Equation.LineInSection > equation.LineInSection)
                                if (LoopBreaker != dep.DependsOn)
                                    if (dep.DependsOn != left)
                                    {
                                        Errors.Add(new SumoWarning(left.FullName + " (line " + equation.LineInSection + ") depends on " + dep.DependsOn.FullName + " (line " + dep.Equation.LineInSection + ") ", this));
                                        break;
                                    }
                            if (Caller != null)
                                if (dep.Equation.Section == Caller.Section)
                                    if (dep.Equation.LineInSection < Caller.LineInSection)
                                        if (dep.DependsOn != Caller.Section.LoopBreaker)
                                        {
                                            // allow comparison when one variable is in the main section, another variable in a sub-section and the sub-section
                                            // is called before the variables are calculated in the main section
                                            Errors.Add(new SumoWarning(left.FullName + " (line " + equation.LineInSection + ") depends on " + dep.DependsOn.FullName + " (" + Caller.Section.Block.Name + "/" + Caller.Section.Name  + " line " + dep.Equation.LineInSection + ") which is not yet calculated in the caller section", this));
                                            break;
                                        }
                            break;
                        }
                        else if (!dependson.Contains(dep.Equation.Section) && !KnownSections.Contains(dep.Equation.Section))
                            dependson.Add(dep.Equation.Section);
                    }
                    // Each section is added at most once, because the Contains checks above skip
                    // sections already gathered or known.
                    KnownSections.AddRange(dependson);
                }
                // Placeholders created by Parse carry SumoType "MISSING" and are reported at every
                // equation that reads them.
                foreach (SumoVariable right in equation.RightSide)
                    if (right.SumoType == "MISSING")
                        Errors.Add(new SumoWarning(right.FullName + " (line " + equation.LineInSection + ") uses an undeclared variable: " + right.FullName, this));
            }
            // Inner sections are checked after this section's own equations; copying their Errors
            // upward means a top-level section's list already includes all nested warnings.
            foreach (SumoSection section in InnerSections)
            {
                section.Check();
                foreach (SumoSection known in section.KnownSections)
                    if (!KnownSections.Contains(known))
                        KnownSections.Add(known);
                Errors.AddRange(section.Errors);
            }

        }
    }

    /// <summary>
    /// One named value from the model; its four lists tie it to the equations that assign or read
    /// it and to the dependencies in each direction.
    /// </summary>
    class SumoVariable
    {
        public string Name;
        public string FullName;
        public string DataType;
        /// <summary>
        /// Set to "N/A" for declared variables until a "setvalues" equation assigns them, "MISSING"
        /// for placeholders, and the XML value for system parameters.
        /// </summary>
        public string DefaultValue;
        public string SumoType;
        public int Tag;
        /// <summary>
        /// Dependencies in which this variable is assigned; DependsOnMe holds those in which it is
        /// read.
        /// </summary>
        public List<SumoDependency> Dependent = new List<SumoDependency>();
        public List<SumoDependency> DependsOnMe = new List<SumoDependency>();
        public SumoNamespace Parent;
        public List<SumoEquation> OnLeftSide = new List<SumoEquation>();
        public List<SumoEquation> OnRightSide = new List<SumoEquation>();

        public override string ToString()
        {
            return FullName;
        }
    }

    class SumoWarning
    {
        public string Warning;
        public SumoSection Section;

        public SumoWarning(string warning, SumoSection section)
        {
            Warning = warning;
            Section = section;
        }
    }

    /// <summary>
    /// Owns all parsed state; Load must run before the lookup properties or FindVariable return
    /// anything.
    /// </summary>
    class SumoXML
    {
        private XmlDocument _xml = new XmlDocument();
        private Dictionary<string, SumoVariable> _variables = new Dictionary<string, SumoVariable>();
        private Dictionary<string, SumoNamespace> _namespaces = new Dictionary<string, SumoNamespace>();
        private Dictionary<string, SumoSection> _sections = new Dictionary<string, SumoSection>();
        private List<SumoBlock> _blocks = new List<SumoBlock>();
        private SumoNamespace _root = new SumoNamespace();
        /// <summary>
        /// Pseudo-section that collects every section's warnings; it sits in the extra
        /// "SumoXMLDebugger" block that Load appends to Blocks.
        /// </summary>
        private SumoSection _allwarnings = new SumoSection();
        private SumoBlock _debugger = new SumoBlock();

        public Dictionary<string, SumoNamespace> Namespaces
        {
            get { return _namespaces; }
        }

        public SumoNamespace Root
        {
            get { return _root; }
        }
        public List<SumoBlock> Blocks
        {
            get { return _blocks; }
        }
        public Dictionary<string, SumoSection> Sections
        {
            get { return _sections; }
        }

        public Dictionary<string, SumoVariable> Variables
        {
            get { return _variables; }
        }

        public event EventHandler<StringEventArgs> UpdateStatus;
        private void Event_UpdateStatus(string msg)
        {
            if (UpdateStatus != null)
                UpdateStatus(this, new StringEventArgs(msg));
        }

        static string[] _nsdelimit = new[] { "__" };
        
        /// <summary>
        /// Clears variables, namespaces and blocks (but not the sections dictionary) before
        /// reporting and throwing, so callers see a mostly empty model after a fatal error.
        /// </summary>
        private void ThrowFatal(string msg)
        {
            _variables.Clear();
            _namespaces.Clear();
            _blocks.Clear();
            Event_UpdateStatus("Error: "+msg);
            throw new NotValidFileException(msg);
        }

        /// <summary>
        /// Returns the node already stored under fullname, or creates one under parent; the parent
        /// argument is not used when the node already exists.
        /// </summary>
        private SumoNamespace CheckNamespace(string name, string fullname, SumoNamespace parent)
        {
            if (_namespaces.ContainsKey(fullname))
                return _namespaces[fullname];
            SumoNamespace current = new SumoNamespace();
            current.FullName = fullname;
            current.Name = name;
            current.Parent = parent;
            parent.Children.Add(current);
            _namespaces[fullname] = current;
            
            return current;

        }

        /// <summary>
        /// Splits the full name on "__": "A__B__x" gets Name "x" and sits under namespace "A__B",
        /// whose parent is "A", both created on demand. A name without "__" goes into a shared "?"
        /// namespace. A repeated full name replaces the earlier dictionary entry.
        /// </summary>
        public void AddVariable(string fullname, string sumotype, string datatype, string defaultvalue)
        {
            if (fullname == "")
                ThrowFatal("Unnamed variable found");
            string[] nslongname = fullname.Split(_nsdelimit, StringSplitOptions.None);
            SumoVariable variable = new SumoVariable();
            variable.Name = nslongname[nslongname.Length - 1];
            variable.FullName = fullname;
            variable.DefaultValue = defaultvalue;
            variable.DataType = datatype;
            variable.SumoType = sumotype;
            _variables[fullname] = variable;
            if (nslongname.Length == 1)
            {
                // "?" is created under the root on first use and reused afterwards.
                SumoNamespace nspace = CheckNamespace("?", "?", _root);
                variable.Parent = nspace;
                nspace.Variables.Add(variable);
                return;
            }
            string fullnameindex = "";
            SumoNamespace parent = _root;
            for (int n = 0; n < nslongname.Length-1; ++n)
            {
                fullnameindex += nslongname[n];
                parent = CheckNamespace(nslongname[n],fullnameindex, parent);
                fullnameindex += "__";
            }
            variable.Parent = parent;
            parent.Variables.Add(variable);
        }

        private void CreateSection(XmlNode node, SumoBlock parent)
        {
            SumoSection section = new SumoSection();
            section.Name = node.Attributes["id"].Value;
            section.Block = parent;
            section.SectionNode = node;
            // The key is the exact call statement: block "Pump" and id "init" give
            // "call_Pump_init();", which ParseLines compares whole lines against.
            _sections["call_" + parent.Name + "_" + section.Name + "();"] = section;
            parent.Sections.Add(section);
        }

        /// <summary>
        /// Takes the text of a "code" child, found either directly under the section node or inside
        /// a "solver" child, then splits it into equations via Init.
        /// </summary>
        private void ParseSection(SumoSection sect)
        {
            XmlNode code = null;
            foreach (XmlNode node in sect.SectionNode)
            {
                if (node.Name == "code")
                {
                    code = node;
                    break;
                }
                if (node.Name == "solver")
                    foreach (XmlNode node2 in node)
                        if (node2.Name == "code")
                        {
                            code = node2;
                            break;
                        }
            }
            if (code == null)
                ThrowFatal("No code for section "+sect.Block.Name+"/"+sect.Name);
            sect.Text = code.InnerText;
            sect.CodeNode = code;
            sect.Init();
        }

        private void CreateBlock(XmlNode node)
        {
            SumoBlock block = new SumoBlock();
            block.SumoXML = this;
            block.Name = node.Attributes["name"].Value;
            Event_UpdateStatus("Creating "+block.Name +" block");
            _blocks.Add(block);
            foreach (XmlNode child in node)
            {
                string code = child.Name;

                if (code == "blocksection")
                    CreateSection(child, block);
                else
                    ThrowFatal("Unrecognized XML tag in <variabledefinitions>: " + child.Name);

            }
        }

        /// <summary>
        /// Order matters: settings and definitions are parsed before code blocks so that equations
        /// can recognise declared variables.
        /// </summary>
        public void Load(string path)
        {
            _debugger.Name = "SumoXMLDebugger";
            _debugger.SumoXML = this;
            _debugger.Sections.Clear();
            _debugger.Sections.Add(_allwarnings);
            _allwarnings.Errors.Clear();
            _allwarnings.Name = "Warnings";
            _allwarnings.Block = _debugger;
            Event_UpdateStatus("Loading XML");
            // With no resolver, external DTDs or entities referenced by the file are not fetched.
            _xml.XmlResolver = null;
            _xml.Load(path);

            // State is cleared only after the XML has loaded, so a file that cannot be read as XML
            // leaves the previous model in place.
            _blocks.Clear();
            _sections.Clear();
            _variables.Clear();
            _namespaces.Clear();
            _root.Children.Clear();
            // The last top-level node must be the model element, which skips an XML declaration or
            // comments placed before it.
            if (_xml.ChildNodes[_xml.ChildNodes.Count-1].Name != "model")
            {
                ThrowFatal("Not a vaild SumoXML file");
            }
            Event_UpdateStatus("Validating");
            XmlNode model = _xml.ChildNodes[_xml.ChildNodes.Count - 1];
            XmlNode systemsettings = null;
            XmlNode variabledefinitions = null;
            XmlNode codeblocks = null;
            // Each of the three expected children may appear only once, and any other tag is
            // fatal.
            foreach (XmlNode child in model.ChildNodes)
            {
                string code = child.Name;
                if (code == "systemsettings")
                {
                    if (systemsettings != null)
                        ThrowFatal("There is more than one <systemsettings> in the file!");
                    systemsettings = child;

                }
                else if (code == "variabledefinitions")
                {
                    if (variabledefinitions != null)
                        ThrowFatal("There is more than one <variabledefinitions>in the file!");
                    variabledefinitions = child;

                }
                else if (code == "codeblocks")
                {
                    if (codeblocks != null)
                        ThrowFatal("There is more than one <codeblocks>in the file!");
                    codeblocks = child;

                }
                else
                    ThrowFatal("Unrecognized XML tag in <model>: " + child.Name);


            }
            if (systemsettings == null)
                ThrowFatal("<systemsettings> is missing");
            if (variabledefinitions == null)
                ThrowFatal("<variabledefinitions> is missing");
            if (codeblocks == null)
                ThrowFatal("<codeblocks> is missing");
            ParseSystemSettings(systemsettings);
            ParseVariableDefinitions(variabledefinitions);
            int warnings = ParseCodeBlocks(codeblocks);
            // Appended after parsing, so its Warnings section is not in Sections and is never
            // checked itself.
            Blocks.Add(_debugger);
            Event_UpdateStatus("Ready - "+warnings + " warnings.");
        }

        private void ParseSystemSettings(XmlNode systemsettings)
        {
            Event_UpdateStatus("Parsing System Settings");

            // The catch turns a missing attribute (a null reference) into NotValidFileException;
            // ThrowFatal's own exception passes through it with its message kept.
            try
            {
                foreach (XmlNode child in systemsettings)
                {
                    string code = child.Name;
                    if (code == "systemparameter")
                        AddVariable(child.Attributes["cname"].Value, "SystemParameter", child.Attributes["datatype"].Value, child.Attributes["value"].Value);
                    else
                        ThrowFatal("Unrecognized XML tag in <systemsettings>: " + child.Name);
                }
            }
            catch (Exception ex)
            {
                ThrowFatal(ex.Message);
            }
        }

        private void ParseVariableDefinitions(XmlNode variabledefinitions)
        {
            Event_UpdateStatus("Parsing Variable Definitons");

            try
            {
                foreach (XmlNode child in variabledefinitions)
                {
                    string code = child.Name;
                    // Declared variables start with the default "N/A"; Check reports a loop
                    // breaker that still holds it.
                    if (code == "variable")
                        AddVariable(child.Attributes["cname"].Value, child.Attributes["type"].Value, child.Attributes["datatype"].Value, "N/A");
                    else
                        ThrowFatal("Unrecognized XML tag in <variabledefinitions>: " + child.Name);
                }
            }
            catch (Exception ex)
            {
                ThrowFatal(ex.Message);
            }
        }

        /// <summary>
        /// Runs three passes: create every block and section, then parse all of them, then check
        /// all of them. Call lines can only be matched once every section exists, and the
        /// dependency checks need every section's equations. The returned total counts each nested
        /// warning once, through its top-level section.
        /// </summary>
        private int ParseCodeBlocks(XmlNode codeblocks)
        {
            Event_UpdateStatus("Parsing Code Blocks");

            foreach (XmlNode child in codeblocks)
            {
                string code = child.Name;

                if (code == "block")
                    CreateBlock(child);
                else
                    ThrowFatal("Unrecognized XML tag in <variabledefinitions>: " + child.Name);

            }

            foreach (SumoSection section in _sections.Values)
            {
                Event_UpdateStatus("Parse section: " + section.Block.Name+"/"+section.Name);
                ParseSection(section);
            }

            int warnings = 0;
            foreach (SumoSection section in _sections.Values)
            {
                Event_UpdateStatus("Checking section: " + section.Block.Name + "/" + section.Name);
                section.Check();
                _allwarnings.Errors.AddRange(section.Errors);
                warnings += section.Errors.Count;
            }
            return warnings;
        }


        /// <summary>
        /// "DT:" followed by a type name returns variables whose DataType matches exactly; any
        /// other text is a wildcard over full names. An empty list means nothing matched.
        /// </summary>
        public List<SumoVariable> FindVariable(string partialnamewithjoker)
        {
            List<SumoVariable> result = new List<SumoVariable>();
            Event_UpdateStatus("Find variable '" + partialnamewithjoker + "'");
            // match datatype
            if (partialnamewithjoker.StartsWith("DT:"))
            {
                string dt = partialnamewithjoker.Substring(3);
                foreach (SumoVariable variable in _variables.Values)
                    if (variable.DataType == dt)
                        result.Add(variable);
            }
            else // match fullname
            {
                // "*" becomes ".*" and "?" becomes ".", while spaces and semicolons are dropped.
                // The pattern is unanchored, so "Motor*speed" matches "Sumo__Motor__speed". Other
                // regex characters pass through unchanged, so an invalid pattern makes this
                // constructor throw ArgumentException.
                Regex regex = new Regex(partialnamewithjoker.Replace("*", ".*").Replace("?", ".").Replace(" ", "").Replace(";", ""));

                foreach (SumoVariable variable in _variables.Values)
                    if (regex.IsMatch(variable.FullName))
                        result.Add(variable);
            }
            return result;
        }
    }

    class NotValidFileException : Exception
    {
        public NotValidFileException(string msg) : base(msg) { }
    }
}
