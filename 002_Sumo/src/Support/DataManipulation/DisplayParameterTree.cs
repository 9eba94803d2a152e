using System;
using System.Collections.Generic;
using System.Linq;
using ProcessCodeReader;
using Sumo.Engine;
using Sumo.Logic.Plants;
using Sumo.Logic.SystemCodes;
using Sumo.Support.Conversion;

namespace Sumo.Support.DataManipulation
{
    /// <summary>
    /// The variables of a plant as a tree, for the monitor's variable tree and the unit popups.
    /// FillInfo builds it from the plant: the plant-wide variables, then the units with the
    /// tables of their Display sheet (tables placed on a port go under that port), then the
    /// pipes. Finalize keeps what the loaded model knows. FillRawInfo builds the tree of all
    /// variables of the loaded model by their namespaces. QuickJump leads from a unit or pipe to
    /// its node.
    /// </summary>
    class DisplayParameterTree
    {
        private const string TableNameHeader = "$name";
        private const string LocationHeader = "$info";
        private const string UnitLocation = "Location(Unit)";
        private const string IndexRow = "#i";

        public DisplayParameterTree()
        {
            Root = new DisplayTreeNode { Category = DisplayNodeType.Max };
            QuickJump = new Dictionary<object, DisplayTreeNode>();
        }

        public DisplayTreeNode Root { get; private set; }

        public Dictionary<object, DisplayTreeNode> QuickJump { get; private set; }

        /// <summary>
        /// Builds the plant tree. Root.Children[0] is the plant-wide category and its first child
        /// the table of plant-wide variables, which the plant-wide equations add to. The system
        /// code's names reach the tree through HumanToAsciiConversion, which it set up.
        /// </summary>
        public void FillInfo(WorkingTable table, ISystemCode systemCode)
        {
            Root.Children.Clear();
            QuickJump.Clear();
            Root.FormattedName = "Plant";
            Root.Tag = table;

            DisplayTreeNode plantwide = AddNode(Root, DisplayNodeType.MajorCategory, "Plant-wide");
            AddNode(plantwide, DisplayNodeType.Table, "Plant-wide variables");
            if (table.PlantParameters != null)
            {
                foreach (ParameterTable pt in table.PlantParameters.Tables)
                {
                    DisplayTreeNode tn = AddNode(plantwide, DisplayNodeType.Table, pt.TranslatedName);
                    foreach (Parameter p in pt.Table.Values)
                    {
                        DisplayTreeNode vn = AddNode(tn, DisplayNodeType.Variable, p.Name);
                        vn.Symbol = p.Symbol;
                        vn.SumoName = HumanToAsciiConversion.Translate("Sumo__Plant__" + (p.SumoSymbol ?? p.Symbol), "_");
                        vn.Decimals = p.Decimals;
                        vn.Rule = p.Rule ?? "";
                    }
                }
            }

            DisplayTreeNode units = AddNode(Root, DisplayNodeType.MajorCategory, "Process units");
            foreach (ProcUnit pu in table.Units.Values)
            {
                DisplayTreeNode un = AddNode(units, DisplayNodeType.ProcUnit, pu.VisibleName);
                un.Tag = pu;
                un.SumoName = HumanToAsciiConversion.SumoName(pu);
                QuickJump[pu] = un;

                List<SumoCode> sheet = GetDisplaySheet(table, pu);
                AddDisplayTables(un, sheet.Where(c => IsUnitLocation(c.GetProperty(LocationHeader))).ToList(), pu, null);
                foreach (Connector conn in pu.Connectors)
                {
                    DisplayTreeNode cn = AddNode(un, DisplayNodeType.Port, conn.TranslatedName);
                    cn.Tag = conn;
                    AddDisplayTables(cn, sheet, pu, conn);
                }
            }

            DisplayTreeNode pipes = AddNode(Root, DisplayNodeType.MajorCategory, "Pipes");
            foreach (Pipe pipe in table.Pipes.Values)
            {
                DisplayTreeNode pn = AddNode(pipes, DisplayNodeType.Pipe, pipe.VisibleName);
                pn.Tag = pipe;
                pn.SumoName = HumanToAsciiConversion.SumoName(pipe);
                QuickJump[pipe] = pn;
            }
        }

        /// <summary>
        /// Adds the tables of display code lines below the parent, one table per "$name" in the
        /// order they come. With a connector only the lines placed on it are taken. A line
        /// without symbol is a label, the symbol "#i" the row of array indexes.
        /// </summary>
        public void AddDisplayTables(DisplayTreeNode parent, List<SumoCode> codes, ProcUnit unit, Connector conn)
        {
            string prefix = unit.Shared.LanguagePrefix;
            Dictionary<string, DisplayTreeNode> tables = new Dictionary<string, DisplayTreeNode>();
            foreach (SumoCode code in codes)
            {
                if (conn != null && code.GetProperty(LocationHeader) != string.Format("Location({0})", conn.OriginalName))
                    continue;
                string tableName = code.GetProperty(TableNameHeader).ToSafeString("");
                DisplayTreeNode tn;
                if (!tables.TryGetValue(tableName, out tn))
                {
                    tn = AddNode(parent, DisplayNodeType.Table, LanguageSupport.Instance().EntryWithFallback(prefix + tableName, tableName));
                    tables[tableName] = tn;
                }

                string name = code.GetProperty(ProcessCodeReader.Constants.ColumnName.Name).ToSafeString("");
                string symbol = code.GetProperty(ProcessCodeReader.Constants.ColumnName.Symbol).ToSafeString("");
                string sumoSymbol = code.GetProperty("ToSumoSymbol");
                if (string.IsNullOrEmpty(sumoSymbol))
                    sumoSymbol = symbol;

                DisplayTreeNode vn = AddNode(tn, DisplayNodeType.Variable, LanguageSupport.Instance().EntryWithFallback(prefix + name, name));
                vn.Symbol = symbol;
                if (symbol.Length == 0 || symbol == IndexRow)
                    vn.SumoName = symbol;
                else
                    vn.SumoName = HumanToAsciiConversion.SumoName(unit, sumoSymbol);
                vn.Decimals = code.GetProperty(ProcessCodeReader.Constants.ColumnName.Decimals).ToInt(-1);
                vn.Rule = code.GetProperty(ProcessCodeReader.Constants.ColumnName.Rule).ToSafeString("");
            }
        }

