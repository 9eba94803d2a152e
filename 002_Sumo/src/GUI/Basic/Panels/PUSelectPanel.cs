/*
 * Scrollable panel that is rebuilt on every SelectPU call, listing choices for a process unit as
 * coloured labels and check boxes laid out in font-height steps. In automatic mode it lists the
 * unit's GUI groups and their entries, coloured by whether the selected units use or have chosen
 * them. In manual mode it lists the alternative process units of the unit's multi-unit instead.
 * Only when every listed group had exactly one selection does it go on to show PU-level boolean
 * attributes and further attribute groups. Clicks and check changes look the control up in _info
 * and raise AttributeClicked with a group key, or a "__Manual", "__Attributes" or "__/" prefixed
 * key, together with the entry key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sumo.Support;
using Sumo.GUI.Basic.ToolTips;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Support.EventArguments;
using Label = System.Windows.Forms.Label;
using GUISettings = Sumo.Support.DataManipulation.SumoSettings.GUISettings;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Logging;

namespace Sumo.GUI.Basic.Panels
{
    /// <summary>
    /// Base panel for selecting PU
    /// </summary>
    internal class PUSelectPanel : DyScrollArea
    {
        /// <summary>
        /// Help button that is shown only in manual mode and pinned to the right edge.
        /// </summary>
        private Button bt_help;

        public event EventHandler<DoubleStringEventArgs> AttributeClicked;

        /// <summary>
        /// Maps each generated option control to its event payload. Only controls in here raise
        /// AttributeClicked; Clear disposes these and the group heading labels.
        /// </summary>
        private Dictionary<Control, DoubleStringEventArgs> _info = new Dictionary<Control, DoubleStringEventArgs>();

        /// <summary>
        /// Records the mode of the last SelectPU call.
        /// </summary>
        public bool Manual { get; set; }

        public PUSelectPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True when any selected unit with the same component name has this entry as its group's
        /// selected value. The comparison is by reference, not by value.
        /// </summary>
        private bool IsActive(IEnumerable<ProcUnit> selected, string compname, string group, string value)
        {
            foreach (ProcUnit pu in selected)
            {
                if (pu.Shared.MultiPU.CompName == compname && ((object)pu.ModelBased.GUIGroups[group].Values[value] == (object)pu.ModelBased.GUIGroups[group].Selected))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// False as soon as one matching selected unit marks the entry unused. When no selected
        /// unit matches the component name, the result is true.
        /// </summary>
        private bool IsUsed(IEnumerable<ProcUnit> selected, string compname, string group, string value)
        {
            foreach (ProcUnit pu in selected)
            {
                if (pu.Shared.MultiPU.CompName == compname && !pu.ModelBased.GUIGroups[group].Values[value].Used)
                    return false;
            }

            return true;
        }

        public void Clear()
        {
            // Controls are copied to an array first because disposing a control removes it from
            // the collection being enumerated.
            Control[] old = new Control[Controls.Count];
            Controls.CopyTo(old, 0);
            foreach (Control cnt in old)
            {
                // Disposes heading labels, which are not in _info. bt_help is a Button and
                // survives; Controls.Clear only detaches it, and manual mode adds it again.
                if (cnt is Label && !_info.ContainsKey(cnt))
                    cnt.Dispose();
            }

            foreach (Control cnt in _info.Keys)
            {
                cnt.Dispose();
            }

            Controls.Clear();
            // Resets both scroll offsets so the rebuilt list starts at the top left.
            AutoVerticalVal = 0;
            AutoHorizontalVal = 0;
            _info.Clear();
        }

        public void SelectPU(ProcUnit pu, IEnumerable<ProcUnit> selected, bool manual)
        {
            Manual = manual;
            Clear();

            if (manual)
            {
                bt_help.Visible = true;
                // Keeps the button clear of the vertical scrollbar when one is showing.
                bt_help.Left = VerticalScrollBar.Visible 
                    ? Width - bt_help.Width - VerticalScrollBar.Width 
                    : Width - bt_help.Width;

                bt_help.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                Controls.Add(bt_help);
            }

            // A null unit leaves the panel empty apart from the help button in manual mode.
            if (pu == null)
                return;

            
            // Positions scale with the font height. For example, a height of 16 gives headings at
            // x 16, entries at x 32 and rows every 24 pixels.
            int currY = (int)Constants.DPI.DefaultFontHeight;
            int firstX = (int)Constants.DPI.DefaultFontHeight;
            int secondX = 2 * (int)Constants.DPI.DefaultFontHeight;
            int dist = (int)(Constants.DPI.DefaultFontHeight * 1.5f);

            // Becomes true once a group does not have exactly one selected entry. Every later
            // group is then greyed and the attribute section below is skipped.
            bool state2 = false;

            if (!manual)
            {
                foreach (string key in pu.ModelBased.OrderedGroupKeys)
                {
                    Label tmp = new Label {Text = LanguageSupport.Instance().TranslateEntryWithDefault(
                        pu.Shared.LanguagePrefix + pu.ModelBased.GUIGroups[key].Name, pu.ModelBased.GUIGroups[key].Name)};

                    tmp.AutoSize = true;
                    tmp.Location = new System.Drawing.Point(firstX, currY);
                    Controls.Add(tmp);
                    currY += dist;

                    int selCount = 0;

                    foreach (KeyValuePair<string, AttributeGroupEntry> ent in pu.ModelBased.GUIGroups[key].Values)
                    {
                        Label t = new Label {Text = LanguageSupport.Instance().TranslateEntryWithDefault(ent.Value.MULanguagePrefix + ent.Value.Name, ent.Value.Name)};

                        t.Location = new System.Drawing.Point(secondX, currY);
                        t.AutoSize = true;
                        
                        _info[t] = new DoubleStringEventArgs(key, ent.Key);

                        // Entries in a unit that was not chosen automatically, or after an
                        // unresolved group, are greyed and get no click handler. They stay in
                        // _info so that Clear disposes them.
                        if (!pu.AutoChosenPU || state2)
                        {
                            t.ForeColor = GUISettings.InactiveColor;
                        }
                        else if (IsActive(selected, pu.Shared.MultiPU.CompName, key, ent.Key))
                        {
                            t.ForeColor = GUISettings.SelectedColor;
                            t.Click += Option_Click;
                            selCount++;
                        }
                        else if (!IsUsed(selected, pu.Shared.MultiPU.CompName, key, ent.Key))
                        {
                            t.ForeColor = GUISettings.InactiveColor;
                        }
                        else
                        {
                            t.ForeColor = GUISettings.NormalColor;
                            t.Click += Option_Click;
                        }

                        
                        Controls.Add(t);
                        currY += dist;
                    }

                    // For example, a group with no active entry or with two active entries sets
                    // state2.
                    if (selCount != 1)
                        state2 = true;
                }
            }
            else
            {
                // The manual heading is the raw component name, not translated.
                Label tmp = new Label {Text = pu.Shared.MultiPU.CompName};
                tmp.AutoSize = true;
                tmp.Location = new System.Drawing.Point(firstX, currY);
                Controls.Add(tmp);
                currY += dist;

                int selCount = 0;

                foreach (ProcUnit tt in pu.Shared.MultiPU.ProcessUnits)
                {
                    Label t = new Label {Text = LanguageSupport.Instance().TranslateEntryWithDefault(tt.Shared.LanguagePrefix + tt.Shared.CompName, tt.Shared.CompName)};
                    t.Location = new System.Drawing.Point(secondX, currY);
                    // The hover tooltip is attached only to labels in the manual list.
                    t.MouseHover += Option_MouseHover;

                    t.AutoSize = true;
                    _info[t] = new DoubleStringEventArgs("__Manual", tt.Shared.CompName);
                    
                    Dictionary<string, Attribute<string>> replInfo = new Dictionary<string, Attribute<string>>();
                    bool valid = tt.ModelBased.IsValidModelForUnit(pu.Parent, tt, out replInfo);

                    // Marks the alternative as chosen when any selected unit has the same
                    // component name.
                    bool used = false;
                    foreach (ProcUnit pp in selected)
                    {
                        if (pp.Shared.CompName == tt.Shared.CompName)
                        {
                            used = true;
                            break;
                        }
                    }


                    // Precedence is: invalid greys the label and leaves it unclickable, otherwise
                    // chosen is highlighted, otherwise normal.
                    if (!valid)
                    {
                        t.ForeColor = GUISettings.InactiveColor;
                    }
                    else if (used)
                    {
                        t.ForeColor = GUISettings.SelectedColor;
                        t.Click += Option_Click;
                        selCount++;
                    }
                    else
                    {
                        t.ForeColor = GUISettings.NormalColor;
                        t.Click += Option_Click;
                    }


                    Controls.Add(t);
                    currY += dist;
                }

                if (selCount != 1)
                    state2 = true;
            }

            // The attribute section is built only when every group above had exactly one
            // selection.
            if (!state2)
            {
                currY += dist;
                foreach (KeyValuePair<string, Attribute<bool>> tt in pu.Attributes.PULevelAttributes)
                {
                    // A check box is shown only for attributes with none of the inherit, constant
                    // or required rules set.
                    if (!tt.Value.Rule_Inherit && !tt.Value.Rule_Constant && !tt.Value.Rule_Required)
                    {
                        CheckBox tmp = new CheckBox();
                        tmp.Text = LanguageSupport.Instance().TranslateEntryWithDefault(pu.Shared.LanguagePrefix + tt.Value.Name, tt.Value.Name);
                        tmp.Location = new System.Drawing.Point(secondX, currY);
                        tmp.CheckedChanged += Option_CheckedChanged;

                        tmp.AutoSize = true;
                        // Checked is set before the _info entry exists, so a CheckedChanged raised
                        // here finds no key and does not raise AttributeClicked.
                        tmp.Checked = tt.Value.Value;
                        _info[tmp] = new DoubleStringEventArgs("__Attributes", tt.Key);
                        Controls.Add(tmp);
                        currY += dist;
                    }
                }

                currY += dist;

                foreach (KeyValuePair<string, AttributeGroup> group in pu.Attributes.AttributeGroups)
                {
                    // Manual mode shows all attribute groups. Automatic mode skips GUI groups,
                    // because those were already listed above.
                    if (manual || !group.Value.Rule_GUIGroup)
                    {
                        var t = group.Value;

                        // A group with fewer than two values offers no choice and is not listed.
                        if (t.Values.Count >= 2)
                        {
                            Label tmp = new Label {Text = t.Name, AutoSize = true, Location = new System.Drawing.Point(firstX, currY)};
                            Controls.Add(tmp);
                            currY += dist;

                            int selCount = 0;

                            foreach (KeyValuePair<string, AttributeGroupEntry> ent in t.Values)
                            {
                                Label p = new Label {Text = LanguageSupport.Instance().TranslateEntryWithDefault(pu.Shared.LanguagePrefix + ent.Value.Name, ent.Value.Name)};
                                p.Location = new System.Drawing.Point(secondX, currY);
                                p.AutoSize = true;
                                _info[p] = new DoubleStringEventArgs("__/" + group.Key, ent.Key);

                                // The selected value is recognised by reference identity with the
                                // entry object.
                                if ((object)t.Selected == (object)ent.Value)
                                {
                                    p.ForeColor = GUISettings.SelectedColor;
                                    p.Click += Option_Click;
                                    selCount++;
                                }
                                else
                                {
                                    p.ForeColor = GUISettings.NormalColor;
                                    p.Click += Option_Click;
                                }

                                Controls.Add(p);
                                currY += dist;
                            }
                        }
                    }
                }
            }

            // The scroll range is recomputed only after every row has been added, since it depends
            // on the final layout.
            UpdateScrollbar();
        }

        void Option_MouseHover(object sender, EventArgs e)
        {
            Label l = (sender as Label);
            // Shows the full label text, so long unit names can be read in the tooltip.
            ToolTipWindow.ShowToolTip("", l.Text, -5, -5, 5, 5, 0, 0);
        }

        void Option_CheckedChanged(object sender, EventArgs e)
        {
            // Only controls registered in _info raise the event. The heading labels are not
            // registered and raise nothing.
            if (_info.ContainsKey((Control)sender) && AttributeClicked != null)
                AttributeClicked(this, _info[(Control)sender]);
        }

        void Option_Click(object sender, EventArgs e)
        {
            if (_info.ContainsKey((Control)sender) && AttributeClicked != null)
                AttributeClicked(this, _info[(Control)sender]);
        }

        private void InitializeComponent()
        {
            bt_help = new Button();
            SuspendLayout();
            // 
            // bt_help
            // 
            bt_help.Location = new System.Drawing.Point(0, 0);
            bt_help.Name = "bt_help";
            bt_help.Size = new System.Drawing.Size(27, 27);
            bt_help.TabIndex = 0;
            bt_help.Text = "?";
            bt_help.UseVisualStyleBackColor = true;
            bt_help.Visible = false;
            bt_help.Click += new EventHandler(bt_help_Click);
            // 
            // PUSelectPanel
            // 
            AutoHorizontal = true;
            Resize += new EventHandler(PUSelectPanel_Resize);
            ResumeLayout(false);

        }

        void bt_help_Click(object sender, EventArgs e)
        {
            // Sends the translated manual-selection quick help as an info message to whatever
            // listens on the broadcaster.
            TextBroadcaster.Broadcast(
                this,
                new SumoMessage(
                    SumoMessageCategory.QuickHelp, 
                    LanguageSupport.Instance().Translate("@TR_QUICKHELP_PUSELECTION_MANUAL"),
                    "",
                    BasicErrorTypes.Info
                )
            );
        }

        void PUSelectPanel_Resize(object sender, EventArgs e)
        {
            // Repeats the placement rule from SelectPU so the help button stays at the right edge
            // after a resize.
            bt_help.Left = VerticalScrollBar.Visible
                    ? Width - bt_help.Width - VerticalScrollBar.Width
                    : Width - bt_help.Width;
        }


    }
}
