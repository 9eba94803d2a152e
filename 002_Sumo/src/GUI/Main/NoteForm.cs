/*
 * Keeps a project's note text in a hideable rich text window and saves or loads it as notes.txt in
 * the project's data folder. Text set before the form has loaded is held in _storedText, and the
 * Load handler moves it into the box. GetText and SetText use that buffer or the box, guarded by a
 * lock on the form.
 */
using System;
using System.Windows.Forms;
using Sumo.Support.Logging;
using Sumo.Support.Conversion;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using System.IO;

namespace Sumo.GUI.Main
{
    partial class NoteForm : Form
    {
        /// <summary>
        /// Set only in the Load handler, inside the same lock as the copy of _storedText, so text
        /// set between the copy and the switch cannot be lost.
        /// </summary>
        bool _loaded;
        string _storedText = "";
        public NoteForm()
        {
            InitializeComponent();
        }

        public string GetText()
        {
            lock (this)
            {
                if (_loaded)
                {
                    return rtb.Text;
                }
                return _storedText;
            }
        }

        public void SetText(string text){
            lock (this)
            {
                if (!_loaded)
                {
                    _storedText = text;
                    return;
                }
                // After load, calls from another thread are queued to the UI thread and return
                // before the box is updated.
                if (this.InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(() => { rtb.Text = text; }));
                    return;
                }
                rtb.Text = text;
            }
        }    

        public void SaveNote(BasicProject project)
        {
            try
            {
                StreamWriter sw = new StreamWriter(Path.Combine(project.ProjectDataPath, "notes.txt"));
                sw.Write(GetText());
                sw.Close();
            }
            catch (Exception ex)
            {
                SumoLogger.LogException(ex);
                // On a failed save the text is copied to the clipboard so it is not lost, and then
                // an error box is shown.
                ClipboardWrapper.SetText(this.GetText());
                SumoMessageBox.Show(LanguageSupport.Instance().Translate("@ERROR_NOTES_UNABLETOSAVENOTES"), LanguageSupport.Instance().Translate("ERROR_GUI_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
        }

        public void LoadNote(BasicProject project)
        {
            try
            {
                string fullpath = Path.Combine(project.ProjectDataPath, "notes.txt");
                // A missing notes file leaves the current text as it is; read errors become a
                // warning on the project instead of an exception.
                if (SumoFileHandler.Exists(fullpath))
                {
                    StreamReader sr = new StreamReader(fullpath);
                    SetText(sr.ReadToEnd());
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                SumoLogger.LogException(ex);
                project.ErrorManager.AddError(BasicErrorTypes.Warning, LanguageSupport.Instance().Translate("@PROJECTISSUE_UNABLETOLOADNOTES"), LanguageSupport.Instance().Translate("@PROJECTISSUE_UNABLETOLOADNOTES_SUGGESTION"));

            }
        }

        private void NoteForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close by the user is turned into hiding, so the window and its text survive;
            // other close reasons, such as shutdown, close it normally.
            if (e.CloseReason != CloseReason.UserClosing)
            {
                return;
            }
            e.Cancel = true;
            Hide();
        }

        private void NoteForm_Load(object sender, EventArgs e)
        {
            lock (this)
            {
                rtb.Text = _storedText;
                _loaded = true;
            }
        }
    }
}
