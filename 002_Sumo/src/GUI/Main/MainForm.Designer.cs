namespace Sumo.GUI.Main
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ofd_loadxml = new System.Windows.Forms.OpenFileDialog();
            this.mi_file = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_newProject = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_openProject = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_save = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_saveasemail = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_saveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_closeProject = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_exportTSV = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_quit = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_edit = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_undo = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_redo = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_copy = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_paste = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_selectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_clearSelection = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_delete = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_findUnitOrPipe = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_view = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_pipenames = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_showProcUnitnames = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_directories = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_projectdir = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_installdir = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_modellib = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_logdir = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_advancedview = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_viewnametypes = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_switchtoGUInames = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_switchtoSUMOnames = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_corewindow = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_zoomToPlant = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_notes = new System.Windows.Forms.ToolStripMenuItem();
            this.menu = new System.Windows.Forms.MenuStrip();
            this.mi_options = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_unitsystem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_zoomtype = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_zoomtopleft = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_zoommouse = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_language = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_usersettings = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_plugins = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_help = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_manual = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_examples = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_about = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_debug = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_anallang = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_resetbuild = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_debugtooltip = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_procunitinfo = new System.Windows.Forms.ToolStripMenuItem();
            this.gCCollectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_connectionCircles = new System.Windows.Forms.ToolStripMenuItem();
            this.ss = new System.Windows.Forms.StatusStrip();
            this.ts_log = new System.Windows.Forms.ToolStripStatusLabel();
            this.lb_status = new System.Windows.Forms.ToolStripStatusLabel();
            this.lb_model = new System.Windows.Forms.ToolStripStatusLabel();
            this.bt_messagepane = new System.Windows.Forms.ToolStripSplitButton();
            this.lb_graphicsStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.sfd_savetsv = new System.Windows.Forms.SaveFileDialog();
            this.pn_popupundo = new System.Windows.Forms.Panel();
            this.lb_undo = new System.Windows.Forms.Label();
            this.lb_undopopuptext = new System.Windows.Forms.Label();
            this.tm_autosave = new System.Windows.Forms.Timer(this.components);
            this.tm_heartbeat = new System.Windows.Forms.Timer(this.components);
            this._errorpanel = new Sumo.GUI.Basic.Panels.ProjectInfoPanel();
            this.tp_base = new Sumo.GUI.Basic.Panels.DyTabPage();
            this._welcome = new Sumo.GUI.Panels.WelcomeToSumo.WelcomeScreen();
            this.lb_machinecode = new System.Windows.Forms.Label();
            this.tb_machinecode = new System.Windows.Forms.TextBox();
            this.tc = new Sumo.GUI.Basic.Panels.DyTabControl();
            this.tp_drawingboard = new Sumo.GUI.Basic.Panels.DyTabPage();
            this.dboard = new Sumo.GUI.Panels.PlantConfiguration.DrawingBoard();
            this.tp_modelsetup = new Sumo.GUI.Basic.Panels.DyTabPage();
            this.msetup = new Sumo.GUI.Panels.ModelConfiguration.ModelSetup();
            this.tp_input = new Sumo.GUI.Basic.Panels.DyTabPage();
            this.inputsetup = new Sumo.GUI.Panels.InputConfiguration.InputDynamicSetup();
            this.tp_inputconstants = new Sumo.GUI.Basic.Panels.DyTabPage();
            this.inputconstants = new Sumo.GUI.Panels.InputConfiguration.InputConstantsSetup();
            this.tp_monitor = new Sumo.GUI.Basic.Panels.DyTabPage();
            this.monitor = new Sumo.GUI.Panels.OutputConfiguration.Monitor();
            this.tp_plantwide = new Sumo.GUI.Basic.Panels.DyTabPage();
            this.plantwide = new Sumo.GUI.Panels.PlantWide.PlantWideCode();
            this.tp_simulate = new Sumo.GUI.Basic.Panels.DyTabPage();
            this.sim = new Sumo.GUI.Panels.Simulation.Simulate();
            this.lb_statusCopy = new System.Windows.Forms.Label();
            this.mi_bookOfSumo = new System.Windows.Forms.ToolStripMenuItem();
            this.menu.SuspendLayout();
            this.ss.SuspendLayout();
            this.pn_popupundo.SuspendLayout();
            this.tp_base.SuspendLayout();
            this.tp_drawingboard.SuspendLayout();
            this.tp_modelsetup.SuspendLayout();
            this.tp_input.SuspendLayout();
            this.tp_inputconstants.SuspendLayout();
            this.tp_monitor.SuspendLayout();
            this.tp_plantwide.SuspendLayout();
            this.tp_simulate.SuspendLayout();
            this.SuspendLayout();
            // 
            // ofd_loadxml
            // 
            this.ofd_loadxml.Filter = "SumoGUI project *.sumo|*.sumo";
            // 
            // mi_file
            // 
            this.mi_file.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_newProject,
            this.mi_openProject,
            this.toolStripSeparator1,
            this.mi_save,
            this.mi_saveasemail,
            this.mi_saveAs,
            this.toolStripSeparator2,
            this.mi_closeProject,
            this.toolStripSeparator3,
            this.mi_exportTSV,
            this.toolStripSeparator4,
            this.mi_quit});
            this.mi_file.Name = "mi_file";
            this.mi_file.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F)));
            this.mi_file.Size = new System.Drawing.Size(42, 24);
            this.mi_file.Text = "file";
            // 
            // mi_newProject
            // 
            this.mi_newProject.Name = "mi_newProject";
            this.mi_newProject.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.mi_newProject.Size = new System.Drawing.Size(221, 26);
            this.mi_newProject.Text = "newProject";
            this.mi_newProject.Click += new System.EventHandler(this.mi_newProject_Click);
            // 
            // mi_openProject
            // 
            this.mi_openProject.Name = "mi_openProject";
            this.mi_openProject.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.mi_openProject.Size = new System.Drawing.Size(221, 26);
            this.mi_openProject.Text = "openProject";
            this.mi_openProject.Click += new System.EventHandler(this.mi_openProject_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(218, 6);
            // 
            // mi_save
            // 
            this.mi_save.Name = "mi_save";
            this.mi_save.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.mi_save.Size = new System.Drawing.Size(221, 26);
            this.mi_save.Text = "save";
            // 
            // mi_saveasemail
            // 
            this.mi_saveasemail.Name = "mi_saveasemail";
            this.mi_saveasemail.Size = new System.Drawing.Size(221, 26);
            this.mi_saveasemail.Text = "save as email";
            // 
            // mi_saveAs
            // 
            this.mi_saveAs.Name = "mi_saveAs";
            this.mi_saveAs.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.S)));
            this.mi_saveAs.Size = new System.Drawing.Size(221, 26);
            this.mi_saveAs.Text = "save as";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(218, 6);
            // 
            // mi_closeProject
            // 
            this.mi_closeProject.Name = "mi_closeProject";
            this.mi_closeProject.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F4)));
            this.mi_closeProject.Size = new System.Drawing.Size(221, 26);
            this.mi_closeProject.Text = "closeProject";
            this.mi_closeProject.Click += new System.EventHandler(this.mi_closeProject_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(218, 6);
            // 
            // mi_exportTSV
            // 
            this.mi_exportTSV.Name = "mi_exportTSV";
            this.mi_exportTSV.Size = new System.Drawing.Size(221, 26);
            this.mi_exportTSV.Text = "export TSV";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(218, 6);
            // 
            // mi_quit
            // 
            this.mi_quit.Name = "mi_quit";
            this.mi_quit.ShortcutKeyDisplayString = "Alt+F4";
            this.mi_quit.Size = new System.Drawing.Size(221, 26);
            this.mi_quit.Text = "quit";
            this.mi_quit.Click += new System.EventHandler(this.mi_quit_Click);
            // 
            // mi_edit
            // 
            this.mi_edit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_undo,
            this.mi_redo,
            this.toolStripMenuItem2,
            this.mi_copy,
            this.mi_paste,
            this.toolStripMenuItem3,
            this.mi_selectAll,
            this.mi_clearSelection,
            this.mi_delete,
            this.mi_findUnitOrPipe});
            this.mi_edit.Name = "mi_edit";
            this.mi_edit.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.E)));
            this.mi_edit.Size = new System.Drawing.Size(47, 24);
            this.mi_edit.Text = "edit";
            this.mi_edit.DropDownOpening += new System.EventHandler(this.mi_edit_DropDownOpening);
            // 
            // mi_undo
            // 
            this.mi_undo.Name = "mi_undo";
            this.mi_undo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            this.mi_undo.Size = new System.Drawing.Size(240, 26);
            this.mi_undo.Text = "undo";
            this.mi_undo.Click += new System.EventHandler(this.mi_undo_Click);
            // 
            // mi_redo
            // 
            this.mi_redo.Name = "mi_redo";
            this.mi_redo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
            this.mi_redo.Size = new System.Drawing.Size(240, 26);
            this.mi_redo.Text = "redo";
            this.mi_redo.Click += new System.EventHandler(this.mi_redo_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(237, 6);
            // 
            // mi_copy
            // 
            this.mi_copy.Name = "mi_copy";
            this.mi_copy.ShortcutKeyDisplayString = "Ctrl+C";
            this.mi_copy.Size = new System.Drawing.Size(240, 26);
            this.mi_copy.Text = "copy";
            this.mi_copy.Click += new System.EventHandler(this.mi_copy_Click);
            // 
            // mi_paste
            // 
            this.mi_paste.Name = "mi_paste";
            this.mi_paste.ShortcutKeyDisplayString = "Ctrl+V";
            this.mi_paste.Size = new System.Drawing.Size(240, 26);
            this.mi_paste.Text = "paste";
            this.mi_paste.Click += new System.EventHandler(this.mi_paste_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(237, 6);
            // 
            // mi_selectAll
            // 
            this.mi_selectAll.Name = "mi_selectAll";
            this.mi_selectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.mi_selectAll.Size = new System.Drawing.Size(240, 26);
            this.mi_selectAll.Text = "select all";
            this.mi_selectAll.Click += new System.EventHandler(this.mi_selectAll_Click);
            // 
            // mi_clearSelection
            // 
            this.mi_clearSelection.Name = "mi_clearSelection";
            this.mi_clearSelection.ShortcutKeyDisplayString = "ESC";
            this.mi_clearSelection.Size = new System.Drawing.Size(240, 26);
            this.mi_clearSelection.Text = "clear selection";
            this.mi_clearSelection.Click += new System.EventHandler(this.mi_clearSelection_Click);
            // 
            // mi_delete
            // 
            this.mi_delete.Name = "mi_delete";
            this.mi_delete.ShortcutKeyDisplayString = "Del";
            this.mi_delete.Size = new System.Drawing.Size(240, 26);
            this.mi_delete.Text = "delete selected";
            this.mi_delete.Click += new System.EventHandler(this.mi_delete_Click);
            // 
            // mi_findUnitOrPipe
            // 
            this.mi_findUnitOrPipe.Name = "mi_findUnitOrPipe";
            this.mi_findUnitOrPipe.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this.mi_findUnitOrPipe.Size = new System.Drawing.Size(240, 26);
            this.mi_findUnitOrPipe.Text = "find unit or pipe";
            this.mi_findUnitOrPipe.Click += new System.EventHandler(this.mi_findUnitOrPipe_Click);
            // 
            // mi_view
            // 
            this.mi_view.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_pipenames,
            this.mi_showProcUnitnames,
            this.mi_directories,
            this.mi_advancedview,
            this.mi_zoomToPlant,
            this.mi_notes});
            this.mi_view.Name = "mi_view";
            this.mi_view.Size = new System.Drawing.Size(51, 24);
            this.mi_view.Text = "view";
            // 
            // mi_pipenames
            // 
            this.mi_pipenames.Name = "mi_pipenames";
            this.mi_pipenames.Size = new System.Drawing.Size(295, 26);
            this.mi_pipenames.Text = "show pipenames";
            this.mi_pipenames.Click += new System.EventHandler(this.mi_showPipenames_Click);
            // 
            // mi_showProcUnitnames
            // 
            this.mi_showProcUnitnames.Name = "mi_showProcUnitnames";
            this.mi_showProcUnitnames.Size = new System.Drawing.Size(295, 26);
            this.mi_showProcUnitnames.Text = "show procunitnames";
            this.mi_showProcUnitnames.Click += new System.EventHandler(this.mi_showProcUnitnames_Click);
            // 
            // mi_directories
            // 
            this.mi_directories.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_projectdir,
            this.mi_installdir,
            this.mi_modellib,
            this.mi_logdir});
            this.mi_directories.Name = "mi_directories";
            this.mi_directories.Size = new System.Drawing.Size(295, 26);
            this.mi_directories.Text = "directories";
            // 
            // mi_projectdir
            // 
            this.mi_projectdir.Name = "mi_projectdir";
            this.mi_projectdir.Size = new System.Drawing.Size(194, 26);
            this.mi_projectdir.Text = "project directory";
            this.mi_projectdir.Click += new System.EventHandler(this.mi_projectdir_Click);
            // 
            // mi_installdir
            // 
            this.mi_installdir.Name = "mi_installdir";
            this.mi_installdir.Size = new System.Drawing.Size(194, 26);
            this.mi_installdir.Text = "install";
            this.mi_installdir.Click += new System.EventHandler(this.mi_installdir_Click);
            // 
            // mi_modellib
            // 
            this.mi_modellib.Name = "mi_modellib";
            this.mi_modellib.Size = new System.Drawing.Size(194, 26);
            this.mi_modellib.Text = "model library";
            this.mi_modellib.Click += new System.EventHandler(this.mi_modellib_Click);
            // 
            // mi_logdir
            // 
            this.mi_logdir.Name = "mi_logdir";
            this.mi_logdir.Size = new System.Drawing.Size(194, 26);
            this.mi_logdir.Text = "logs";
            this.mi_logdir.Click += new System.EventHandler(this.mi_logdir_Click);
            // 
            // mi_advancedview
            // 
            this.mi_advancedview.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_viewnametypes,
            this.mi_corewindow});
            this.mi_advancedview.Name = "mi_advancedview";
            this.mi_advancedview.Size = new System.Drawing.Size(295, 26);
            this.mi_advancedview.Text = "advanced";
            // 
            // mi_viewnametypes
            // 
            this.mi_viewnametypes.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_switchtoGUInames,
            this.mi_switchtoSUMOnames});
            this.mi_viewnametypes.Name = "mi_viewnametypes";
            this.mi_viewnametypes.Size = new System.Drawing.Size(169, 26);
            this.mi_viewnametypes.Text = "name types";
            // 
            // mi_switchtoGUInames
            // 
            this.mi_switchtoGUInames.Name = "mi_switchtoGUInames";
            this.mi_switchtoGUInames.Size = new System.Drawing.Size(236, 26);
            this.mi_switchtoGUInames.Text = "switch to GUI names";
            this.mi_switchtoGUInames.Click += new System.EventHandler(this.mi_switchtoGUInames_Click);
            // 
            // mi_switchtoSUMOnames
            // 
            this.mi_switchtoSUMOnames.Name = "mi_switchtoSUMOnames";
            this.mi_switchtoSUMOnames.Size = new System.Drawing.Size(236, 26);
            this.mi_switchtoSUMOnames.Text = "switch to SUMO names";
            this.mi_switchtoSUMOnames.Click += new System.EventHandler(this.mi_switchtoSUMOnames_Click);
            // 
            // mi_corewindow
            // 
            this.mi_corewindow.Name = "mi_corewindow";
            this.mi_corewindow.Size = new System.Drawing.Size(169, 26);
            this.mi_corewindow.Text = "core window";
            this.mi_corewindow.Click += new System.EventHandler(this.mi_corewindow_Click);
            // 
            // mi_zoomToPlant
            // 
            this.mi_zoomToPlant.Name = "mi_zoomToPlant";
            this.mi_zoomToPlant.ShortcutKeyDisplayString = "Ctrl+Home";
            this.mi_zoomToPlant.Size = new System.Drawing.Size(295, 26);
            this.mi_zoomToPlant.Text = "zoom to plant view";
            this.mi_zoomToPlant.Click += new System.EventHandler(this.mi_zoomToPlant_Click);
            // 
            // mi_notes
            // 
            this.mi_notes.Name = "mi_notes";
            this.mi_notes.Size = new System.Drawing.Size(295, 26);
            this.mi_notes.Text = "notes";
            this.mi_notes.Click += new System.EventHandler(this.mi_notes_Click);
            // 
            // menu
            // 
            this.menu.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_file,
            this.mi_edit,
            this.mi_view,
            this.mi_options,
            this.mi_plugins,
            this.mi_help,
            this.mi_debug});
            this.menu.Location = new System.Drawing.Point(0, 0);
            this.menu.Name = "menu";
            this.menu.Padding = new System.Windows.Forms.Padding(8, 2, 0, 2);
            this.menu.Size = new System.Drawing.Size(1360, 28);
            this.menu.TabIndex = 1;
            this.menu.Text = "menuStrip1";
            // 
            // mi_options
            // 
            this.mi_options.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_unitsystem,
            this.mi_zoomtype,
            this.mi_language,
            this.mi_usersettings});
            this.mi_options.Name = "mi_options";
            this.mi_options.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.O)));
            this.mi_options.Size = new System.Drawing.Size(71, 24);
            this.mi_options.Text = "options";
            // 
            // mi_unitsystem
            // 
            this.mi_unitsystem.Name = "mi_unitsystem";
            this.mi_unitsystem.Size = new System.Drawing.Size(166, 26);
            this.mi_unitsystem.Text = "unitsystem";
            // 
            // mi_zoomtype
            // 
            this.mi_zoomtype.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_zoomtopleft,
            this.mi_zoommouse});
            this.mi_zoomtype.Name = "mi_zoomtype";
            this.mi_zoomtype.Size = new System.Drawing.Size(166, 26);
            this.mi_zoomtype.Text = "zoomtype";
            this.mi_zoomtype.Visible = false;
            // 
            // mi_zoomtopleft
            // 
            this.mi_zoomtopleft.Checked = true;
            this.mi_zoomtopleft.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mi_zoomtopleft.Name = "mi_zoomtopleft";
            this.mi_zoomtopleft.Size = new System.Drawing.Size(186, 26);
            this.mi_zoomtopleft.Text = "top left corner";
            this.mi_zoomtopleft.Click += new System.EventHandler(this.mi_zoomtopleft_Click);
            // 
            // mi_zoommouse
            // 
            this.mi_zoommouse.Name = "mi_zoommouse";
            this.mi_zoommouse.Size = new System.Drawing.Size(186, 26);
            this.mi_zoommouse.Text = "mouse position";
            this.mi_zoommouse.Click += new System.EventHandler(this.mi_zoommouse_Click);
            // 
            // mi_language
            // 
            this.mi_language.Name = "mi_language";
            this.mi_language.Size = new System.Drawing.Size(166, 26);
            this.mi_language.Text = "language";
            this.mi_language.Visible = false;
            // 
            // mi_usersettings
            // 
            this.mi_usersettings.Name = "mi_usersettings";
            this.mi_usersettings.Size = new System.Drawing.Size(166, 26);
            this.mi_usersettings.Text = "user settings";
            this.mi_usersettings.Click += new System.EventHandler(this.mi_usersettings_Click);
            // 
            // mi_plugins
            // 
            this.mi_plugins.Name = "mi_plugins";
            this.mi_plugins.Size = new System.Drawing.Size(69, 24);
            this.mi_plugins.Text = "plugins";
            // 
            // mi_help
            // 
            this.mi_help.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_manual,
            this.mi_bookOfSumo,
            this.mi_examples,
            this.toolStripMenuItem1,
            this.mi_about});
            this.mi_help.Name = "mi_help";
            this.mi_help.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.H)));
            this.mi_help.Size = new System.Drawing.Size(50, 24);
            this.mi_help.Text = "help";
            // 
            // mi_manual
            // 
            this.mi_manual.Name = "mi_manual";
            this.mi_manual.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.mi_manual.Size = new System.Drawing.Size(181, 26);
            this.mi_manual.Text = "manual";
            this.mi_manual.Click += new System.EventHandler(this.mi_manual_Click);
            // 
            // mi_examples
            // 
            this.mi_examples.Name = "mi_examples";
            this.mi_examples.Size = new System.Drawing.Size(181, 26);
            this.mi_examples.Text = "examples";
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(178, 6);
            // 
            // mi_about
            // 
            this.mi_about.Name = "mi_about";
            this.mi_about.Size = new System.Drawing.Size(181, 26);
            this.mi_about.Text = "About SUMO";
            this.mi_about.Click += new System.EventHandler(this.mi_about_Click);
            // 
            // mi_debug
            // 
            this.mi_debug.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_anallang,
            this.mi_resetbuild,
            this.mi_debugtooltip,
            this.mi_procunitinfo,
            this.gCCollectToolStripMenuItem,
            this.mi_connectionCircles});
            this.mi_debug.Name = "mi_debug";
            this.mi_debug.Size = new System.Drawing.Size(66, 24);
            this.mi_debug.Text = "Debug";
            // 
            // mi_anallang
            // 
            this.mi_anallang.Name = "mi_anallang";
            this.mi_anallang.Size = new System.Drawing.Size(246, 26);
            this.mi_anallang.Text = "Analyze Language";
            this.mi_anallang.Click += new System.EventHandler(this.mi_anallang_Click);
            // 
            // mi_resetbuild
            // 
            this.mi_resetbuild.Name = "mi_resetbuild";
            this.mi_resetbuild.Size = new System.Drawing.Size(246, 26);
            this.mi_resetbuild.Text = "Reset Build";
            this.mi_resetbuild.Click += new System.EventHandler(this.mi_resetbuild_Click);
            // 
            // mi_debugtooltip
            // 
            this.mi_debugtooltip.Name = "mi_debugtooltip";
            this.mi_debugtooltip.Size = new System.Drawing.Size(246, 26);
            this.mi_debugtooltip.Text = "Debug Tooltip Area";
            this.mi_debugtooltip.Click += new System.EventHandler(this.mi_debugtooltip_Click);
            // 
            // mi_procunitinfo
            // 
            this.mi_procunitinfo.Name = "mi_procunitinfo";
            this.mi_procunitinfo.Size = new System.Drawing.Size(246, 26);
            this.mi_procunitinfo.Text = "Process Unit Info";
            this.mi_procunitinfo.Click += new System.EventHandler(this.mi_procunitinfo_Click);
            // 
            // gCCollectToolStripMenuItem
            // 
            this.gCCollectToolStripMenuItem.Name = "gCCollectToolStripMenuItem";
            this.gCCollectToolStripMenuItem.Size = new System.Drawing.Size(246, 26);
            this.gCCollectToolStripMenuItem.Text = "GC.Collect";
            this.gCCollectToolStripMenuItem.Click += new System.EventHandler(this.gCCollectToolStripMenuItem_Click);
            // 
            // mi_connectionCircles
            // 
            this.mi_connectionCircles.Name = "mi_connectionCircles";
            this.mi_connectionCircles.Size = new System.Drawing.Size(246, 26);
            this.mi_connectionCircles.Text = "Show Connection Circles";
            this.mi_connectionCircles.Click += new System.EventHandler(this.mi_connectionCircles_Click);
            // 
            // ss
            // 
            this.ss.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.ss.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ts_log,
            this.lb_status,
            this.lb_model,
            this.bt_messagepane,
            this.lb_graphicsStatus});
            this.ss.Location = new System.Drawing.Point(0, 661);
            this.ss.Name = "ss";
            this.ss.Padding = new System.Windows.Forms.Padding(1, 0, 19, 0);
            this.ss.Size = new System.Drawing.Size(1360, 26);
            this.ss.TabIndex = 2;
            this.ss.Text = "statusStrip1";
            // 
            // ts_log
            // 
            this.ts_log.Name = "ts_log";
            this.ts_log.Size = new System.Drawing.Size(0, 21);
            // 
            // lb_status
            // 
            this.lb_status.Name = "lb_status";
            this.lb_status.Size = new System.Drawing.Size(1140, 21);
            this.lb_status.Spring = true;
            this.lb_status.Text = "Ready for model setup";
            this.lb_status.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lb_status.TextChanged += new System.EventHandler(this.lb_status_TextChanged);
            // 
            // lb_model
            // 
            this.lb_model.Margin = new System.Windows.Forms.Padding(10, 3, 0, 2);
            this.lb_model.Name = "lb_model";
            this.lb_model.Size = new System.Drawing.Size(71, 21);
            this.lb_model.Text = "lb_model";
            // 
            // bt_messagepane
            // 
            this.bt_messagepane.AutoSize = false;
            this.bt_messagepane.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.None;
            this.bt_messagepane.DropDownButtonWidth = 0;
            this.bt_messagepane.Image = global::Sumo.Properties.Resources.msgpane;
            this.bt_messagepane.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bt_messagepane.Name = "bt_messagepane";
            this.bt_messagepane.Size = new System.Drawing.Size(30, 24);
            this.bt_messagepane.Text = " ";
            this.bt_messagepane.Click += new System.EventHandler(this.bt_messagepane_Click);
            this.bt_messagepane.Paint += new System.Windows.Forms.PaintEventHandler(this.bt_messagepane_Paint);
            // 
            // lb_graphicsStatus
            // 
            this.lb_graphicsStatus.Name = "lb_graphicsStatus";
            this.lb_graphicsStatus.Size = new System.Drawing.Size(89, 21);
            this.lb_graphicsStatus.Text = "Zoom 100%";
            // 
            // sfd_savetsv
            // 
            this.sfd_savetsv.Filter = "*.tsv|*.tsv";
            // 
            // pn_popupundo
            // 
            this.pn_popupundo.BackColor = System.Drawing.Color.Yellow;
            this.pn_popupundo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pn_popupundo.Controls.Add(this.lb_undo);
            this.pn_popupundo.Controls.Add(this.lb_undopopuptext);
            this.pn_popupundo.Location = new System.Drawing.Point(209, 86);
            this.pn_popupundo.Margin = new System.Windows.Forms.Padding(4);
            this.pn_popupundo.Name = "pn_popupundo";
            this.pn_popupundo.Size = new System.Drawing.Size(270, 32);
            this.pn_popupundo.TabIndex = 1;
            this.pn_popupundo.Visible = false;
            // 
            // lb_undo
            // 
            this.lb_undo.AutoSize = true;
            this.lb_undo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lb_undo.ForeColor = System.Drawing.Color.Navy;
            this.lb_undo.Location = new System.Drawing.Point(211, 7);
            this.lb_undo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_undo.Name = "lb_undo";
            this.lb_undo.Size = new System.Drawing.Size(40, 17);
            this.lb_undo.TabIndex = 1;
            this.lb_undo.Text = "undo";
            this.lb_undo.Click += new System.EventHandler(this.lb_undo_Click);
            // 
            // lb_undopopuptext
            // 
            this.lb_undopopuptext.AutoSize = true;
            this.lb_undopopuptext.Location = new System.Drawing.Point(4, 7);
            this.lb_undopopuptext.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_undopopuptext.Name = "lb_undopopuptext";
            this.lb_undopopuptext.Size = new System.Drawing.Size(158, 17);
            this.lb_undopopuptext.TabIndex = 0;
            this.lb_undopopuptext.Text = "Some text pops up here";
            // 
            // tm_heartbeat
            // 
            this.tm_heartbeat.Interval = 60000;
            this.tm_heartbeat.Tick += new System.EventHandler(this.tm_heartbeat_Tick);
            // 
            // _errorpanel
            // 
            this._errorpanel.BackColor = System.Drawing.Color.LightBlue;
            this._errorpanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._errorpanel.Location = new System.Drawing.Point(0, 474);
            this._errorpanel.Margin = new System.Windows.Forms.Padding(4);
            this._errorpanel.Name = "_errorpanel";
            this._errorpanel.Size = new System.Drawing.Size(1360, 187);
            this._errorpanel.TabIndex = 3;
            this._errorpanel.Visible = false;
            this._errorpanel.ProjectInfoPanelClose += new System.EventHandler(this._errorpanel_ProjectInfoPanelClose);
            // 
            // tp_base
            // 
            this.tp_base.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.tp_base.BackColorBottom = System.Drawing.Color.White;
            this.tp_base.BackColorTop = System.Drawing.Color.LightBlue;
            this.tp_base.BlinkTime = 0;
            this.tp_base.ButtonVisible = true;
            this.tp_base.Controls.Add(this._welcome);
            this.tp_base.Controls.Add(this.lb_machinecode);
            this.tp_base.Controls.Add(this.tb_machinecode);
            this.tp_base.Location = new System.Drawing.Point(233, 28);
            this.tp_base.Margin = new System.Windows.Forms.Padding(4);
            this.tp_base.Name = "tp_base";
            this.tp_base.Owner = null;
            this.tp_base.Size = new System.Drawing.Size(742, 319);
            this.tp_base.TabIndex = 1;
            this.tp_base.Title = "dyTabPage";
            this.tp_base.Resize += new System.EventHandler(this.tp_base_Resize);
            // 
            // _welcome
            // 
            this._welcome.Dock = System.Windows.Forms.DockStyle.Fill;
            this._welcome.Location = new System.Drawing.Point(0, 0);
            this._welcome.Margin = new System.Windows.Forms.Padding(4);
            this._welcome.Name = "_welcome";
            this._welcome.Size = new System.Drawing.Size(742, 319);
            this._welcome.TabIndex = 3;
            this._welcome.WE_RecentProject += new System.EventHandler<Sumo.Support.EventArguments.StringEventArgs>(this.LoadNewProject);
            this._welcome.WE_NewProject += new System.EventHandler(this.mi_newProject_Click);
            this._welcome.WE_OpenProject += new System.EventHandler(this.mi_openProject_Click);
            this._welcome.WE_ManualClicked += new System.EventHandler(this.mi_manual_Click);
            this._welcome.WE_LicenseExtend += new System.EventHandler(this._welcome_WE_LicenseExtend);
            // 
            // lb_machinecode
            // 
            this.lb_machinecode.AutoSize = true;
            this.lb_machinecode.Location = new System.Drawing.Point(5, 262);
            this.lb_machinecode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_machinecode.Name = "lb_machinecode";
            this.lb_machinecode.Size = new System.Drawing.Size(92, 17);
            this.lb_machinecode.TabIndex = 2;
            this.lb_machinecode.Text = "machinecode";
            this.lb_machinecode.Visible = false;
            // 
            // tb_machinecode
            // 
            this.tb_machinecode.BackColor = System.Drawing.Color.White;
            this.tb_machinecode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tb_machinecode.Location = new System.Drawing.Point(108, 255);
            this.tb_machinecode.Margin = new System.Windows.Forms.Padding(4);
            this.tb_machinecode.Name = "tb_machinecode";
            this.tb_machinecode.ReadOnly = true;
            this.tb_machinecode.Size = new System.Drawing.Size(133, 15);
            this.tb_machinecode.TabIndex = 1;
            this.tb_machinecode.Text = "MachineCode";
            this.tb_machinecode.Visible = false;
            // 
            // tc
            // 
            this.tc.BlinkingButtonBackBottom = System.Drawing.Color.DarkOrange;
            this.tc.BlinkingButtonBackTop = System.Drawing.Color.Orange;
            this.tc.BlinkingButtonBorder = System.Drawing.Color.Gray;
            this.tc.BlinkingButtonText = System.Drawing.Color.Gray;
            this.tc.ButtonBackBottom = System.Drawing.Color.LightBlue;
            this.tc.ButtonBackTop = System.Drawing.Color.White;
            this.tc.ButtonBorder = System.Drawing.Color.Gray;
            this.tc.ButtonHeight = 42;
            this.tc.ButtonMargin = 10;
            this.tc.ButtonText = System.Drawing.Color.Gray;
            this.tc.ButtonWidth = 180;
            this.tc.DisabledButtonBackBottom = System.Drawing.Color.FromArgb(190, 190, 190);
            this.tc.DisabledButtonBackTop = System.Drawing.Color.FromArgb(211, 211, 211);
            this.tc.DisabledButtonBorder = System.Drawing.Color.Gray;
            this.tc.DisabledButtonText = System.Drawing.Color.Gray;
            this.tc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tc.FirstButtonX = 0;
            this.tc.HoveredButtonBackBottom = System.Drawing.Color.FromArgb(145, 182, 233);
            this.tc.HoveredButtonBackTop = System.Drawing.Color.FromArgb(242, 248, 251);
            this.tc.HoveredButtonBorder = System.Drawing.Color.FromArgb(107, 107, 129);
            this.tc.HoveredButtonText = System.Drawing.Color.Gray;
            this.tc.Location = new System.Drawing.Point(0, 28);
            this.tc.Logo = null;
            this.tc.Margin = new System.Windows.Forms.Padding(4);
            this.tc.Name = "tc";
            this.tc.SelectedButtonBackBottom = System.Drawing.Color.Blue;
            this.tc.SelectedButtonBackTop = System.Drawing.Color.LightBlue;
            this.tc.SelectedButtonBorder = System.Drawing.Color.DarkBlue;
            this.tc.SelectedButtonText = System.Drawing.Color.White;
            this.tc.SelectedTabIndex = 0;
            this.tc.Size = new System.Drawing.Size(1360, 633);
            this.tc.TabIndex = 0;
            this.tc.TitleBackBottom = System.Drawing.Color.LightGray;
            this.tc.TitleBackTop = System.Drawing.Color.White;
            // 
            // tp_drawingboard
            // 
            this.tp_drawingboard.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.tp_drawingboard.BackColorBottom = System.Drawing.Color.White;
            this.tp_drawingboard.BackColorTop = System.Drawing.Color.LightBlue;
            this.tp_drawingboard.BlinkTime = 0;
            this.tp_drawingboard.ButtonVisible = true;
            this.tp_drawingboard.Controls.Add(this.dboard);
            this.tp_drawingboard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tp_drawingboard.Location = new System.Drawing.Point(0, 0);
            this.tp_drawingboard.Name = "tp_drawingboard";
            this.tp_drawingboard.Owner = this.tc;
            this.tp_drawingboard.Size = new System.Drawing.Size(1360, 590);
            this.tp_drawingboard.TabIndex = 0;
            this.tp_drawingboard.Title = "drawingboard";
            // 
            // dboard
            // 
            this.dboard.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.dboard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dboard.Energy = false;
            this.dboard.Location = new System.Drawing.Point(0, 0);
            this.dboard.Margin = new System.Windows.Forms.Padding(4);
            this.dboard.MyTabIndex = 0;
            this.dboard.Name = "dboard";
            this.dboard.PanelSelected = false;
            this.dboard.Size = new System.Drawing.Size(1360, 590);
            this.dboard.TabIndex = 0;
            // 
            // tp_modelsetup
            // 
            this.tp_modelsetup.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.tp_modelsetup.BackColorBottom = System.Drawing.Color.White;
            this.tp_modelsetup.BackColorTop = System.Drawing.Color.LightBlue;
            this.tp_modelsetup.BlinkTime = 0;
            this.tp_modelsetup.ButtonVisible = true;
            this.tp_modelsetup.Controls.Add(this.msetup);
            this.tp_modelsetup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tp_modelsetup.Location = new System.Drawing.Point(0, 0);
            this.tp_modelsetup.Name = "tp_modelsetup";
            this.tp_modelsetup.Owner = this.tc;
            this.tp_modelsetup.Size = new System.Drawing.Size(763, 373);
            this.tp_modelsetup.TabIndex = 1;
            this.tp_modelsetup.Title = "modelsetup";
            // 
            // msetup
            // 
            this.msetup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.msetup.Location = new System.Drawing.Point(0, 0);
            this.msetup.Margin = new System.Windows.Forms.Padding(4);
            this.msetup.MyTabIndex = 0;
            this.msetup.Name = "msetup";
            this.msetup.PanelSelected = false;
            this.msetup.Project = null;
            this.msetup.ShowAdvancedParameters = false;
            this.msetup.Size = new System.Drawing.Size(763, 373);
            this.msetup.TabIndex = 1;
            // 
            // tp_input
            // 
            this.tp_input.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.tp_input.BackColorBottom = System.Drawing.Color.White;
            this.tp_input.BackColorTop = System.Drawing.Color.LightBlue;
            this.tp_input.BlinkTime = 0;
            this.tp_input.ButtonVisible = true;
            this.tp_input.Controls.Add(this.inputsetup);
            this.tp_input.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tp_input.Location = new System.Drawing.Point(0, 0);
            this.tp_input.Name = "tp_input";
            this.tp_input.Owner = this.tc;
            this.tp_input.Size = new System.Drawing.Size(769, 490);
            this.tp_input.TabIndex = 3;
            this.tp_input.Title = "inputsetup";
            // 
            // inputsetup
            // 
            this.inputsetup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.inputsetup.Dynamics = false;
            this.inputsetup.Location = new System.Drawing.Point(0, 0);
            this.inputsetup.Margin = new System.Windows.Forms.Padding(4);
            this.inputsetup.MyTabIndex = 0;
            this.inputsetup.Name = "inputsetup";
            this.inputsetup.PanelSelected = false;
            this.inputsetup.Size = new System.Drawing.Size(769, 490);
            this.inputsetup.TabIndex = 3;
            // 
            // tp_inputconstants
            // 
            this.tp_inputconstants.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.tp_inputconstants.BackColorBottom = System.Drawing.Color.White;
            this.tp_inputconstants.BackColorTop = System.Drawing.Color.LightBlue;
            this.tp_inputconstants.BlinkTime = 0;
            this.tp_inputconstants.ButtonVisible = true;
            this.tp_inputconstants.Controls.Add(this.inputconstants);
            this.tp_inputconstants.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tp_inputconstants.Location = new System.Drawing.Point(0, 0);
            this.tp_inputconstants.Name = "tp_inputconstants";
            this.tp_inputconstants.Owner = this.tc;
            this.tp_inputconstants.Size = new System.Drawing.Size(769, 490);
            this.tp_inputconstants.TabIndex = 3;
            this.tp_inputconstants.Title = "inputconstantssetup";
            // 
            // inputconstants
            // 
            this.inputconstants.Dock = System.Windows.Forms.DockStyle.Fill;
            this.inputconstants.ExpandedArray = null;
            this.inputconstants.Location = new System.Drawing.Point(0, 0);
            this.inputconstants.Margin = new System.Windows.Forms.Padding(4);
            this.inputconstants.MyTabIndex = 0;
            this.inputconstants.Name = "inputconstants";
            this.inputconstants.PanelSelected = false;
            this.inputconstants.Project = null;
            this.inputconstants.ShowAdvancedParameters = false;
            this.inputconstants.Size = new System.Drawing.Size(769, 490);
            this.inputconstants.TabIndex = 3;
            // 
            // tp_monitor
            // 
            this.tp_monitor.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.tp_monitor.BackColorBottom = System.Drawing.Color.White;
            this.tp_monitor.BackColorTop = System.Drawing.Color.LightBlue;
            this.tp_monitor.BlinkTime = 0;
            this.tp_monitor.ButtonVisible = true;
            this.tp_monitor.Controls.Add(this.monitor);
            this.tp_monitor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tp_monitor.Location = new System.Drawing.Point(0, 0);
            this.tp_monitor.Name = "tp_monitor";
            this.tp_monitor.Owner = this.tc;
            this.tp_monitor.Size = new System.Drawing.Size(769, 468);
            this.tp_monitor.TabIndex = 4;
            this.tp_monitor.Title = "not-monitor";
            // 
            // monitor
            // 
            this.monitor.BackColor = System.Drawing.Color.White;
            this.monitor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.monitor.Location = new System.Drawing.Point(0, 0);
            this.monitor.Margin = new System.Windows.Forms.Padding(4);
            this.monitor.MyTabIndex = 0;
            this.monitor.Name = "monitor";
            this.monitor.PanelSelected = false;
            this.monitor.Project = null;
            this.monitor.Size = new System.Drawing.Size(769, 468);
            this.monitor.TabIndex = 4;
            // 
            // tp_plantwide
            // 
            this.tp_plantwide.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.tp_plantwide.BackColorBottom = System.Drawing.Color.White;
            this.tp_plantwide.BackColorTop = System.Drawing.Color.LightBlue;
            this.tp_plantwide.BlinkTime = 0;
            this.tp_plantwide.ButtonVisible = true;
            this.tp_plantwide.Controls.Add(this.plantwide);
            this.tp_plantwide.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tp_plantwide.Location = new System.Drawing.Point(0, 0);
            this.tp_plantwide.Name = "tp_plantwide";
            this.tp_plantwide.Owner = this.tc;
            this.tp_plantwide.Size = new System.Drawing.Size(769, 468);
            this.tp_plantwide.TabIndex = 2;
            this.tp_plantwide.Title = "plantwide";
            // 
            // plantwide
            // 
            this.plantwide.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plantwide.Location = new System.Drawing.Point(0, 0);
            this.plantwide.Margin = new System.Windows.Forms.Padding(4);
            this.plantwide.MyTabIndex = 0;
            this.plantwide.Name = "plantwide";
            this.plantwide.PanelSelected = false;
            this.plantwide.Project = null;
            this.plantwide.Size = new System.Drawing.Size(769, 468);
            this.plantwide.TabIndex = 3;
            // 
            // tp_simulate
            // 
            this.tp_simulate.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.tp_simulate.BackColorBottom = System.Drawing.Color.White;
            this.tp_simulate.BackColorTop = System.Drawing.Color.LightBlue;
            this.tp_simulate.BlinkTime = 0;
            this.tp_simulate.ButtonVisible = true;
            this.tp_simulate.Controls.Add(this.sim);
            this.tp_simulate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tp_simulate.Location = new System.Drawing.Point(0, 0);
            this.tp_simulate.Name = "tp_simulate";
            this.tp_simulate.Owner = this.tc;
            this.tp_simulate.Size = new System.Drawing.Size(769, 468);
            this.tp_simulate.TabIndex = 5;
            this.tp_simulate.Title = "simulate";
            // 
            // sim
            // 
            this.sim.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sim.HasRun = false;
            this.sim.Location = new System.Drawing.Point(0, 0);
            this.sim.Margin = new System.Windows.Forms.Padding(4);
            this.sim.MyTabIndex = 0;
            this.sim.Name = "sim";
            this.sim.PanelSelected = false;
            this.sim.Project = null;
            this.sim.Size = new System.Drawing.Size(769, 468);
            this.sim.TabIndex = 5;
            // 
            // lb_statusCopy
            // 
            this.lb_statusCopy.AutoSize = true;
            this.lb_statusCopy.Location = new System.Drawing.Point(81, 90);
            this.lb_statusCopy.Name = "lb_statusCopy";
            this.lb_statusCopy.Size = new System.Drawing.Size(97, 17);
            this.lb_statusCopy.TabIndex = 4;
            this.lb_statusCopy.Text = "lb_statusCopy";
            this.lb_statusCopy.Visible = false;
            // 
            // mi_bookOfSumo
            // 
            this.mi_bookOfSumo.Name = "mi_bookOfSumo";
            this.mi_bookOfSumo.Size = new System.Drawing.Size(181, 26);
            this.mi_bookOfSumo.Text = "book of sumo";
            this.mi_bookOfSumo.Click += new System.EventHandler(this.mi_bookOfSumo_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1360, 687);
            this.Controls.Add(this.lb_statusCopy);
            this.Controls.Add(this._errorpanel);
            this.Controls.Add(this.tp_base);
            this.Controls.Add(this.tc);
            this.Controls.Add(this.pn_popupundo);
            this.Controls.Add(this.menu);
            this.Controls.Add(this.ss);
            this.Icon = global::Sumo.Properties.Resources.Sumo_logo1;
            this.KeyPreview = true;
            this.MainMenuStrip = this.menu;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "MainForm";
            this.Text = "sumo gui";
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyUp);
            this.menu.ResumeLayout(false);
            this.menu.PerformLayout();
            this.ss.ResumeLayout(false);
            this.ss.PerformLayout();
            this.pn_popupundo.ResumeLayout(false);
            this.pn_popupundo.PerformLayout();
            this.tp_base.ResumeLayout(false);
            this.tp_base.PerformLayout();
            this.tp_drawingboard.ResumeLayout(false);
            this.tp_modelsetup.ResumeLayout(false);
            this.tp_input.ResumeLayout(false);
            this.tp_inputconstants.ResumeLayout(false);
            this.tp_monitor.ResumeLayout(false);
            this.tp_plantwide.ResumeLayout(false);
            this.tp_simulate.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        internal Sumo.GUI.Basic.Panels.DyTabControl tc;
        private Sumo.GUI.Basic.Panels.DyTabPage tp_drawingboard;
        private Sumo.GUI.Basic.Panels.DyTabPage tp_plantwide;
        private Sumo.GUI.Panels.PlantConfiguration.DrawingBoard dboard;
        private Sumo.GUI.Basic.Panels.DyTabPage tp_modelsetup;
        private System.Windows.Forms.OpenFileDialog ofd_loadxml;
        private Sumo.GUI.Panels.ModelConfiguration.ModelSetup msetup;
        private System.Windows.Forms.ToolStripMenuItem mi_file;
        private System.Windows.Forms.ToolStripMenuItem mi_save;
        private System.Windows.Forms.ToolStripMenuItem mi_saveAs;
        private System.Windows.Forms.ToolStripMenuItem mi_edit;
        private System.Windows.Forms.ToolStripMenuItem mi_undo;
        private System.Windows.Forms.ToolStripMenuItem mi_redo;
        private System.Windows.Forms.ToolStripMenuItem mi_delete;
        private System.Windows.Forms.ToolStripMenuItem mi_selectAll;
        private System.Windows.Forms.ToolStripMenuItem mi_clearSelection;
        private System.Windows.Forms.ToolStripMenuItem mi_copy;
        private System.Windows.Forms.ToolStripMenuItem mi_paste;
        private System.Windows.Forms.ToolStripMenuItem mi_view;
        private System.Windows.Forms.ToolStripMenuItem mi_pipenames;
        internal System.Windows.Forms.MenuStrip menu;
        private System.Windows.Forms.StatusStrip ss;
        private System.Windows.Forms.ToolStripStatusLabel ts_log;
        private System.Windows.Forms.ToolStripMenuItem mi_exportTSV;
        private System.Windows.Forms.SaveFileDialog sfd_savetsv;
        private Sumo.GUI.Basic.Panels.DyTabPage tp_input;
        private Sumo.GUI.Basic.Panels.DyTabPage tp_inputconstants;
        private Sumo.GUI.Basic.Panels.DyTabPage tp_monitor;
        private Sumo.GUI.Basic.Panels.DyTabPage tp_simulate;
        private Sumo.GUI.Panels.Simulation.Simulate sim;
        private Sumo.GUI.Panels.OutputConfiguration.Monitor monitor;
        private Sumo.GUI.Panels.PlantWide.PlantWideCode plantwide;
        private System.Windows.Forms.ToolStripStatusLabel lb_status;
        private System.Windows.Forms.Panel pn_popupundo;
        private System.Windows.Forms.Label lb_undo;
        private System.Windows.Forms.Label lb_undopopuptext;
        private Sumo.GUI.Panels.InputConfiguration.InputDynamicSetup inputsetup;
        private Sumo.GUI.Panels.InputConfiguration.InputConstantsSetup inputconstants;
        private System.Windows.Forms.ToolStripMenuItem mi_newProject;
        private System.Windows.Forms.ToolStripMenuItem mi_openProject;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem mi_closeProject;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem mi_quit;
        private System.Windows.Forms.ToolStripStatusLabel lb_graphicsStatus;
        private System.Windows.Forms.ToolStripMenuItem mi_help;
        private System.Windows.Forms.ToolStripMenuItem mi_about;
        private System.Windows.Forms.ToolStripMenuItem mi_showProcUnitnames;
        private System.Windows.Forms.ToolStripMenuItem mi_anallang;
        private System.Windows.Forms.ToolStripMenuItem mi_resetbuild;
        private System.Windows.Forms.ToolStripMenuItem mi_manual;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private Sumo.GUI.Basic.Panels.DyTabPage tp_base;
        private System.Windows.Forms.TextBox tb_machinecode;
        private System.Windows.Forms.Label lb_machinecode;
        private System.Windows.Forms.ToolStripMenuItem mi_debugtooltip;
        private System.Windows.Forms.ToolStripMenuItem mi_directories;
        private System.Windows.Forms.ToolStripMenuItem mi_installdir;
        private System.Windows.Forms.ToolStripMenuItem mi_logdir;
        private System.Windows.Forms.ToolStripStatusLabel lb_model;
        private System.Windows.Forms.ToolStripMenuItem mi_procunitinfo;
        public System.Windows.Forms.ToolStripMenuItem mi_plugins;
        private System.Windows.Forms.ToolStripMenuItem mi_advancedview;
        private System.Windows.Forms.ToolStripMenuItem mi_viewnametypes;
        private System.Windows.Forms.ToolStripMenuItem mi_switchtoGUInames;
        private System.Windows.Forms.ToolStripMenuItem mi_switchtoSUMOnames;
        private System.Windows.Forms.Timer tm_autosave;
        private Sumo.GUI.Basic.Panels.ProjectInfoPanel _errorpanel;
        private System.Windows.Forms.ToolStripSplitButton bt_messagepane;
        private Sumo.GUI.Panels.WelcomeToSumo.WelcomeScreen _welcome;
        private System.Windows.Forms.ToolStripMenuItem gCCollectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mi_options;
        private System.Windows.Forms.ToolStripMenuItem mi_unitsystem;
        private System.Windows.Forms.ToolStripMenuItem mi_zoomtype;
        private System.Windows.Forms.ToolStripMenuItem mi_zoomtopleft;
        private System.Windows.Forms.ToolStripMenuItem mi_zoommouse;
        private System.Windows.Forms.ToolStripMenuItem mi_language;
        private System.Windows.Forms.ToolStripMenuItem mi_usersettings;
        private System.Windows.Forms.ToolStripMenuItem mi_examples;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem mi_zoomToPlant;
        private System.Windows.Forms.ToolStripMenuItem mi_findUnitOrPipe;
        private System.Windows.Forms.ToolStripMenuItem mi_corewindow;
        private System.Windows.Forms.ToolStripMenuItem mi_projectdir;
        private System.Windows.Forms.ToolStripMenuItem mi_modellib;
        private System.Windows.Forms.ToolStripMenuItem mi_notes;
        private System.Windows.Forms.ToolStripMenuItem mi_connectionCircles;
        private System.Windows.Forms.Timer tm_heartbeat;
        private System.Windows.Forms.ToolStripMenuItem mi_saveasemail;
        private System.Windows.Forms.Label lb_statusCopy;
        public System.Windows.Forms.ToolStripMenuItem mi_debug;
        private System.Windows.Forms.ToolStripMenuItem mi_bookOfSumo;
    }
}
