/*
 * Shows one shared license dialog and checks license files through the core engine. CheckLicense
 * checks a stored path without showing the window, while Show opens the dialog modally. Both reset
 * the result to Close and return whatever the buttons or ApplyLicense leave in it. The dialog
 * starts collapsed to its top panel, and buttons reveal panels for the machine code, the ways to
 * apply a license and the server settings. The server, dongle and dongle-update buttons write a
 * small license file and pass it to ApplyLicense, which records valid paths in the registry and
 * sets the result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Sumo.Engine;
using Sumo.Support.Conversion;
using Sumo.Support.Logging;
using Microsoft.Win32;

namespace Sumo.GUI.Main
{
    partial class NoLicenseWindow : Form
    {
        public NoLicenseWindow()
        {
            InitializeComponent();
        }

        private void pb_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawIcon(SystemIcons.Exclamation, 0, 0);
        }

        /// <summary>
        /// Created on first use by CheckInstance; _core, _registryprefix and _result are
        /// overwritten at the start of each CheckLicense or Show call, so nothing from a previous
        /// call decides the next result.
        /// </summary>
        static NoLicenseWindow _instance;

        /// <summary>
        /// Creates the form lazily and registers its translatable texts with LanguageSupport only
        /// once. The demo button is left out because Show picks its text on each call.
        /// </summary>
        static void CheckInstance()
        {
            
            if (_instance == null)
            {
                _instance = new NoLicenseWindow();
                LanguageSupport l = LanguageSupport.Instance();
                l.AddControl(_instance.bt_apply, LanguageSupport.ControlText, "@TR_LICENSE_BUTTON_APPLY");
                l.AddControl(_instance.bt_licensefile, LanguageSupport.ControlText, "@TR_LICENSE_BUTTON_FILE");
                l.AddControl(_instance.bt_close, LanguageSupport.ControlText, "@TR_LICENSE_BUTTON_CLOSE");
                l.AddControl(_instance.bt_obtain, LanguageSupport.ControlText, "@TR_LICENSE_BUTTON_OBTAIN");
                l.AddControl(_instance.bt_copy, LanguageSupport.ControlText, "@TR_LICENSE_BUTTON_COPY");
                l.AddControl(_instance.lb_copyandsend, LanguageSupport.ControlText, "@TR_LICENSE_MICTOZENLANIA");
                l.AddControl(_instance.bt_network, LanguageSupport.ControlText, "@TR_LICENSE_BUTTON_NETWORK");
                l.AddControl(_instance.bt_dongle, LanguageSupport.ControlText, "@TR_LICENSE_BUTTON_DONGLE");
                l.AddControl(_instance.bt_updatedongle, LanguageSupport.ControlText, "@TR_LICENSE_BUTTON_UPDATEDONGLE");
            }
        }


        /// <summary>
        /// Checks a license file without opening the dialog. Passing false to ApplyLicense
        /// suppresses every message box, and if the file is not valid _result stays Close.
        /// </summary>
        public static LicenseResult CheckLicense(SumoCore core, string registryprefix, string licensefilepath)
        {
            CheckInstance();
            _instance._core = core;
            _instance._registryprefix = registryprefix;
            _instance._result = LicenseResult.Close;
            _instance.ApplyLicense(licensefilepath, false);
            return _instance._result;
        }


        private string _registryprefix = "";
        private LicenseResult _result = LicenseResult.Close;
        private SumoCore _core;
        /// <summary>
        /// Set by Show; when true, the demo button returns Demo at once instead of checking the
        /// demo license file.
        /// </summary>
        private bool _cont;

        /// <summary>
        /// Blocks in ShowDialog until a handler sets DialogResult. The value returned is _result,
        /// not the dialog result, so the dialog can end with Close, Demo, Full or Viewer. The
        /// machine code is shown read-only for copying, and the username box is prefilled with the
        /// current account name.
        /// </summary>
        public static LicenseResult Show(string text, string mic, SumoCore core, string registryprefix, bool cont = false)
        {
            CheckInstance();
            LanguageSupport.Instance().AddControl(_instance.bt_demo, LanguageSupport.ControlText, cont ? "@TR_LICENSE_BUTTON_CONT" : "@TR_LICENSE_BUTTON_DEMO");
            _instance._registryprefix = registryprefix;
            _instance.Text = LanguageSupport.Instance().Translate("@TR_LICENSE_TITLE");
            _instance.lb_text.Text = LanguageSupport.Instance().Translate(text);
            _instance.tb_mic.Text = mic;
            _instance.tb_name.Text = Environment.UserName;

            _instance._result = LicenseResult.Close;
            _instance._core = core;
            _instance._cont = cont;
            _instance.ShowDialog();
            return _instance._result;

        }



        /// <summary>
        /// Cancelling and hiding keeps the shared instance alive for the next Show or CheckLicense
        /// call. A modal window closes as it is (it is only hidden, not disposed): Mono enables
        /// the windows ShowDialog disabled only once the dialog has closed.
        /// </summary>
        private void NoLicenseWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Modal) return;
            Hide();
            e.Cancel = true;
            this.DialogResult = DialogResult.Cancel;
        }


        private void bt_close_Click(object sender, EventArgs e)
        {
            _result = LicenseResult.Close;
            this.DialogResult = DialogResult.Cancel;
        }

        private void bt_demo_Click(object sender, EventArgs e)
        {

            if (_cont)
            {
                _result = LicenseResult.Demo;
                this.DialogResult = DialogResult.Cancel;
            } else { 
                // Runs the demo license file beside the executable through the normal check with
                // messages. If it is invalid, _result stays Close and the dialog stays open; a
                // valid file has already ended the dialog because ApplyLicense sets DialogResult.
                _result = LicenseResult.Close;
                ApplyLicense(Path.Combine(Application.StartupPath, "demo.sumolic"));
                if (_result == LicenseResult.Demo)
                {
                    this.DialogResult = DialogResult.Cancel;
                }
            }
        }

        /// <summary>
        /// Cancelling the file picker leaves the dialog and the result untouched.
        /// </summary>
        private void bt_licensefile_Click(object sender, EventArgs e)
        {
            ofd_license.Title = LanguageSupport.Instance().Translate("@TR_LICENSE_APPLYTITLE");
            if (ofd_license.ShowDialog() == DialogResult.OK)
            {
                ApplyLicense(ofd_license.FileName);
            }
        }




        private void bt_copy_Click(object sender, EventArgs e)
        {
            ClipboardWrapper.SetText(tb_mic.Text);
        } 
    
        private void NoLicenseWindow_Shown(object sender, EventArgs e)
        {
            pn_mic.Hide();
            pn_network.Hide();
            pn_apply.Hide();
            // Height minus client height is the frame (title bar and borders), so adding the
            // visible panel's height fits the client area to just that panel. For example, a 39 px
            // frame and the 123 px top panel give a Height of 162.
            Height = pn.Height + Height - ClientRectangle.Height;

        }

        private void bt_obtain_Click(object sender, EventArgs e)
        {
            pn_mic.Show();
            pn_network.Hide();
            pn_apply.Hide();
            // Panels dock to the top in the order top, machine code, apply, server, so hiding one
            // moves the ones below it up. The Bottom of the lowest visible panel is therefore the
            // needed client height: 123 + 161 = 284 here.
            Height = pn_mic.Bottom + Height - ClientRectangle.Height;
        }

        private void bt_network_Click(object sender, EventArgs e)
        {
            pn_network.Show();
            pn_mic.Hide();
            pn_apply.Show();
            // The apply and server panels are both shown, so the server panel is lowest: 123 + 70
            // + 122 = 315.
            Height = pn_network.Bottom + Height - ClientRectangle.Height;
        }

        private void bt_apply_Click(object sender, EventArgs e)
        {
            pn_network.Hide();
            pn_mic.Hide();
            pn_apply.Show();
            // With the machine code panel hidden, the apply panel sits right below the top one:
            // 123 + 70 = 193.
            Height = pn_apply.Bottom + Height - ClientRectangle.Height;
        }

        private void bt_connect_Click(object sender, EventArgs e)
        {
            string filepath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenlania", "Sumo16", "networklicense.sumolic");
            StreamWriter sw = new StreamWriter(filepath);
            sw.Write('N');
            sw.Write(tb_network.Text);
            sw.Write('|');
            sw.Write(tb_port.Text);
            sw.Write('|');
            sw.Write(tb_name.Text);
            sw.Close();

            ApplyLicense(filepath);
        }

        /// <summary>
        /// Asks the core whether the file is valid, then reads the error code, dates and type from
        /// the core, so those getters only make sense after CSumo_License_Is_Valid. orelse controls
        /// the message boxes, and an invalid file never changes _result.
        /// </summary>
        public void ApplyLicense(string file, bool orelse = true)
        {
            if (_core.CSumo_License_Is_Valid(file))
            {
                // The path is written to the registry value License under the prefix plus PATHS.
                // This happens for valid files and, further down, for full-type files that failed.
                Registry.SetValue(_registryprefix + "PATHS", "License", file);

                int c = _core.CSumo_License_Get_ErrorCode();
                // Error code 5 on a valid file maps to Demo, which is accepted without the success
                // message.
                if (c == 5)
                {
                    _result = LicenseResult.Demo;
                }
                else
                {
                    _result = LicenseResult.Full;
                    
                    if (c == 9) //viewer license
                    {
                        _result = LicenseResult.Viewer;
                    }
                    
                    if (orelse) { 
                        SumoMessageBox.Show(LanguageSupport.Instance().Translate("@TR_LICENSE_SELECTEDVALID"), LanguageSupport.Instance().Translate("@TR_LICENSE_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                // In a modal dialog this ends ShowDialog, so any valid license closes the window.
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                if (orelse)
                {
                    string endDate = _core.CSumo_License_Get_EndDate();
                    string startDate = _core.CSumo_License_Get_StartDate();
                    string type = _core.CSumo_License_Get_LicenseType();

                    int c = _core.CSumo_License_Get_ErrorCode();

                    if (type.Contains("full"))
                    {
                        // A full-type license that failed gets a message keyed by its error code
                        // (code 3 gives @TR_LICENSE_SELECTEDFULL3), and its path is still stored.
                        SumoMessageBox.Show(LanguageSupport.Instance().Translate("@TR_LICENSE_SELECTEDFULL"+ c), LanguageSupport.Instance().Translate("@TR_LICENSE_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        Registry.SetValue(_registryprefix + "PATHS", "License", file);
                    }
                    else if (endDate.StartsWith("1970") || endDate.StartsWith("1969"))
                    {
                        // An end date starting with the Unix epoch year, or the year before it,
                        // picks the not-valid message suffixed with the error code. Any other end
                        // date is reported as expired, showing both dates.
                        SumoMessageBox.Show(LanguageSupport.Instance().Translate("@TR_LICENSE_NOTVALID"+c), LanguageSupport.Instance().Translate("@TR_LICENSE_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    else
                    {
                        SumoMessageBox.Show(LanguageSupport.Instance().Translate("@TR_LICENSE_SELECTEDEXPIRED", SumoConverter.FromCoreDate(startDate).ToShortDateString(), SumoConverter.FromCoreDate(endDate).ToShortDateString()), LanguageSupport.Instance().Translate("@TR_LICENSE_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }

        }

        /// <summary>
        /// Writes a fixed marker text into the dongle license file, replacing its content, and lets
        /// the core check it.
        /// </summary>
        private void bt_dongle_Click(object sender, EventArgs e)
        {
            string filepath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenlania", "Sumo16", "donglelicense.sumolic");
            StreamWriter sw = new StreamWriter(filepath);
            sw.Write("Dongle");
            sw.Close();

            ApplyLicense(filepath);

        }

        private void bt_updatedongle_Click(object sender, EventArgs e)
        {
            if (ofd_dongleupdate.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // The core returns 0 on success. The code selects the message key (e.g.
            // @TR_LICENSE_DONGLEUPGRADE0) and its icon, and only success goes on to rewrite the
            // marker file and apply it.
            int c = _core.CSumo_License_Update_Dongle(ofd_dongleupdate.FileName);
            SumoMessageBox.Show(LanguageSupport.Instance().Translate("@TR_LICENSE_DONGLEUPGRADE" + c), LanguageSupport.Instance().Translate("@TR_LICENSE_TITLE"), MessageBoxButtons.OK, c == 0 ? MessageBoxIcon.Information : MessageBoxIcon.Error);
            if (c == 0)
            {
                string filepath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenlania", "Sumo16", "donglelicense.sumolic");
                StreamWriter sw = new StreamWriter(filepath);
                sw.Write("Dongle");
                sw.Close();
                ApplyLicense(filepath);
            }
        }

    }
}
