/*
 * Groups process units that share one interface, so that a single one can stand in at runtime,
 * together with the shared GUI attribute groups and a placeholder unit. LoadMultiProcessUnit reads
 * the group's spreadsheet settings, and SetCommon registers each member unit; SetCommon copies
 * Priority and DefaultShow at call time, so it must run after loading for those values to apply.
 * SetupMultiPU then picks a loadable default prototype, drops members whose connectors or GUI
 * groups do not fit it, and merges every member's GUI group entries into ModelBased. Finally it
 * builds a non-working "blackSheep" unit with the prototype's image, connectors and the merged
 * groups.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Sumo.Support.DataManipulation;
using Sumo.Support.DataManipulation.BinaryLogic;
using Sumo.Support.Conversion;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Support;

namespace Sumo.Logic.Plants {
    /// <summary>
    /// Groups processunits together. At runtime, only one of these is open.
    /// </summary>
    internal class MultiProcessUnit {
        /// <summary>
        /// Creates a new multi processunits.
        /// </summary>
        public MultiProcessUnit() {
            this.ProcessUnits = new List<ProcUnit>();
            this.DefaultShow = true;

            // The ModelBased object gets a reference back to this group, and InterfaceCheck and
            // CreateBlackSheepUnit later hand that same instance to every member unit.
            this.ModelBased = new ModelBasedProcUnit(this);
        }

        /// <summary>
        /// Gets or sets the name of the component.
        /// </summary>
        /// <value>The name of the comp.</value>
        public string CompName { get; set; }
        /// <summary>
        /// Gets or sets the default prototype.
        /// </summary>
        /// <value>The default prototype.</value>
        public ProcUnit DefaultPrototype { get; set; }
        /// <summary>
        /// Gets or sets the process units.
        /// </summary>
        /// <value>The process units.</value>
        public List<ProcUnit> ProcessUnits { get; set; }
        /// <summary>
        /// The default unit to use for this interface
        /// </summary>
        public string DefaultUnit = String.Empty;
        /// <summary>
        /// Gets or sets the default show.
        /// </summary>
        /// <value>The default show.</value>
        public bool DefaultShow { get; set; }
        /// <summary>
        /// Gets or sets the directory.
        /// </summary>
        /// <value>The directory.</value>
        public string Directory { get; set; }

        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        /// <value>The category.</value>
        public string Category { get; set; }
        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        /// <value>The priority.</value>
        public int Priority { get; set; }

        /// <summary>
        /// Gets the model based illusion.
        /// </summary>
        /// <value>The model based illusion.</value>
        public ModelBasedProcUnit ModelBased { get; private set; }

        /// <summary>
        /// Matches text such as "DisplayPort(in1)" and captures what lies between the parentheses
        /// ("in1") as group 1; the captured part cannot contain a closing parenthesis.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex _emptyunitport = new System.Text.RegularExpressions.Regex("DisplayPort\\(([^\\)]+)\\)");

        /// <summary>
        /// Sets the common properties with the prototype.
        /// </summary>
        /// <param name="unit">The unit.</param>
        public void SetCommon(ProcUnit unit) {
            // The back-reference lets a unit reach its group through its shared data.
            unit.Shared.MultiPU = this;

            unit.Shared.Category = this.Category;
            unit.ShowName = this.DefaultShow;

            string city = "";
            bool ok = false;

            if (String.IsNullOrEmpty(city)) {
                string protoname = unit.Shared.CompName;
                // The unit is appended without checking for an earlier copy, so passing the same
                // unit twice lists it twice.
                this.ProcessUnits.Add(unit);
            } else {
                if (ok) {
                    this.ProcessUnits.Add(unit);
                }
            }

            unit.Priority = this.Priority;
        }


        /// <summary>
        /// Sets the defaultprototype default for the collection.
        /// </summary>
        /// <returns></returns>
        private bool SetDefault() {
            // The palette is looked up with the lowercased name, so a DefaultUnit of "Pump" finds
            // the key "pump".
            if (!String.IsNullOrEmpty(this.DefaultUnit) && UnitPalette.Instance().Units.ContainsKey(this.DefaultUnit.ToLowerInvariant())) {
                this.DefaultPrototype = UnitPalette.Instance().Units[this.DefaultUnit.ToLowerInvariant()];
                if (!UnitPalette.Instance().EnsureLoad(this.DefaultPrototype)) {
                    // A named default that fails to load is cleared, so the fallback below runs
                    // instead.
                    this.DefaultPrototype = null;
                }
            }

            if (this.DefaultPrototype == null) {
                ProcUnit choice = null;
                // The fallback takes the first unit, in ProcessUnits order, that loads; later
                // units are not tried once one succeeds.
                foreach (ProcUnit unit in this.ProcessUnits) {
                    if (UnitPalette.Instance().EnsureLoad(unit)) {
                        choice = unit;
                        break;
                    }
                }

                if (choice != null) {
                    string warningText = "No default model set for " + this.Category + "/" + this.CompName + ". SUMO choose " + choice.Shared.CompName + ".";
                    SumoLogger.LogError(LogCategory.SETUP, warningText);

                    TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization, LanguageSupport.Instance().Translate("@WARNING_MULTIPU_NODEFAULT", this.Category, this.CompName, choice.Shared.CompName), LanguageSupport.Instance().Translate("@WARNING_MULTIPU_NODEFAULT_SUGGESTION"), Sumo.Logic.Projects.BasicErrorTypes.Warning));
                    this.DefaultPrototype = choice;
                }
            }

            // With no loadable unit at all, this returns false, and SetupMultiPU stops before any
            // step that dereferences DefaultPrototype.
            if (this.DefaultPrototype == null) {
                string warningText = "Empty multi-pu interface: " + this.Category + "/" + this.CompName;

                SumoLogger.LogError(LogCategory.SETUP, warningText);
                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization, LanguageSupport.Instance().Translate("@INFO_MULTIPU_EMPTY", this.Category, this.CompName), LanguageSupport.Instance().Translate("@INFO_MULTIPU_EMPTY_SUGGESTION"), Sumo.Logic.Projects.BasicErrorTypes.Info));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates any stuff needed for the model based illusion.
        /// </summary>
        private void CreateModelbasedStuff() {
            // The first pass walks the prototype, so each GUI group is created in the prototype's
            // order and OrderedGroupKeys keeps that order.
            foreach (KeyValuePair<string, AttributeGroup> pair in this.DefaultPrototype.Attributes.AttributeGroups) {
                if (pair.Value.Rule_GUIGroup) {
                    if (!this.ModelBased.GUIGroups.ContainsKey(pair.Key)) {
                        this.ModelBased.GUIGroups[pair.Key] = new AttributeGroup(pair.Key);
                        this.ModelBased.OrderedGroupKeys.Add(pair.Key);
                        this.ModelBased.GUIGroups[pair.Key].Rule_GUIGroup = true;
                    }
                    AttributeGroup group = this.ModelBased.GUIGroups[pair.Key];
                    foreach (KeyValuePair<string, AttributeGroupEntry> entrypair in pair.Value.Values) {
                        if (!group.Values.ContainsKey(entrypair.Key)) {
                            // Each entry is cloned, so setting Used marks the merged copy and
                            // leaves the prototype's own entry unchanged.
                            group.Values[entrypair.Key] = (AttributeGroupEntry)entrypair.Value.Clone();
                            group.Values[entrypair.Key].Used = true;
                        }
                    }

                    // The selection follows the prototype's selected entry, looked up by its
                    // symbol in the merged dictionary, so it points at the copy rather than the
                    // prototype's object.
                    group.Selected = group.Values[pair.Value.Selected.Symbol];
                }
            }

            // The second pass adds entries that only other members have; an existing key is kept,
            // so the prototype's entry wins, then the first member that supplies the key.
            foreach (ProcUnit unit in this.ProcessUnits) {
                foreach (KeyValuePair<string, AttributeGroup> pair in unit.Attributes.AttributeGroups) {
                    if (pair.Value.Rule_GUIGroup) {
                        // Indexing without a check relies on InterfaceCheck having already removed
                        // every unit with a GUI group that the prototype lacks.
                        AttributeGroup group = this.ModelBased.GUIGroups[pair.Key];
                        foreach (KeyValuePair<string, AttributeGroupEntry> entrypair in pair.Value.Values) {
                            if (!group.Values.ContainsKey(entrypair.Key)) {
                                group.Values[entrypair.Key] = (AttributeGroupEntry)entrypair.Value.Clone();
                                group.Values[entrypair.Key].Used = true;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Checks if the interface of the unit match with the prototype.
        /// </summary>
        private void InterfaceCheck() {
            List<ProcUnit> validUnits = new List<ProcUnit>();

            // Counts the prototype's GUI groups, so each member's count can be compared against it
            // below.
            int numGroup = 0;
            foreach (AttributeGroup group in this.DefaultPrototype.Attributes.AttributeGroups.Values) {
                if (group.Rule_GUIGroup) {
                    numGroup++;
                }
            }

            foreach (ProcUnit unit in this.ProcessUnits) {
                // Every member gets the shared ModelBased object, including members that are
                // rejected below.
                unit.ModelBased = this.ModelBased;

                int numGroupUnit = 0;

                bool ok = true;
                if (!UnitPalette.Instance().EnsureLoad(unit)) {
                    TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization, LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_INTERFACE_FAILEDTOLOAD", this.CompName, unit.Shared.CompName), LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_INTERFACE_FAILEDTOLOAD_SUGGESTION"), Sumo.Logic.Projects.BasicErrorTypes.Error));
                    ok = false;
                }

                if (ok) {
                    //Connectors missing?
                    foreach (Connector con in unit.Connectors) {
                        // Connectors are matched by original name, and both AType and CType must
                        // agree. Only the member's connectors are checked, so a member with fewer
                        // connectors than the prototype still passes.
                        Connector pcon = this.DefaultPrototype.GetConnector(con.OriginalName);
                        if (pcon == null || pcon.AType != con.AType || pcon.CType != con.CType) {
                            TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization, LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_INTERFACE_PORT", this.CompName, unit.Shared.CompName), LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_INTERFACE_PORT_SUGGESTION"), Sumo.Logic.Projects.BasicErrorTypes.Error));
                            ok = false;
                            break;
                        }
                    }

                    //GUI group missing...
                    foreach (KeyValuePair<string, AttributeGroup> pair in unit.Attributes.AttributeGroups) {
                        if (pair.Value.Rule_GUIGroup) {
                            numGroupUnit++;
                            if (!this.DefaultPrototype.Attributes.AttributeGroups.ContainsKey(pair.Key) || !this.DefaultPrototype.Attributes.AttributeGroups[pair.Key].Rule_GUIGroup) {
                                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization, LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_INTERFACE_GUIGROUPS", this.CompName, unit.Shared.CompName), LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_INTERFACE_GUIGROUPS_SUGGESTION"), Sumo.Logic.Projects.BasicErrorTypes.Error));
                                ok = false;
                                break;
                            }
                        }
                    }
                    // A member must have either no GUI groups or as many as the prototype. For
                    // example, with 3 prototype groups, a member with 0 passes and a member with 2
                    // fails. After the break above, the count is partial, but ok is already false
                    // by then.
                    if (numGroupUnit != numGroup && numGroupUnit != 0) {
                        TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization, LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_INTERFACE_GUIGROUPS", this.CompName, unit.Shared.CompName), LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_INTERFACE_GUIGROUPS_SUGGESTION"), Sumo.Logic.Projects.BasicErrorTypes.Error));
                        ok = false;
                    }
                }

                if (ok) {
                    validUnits.Add(unit);
                } else {
                    // A rejected unit is also removed from the palette under its CompName, as
                    // given and not lowercased.
                    UnitPalette.Instance().Units.Remove(unit.Shared.CompName);
                }
            }
            // Replacing the list means that only members that loaded and matched the interface
            // remain for CreateModelbasedStuff.
            this.ProcessUnits = validUnits;
        }

        /// <summary>
        /// Creates a pu copy to show if nothing of this interface can be.
        /// </summary>
        private void CreateBlackSheepUnit() {
            // Builds the placeholder shown when no member of this interface can be used;
            // NotWorking marks it as unusable.
            ProcUnit pu = new ProcUnit();
            pu.Shared.CompName = CompName + " blackSheep";
            // The LogicTrue condition means the inherited prototype image is shown without any
            // further check.
            pu.Shared.Images.Add(new PUImageEntry("inherited", this.DefaultPrototype.GetStandardImage(), new LogicTrue()));
            pu.NotWorking = true;
            pu.Size = this.DefaultPrototype.Size;
            pu.Shared.ValidModels.Add("blackSheep");
            pu.Shared.MD5Check = "";
            pu.ModelBased = this.ModelBased;
            pu.Shared.MultiPU = this;
            pu.Shared.ValidModels.Add("!-none-!");
            pu.Parameters = new ParameterCollection("Parameters", "@FILE_BLACKSHEEP");
            foreach (Connector protocon in this.DefaultPrototype.Connectors) {
                // Each connector is rebuilt with the placeholder as owner, so it starts with its
                // own empty pipe list while keeping the prototype's name, types and position.
                pu.Connectors.Add(new Connector(pu, protocon.OriginalName, protocon.AType, protocon.CType, protocon.GUIPos));
            }
            // Registered in the palette under CompName plus " blackSheep"; a second call
            // overwrites the earlier entry.
            UnitPalette.Instance().Units[pu.Shared.CompName] = pu;

            this.ModelBased.BlackSheep = pu;

            foreach (KeyValuePair<string, AttributeGroup> pair in this.ModelBased.GUIGroups) {
                // The same AttributeGroup objects are added, not copies, so a change made through
                // the placeholder is also visible in ModelBased.GUIGroups.
                pu.Attributes.AttributeGroups.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Setups the multi PU.
        /// </summary>
        /// <returns></returns>
        public bool SetupMultiPU() {
            // The order matters. The default must exist first, because every later step
            // dereferences it. The interface check must run before merging groups, so that the
            // merge only meets groups the prototype has. The placeholder comes last, so it
            // receives the completed GUI groups.
            if (!SetDefault()) {
                return false;
            }

            //Checks out all the units if they have the correct config.
            this.InterfaceCheck();

            //Stuff for the user to change the model.
            this.CreateModelbasedStuff();

            //Unit that is shown when none of this interface can be chosen.
            this.CreateBlackSheepUnit();

            return true;
        }

        /// <summary>
        /// Loads the multi process unit.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="category">The category.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public bool LoadMultiProcessUnit(string path, string category, string name) {
            this.CompName = name;
            this.Category = category;

            // The group's folder is path/category/name, and it is stored in Directory even when
            // loading fails below.
            string newpath = Path.Combine(path, category, name);
            this.Directory = newpath;

            string xlsfile = Path.Combine(newpath, name + " group info.xlsx");

            // Without the "<name> group info.xlsx" file, this returns false. CompName, Category
            // and Directory are already set, but the other settings keep their previous values.
            if (!SumoFileHandler.Exists(xlsfile)) {
                return false;
            }

            var opendocread = GlobalSumo.Settings.ProcessCode;
            var block = opendocread.GetSourceCode(xlsfile);
            // Each row of the "Unit" block is a Symbol/Value pair. Unknown symbols are ignored,
            // and a symbol that appears again overwrites the earlier value.
            foreach (ProcessCodeReader.SumoCode unit in block.GetCode("Unit")) {
                string symbol = unit.GetProperty("Symbol");
                string val = unit.GetProperty("Value");

                switch (symbol) {
                    case "SortingPriority":
                        this.Priority = SumoConverter.ToInt(val, 0);
                        break;
                    case "DefaultUnit":
                        this.DefaultUnit = val;
                        break;
                    case "HideName":
                        // The flag is inverted: a HideName of true gives DefaultShow false, which
                        // SetCommon then copies into each unit's ShowName.
                        this.DefaultShow = !SumoConverter.ToBool(val);
                        break;
                }
            }
            return true;
        }
    }
}
