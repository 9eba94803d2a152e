using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Support.Logging;

namespace Sumo.GUI.Basic.Panels
{
    /// <summary>
    /// The message pane below the main tabs. It lists the messages broadcast through
    /// TextBroadcaster.BroadcastingMsg and the issues of the loaded project, in the order they
    /// came; each category can be cleared on its own. The close button raises
    /// ProjectInfoPanelClose, the owner hides the pane.
    /// </summary>
    partial class ProjectInfoPanel : UserControl
    {
        private const int RowHeight = 22;

        private readonly List<SumoMessage> _messages = new List<SumoMessage>();

        public event EventHandler ProjectInfoPanelClose;

        public ProjectInfoPanel()
        {
            InitializeComponent();
            dgv_messages.RowTemplate.Height = RowHeight;
            TextBroadcaster.BroadcastingMsg += TextBroadcaster_BroadcastingMsg;
        }

        /// <summary>
        /// The messages shown, oldest first.
        /// </summary>
        public List<SumoMessage> Messages
        {
            get { return _messages; }
        }

        /// <summary>
        /// Replaces the project issues by the issues of this project, most urgent (highest
        /// priority) first.
        /// </summary>
        public void PopulateProjectInfo(BasicProject project)
        {
            _messages.RemoveAll(m => m.Category == SumoMessageCategory.ProjectIssues);
            foreach (BasicError error in project.ErrorManager.ErrorsList.OrderByDescending(er => er.Priority))
            {
                _messages.Add(new SumoMessage(SumoMessageCategory.ProjectIssues, error.Error, error.Suggestion, error.ErrorType));
            }
            RefreshList();
        }

        public void ClearMessages(SumoMessageCategory category)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => ClearMessages(category)));
                return;
            }
            _messages.RemoveAll(m => m.Category == category);
            RefreshList();
        }

        public void ClosePanel()
        {
            Hide();
        }

        public void DPIChanged(object sender, DPIChangedEventArgs e)
        {
            dgv_messages.RowTemplate.Height = (int)(RowHeight * Constants.DPI.DPIScale);
            RefreshList();
        }

        private void TextBroadcaster_BroadcastingMsg(object sender, MessageBroadcasterArgs e)
        {
            // Messages come from any thread; before the pane has a window they are only kept.
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => TextBroadcaster_BroadcastingMsg(sender, e)));
                return;
            }
            _messages.Add(e.Message);
            if (IsHandleCreated)
                RefreshList();
        }

        private void RefreshList()
        {
            dgv_messages.Rows.Clear();
            foreach (SumoMessage m in _messages)
            {
                dgv_messages.Rows.Add(m.MessageType.ToString(), m.Message, m.Suggestion);
            }
        }

        private void ProjectInfoPanel_HandleCreated(object sender, EventArgs e)
        {
            RefreshList();
        }

        private void bt_close_Click(object sender, EventArgs e)
        {
            if (ProjectInfoPanelClose != null)
                ProjectInfoPanelClose(this, EventArgs.Empty);
        }
    }
}