        /// <summary>
        /// Fits the tree to the loaded model: a pipe gets the model's variables in its namespace,
        /// a variable the model does not know is dropped (labels and index rows stay), and so is
        /// a table or port left empty.
        /// </summary>
        public void Finalize(ProtoEngine engine)
        {
            SumoCore core = engine.Core;
            FinalizeRec(Root, core);
        }

        private void FinalizeRec(DisplayTreeNode node, SumoCore core)
        {
            if (node.Category == DisplayNodeType.Pipe && node.Children.Count == 0)
            {
                string ns = node.SumoName + core.NameSpaceDelimiter;
                foreach (Variable v in core.Variables.Values.Where(x => x.FullName.StartsWith(ns, StringComparison.Ordinal)).OrderBy(x => x.FullName))
                {
                    DisplayTreeNode vn = AddNode(node, DisplayNodeType.Variable, v.FormattedName);
                    vn.Symbol = v.Name;
                    vn.SumoName = v.FullName;
                }
            }
            foreach (DisplayTreeNode child in node.Children.ToList())
            {
                if (child.Category == DisplayNodeType.Variable)
                {
                    if (child.SumoName.Length > 0 && child.SumoName != IndexRow && core.GetVariable(child.SumoName) == null)
                        node.Children.Remove(child);
                    continue;
                }
                FinalizeRec(child, core);
                if ((child.Category == DisplayNodeType.Table || child.Category == DisplayNodeType.Port || child.Category == DisplayNodeType.MinorCategory)
                    && !child.Children.Any(c => c.Category == DisplayNodeType.Variable ? c.SumoName.Length > 0 : true))
                {
                    node.Children.Remove(child);
                }
            }
        }

        /// <summary>
        /// Builds the tree of all variables of the loaded model, split at the namespace
        /// delimiter; a unit or pipe jumps to its namespace.
        /// </summary>
        public void FillRawInfo(ProtoEngine engine, WorkingTable table)
        {
            Root.Children.Clear();
            QuickJump.Clear();
            Root.FormattedName = "Model";
            SumoCore core = engine.Core;
            string delimiter = core.NameSpaceDelimiter;
            Dictionary<string, DisplayTreeNode> byName = new Dictionary<string, DisplayTreeNode>();

            foreach (Variable v in core.Variables.Values.OrderBy(x => x.FullName))
            {
                string[] parts = v.FullName.Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
                DisplayTreeNode parent = Root;
                string full = "";
                for (int i = 0; i < parts.Length - 1; i++)
                {
                    full = full.Length == 0 ? parts[i] : full + delimiter + parts[i];
                    DisplayTreeNode ns;
                    if (!byName.TryGetValue(full, out ns))
                    {
                        ns = AddNode(parent, DisplayNodeType.MinorCategory, parts[i]);
                        ns.SumoName = full;
                        byName[full] = ns;
                    }
                    parent = ns;
                }
                DisplayTreeNode vn = AddNode(parent, DisplayNodeType.Variable, v.FormattedName);
                vn.Symbol = v.Name;
                vn.SumoName = v.FullName;
            }

            foreach (ProcUnit pu in table.Units.Values)
            {
                DisplayTreeNode n;
                if (byName.TryGetValue(HumanToAsciiConversion.SumoName(pu), out n))
                    QuickJump[pu] = n;
            }
            foreach (Pipe pipe in table.Pipes.Values)
            {
                DisplayTreeNode n;
                if (byName.TryGetValue(HumanToAsciiConversion.SumoName(pipe), out n))
                    QuickJump[pipe] = n;
            }
        }

        private static DisplayTreeNode AddNode(DisplayTreeNode parent, DisplayNodeType category, string name)
        {
            DisplayTreeNode node = new DisplayTreeNode { Category = category, FormattedName = name ?? "", Parent = parent };
            parent.Children.Add(node);
            return node;
        }

        private static bool IsUnitLocation(string location)
        {
            return string.IsNullOrWhiteSpace(location) || location == UnitLocation;
        }

        /// <summary>
        /// The unit's Display sheet, expanded for the plant; a unit whose code cannot be expanded
        /// shows no tables.
        /// </summary>
        private static List<SumoCode> GetDisplaySheet(WorkingTable table, ProcUnit pu)
        {
            try
            {
                return table.Project.Environment.UnitExpander.GetSheet(table, pu, "Display").ToList();
            }
            catch (Exception ex)
            {
                Logging.SumoLogger.LogException(ex);
                return new List<SumoCode>();
            }
        }
    }
}
