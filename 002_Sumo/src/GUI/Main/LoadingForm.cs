using System;
using System.Windows.Forms;
using Sumo.Logic.Projects.V1;
using Sumo.Support.EventArguments;

namespace Sumo.GUI.Main
{
    /// <summary>
    /// Shows the steps of a project load. The load runs on a worker thread and reports through
    /// the project's LoadingEvent; the box hides itself at "Load finished" (94%). The main window
    /// keeps one box for all loads, so it is hidden, never closed.
    /// </summary>
    partial class LoadingForm : Form
    {
        private const int FinishedProgress = 94;

        private BasicProject _project;

        public LoadingForm()
        {
            InitializeComponent();
        }

        public void ShowLoadingProject(BasicProject project)
        {
            if (_project != null)
                _project.LoadingEvent -= project_LoadingEvent;
            _project = project;
            _project.LoadingEvent += project_LoadingEvent;
            lb_step.Text = "Opening project ...";
            pb_progress.Value = 0;
            Show();
            Refresh();
        }

        private void project_LoadingEvent(object sender, ProgressEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => project_LoadingEvent(sender, e)));
                return;
            }
            lb_step.Text = e.Message;
            pb_progress.Value = Math.Max(pb_progress.Minimum, Math.Min(pb_progress.Maximum, e.Progress));
            if (e.Progress >= FinishedProgress)
            {
                ((BasicProject)sender).LoadingEvent -= project_LoadingEvent;
                if (sender == _project)
                    _project = null;
                Hide();
            }
        }

        private void LoadingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
