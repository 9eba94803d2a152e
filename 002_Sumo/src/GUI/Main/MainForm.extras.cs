/*
 * Handles the menu items that change what the drawing board shows and how it is edited. Name
 * toggles flip a global setting, set the check mark to match and push the value to every unit or
 * pipe of _table. The zoom bar and the plant view's zoom factor are converted into each other by
 * two inverse formulas, with _nozoombackfeed preventing feedback loops. Edit commands go to the
 * shared drawing board when it has focus and are otherwise sent as keystrokes to the focused
 * control. SetupLanguage registers every menu item and tab title with a translation key; the
 * remaining handlers open diagnostic windows, folders and manuals, or reread the plantwide file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Sumo.Support;
using Sumo.Engine;
using Sumo.Support.DataManipulation;
using Sumo.Support.Logging;
using Sumo.Support.Undomanager;
using Sumo.GUI.Panels.WelcomeToSumo;
using Sumo.Support.EventArguments;
using Sumo.Logic.Projects;
using Sumo.GUI.Basic.VariableTrees;
using Sumo.Logic.Plants;
using Sumo.Logic.SystemCodes;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.Support.Initialization;
using System.ComponentModel;
using Sumo.Support.Conversion;
using Sumo.GUI.Basic.Panels;
using Sumo.GUI.Basic.ToolTips;
using Sumo.Support.Examples;
using Sumo.GUI.Charts;
using Sumo.GUI.Panels.PlantConfiguration;
using Sumo.Logic.Projects.V1;
using Sumo.GUI.Panels.OutputConfiguration;
using Sumo.GUI.Panels.Simulation;
using Sumo.Plugins;
using Sumo.Plugins.Interfaces;
using Sumo.Logic.SystemCodes.Commands;
using Sumo.Translation;
using Sumo.SumoExport;
using Sumo.GUI.Panels.ModelConfiguration;
using Sumo.GUI.Panels.PlantWide;
using Sumo.GUI.Panels.InputConfiguration;

namespace Sumo.GUI.Main
{
    partial class MainForm
    {
        #region Settings handling

        /// <summary>
        /// setProjectToTabs copies the check mark back into the setting when projects switch, so
        /// the check mark is what carries this choice from one project to the next.
        /// </summary>
        private void mi_showPipenames_Click(object sender, EventArgs e)
        {
            SumoSettings.WorkingTableSettings.ShowPipeNames =
                !SumoSettings.WorkingTableSettings.ShowPipeNames;
            mi_pipenames.Checked = SumoSettings.WorkingTableSettings.ShowPipeNames;
            foreach (Pipe pipe in _table.Pipes.Values)
            {
                pipe.ShowName = SumoSettings.WorkingTableSettings.ShowPipeNames;
            }

            Refresh();
        }

        /// <summary>
        /// Same pattern as the pipe names toggle, applied to every process unit of the current
        /// table.
        /// </summary>
        private void mi_showProcUnitnames_Click(object sender, EventArgs e)
        {
            SumoSettings.WorkingTableSettings.ShowProcUnitNames =
                !SumoSettings.WorkingTableSettings.ShowProcUnitNames;
            mi_showProcUnitnames.Checked = SumoSettings.WorkingTableSettings.ShowProcUnitNames;
            foreach (ProcUnit pu in _table.Units.Values)
            {
                pu.ShowName = SumoSettings.WorkingTableSettings.ShowProcUnitNames;
            }
            Refresh();
        }
        /// <summary>
        /// Shows the label of each unit and pipe and sets both global label flags. An
        /// EmptyNameChange is run through the UndoManager so its Executed subscribers run (popup
        /// hidden, title refreshed), then DropUndoCommand is called.
        /// </summary>
        private void mi_switchtoGUInames_Click(object sender, EventArgs e)
        {
            foreach (var u in _table.Units.Values)
            {
                u.Label.Visible = true;
            }
            foreach (var p in _table.Pipes.Values)
            {
                p.Label.Visible = true;
            }
            SumoSettings.WorkingTableSettings.PipeLabelVisible = true;
            SumoSettings.WorkingTableSettings.UnitLabelVisible = true;
            mi_switchtoGUInames.Checked = true;
            mi_switchtoSUMOnames.Checked = false;
            UndoManager.Instance.Execute(new EmptyNameChange(_table));
            UndoManager.Instance.DropUndoCommand(null);
            Refresh();

        }

        /// <summary>
        /// Mirror of the GUI-names handler: hides every label, clears both flags and swaps the two
        /// check marks.
        /// </summary>
        private void mi_switchtoSUMOnames_Click(object sender, EventArgs e)
        {
            foreach (var u in _table.Units.Values)
            {
                u.Label.Visible = false;
            }
            foreach (var p in _table.Pipes.Values)
            {
                p.Label.Visible = false;
            }
            SumoSettings.WorkingTableSettings.PipeLabelVisible = false;
            SumoSettings.WorkingTableSettings.UnitLabelVisible = false;
            mi_switchtoGUInames.Checked = false;
            mi_switchtoSUMOnames.Checked = true;
            UndoManager.Instance.Execute(new EmptyNameChange(_table));
            UndoManager.Instance.DropUndoCommand(null);
            Refresh();
        }

        /// <summary>
        /// The tag holds the unit-system name set in MainForm_OldLoad. Setting CurrentUnitSystem
        /// raises the change event that UnitConverter_SystemChanged uses to move the check mark.
        /// </summary>
        private void unitsystemmenuitem_Click(object sender, EventArgs e)
        {
            UnitConverter.MasterInstance.CurrentUnitSystem = (sender as ToolStripMenuItem).Tag as string;
            _basicDrawingBoard.PleaseRefresh();
        }
        #endregion
        #region Zoombar handling
        /// <summary>
        /// Ignores changes made by _table_ZoomChanged, and sets the guard while zooming so the
        /// view's ZoomChanged does not feed the value back. In mouse-position mode the zoom stays
        /// centred on the table point under the board's centre; otherwise it zooms at table origin
        /// (0, 0).
        /// </summary>
        private void _zoombar_ValueChanged(object sender, EventArgs e)
        {
            if (_nozoombackfeed)
                return;
            _nozoombackfeed = true;
            if (SumoSettings.GUISettings.ZoomType == ZoomType.MousePosition)
            {
                PointF wc = _basicDrawingBoard.PlantView.TableCoords(_basicDrawingBoard.Width / 2, _basicDrawingBoard.Height / 2);
                _basicDrawingBoard.PlantView.ZoomAt(wc.X, wc.Y, (float)ZoomBarToZoomFactor(_zoombar.Value));
            }
            else
            {
                _basicDrawingBoard.PlantView.ZoomAt(0, 0, (float)ZoomBarToZoomFactor(_zoombar.Value));
            }
            _nozoombackfeed = false;

            Refresh();
        }

        /// <summary>
        /// Maps bar values -100..100 to zoom factors 0.05..8 with separate linear slopes on each
        /// side: -100 gives 0.05, -50 gives 0.525, 0 gives 1, 50 gives 4.5, 100 gives 8.
        /// </summary>
        private double ZoomBarToZoomFactor(int value)
        {
            if (value < 0)
            {
                return 1 + (0.95f * value) * 0.01;
            }
            else if (value > 0)
            {
                return 1 + (7 * value) * 0.01;
            }
            return 1;
        }

        /// <summary>
        /// Inverse of ZoomBarToZoomFactor: 0.525 gives -50 and 4.5 gives 50. The int cast truncates
        /// toward zero, so 1.1 gives 1.43 and then 1.
        /// </summary>
        private int ZoomFactorToZoomBar(double factor)
        {
            if (factor < 1)
            {
                return (int)((factor - 0.05f) / (0.95f) * 100) - 100;
            }
            else if (factor > 1)
            {
                return (int)((factor - 1) / (7f) * 100);
            }
            return 0;
        }

        /// <summary>
        /// Clears every check mark in the zoom type submenu, checks this one and stores the mode
        /// that _zoombar_ValueChanged reads.
        /// </summary>
        private void mi_zoomtopleft_Click(object sender, EventArgs e)
        {
            foreach (ToolStripMenuItem tsmi in mi_zoomtype.DropDownItems)
            {
                tsmi.Checked = false;
            }
            mi_zoomtopleft.Checked = true;
            SumoSettings.GUISettings.ZoomType = ZoomType.TopLeftCorner;
        }

        private void mi_zoommouse_Click(object sender, EventArgs e)
        {
            foreach (ToolStripMenuItem tsmi in mi_zoomtype.DropDownItems)
            {
                tsmi.Checked = false;
            }
            mi_zoommouse.Checked = true;
            SumoSettings.GUISettings.ZoomType = ZoomType.MousePosition;
        }

        #endregion

        #region Editing or save exit
        /// <summary>
        /// Also reached from the Delete key. When the drawing tab is hidden, its button blinks
        /// instead, so nothing is deleted out of sight.
        /// </summary>
        private void mi_delete_Click(object sender, EventArgs e)
        {
            if (!dboard.Visible)
            {
                tc.BlinkPage(tp_drawingboard);
                return;
            }
            _basicDrawingBoard.PlantView.RemoveSelected();
            dboard.Refresh();
        }

        private void mi_selectAll_Click(object sender, EventArgs e)
        {
            _basicDrawingBoard.PlantView.SelectAll();
            Refresh();
        }

        private void mi_undo_Click(object sender, EventArgs e)
        {
            UndoManager.Instance.Undo(null);
            Refresh();
        }

        private void mi_redo_Click(object sender, EventArgs e)
        {
            UndoManager.Instance.Redo(null);
            Refresh();
        }

        /// <summary>
        /// Before the edit menu opens, the undo and redo labels are rebuilt with the description of
        /// the command that each would act on.
        /// </summary>
        private void mi_edit_DropDownOpening(object sender, EventArgs e)
        {
            mi_undo.Text = LanguageSupport.Instance().Translate("@TR_GUI_LABEL_MENUITEM_UNDO", UndoManager.Instance.GetUndoString(null));
            mi_redo.Text = LanguageSupport.Instance().Translate("@TR_GUI_LABEL_MENUITEM_REDO", UndoManager.Instance.GetRedoString(null));
        }

        /// <summary>
        /// With the board focused and visible, units are copied; focused but hidden, the drawing
        /// tab blinks; not focused, Ctrl+C is sent so the focused control copies its own text.
        /// </summary>
        private void mi_copy_Click(object sender, EventArgs e)
        {
            if (DrawingBoardFocused())
            {
                if (!dboard.Visible)
                {
                    tc.BlinkPage(tp_drawingboard);
                    return;
                }
                _basicDrawingBoard.PlantView.ClipboardCopyUnits();
                return;
            }
            SendKeys.Send("^(c)");
        }

        /// <summary>
        /// DoNotRefresh suppresses board repaints while units are pasted, and one Refresh follows.
        /// Without board focus, Ctrl+V is sent to the focused control.
        /// </summary>
        private void mi_paste_Click(object sender, EventArgs e)
        {
            if (DrawingBoardFocused())
            {
                if (!dboard.Visible)
                {
                    tc.BlinkPage(tp_drawingboard);
                    return;
                }
                _basicDrawingBoard.DoNotRefresh = true;
                _basicDrawingBoard.PlantView.ClipboardPasteUnits();
                _basicDrawingBoard.DoNotRefresh = false;
                Refresh();
                return;
            }
            SendKeys.Send("^(v)");
        }
        #endregion

        #region Analyze Language
        /// <summary>
        /// This can load language file from a code (cs) file directory.
        /// </summary>
        /// <param name="codedirectory">
        /// A cs file directory. If it is a .cs file name then we will read the language directory for it.
        /// </param>
        private void AnalyzeLanguage(string codedirectory)
        {
            LanguageSupport.Instance().AnalyzeCode(codedirectory);
        }
        #endregion

        #region Menuitems
        /// <summary>
        /// A ToolStripItem's ToString returns its Text, which MainForm_OldLoad set to the example
        /// name, the key into the example dictionary.
        /// </summary>
        private void mi_examples_Click(object sender, EventArgs e)
        {
            LoadNewProject(this, new StringEventArgs(_examples.Examples[sender.ToString()].FullPath));
        }

        #region About us Section
        private void mi_about_Click(object sender, EventArgs e)
        {
            AboutForm af = new AboutForm();
            af.ShowDialog(this);
        }
        #endregion
        #region Language Section
        /// <summary>
        /// Registers each control with a setter and a translation key, so LanguageSupport can
        /// retitle them whenever the language changes; tab pages use a lambda that sets
        /// DyTabPage.Title.
        /// </summary>
        private void SetupLanguage()
        {
            Action<object, string> setTabPageTitle = (x, val) => ((DyTabPage)x).Title = val;

            LanguageSupport lang = LanguageSupport.Instance();
            lang.LanguageChanged += lang_LanguageChanged;
            this.Text = "SUMO";
            lang.AddControl(mi_file, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENU_FILEMENU");
            lang.AddControl(mi_language, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENU_LANGUAGES");
            // Tab Page titles on top of the program
            lang.AddControl(tp_drawingboard, setTabPageTitle, "@TR_DRAWINGBOARD_LABEL_TITLE");
            lang.AddControl(tp_modelsetup, setTabPageTitle, "@TR_MODELSETUP_LABEL_TITLE");
            lang.AddControl(tp_plantwide, setTabPageTitle, "@TR_PLANTWIDE_LABEL_TITLE");
            lang.AddControl(tp_simulate, setTabPageTitle, "@TR_SIMULATE_LABEL_TITLE");
            // Menu
            // Menu file
            lang.AddControl(mi_edit, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENU_EDIT");
            lang.AddControl(mi_delete, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_DELETE");
            lang.AddControl(mi_selectAll, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_SELECTALL");
            // Menu View
            lang.AddControl(mi_view, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENU_VIEW");
            lang.AddControl(mi_examples, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENU_EXAMPLES");
            lang.AddControl(mi_pipenames, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_SHOWPIPENAMES");
            lang.AddControl(mi_showProcUnitnames, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_SHOWPROCUNITNAMES");
            lang.AddControl(tp_monitor, setTabPageTitle, "@TR_MONITOR_LABEL_TITLE");
            // Menu file
            lang.AddControl(mi_newProject, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_NEWPROJECT");
            lang.AddControl(mi_openProject, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_OPENPROJECT");
            lang.AddControl(mi_save, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_SAVE");
            lang.AddControl(mi_saveAs, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_SAVEAS");
            lang.AddControl(mi_saveasemail, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_SAVEASEMAIL");
            lang.AddControl(mi_closeProject, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_CLOSEPROJECT");
            lang.AddControl(mi_exportTSV, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_EXPORTTSV");
            lang.AddControl(mi_quit, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_QUIT");
            // Menu edit
            lang.AddControl(mi_copy, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_COPY");
            lang.AddControl(mi_paste, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_PASTE");
            // Menu options
            lang.AddControl(mi_options, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENU_OPTIONS");
            // Menu help
            lang.AddControl(mi_help, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENU_HELP");
            // Menu options
            lang.AddControl(mi_unitsystem, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_UNITSYSTEMS");
            lang.AddControl(mi_zoomtype, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_ZOOMTYPE");
            lang.AddControl(mi_zoomtopleft, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_ZOOMTOPLEFT");
            lang.AddControl(mi_zoommouse, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_ZOOMMOUSE");
            // Menu help
            lang.AddControl(mi_manual, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_MANUAL");
            lang.AddControl(mi_bookOfSumo, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_BOOKOFSUMO");
            // Menu edit
            lang.AddControl(mi_clearSelection, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_CLEARSELECTION");
            // Menu plugins
            lang.AddControl(mi_plugins, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_PLUGINS");
            // Menu options
            lang.AddControl(mi_usersettings, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_USERSETTINGS");

            lang.AddControl(mi_advancedview, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_ADVANCEDVIEW");
            lang.AddControl(mi_zoomToPlant, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_ZOOMTOPLANT");

            lang.AddControl(mi_notes, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_NOTES");
            lang.AddControl(mi_corewindow, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_COREWINDOW");

            lang.AddControl(mi_viewnametypes, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_NAMETYPES");
            lang.AddControl(mi_switchtoGUInames, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_SWITCHTOGUINAMES");
            lang.AddControl(mi_switchtoSUMOnames, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_SWITCHTOSUMONAMES");

            lang.AddControl(mi_findUnitOrPipe, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_FINDUNITORPIPE");

            lang.AddControl(mi_debug, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_DEBUG");
            lang.AddControl(tp_input, setTabPageTitle, "@TR_INPUTSETUP_LABEL_TITLE");
            // Both input tab pages use the same title key.
            lang.AddControl(tp_inputconstants, setTabPageTitle, "@TR_INPUTSETUP_LABEL_TITLE");
            lang.AddControl(lb_undo, LanguageSupport.ControlText, "@TR_GUI_LABEL_POPUPPANEL_UNDO");
            lang.AddControl(mi_directories, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_DIRECTORIES");
            lang.AddControl(mi_installdir, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_DIRECTORIES_INSTALL");
            lang.AddControl(mi_modellib, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_DIRECTORIES_MODELLIB");
            lang.AddControl(mi_logdir, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_DIRECTORIES_LOGS");
            lang.AddControl(mi_projectdir, LanguageSupport.MenuItemText, "@TR_GUI_LABEL_MENUITEM_DIRECTORIES_PROJECT");
            lang.AddControl(lb_machinecode, LanguageSupport.ControlText, "@TR_GUI_LABEL_MACHINECODE");

            // Both label flags take the negated INI value, so exactly one of the two name-type
            // check marks ends up checked.
            SumoSettings.WorkingTableSettings.UnitLabelVisible =
            SumoSettings.WorkingTableSettings.PipeLabelVisible =
            !INIManager.Instance.GetBoolean("Default_Advanced_ShowCoreNames");
            mi_switchtoGUInames.Checked =
                SumoSettings.WorkingTableSettings.UnitLabelVisible &
                SumoSettings.WorkingTableSettings.PipeLabelVisible;
            mi_switchtoSUMOnames.Checked =
                !SumoSettings.WorkingTableSettings.UnitLabelVisible &
                !SumoSettings.WorkingTableSettings.PipeLabelVisible;
            // One menu item per available language, named after it; if listing the languages
            // throws, the language menu is hidden.
            try
            {
                foreach (string language in lang.GetLanguages())
                {
                    var tsmi = new ToolStripMenuItem(language);
                    tsmi.Name = language;
                    tsmi.Click += langitem_Click;
                    mi_language.DropDownItems.Add(tsmi);
                }
            }
            catch (Exception)
            {
                mi_language.Visible = false;
            }
            // The INI default language is applied with English as the fallback.
            try
            {
                lang.ChangeLanguage(_settings.GetDefaultLanguage());
            }
            catch (Exception)
            {
                lang.ChangeLanguage("English");
            }
        }

        private void lang_LanguageChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// The item text is the language name. A failure is broadcast as an info message and logged
        /// instead of being thrown.
        /// </summary>
        private void langitem_Click(object sender, EventArgs e)
        {
            try
            {
                LanguageSupport.Instance().ChangeLanguage(((ToolStripMenuItem)sender).Text);
                Refresh();
            }
            catch (Exception ex)
            {
                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization,
                    "Exception during language change: " + ex.Message,
                    "Please contact support@vendor.example and send them the log of this. You can reach the logs View->Directories->Logs. The needed log should be the latest.",
                    BasicErrorTypes.Info));
                SumoLogger.LogException(ex);
            }
        }
        #endregion

        /// <summary>
        /// Uses the primary selected unit, falls back to the first of several selected units, and
        /// otherwise asks the user to select one. Its fields are shown as key/value rows in a debug
        /// table window.
        /// </summary>
        private void mi_procunitinfo_Click(object sender, EventArgs e)
        {
            ProcUnit rftc = _basicDrawingBoard.PlantView.Selected;
            #region rftc == null
            if (rftc == null)
            {
                if (_basicDrawingBoard.PlantView.SelectedUnits.Any())
                {
                    rftc = _basicDrawingBoard.PlantView.SelectedUnits.First();
                }
                else
                {
                    SumoMessageBox.Show("You should select a process unit first");
                    return;
                }
            }
            #endregion
            List<KeyValuePair<string, string>> myData = new List<KeyValuePair<string, string>>();
            myData.Add(new KeyValuePair<string, string>("Identifier", rftc.Identifier.ToString()));
            myData.Add(new KeyValuePair<string, string>("Sumo Name", rftc.Name));
            myData.Add(new KeyValuePair<string, string>("Excel File", rftc.Shared.ExcelFile));
            myData.Add(new KeyValuePair<string, string>("Category", rftc.Shared.Category));
            myData.Add(new KeyValuePair<string, string>("Component Name", rftc.Shared.CompName));
            myData.Add(new KeyValuePair<string, string>("Multi Process Unit - Interface", rftc.Shared.MultiPU.CompName));
            myData.Add(new KeyValuePair<string, string>("Multi Process Unit - Size", rftc.Shared.MultiPU.ProcessUnits.Count.ToString()));
            myData.Add(new KeyValuePair<string, string>("Label Text", rftc.Label.Text));
            // A unit without a display port is shown as "(null)".
            myData.Add(new KeyValuePair<string, string>("Display Port", (rftc.DisplayPort == null) ? "(null)" : rftc.DisplayPort.OriginalName));
            DebugTableForm dtf = new DebugTableForm();
            dtf.SetDataSource(myData);
            dtf.Show();
        }


        /// <summary>
        /// Toggles the tooltip debug area drawing and sets the check mark to match.
        /// </summary>
        private void mi_debugtooltip_Click(object sender, EventArgs e)
        {
            ToolTipWindow.debugArea = !ToolTipWindow.debugArea;
            mi_debugtooltip.Checked = ToolTipWindow.debugArea;
        }

        /// <summary>
        /// Passes the folder path to Process.Start, and the shell opens it.
        /// </summary>
        private void mi_installdir_Click(object sender, EventArgs e)
        {
            Process.Start(_settings.InstallPath);
        }

        private void mi_logdir_Click(object sender, EventArgs e)
        {
            Process.Start(_settings.LogDirectory);
        }
        /// <summary>
        /// One settings dialog is created with the form and reused.
        /// </summary>
        private SettingsForm form_settings = new SettingsForm();

        /// <summary>
        /// The dialog is prepared with the current table before it opens; on OK the INI values are
        /// applied again through ApplyUserSettings.
        /// </summary>
        private void mi_usersettings_Click(object sender, EventArgs e)
        {
            form_settings.PrepareWidthData(_table);
            if (form_settings.ShowDialog() == DialogResult.OK)
            {
                ApplyUserSettings();
            }
        }
        #endregion

        /// <summary>
        /// Debug item that scans source files in a folder found relative to the application base
        /// directory.
        /// </summary>
        private void mi_anallang_Click(object sender, EventArgs e)
        {
            AnalyzeLanguage(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../src/Sumo1/Sumo/Sumo/"));
        }

        /// <summary>
        /// Marking the plant as modified makes the next switch to the input, monitor or simulate
        /// tab start a rebuild.
        /// </summary>
        private void mi_resetbuild_Click(object sender, EventArgs e)
        {
            if (_currentProject != null)
            {
                _currentProject.IsPlantModified = true;
            }
        }

        private void mi_manual_Click(object sender, EventArgs e)
        {
            Process.Start(AppDomain.CurrentDomain.BaseDirectory + "Manual/Sumo User Manual.pdf");
        }

        private void mi_bookOfSumo_Click(object sender, EventArgs e)
        {
            Process.Start(AppDomain.CurrentDomain.BaseDirectory + "Manual/The Book of SumoSlang.pdf");
        }

        /// <summary>
        /// The core window is initialized with the current core each time before it is shown.
        /// </summary>
        private void mi_corewindow_Click(object sender, EventArgs e)
        {
            form_acw.Init(_engine.Core);
            form_acw.Show();
        }

        private void mi_projectdir_Click(object sender, EventArgs e)
        {
            Process.Start(_currentProject.ProjectDataPath);
        }

        /// <summary>
        /// Opens only the first of the configured model base folders.
        /// </summary>
        private void mi_modellib_Click(object sender, EventArgs e)
        {
            Process.Start(_settings.GetModelBaseFolderPath()[0]);
        }

        /// <summary>
        /// Runs each time the window is activated, for example after the user edits the plantwide
        /// file in another program. The file's MD5 is compared with the one stored in the project.
        /// On a mismatch the new hash is stored, the plant is marked modified so a rebuild follows,
        /// and the translator drops its cached source for that file. It is skipped while a load
        /// runs or when there is no project.
        /// </summary>
        private void MainForm_Activated(object sender, EventArgs e)
        {
            if (_currentProject == null || _loadingFile) return;
            string md5 = DConv.MD5ofFile(_currentProject.GetPlantWideCodeFilePath());
            if (md5 != _currentProject.PlantwideMD5)
            {
                _currentProject.PlantwideMD5 = md5;
                _currentProject.IsPlantModified = true;
                _currentProject.Environment.UnitExpander.Translator
                    .RemoveSourceCode(_currentProject.GetPlantWideCodeFilePath());
            }
        }
    }
}
