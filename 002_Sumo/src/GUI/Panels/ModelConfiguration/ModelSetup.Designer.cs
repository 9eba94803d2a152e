namespace Sumo.GUI.Panels.ModelConfiguration
{
    partial class ModelSetup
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
            this.pn_advanced = new Sumo.GUI.Basic.Panels.DyPanel();
            this.ml_chooser = new Sumo.GUI.Basic.CategoryViewers.ModelLibraryViewer();
            this.lb_modellibrary = new System.Windows.Forms.Label();
            this.bt_backtomodeloptions = new System.Windows.Forms.Button();
            this.pn_right = new Sumo.GUI.Basic.Panels.DyPanel();
            this.pn_modeloptions = new Sumo.GUI.Basic.Panels.DyPanel();
            this.pn_optionlabels = new Sumo.GUI.Basic.Panels.DyScrollArea();
            this.bt_advanced = new System.Windows.Forms.Button();
            this.lb_modeloptions = new System.Windows.Forms.Label();
            this.pn_locals = new Sumo.GUI.Basic.Panels.DyPanel();
            this.lb_partable = new Sumo.GUI.Basic.CategoryViewers.DyListBox();
            this.lb_svtitle = new System.Windows.Forms.Label();
            this.lb_statevariables = new Sumo.GUI.Basic.CategoryViewers.DyListBox();
            this.lb_modelinfo = new System.Windows.Forms.Label();
            this.bt_modelparams = new System.Windows.Forms.Button();
            this.pn_table = new Sumo.GUI.Basic.Panels.DyPanel();
            this.sc_table = new System.Windows.Forms.SplitContainer();
            this.stv_globalParameters = new Sumo.GUI.Basic.TableViews.SumoFinalTableView();
            this.stv_states = new Sumo.GUI.Basic.TableViews.SumoFinalStateTable();
            this.lb_global = new System.Windows.Forms.Label();
            this.bt_resetglobal = new System.Windows.Forms.Button();
            this.stv_localstates = new Sumo.GUI.Basic.TableViews.SumoFinalStateTable();
            this.stv_localparameters = new Sumo.GUI.Basic.TableViews.SumoFinalTableView();
            this.lb_local = new System.Windows.Forms.Label();
            this.pb_elemshow = new System.Windows.Forms.PictureBox();
            this.fp = new Sumo.GUI.Basic.Panels.FourPanelControl();
            this.pn_advanced.SuspendLayout();
            this.pn_modeloptions.SuspendLayout();
            this.pn_locals.SuspendLayout();
            this.pn_table.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sc_table)).BeginInit();
            this.sc_table.Panel1.SuspendLayout();
            this.sc_table.Panel2.SuspendLayout();
            this.sc_table.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_elemshow)).BeginInit();
            this.fp.SuspendLayout();
            this.SuspendLayout();
            // 
            // pn_advanced
            // 
            this.pn_advanced.AutoVertical = false;
            this.pn_advanced.BackColor = System.Drawing.Color.White;
            this.pn_advanced.Controls.Add(this.ml_chooser);
            this.pn_advanced.Controls.Add(this.lb_modellibrary);
            this.pn_advanced.Controls.Add(this.bt_backtomodeloptions);
            this.pn_advanced.Location = new System.Drawing.Point(10, 10);
            this.pn_advanced.Margin = new System.Windows.Forms.Padding(4);
            this.pn_advanced.Name = "pn_advanced";
            this.pn_advanced.ShowScrollbars = false;
            this.pn_advanced.Size = new System.Drawing.Size(451, 231);
            this.pn_advanced.TabIndex = 0;
            this.pn_advanced.Resize += new System.EventHandler(this.pn_left_Resize);
            // 
            // ml_chooser
            // 
            this.ml_chooser.BackColor = System.Drawing.Color.White;
            this.ml_chooser.CategorySpace = 24F;
            this.ml_chooser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ml_chooser.ItemHeight = 20F;
            this.ml_chooser.LanguageComponent = "MODELSETUP";
            this.ml_chooser.Location = new System.Drawing.Point(0, 21);
            this.ml_chooser.Margin = new System.Windows.Forms.Padding(5);
            this.ml_chooser.MultipleSelectedColor = System.Drawing.Color.LightGray;
            this.ml_chooser.Name = "ml_chooser";
            this.ml_chooser.ScrollUp = 0F;
            this.ml_chooser.Selected = null;
            this.ml_chooser.SelectedColor = System.Drawing.Color.LightBlue;
            this.ml_chooser.ShowModelOpen = true;
            this.ml_chooser.Size = new System.Drawing.Size(451, 182);
            this.ml_chooser.TabIndex = 4;
            // 
            // lb_modellibrary
            // 
            this.lb_modellibrary.AutoSize = true;
            this.lb_modellibrary.BackColor = System.Drawing.Color.White;
            this.lb_modellibrary.Dock = System.Windows.Forms.DockStyle.Top;
            this.lb_modellibrary.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lb_modellibrary.ForeColor = System.Drawing.Color.Navy;
            this.lb_modellibrary.Location = new System.Drawing.Point(0, 0);
            this.lb_modellibrary.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_modellibrary.Name = "lb_modellibrary";
            this.lb_modellibrary.Size = new System.Drawing.Size(103, 21);
            this.lb_modellibrary.TabIndex = 3;
            this.lb_modellibrary.Text = "model library";
            // 
            // bt_backtomodeloptions
            // 
            this.bt_backtomodeloptions.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bt_backtomodeloptions.Location = new System.Drawing.Point(0, 203);
            this.bt_backtomodeloptions.Margin = new System.Windows.Forms.Padding(4);
            this.bt_backtomodeloptions.Name = "bt_backtomodeloptions";
            this.bt_backtomodeloptions.Size = new System.Drawing.Size(451, 28);
            this.bt_backtomodeloptions.TabIndex = 5;
            this.bt_backtomodeloptions.Text = "back";
            this.bt_backtomodeloptions.UseVisualStyleBackColor = true;
            this.bt_backtomodeloptions.Click += new System.EventHandler(this.bt_backtomodeloptions_Click);
            // 
            // pn_right
            // 
            this.pn_right.AutoVertical = false;
            this.pn_right.BackColor = System.Drawing.Color.White;
            this.pn_right.Location = new System.Drawing.Point(238, 10);
            this.pn_right.Margin = new System.Windows.Forms.Padding(4);
            this.pn_right.Name = "pn_right";
            this.pn_right.ShowScrollbars = true;
            this.pn_right.Size = new System.Drawing.Size(685, 231);
            this.pn_right.TabIndex = 0;
            // 
            // pn_modeloptions
            // 
            this.pn_modeloptions.AutoVertical = false;
            this.pn_modeloptions.BackColor = System.Drawing.Color.Gray;
            this.pn_modeloptions.Controls.Add(this.pn_optionlabels);
            this.pn_modeloptions.Controls.Add(this.bt_advanced);
            this.pn_modeloptions.Controls.Add(this.lb_modeloptions);
            this.pn_modeloptions.Location = new System.Drawing.Point(10, 10);
            this.pn_modeloptions.Margin = new System.Windows.Forms.Padding(4);
            this.pn_modeloptions.Name = "pn_modeloptions";
            this.pn_modeloptions.ShowScrollbars = false;
            this.pn_modeloptions.Size = new System.Drawing.Size(218, 231);
            this.pn_modeloptions.TabIndex = 1;
            // 
            // pn_optionlabels
            // 
            this.pn_optionlabels.AutoHorizontal = true;
            this.pn_optionlabels.AutoHorizontalVal = 0;
            this.pn_optionlabels.AutoVertical = true;
            this.pn_optionlabels.AutoVerticalVal = 0;
            this.pn_optionlabels.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.pn_optionlabels.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pn_optionlabels.Location = new System.Drawing.Point(0, 21);
            this.pn_optionlabels.Margin = new System.Windows.Forms.Padding(4);
            this.pn_optionlabels.Name = "pn_optionlabels";
            this.pn_optionlabels.ShowScrollbars = true;
            this.pn_optionlabels.Size = new System.Drawing.Size(218, 182);
            this.pn_optionlabels.TabIndex = 5;
            // 
            // bt_advanced
            // 
            this.bt_advanced.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bt_advanced.Location = new System.Drawing.Point(0, 203);
            this.bt_advanced.Margin = new System.Windows.Forms.Padding(4);
            this.bt_advanced.Name = "bt_advanced";
            this.bt_advanced.Size = new System.Drawing.Size(218, 28);
            this.bt_advanced.TabIndex = 6;
            this.bt_advanced.Text = "advanced";
            this.bt_advanced.UseVisualStyleBackColor = true;
            this.bt_advanced.Click += new System.EventHandler(this.bt_advanced_Click);
            // 
            // lb_modeloptions
            // 
            this.lb_modeloptions.AutoSize = true;
            this.lb_modeloptions.BackColor = System.Drawing.Color.White;
            this.lb_modeloptions.Dock = System.Windows.Forms.DockStyle.Top;
            this.lb_modeloptions.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lb_modeloptions.ForeColor = System.Drawing.Color.Navy;
            this.lb_modeloptions.Location = new System.Drawing.Point(0, 0);
            this.lb_modeloptions.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_modeloptions.Name = "lb_modeloptions";
            this.lb_modeloptions.Size = new System.Drawing.Size(110, 21);
            this.lb_modeloptions.TabIndex = 4;
            this.lb_modeloptions.Text = "model options";
            // 
            // pn_locals
            // 
            this.pn_locals.AutoVertical = false;
            this.pn_locals.BackColor = System.Drawing.Color.White;
            this.pn_locals.Controls.Add(this.lb_partable);
            this.pn_locals.Controls.Add(this.lb_svtitle);
            this.pn_locals.Controls.Add(this.lb_statevariables);
            this.pn_locals.Controls.Add(this.lb_modelinfo);
            this.pn_locals.Controls.Add(this.bt_modelparams);
            this.pn_locals.Location = new System.Drawing.Point(10, 251);
            this.pn_locals.Margin = new System.Windows.Forms.Padding(4);
            this.pn_locals.Name = "pn_locals";
            this.pn_locals.ShowScrollbars = false;
            this.pn_locals.Size = new System.Drawing.Size(218, 231);
            this.pn_locals.TabIndex = 0;
            this.pn_locals.Resize += new System.EventHandler(this.pn_locals_Resize);
            // 
            // lb_partable
            // 
            this.lb_partable.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lb_partable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lb_partable.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.lb_partable.FormattingEnabled = true;
            this.lb_partable.Location = new System.Drawing.Point(0, 21);
            this.lb_partable.Margin = new System.Windows.Forms.Padding(4);
            this.lb_partable.Name = "lb_partable";
            this.lb_partable.Size = new System.Drawing.Size(218, 135);
            this.lb_partable.TabIndex = 2;
            this.lb_partable.SelectedIndexChanged += new System.EventHandler(this.lb_partable_SelectedIndexChanged);
            // 
            // lb_svtitle
            // 
            this.lb_svtitle.AutoSize = true;
            this.lb_svtitle.BackColor = System.Drawing.Color.White;
            this.lb_svtitle.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lb_svtitle.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lb_svtitle.ForeColor = System.Drawing.Color.Navy;
            this.lb_svtitle.Location = new System.Drawing.Point(0, 156);
            this.lb_svtitle.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_svtitle.Name = "lb_svtitle";
            this.lb_svtitle.Size = new System.Drawing.Size(111, 21);
            this.lb_svtitle.TabIndex = 6;
            this.lb_svtitle.Text = "state variables";
            this.lb_svtitle.Visible = false;
            // 
            // lb_statevariables
            // 
            this.lb_statevariables.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lb_statevariables.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lb_statevariables.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.lb_statevariables.FormattingEnabled = true;
            this.lb_statevariables.Items.AddRange(new object[] {
            "State Variables"});
            this.lb_statevariables.Location = new System.Drawing.Point(0, 177);
            this.lb_statevariables.Margin = new System.Windows.Forms.Padding(4);
            this.lb_statevariables.Name = "lb_statevariables";
            this.lb_statevariables.Size = new System.Drawing.Size(218, 26);
            this.lb_statevariables.TabIndex = 5;
            this.lb_statevariables.Visible = false;
            this.lb_statevariables.SelectedIndexChanged += new System.EventHandler(this.lb_statevariables_SelectedIndexChanged);
            // 
            // lb_modelinfo
            // 
            this.lb_modelinfo.AutoSize = true;
            this.lb_modelinfo.BackColor = System.Drawing.Color.White;
            this.lb_modelinfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.lb_modelinfo.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lb_modelinfo.ForeColor = System.Drawing.Color.Navy;
            this.lb_modelinfo.Location = new System.Drawing.Point(0, 0);
            this.lb_modelinfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_modelinfo.Name = "lb_modelinfo";
            this.lb_modelinfo.Size = new System.Drawing.Size(138, 21);
            this.lb_modelinfo.TabIndex = 4;
            this.lb_modelinfo.Text = "model parameters";
            // 
            // bt_modelparams
            // 
            this.bt_modelparams.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bt_modelparams.Location = new System.Drawing.Point(0, 203);
            this.bt_modelparams.Margin = new System.Windows.Forms.Padding(4);
            this.bt_modelparams.Name = "bt_modelparams";
            this.bt_modelparams.Size = new System.Drawing.Size(218, 28);
            this.bt_modelparams.TabIndex = 6;
            this.bt_modelparams.Text = "advanced";
            this.bt_modelparams.UseVisualStyleBackColor = true;
            this.bt_modelparams.Click += new System.EventHandler(this.bt_modelparams_Click);
            // 
            // pn_table
            // 
            this.pn_table.AutoVertical = false;
            this.pn_table.BackColor = System.Drawing.Color.White;
            this.pn_table.Controls.Add(this.sc_table);
            this.pn_table.Location = new System.Drawing.Point(238, 251);
            this.pn_table.Margin = new System.Windows.Forms.Padding(4);
            this.pn_table.Name = "pn_table";
            this.pn_table.ShowScrollbars = false;
            this.pn_table.Size = new System.Drawing.Size(685, 231);
            this.pn_table.TabIndex = 0;
            // 
            // sc_table
            // 
            this.sc_table.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sc_table.Location = new System.Drawing.Point(0, 0);
            this.sc_table.Margin = new System.Windows.Forms.Padding(4);
            this.sc_table.Name = "sc_table";
            // 
            // sc_table.Panel1
            // 
            this.sc_table.Panel1.Controls.Add(this.stv_globalParameters);
            this.sc_table.Panel1.Controls.Add(this.stv_states);
            this.sc_table.Panel1.Controls.Add(this.lb_global);
            this.sc_table.Panel1.Controls.Add(this.bt_resetglobal);
            // 
            // sc_table.Panel2
            // 
            this.sc_table.Panel2.Controls.Add(this.stv_localstates);
            this.sc_table.Panel2.Controls.Add(this.stv_localparameters);
            this.sc_table.Panel2.Controls.Add(this.lb_local);
            this.sc_table.Panel2.Controls.Add(this.pb_elemshow);
            this.sc_table.Size = new System.Drawing.Size(685, 231);
            this.sc_table.SplitterDistance = 342;
            this.sc_table.SplitterWidth = 5;
            this.sc_table.TabIndex = 2;
            // 
            // stv_globalParameters
            // 
            this.stv_globalParameters.AllowRemoveColumns = false;
            this.stv_globalParameters.AllowRemoveRows = false;
            this.stv_globalParameters.Columns = null;
            this.stv_globalParameters.DataSource = null;
            this.stv_globalParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stv_globalParameters.DragRows = false;
            this.stv_globalParameters.FormatExponentialMaxLimit = 1000000D;
            this.stv_globalParameters.FormatExponentialMinLimit = 9.99999974737875E-06D;
            this.stv_globalParameters.Location = new System.Drawing.Point(0, 17);
            this.stv_globalParameters.Margin = new System.Windows.Forms.Padding(5);
            this.stv_globalParameters.Name = "stv_globalParameters";
            this.stv_globalParameters.NotEditableBackcolor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.stv_globalParameters.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.stv_globalParameters.ParameterDescriptor = null;
            this.stv_globalParameters.Size = new System.Drawing.Size(342, 186);
            this.stv_globalParameters.TabIndex = 0;
            this.stv_globalParameters.UnitConverter = null;
            // 
            // stv_states
            // 
            this.stv_states.AllowRemoveColumns = false;
            this.stv_states.AllowRemoveRows = false;
            this.stv_states.Columns = null;
            this.stv_states.DataSource = null;
            this.stv_states.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stv_states.DragRows = false;
            this.stv_states.FormatExponentialMaxLimit = 1000000D;
            this.stv_states.FormatExponentialMinLimit = 9.99999974737875E-06D;
            this.stv_states.Location = new System.Drawing.Point(0, 17);
            this.stv_states.Margin = new System.Windows.Forms.Padding(5);
            this.stv_states.Name = "stv_states";
            this.stv_states.NotEditableBackcolor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.stv_states.ParameterDescriptor = null;
            this.stv_states.Size = new System.Drawing.Size(342, 186);
            this.stv_states.TabIndex = 1;
            this.stv_states.UnitConverter = null;
            // 
            // lb_global
            // 
            this.lb_global.Dock = System.Windows.Forms.DockStyle.Top;
            this.lb_global.Location = new System.Drawing.Point(0, 0);
            this.lb_global.Name = "lb_global";
            this.lb_global.Size = new System.Drawing.Size(342, 17);
            this.lb_global.TabIndex = 2;
            this.lb_global.Text = "Global Model Parameters";
            this.lb_global.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // bt_resetglobal
            // 
            this.bt_resetglobal.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bt_resetglobal.Location = new System.Drawing.Point(0, 203);
            this.bt_resetglobal.Name = "bt_resetglobal";
            this.bt_resetglobal.Size = new System.Drawing.Size(342, 28);
            this.bt_resetglobal.TabIndex = 3;
            this.bt_resetglobal.Text = "reset to default";
            this.bt_resetglobal.UseVisualStyleBackColor = true;
            this.bt_resetglobal.Click += new System.EventHandler(this.bt_resetglobal_Click);
            // 
            // stv_localstates
            // 
            this.stv_localstates.AllowDrop = true;
            this.stv_localstates.AllowRemoveColumns = false;
            this.stv_localstates.AllowRemoveRows = false;
            this.stv_localstates.Columns = null;
            this.stv_localstates.DataSource = null;
            this.stv_localstates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stv_localstates.DragRows = false;
            this.stv_localstates.FormatExponentialMaxLimit = 1000000D;
            this.stv_localstates.FormatExponentialMinLimit = 9.99999974737875E-06D;
            this.stv_localstates.Location = new System.Drawing.Point(176, 17);
            this.stv_localstates.Margin = new System.Windows.Forms.Padding(5);
            this.stv_localstates.Name = "stv_localstates";
            this.stv_localstates.NotEditableBackcolor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.stv_localstates.ParameterDescriptor = null;
            this.stv_localstates.Size = new System.Drawing.Size(162, 214);
            this.stv_localstates.TabIndex = 5;
            this.stv_localstates.UnitConverter = null;
            this.stv_localstates.DragDrop += new System.Windows.Forms.DragEventHandler(this.stv_localstates_DragDrop);
            this.stv_localstates.DragEnter += new System.Windows.Forms.DragEventHandler(this.stv_localstates_DragEnter);
            // 
            // stv_localparameters
            // 
            this.stv_localparameters.AllowRemoveColumns = false;
            this.stv_localparameters.AllowRemoveRows = false;
            this.stv_localparameters.BackColor = System.Drawing.Color.White;
            this.stv_localparameters.Columns = null;
            this.stv_localparameters.DataSource = null;
            this.stv_localparameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stv_localparameters.DragRows = false;
            this.stv_localparameters.FormatExponentialMaxLimit = 1000000D;
            this.stv_localparameters.FormatExponentialMinLimit = 9.99999974737875E-06D;
            this.stv_localparameters.Location = new System.Drawing.Point(176, 17);
            this.stv_localparameters.Margin = new System.Windows.Forms.Padding(5);
            this.stv_localparameters.Name = "stv_localparameters";
            this.stv_localparameters.NotEditableBackcolor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.stv_localparameters.ParameterDescriptor = null;
            this.stv_localparameters.Size = new System.Drawing.Size(162, 214);
            this.stv_localparameters.TabIndex = 4;
            this.stv_localparameters.UnitConverter = null;
            this.stv_localparameters.DragDrop += new System.Windows.Forms.DragEventHandler(this.stv_localparameters_DragDrop);
            this.stv_localparameters.DragEnter += new System.Windows.Forms.DragEventHandler(this.stv_localparameters_DragEnter);
            // 
            // lb_local
            // 
            this.lb_local.Dock = System.Windows.Forms.DockStyle.Top;
            this.lb_local.Location = new System.Drawing.Point(176, 0);
            this.lb_local.Name = "lb_local";
            this.lb_local.Size = new System.Drawing.Size(162, 17);
            this.lb_local.TabIndex = 3;
            this.lb_local.Text = "Local Model Parameters";
            this.lb_local.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pb_elemshow
            // 
            this.pb_elemshow.Dock = System.Windows.Forms.DockStyle.Left;
            this.pb_elemshow.Location = new System.Drawing.Point(0, 0);
            this.pb_elemshow.Margin = new System.Windows.Forms.Padding(4);
            this.pb_elemshow.Name = "pb_elemshow";
            this.pb_elemshow.Size = new System.Drawing.Size(176, 231);
            this.pb_elemshow.TabIndex = 1;
            this.pb_elemshow.TabStop = false;
            this.pb_elemshow.Paint += new System.Windows.Forms.PaintEventHandler(this.pb_elemshow_Paint);
            // 
            // fp
            // 
            this.fp.BackColor = System.Drawing.Color.White;
            this.fp.BottomLeft = this.pn_locals;
            this.fp.BottomRight = this.pn_table;
            this.fp.Controls.Add(this.pn_locals);
            this.fp.Controls.Add(this.pn_table);
            this.fp.Controls.Add(this.pn_modeloptions);
            this.fp.Controls.Add(this.pn_right);
            this.fp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fp.HorizontalSplit = 0.25F;
            this.fp.Location = new System.Drawing.Point(0, 0);
            this.fp.Margin = new System.Windows.Forms.Padding(4);
            this.fp.MinSize = 50;
            this.fp.Name = "fp";
            this.fp.PanelsBackBottom = System.Drawing.Color.White;
            this.fp.PanelsBackTop = System.Drawing.Color.LightBlue;
            this.fp.Size = new System.Drawing.Size(933, 492);
            this.fp.TabIndex = 3;
            this.fp.TopLeft = this.pn_modeloptions;
            this.fp.TopRight = this.pn_right;
            this.fp.VerticalSplit = 0.5F;
            this.fp.SplitterMoved += new System.EventHandler(this.fp_SplitterMoved);
            // 
            // ModelSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.fp);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ModelSetup";
            this.Size = new System.Drawing.Size(933, 492);
            this.VisibleChanged += new System.EventHandler(this.ModelSetup_VisibleChanged);
            this.pn_advanced.ResumeLayout(false);
            this.pn_advanced.PerformLayout();
            this.pn_modeloptions.ResumeLayout(false);
            this.pn_modeloptions.PerformLayout();
            this.pn_locals.ResumeLayout(false);
            this.pn_locals.PerformLayout();
            this.pn_table.ResumeLayout(false);
            this.sc_table.Panel1.ResumeLayout(false);
            this.sc_table.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sc_table)).EndInit();
            this.sc_table.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_elemshow)).EndInit();
            this.fp.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private Sumo.GUI.Basic.Panels.DyPanel pn_advanced;
        private System.Windows.Forms.Label lb_modellibrary;
        private Sumo.GUI.Basic.Panels.DyPanel pn_right;
        private Sumo.GUI.Basic.Panels.DyPanel pn_locals;
        private System.Windows.Forms.Label lb_modelinfo;
        private Sumo.GUI.Basic.Panels.DyPanel pn_table;
        private Sumo.GUI.Basic.CategoryViewers.ModelLibraryViewer ml_chooser;
        private Sumo.GUI.Basic.CategoryViewers.DyListBox lb_partable;
        private System.Windows.Forms.SplitContainer sc_table;
        private System.Windows.Forms.PictureBox pb_elemshow;
        private Sumo.GUI.Basic.TableViews.SumoFinalTableView stv_globalParameters;
        private System.Windows.Forms.Label lb_svtitle;
        private Sumo.GUI.Basic.CategoryViewers.DyListBox lb_statevariables;
        private Sumo.GUI.Basic.TableViews.SumoFinalStateTable stv_states;
        private Sumo.GUI.Basic.Panels.DyPanel pn_modeloptions;
        private System.Windows.Forms.Label lb_modeloptions;
        private Sumo.GUI.Basic.Panels.DyScrollArea pn_optionlabels;
        private System.Windows.Forms.Button bt_backtomodeloptions;
        private System.Windows.Forms.Button bt_advanced;
        private System.Windows.Forms.Button bt_modelparams;
        private Sumo.GUI.Basic.Panels.FourPanelControl fp;
        private System.Windows.Forms.Label lb_global;
        private System.Windows.Forms.Label lb_local;
        private Sumo.GUI.Basic.TableViews.SumoFinalTableView stv_localparameters;
        private Sumo.GUI.Basic.TableViews.SumoFinalStateTable stv_localstates;
        private System.Windows.Forms.Button bt_resetglobal;
    }
}
