/*
 * Runs the setup dialog: it collects a customer number, a login, an install folder, an optional
 * image and proxy settings, then runs the installer. OnShown fills the fixed widgets and starts
 * bwInitialize with the proxy values. The worker reads the configuration and may load the
 * configured customer's data into currentKundenXml; its completion handler then fills the
 * customer, login, folder and system fields on the UI thread. Leaving the customer box reloads the
 * customer data when the number has changed. OK checks the inputs in order, installs, sends a
 * report mail, and rolls back if the install fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.Text;
using System.Diagnostics;

namespace Albenor.Common.Update.Source
{
    public class InstallForm : Form
    {
        public InstallForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Removes the tab handler that OnShown attached by hand, then disposes the designer's
        /// component container before the base class disposes the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (tabControl != null)
                {
                    tabControl.SelectedIndexChanged -= tabControl_SelectedIndexChanged;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The setup below runs only at run time, because OnShown also fires in the designer, where
        /// Program, the config reader and the worker cannot be used.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            if (!DesignMode)
            {
                // Anzeige Versionsnummer unten rechts
                Version lVersion = Program.GetVersion();
                // Shows only the first two parts of the version, so 3.2.1 is displayed as "Version
                // 3.2".
                string lShow = string.Format("Version {0}.{1}", lVersion.Major, lVersion.Minor);
                this.lblVersion.Text = lShow;

                txtProxyPassword.PasswordChar = '●';

                // This handler is attached here rather than in InitializeComponent, which is why
                // Dispose detaches it explicitly.
                tabControl.SelectedIndexChanged += tabControl_SelectedIndexChanged;

                cboTerminalserver.Items.Add("Ja");
                cboTerminalserver.Items.Add("Nein");                
                cboTerminalserver.SelectedIndexChanged += Terminalserver_SelectedIndexChanged;

                // The selection is set after the handler is attached, so the handler fires at once
                // and fills the default folder for index 1 ("Nein"), meaning no terminal server.
                // The worker's completion handler later replaces that folder.
                cboTerminalserver.SelectedIndex = 1;

                // Brings the dialog forward now, and again once initialization finishes, because
                // the worker may run for a while.
                this.BringToFrontWorkaround();
                // The proxy boxes are read here, on the UI thread, and handed to the worker.
                this.bwInitialize.RunWorkerAsync(this.GetProxyInfo());
            }
        }

        /// <summary>
        /// Recomputes the default install folder from the chosen login and terminal-server mode.
        /// Any failure is swallowed and leaves the folder text unchanged.
        /// </summary>
        private void Terminalserver_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                string lLogin = GetLogin();
                bool lTerminalServer = GetTerminalServerMode();
                string lDefaultDir = Installer.GetDefaultInstallDir(lLogin, lTerminalServer);
                this.txtVerzeichnis.Text = lDefaultDir;
            }
            catch (Exception)
            {
            }
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.OnSelectedIndexChanged();
        }

        /// <summary>
        /// Moves focus to the first input of the visible page: the customer number on page 0 and
        /// the proxy server on page 1. Any other index is ignored.
        /// </summary>
        private void OnSelectedIndexChanged()
        {
            switch (tabControl.SelectedIndex)
            {
                case 0:
                    this.txtKundennummer.Focus();
                    break;
                case 1:
                    this.txtProxyServer.Focus();
                    break;
            }
        }

        /// <summary>
        /// Returning true marks the key as handled, so the focused control never sees it. Enter and
        /// Shift+Enter act like Tab and Shift+Tab, F1 acts like OK, and Escape acts like Cancel.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (KeysPressed(Keys.Enter, keyData))
            {
                this.FocusNextControl(true);
                return true;
            }
            // KeysPressed needs an exact match, so this branch is not hidden by the plain Enter
            // test above it.
            if (KeysPressed(Keys.Shift | Keys.Enter, keyData))
            {
                this.FocusNextControl(false);
                return true;
            }
            if (KeysPressed(Keys.F1, keyData))
            {
                this.OnOkayPressed();
                return true;
            }
            if (KeysPressed(Keys.Escape, keyData))
            {
                this.OnCancelPressed();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void FocusNextControl(bool forward)
        {
            Control lActiveControl = ActiveControl;
            if (lActiveControl != null)
            {
                // Moves only to tab-stop controls, searches nested containers, and wraps at the
                // end. Read-only fields with TabStop false are therefore skipped.
                SelectNextControl(lActiveControl, forward, true, true, true);
            }
        }

        public static bool KeysPressed(Keys keyData, Keys tasten)
        {
            // The modifier bits (upper 16) and the key code (lower 16) must both match. For
            // Shift+Enter, keyData is 0x1000D (Shift 0x10000 | Enter 0x0D), while plain Enter is
            // 0x0D, so the upper halves differ and the test fails.
            return (((int)keyData & (0xffff0000)) == ((int)tasten & (0xffff0000))) && (((int)keyData & 0xffff) == ((int)tasten & 0xffff));
        }

        private delegate void ShowMessageEventHandler(string message);

        /// <summary>
        /// Can be called from any thread. Off the UI thread, it re-invokes itself through the
        /// label's Invoke and sets the text and colour on the UI thread.
        /// </summary>
        public void ShowError(string error)
        {
            Label lLabel = this.lblInfo;
            if (lLabel != null)
            {
                if (lLabel.InvokeRequired)
                {
                    lLabel.Invoke(new ShowMessageEventHandler(this.ShowError), error);
                }
                else
                {
                    lLabel.ForeColor = Color.Red;
                    lLabel.Text = error;
                }
            }
        }

        /// <summary>
        /// Same thread handling as ShowError, but resets the colour to the normal text colour so an
        /// earlier red error no longer shows.
        /// </summary>
        public void ShowInfo(string info)
        {
            Label lLabel = this.lblInfo;
            if (lLabel != null)
            {
                if (lLabel.InvokeRequired)
                {
                    lLabel.Invoke(new ShowMessageEventHandler(this.ShowInfo), info);
                }
                else
                {
                    lLabel.ForeColor = SystemColors.ControlText;
                    lLabel.Text = info;
                }
            }
        }

        /// <summary>
        /// Shows progress only when UserState is a string. A percentage alone changes nothing.
        /// </summary>
        private void ProgressChanged(ProgressChangedEventArgs e)
        {
            string lMessage = e.UserState as string;
            if (lMessage != null)
            {
                this.lblInfo.Text = lMessage;
            }
        }

        /// <summary>
        /// Runs on the worker thread, so it touches no controls. The proxy values arrive through
        /// e.Argument.
        /// </summary>
        private void bwInitialize_DoWork(object sender, DoWorkEventArgs e)
        {
            DefaultBackgroundContext lContext = new DefaultBackgroundContext((BackgroundWorker)sender);

            // The config reader is initialized before any Instance.GetValue call below depends on
            // it.
            CommandLine.Initialize(null);
            V6ConfigReader.Initialize(lContext);

            string lKunde = V6ConfigReader.Instance.GetValue("Kunde");
            // With no configured customer, nothing is loaded and currentKundenXml stays null until
            // the user enters a number.
            if (!string.IsNullOrEmpty(lKunde))
            {
                LoadKundenXml(lContext, lKunde, (ProxyInfo)e.Argument);
            }
        }

        private void bwInitialize_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.ProgressChanged(e);
        }

        /// <summary>
        /// Runs on the UI thread after the worker ends. An exception thrown in DoWork arrives here
        /// as e.Error and skips all the field filling.
        /// </summary>
        private void bwInitialize_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Program.ProcessException(e.Error);
            }
            else
            {
                this.lblInfo.ResetText();

                // Runs before the folder is set. The login selection it causes also resets the
                // folder, and the assignment below must come later so it wins.
                this.SetKundeUndLogin();

                // A configured application path supplies the folder through its directory part.
                // Without one, the default folder for no login and the current terminal-server
                // mode is used.
                string lDir = V6ConfigReader.Instance.Application;
                if (string.IsNullOrEmpty(lDir))
                {
                    lDir = Installer.GetDefaultInstallDir(null, GetTerminalServerMode());
                }
                else
                {
                    lDir = System.IO.Path.GetDirectoryName(lDir);
                }
                this.txtVerzeichnis.Text = lDir;

                this.txtComputer.Text = EnvironmentInfo.ComputerName;
                this.txtBetriebssystem.Text = EnvironmentInfo.GetOSInfo();
                this.txtSystemtyp.Text = EnvironmentInfo.GetPlatform();

                // Focuses the first field of the current page now that the fields are filled.
                this.OnSelectedIndexChanged();

                this.BringToFrontWorkaround();
            }
        }

        private void BringToFrontWorkaround()
        {
            this.TopMost = true; // bug-workaround: Form SHOW()+TOPMOST = BringToFront()
            try
            {
                if (this.WindowState == FormWindowState.Minimized)
                {
                    this.WindowState = FormWindowState.Normal;
                }
                this.BringToFront();
            }
            finally
            {
                // TopMost is always reset, even if raising the window throws, so the dialog does
                // not stay above all other windows.
                this.TopMost = false;
            }
        }

        /// <summary>
        /// Returns null when no login is selected, which the folder logic and OK both treat as "no
        /// login".
        /// </summary>
        private string GetLogin()
        {
            if (cboLogin.SelectedIndex < 0)
            {
                return null;
            }

            return cboLogin.Text;
        }

        /// <summary>
        /// Trims every proxy field. Empty boxes give empty strings, not null.
        /// </summary>
        private ProxyInfo GetProxyInfo() {
            return new ProxyInfo {
                Server = this.txtProxyServer.Text.Trim(),
                User = this.txtProxyUser.Text.Trim(),
                Password = this.txtProxyPassword.Text.Trim(),
                Domain = this.txtProxyDomain.Text.Trim()
            };
        }

        /// <summary>
        /// The field is assigned only after Initialize returns, so a throwing load leaves the
        /// previous value in place for the caller to handle.
        /// </summary>
        private void LoadKundenXml(BackgroundContext bw, string kunde, ProxyInfo proxyInfo)
        {
            KundenXml lKundenXml = new KundenXml();
            lKundenXml.Initialize(bw, kunde, proxyInfo);

            this.currentKundenXml = lKundenXml;
        }
        /// <summary>
        /// Holds the loaded customer data. It is written by the worker during start-up and later by
        /// validation on the UI thread, and it is null after a failed validation.
        /// </summary>
        private KundenXml currentKundenXml;

        /// <summary>
        /// Routes load progress messages straight into the info label through ShowInfo. The
        /// percentage is ignored.
        /// </summary>
        private class CustomBackgroundContext : BackgroundContext
        {
            InstallForm form;

            public CustomBackgroundContext(InstallForm form)
            {
                this.form = form;
            }

            public override void ReportProgress(int percentProgress, string message)
            {
                this.form.ShowInfo(message);
            }
        }

        /// <summary>
        /// Reloads the customer data only when the trimmed number differs from the loaded one, then
        /// shows the company and refreshes the logins. On failure, e.Cancel keeps focus in the box.
        /// </summary>
        private void txtKundennummer_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                string lKunde = txtKundennummer.Text.Trim();

                if (!this.KundenXmlMatches(lKunde))
                {
                    CustomBackgroundContext lContext = new CustomBackgroundContext(this);

                    // Loads synchronously on the UI thread, with progress shown through the form's
                    // info label.
                    this.LoadKundenXml(lContext, lKunde, this.GetProxyInfo());

                    this.ShowInfo("");
                }

                // Also set when the customer was already loaded at start, so its company shows.
                txtFirma.Text = currentKundenXml.Firma;

                // Also refreshes the logins when the data was reused, so a customer loaded at
                // start-up gets its login list.
                RefreshComboBox();
            }
            catch (Exception lException)
            {
                // Clears the loaded data so KundenXmlMatches fails and the next attempt reloads
                // it.
                this.currentKundenXml = null;
                System.Diagnostics.Trace.WriteLine(lException);
                this.txtFirma.ResetText();
                HttpStatusCode lHttpStatusCode;
                // An HTTP 404 anywhere in the exception chain means the number is not known. Any
                // other failure shows its own message.
                if (this.TryGetHttpStatusCode(lException, out lHttpStatusCode) && lHttpStatusCode == HttpStatusCode.NotFound) {
                    this.ShowError("Kundennummer unbekannt.");
                } else {
                    ShowError(lException.Message);
                }
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Rebuilds the login list only when it differs from the loaded data. An unchanged list
        /// keeps the user's current selection.
        /// </summary>
        private void RefreshComboBox()
        {
            if (!this.ComboBoxItemsMatch)
            {
                this.cboLogin.Items.Clear();
                if (currentKundenXml.LoginList.Count > 0)
                {
                    this.cboLogin.Items.AddRange(currentKundenXml.LoginList.ToArray());
                    // Selecting the first login fires cboLogin_SelectedIndexChanged, which resets
                    // the install folder to that login's default.
                    this.cboLogin.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// True when the combo box holds the same logins in the same order. Without loaded data,
        /// the expected count is 0, so an empty box matches.
        /// </summary>
        private bool ComboBoxItemsMatch
        {
            get
            {
                int lCount = 0;
                if (this.currentKundenXml != null && this.currentKundenXml.LoginList != null)
                {
                    lCount = this.currentKundenXml.LoginList.Count;
                }

                if (this.cboLogin.Items.Count != lCount)
                {
                    return false;
                }

                for (int i = 0; i < this.cboLogin.Items.Count; i++)
                {
                    // Ignores case, so "Test" and "test" count as the same login and no rebuild
                    // happens.
                    if (string.Compare(this.currentKundenXml.LoginList[i], this.cboLogin.Items[i].ToString(), true) != 0)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Walks InnerException until it finds the first WebException. It stops there even if that
        /// exception has no HTTP response.
        /// </summary>
        private bool TryGetHttpStatusCode(Exception exc, out HttpStatusCode statusCode) {
            if (exc != null) {
                WebException webException = exc as WebException;
                if (webException == null) {
                    return this.TryGetHttpStatusCode(exc.InnerException, out statusCode);
                } else {
                    HttpWebResponse webResponse = webException.Response as HttpWebResponse;
                    if (webResponse != null) {
                        statusCode = webResponse.StatusCode;
                        return true;
                    }
                }
            }
            // On failure, the out value is only a placeholder, and callers must check the return
            // value first.
            statusCode = HttpStatusCode.NotImplemented;
            return false;
        }

        private void btnVerzeichnis_Click(object sender, EventArgs e)
        {
            this.folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;

            string lInstallPath = this.txtVerzeichnis.Text.Trim();
            // Opens at C:\ when the typed folder is empty or does not exist yet. Otherwise it
            // opens at the typed folder.
            if (string.IsNullOrEmpty(lInstallPath) || !System.IO.Directory.Exists(lInstallPath))
            {
                this.folderBrowserDialog.SelectedPath = "C:\\";
            }
            else
            {
                this.folderBrowserDialog.SelectedPath = lInstallPath;
            }
            this.folderBrowserDialog.ShowNewFolderButton = true;
            DialogResult lResult = this.folderBrowserDialog.ShowDialog(this);
            if (lResult == DialogResult.OK)
            {
                this.txtVerzeichnis.Text = folderBrowserDialog.SelectedPath;
            }
        }

        /// <summary>
        /// The chosen file must exist. The dialog starts from the current text and accepts only png
        /// and jpg files.
        /// </summary>
        private void btnLogo_Click(object sender, EventArgs e) 
        {
            openFileDialog.FileName = txtLogo.Text;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.InitialDirectory = @"c:\";
            openFileDialog.Filter = "Image Files (*.png;*.JPG)|*.png;*.JPG";

            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                txtLogo.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Index 0 ("Ja") means terminal-server mode. No selection or a missing box counts as
        /// false.
        /// </summary>
        private bool GetTerminalServerMode()
        {
            ComboBox lCBO = this.cboTerminalserver;
            if (lCBO != null)
            {
                return lCBO.SelectedIndex == 0;
            }
            return false;
        }

        /// <summary>
        /// Each login change overwrites the folder with that login's default, including any folder
        /// the user typed.
        /// </summary>
        private void cboLogin_SelectedIndexChanged(object sender, EventArgs e)
        {
            string lLogin = GetLogin();
            bool lTerminalServer = GetTerminalServerMode();
            string lDefaultDir = Installer.GetDefaultInstallDir(lLogin, lTerminalServer);
            this.txtVerzeichnis.Text = lDefaultDir;
        }

        private void btnOkay_Click(object sender, EventArgs e)
        {
            this.OnOkayPressed();
        }

        /// <summary>
        /// Compares ordinally and case-sensitively with the loaded number. With no data loaded, it
        /// is always false.
        /// </summary>
        private bool KundenXmlMatches(string kunde)
        {
            return this.currentKundenXml != null && string.Equals(this.currentKundenXml.Kunde, kunde);
        }

        /// <summary>
        /// Checks inputs in order and stops at the first error shown in the info label. Only a full
        /// set reaches Installer.
        /// </summary>
        private void OnOkayPressed()
        {
            InstallParam lParam = new InstallParam();

            lParam.TerminalServerModus = GetTerminalServerMode();

            lParam.Kunde = this.txtKundennummer.Text.Trim();
            if (string.IsNullOrEmpty(lParam.Kunde))
            {
                this.ShowError("Bitte erfassen Sie die Kundennummer.");
                return;
            }

            // When the number changed since the last load, OK only reloads. It returns either way,
            // so the user checks the new data and presses OK again.
            if (!this.KundenXmlMatches(lParam.Kunde))
            {
                // manuell loaden, falls änderung (durch Enter)
                CancelEventArgs lArgs = new CancelEventArgs();
                this.txtKundennummer_Validating(this.txtKundennummer, lArgs);
                if (lArgs.Cancel || this.currentKundenXml == null)
                {
                    return;
                }
                else
                {
                    this.ShowInfo("Kunde wurde neu geladen");
                    return;
                }
            }

            if (!this.KundenXmlMatches(lParam.Kunde))
            {
                return;
            }

            // An empty login list and a missing selection get different messages.
            lParam.Login = this.GetLogin();
            if (string.IsNullOrEmpty(lParam.Login))
            {
                if (cboLogin.Items.Count == 0)
                {
                    ShowError("Der Kunde hat keine Logins.");
                }
                else
                {
                    ShowError("Bitte wählen Sie ein Login.");
                }
                return;
            }

            // An unknown login leaves TcpChannel empty, so it is rejected by the next check.
            LoginInfo loginInfo = this.currentKundenXml.GetLoginInfo(lParam.Login);
            if (loginInfo != null)
            {
                lParam.TcpChannel = loginInfo.TcpChannel;
                lParam.V6Manager = loginInfo.V6Manager;
            }

            if (string.IsNullOrEmpty(lParam.TcpChannel))
            {
                ShowError("Das Login besitzt keine TCP-Einstellung.");
                return;
            }

            lParam.Verzeichnis = txtVerzeichnis.Text.Trim();
            if (string.IsNullOrEmpty(lParam.Verzeichnis))
            {
                ShowError("Bitte wählen Sie ein Verzeichnis.");
                return;
            }

            // The image is optional and may be empty.
            lParam.Logo = txtLogo.Text.Trim();       

            lParam.ProxyInfo = this.GetProxyInfo();

            Installer lInstallerFacade = new Installer(this, lParam);

            lInstallerFacade.Install();

            // On failure, the current log goes into the mail and the installation is rolled back.
            // The dialog stays open so the user can retry.
            if (!lInstallerFacade.Succeeded)
            {
                // The log is read through a temporary copy, not the file itself. The copy lands in
                // the temporary folder, as the current directory may not be writable.
                string lTempFileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
                string log;
                try
                {
                    System.IO.File.Copy(Program.LogFileName, lTempFileName);
                    log = System.IO.File.ReadAllText(lTempFileName);
                }
                finally
                {
                    // The temporary copy is deleted even if reading it fails.
                    System.IO.File.Delete(lTempFileName);
                }
                this.SendMail(lParam.TcpChannel, lParam.V6Manager, log);
                // Rollback runs after the mail, so the report reflects the failed state.
                lInstallerFacade.Uninstall();
            }
            else
            {
                // On success, a mail without an error section is sent before the dialog closes
                // with OK.
                this.DialogResult = DialogResult.OK;
                this.SendMail(lParam.TcpChannel, lParam.V6Manager, null);
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.OnCancelPressed();
        }

        private void OnCancelPressed()
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Puts the configured customer into the box and validates it. Validation reuses data the
        /// worker already loaded when the number matches. The configured login is applied only if
        /// validation succeeds.
        /// </summary>
        private void SetKundeUndLogin()
        {
            try
            {
                string lKunde = V6ConfigReader.Instance.GetValue("Kunde");
                string lLogin = V6ConfigReader.Instance.GetValue("Login");
                if (!string.IsNullOrEmpty(lKunde))
                {
                    this.txtKundennummer.Text = lKunde;
                    CancelEventArgs lCancelEventArgs = new CancelEventArgs();
                    this.txtKundennummer_Validating(this.txtKundennummer, lCancelEventArgs);
                    if (!lCancelEventArgs.Cancel)
                    {
                        if (!string.IsNullOrEmpty(lLogin))
                        {
                            // cboLogin is a drop-down list, so this text selects a login only if
                            // it matches an existing entry.
                            this.cboLogin.Text = lLogin;
                        }
                    }
                }
            }
            catch (Exception lException)
            {
                System.Diagnostics.Trace.WriteLine(lException);
            }
        }
        
        /// <summary>
        /// Builds the report from the current form values. Any exception is written to the console
        /// and swallowed, so a failed mail never interrupts installing or rolling back.
        /// </summary>
        private void SendMail(string tcp, string manager, string fehler)
        {
            try
            {
                string to = "hotline@vendor.example";
                string from = "post@support.example";
                string subject = string.Format("V6-Setup Kunde {0} ({1})", this.txtFirma.Text, this.txtKundennummer.Text);

                StringBuilder text = new StringBuilder();
                text.Append("Kundennummer: "); text.AppendLine(this.txtKundennummer.Text);
                text.Append("Kundenname: "); text.AppendLine(this.txtFirma.Text);
                text.Append("Version: "); text.AppendLine(cboLogin.Text);
                text.Append("IP: "); text.AppendLine(tcp);
                if (!string.IsNullOrEmpty(manager))
                {
                    text.Append("V6-Manager: "); text.AppendLine(manager);
                }
                text.AppendLine("Name: " + cboLogin.Text);
                text.AppendLine("Verzeichnis: " + txtVerzeichnis.Text);
                text.AppendLine("Computername: " + txtComputer.Text);
                text.AppendLine("Betriebssystem: " + txtBetriebssystem.Text);
                text.AppendLine("Benutzername: " + Environment.UserName);
                text.AppendLine();

                // In terminal-server mode, the user name is reported as the name to register
                // instead of the computer name.
                string terminalServerComputerName = GetTerminalServerMode() ? Environment.UserName : txtComputer.Text;
                text.AppendLine("Zu registrierender Computername: " + terminalServerComputerName);

                // The error section appears only when a log text was passed, that is, only after a
                // failed install.
                if (!string.IsNullOrEmpty(fehler))
                {
                    text.AppendLine(" ");
                    text.Append("Fehler: "); text.AppendLine(fehler);
                }

                SendMail(to, from, subject, text.ToString());

            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
            }
        }

        /// <summary>
        /// Sends one message over SSL with a 10-second timeout. The using blocks dispose the
        /// message and the client after sending, and errors go only to the console.
        /// </summary>
        public static void SendMail(string to, string from, string subject, string body)
        {
            try
            {
                System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage();
                message.To.Add(to);
                message.From = new System.Net.Mail.MailAddress(from);
                message.Subject = subject;
                message.Body = body;

                System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient("smtp.ionos.de", 587) { Timeout = 10000 };
                // The password is not built in: it is the setting SmtpPassword in V6.config.
                NetworkCredential credential = new System.Net.NetworkCredential("post@support.example", V6ConfigReader.Instance.GetValue("SmtpPassword"));
                client.UseDefaultCredentials = false;
                client.Credentials = credential;
                client.EnableSsl = true;

                using (message)
                using (client)
                {
                    client.Send(message);
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
            }

        }

        #region designer

        private Label lblComputer;
        private TextBox txtComputer;
        private TextBox txtBetriebssystem;
        private Label lblBetriebssystem;
        private TextBox txtKundennummer;
        private Label lblKundennummer;
        private Label lblLogin;
        private TextBox txtLogo;
        private Label lblLogo;
        private TextBox txtVerzeichnis;
        private Label lblVerzeichnis;
        private ComboBox cboLogin;
        private CommandButton btnCancel;
        private CommandButton btnOkay;
        /// <summary>
        /// Container for designer components that need disposal. Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private GroupBox grpSystemInfo;
        private GroupBox grpKundenInfo;
        private GroupBox grpSetupInfo;
        private TabControl tabControl;
        private TabPage tpAllgemein;
        private TabPage tpProxy;
        private GroupBox grpProxyInfo;
        private Label lblProxyServer;
        private TextBox txtProxyServer;
        private Label lblProxyUser;
        private TextBox txtProxyUser;
        private Label lblProxyPassword;
        private TextBox txtProxyPassword;
        private Label lblProxyDomain;
        private TextBox txtProxyDomain;
        private Label lblSystemtyp;
        private TextBox txtSystemtyp;
        /// <summary>
        /// Start-up worker. It reports progress, and its three events are wired in
        /// InitializeComponent.
        /// </summary>
        private System.ComponentModel.BackgroundWorker bwInitialize;
        private Label lblInfo;
        private CommandButton btnLogo;
        private CommandButton btnVerzeichnis;
        private FolderBrowserDialog folderBrowserDialog;
        private OpenFileDialog openFileDialog;
        private Label lblFirma;
        private TextBox txtFirma;
        private Panel clientPanel;
        private Label lblVersion;
        private Label lblTerminalserver;
        private ComboBox cboTerminalserver;

        /// <summary>
        /// Builds and lays out the controls. It wires the customer-box Validating, login change,
        /// button and worker handlers. The tab and terminal-server handlers and the password mask
        /// are set in OnShown instead.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallForm));
            this.lblComputer = new System.Windows.Forms.Label();
            this.txtComputer = new System.Windows.Forms.TextBox();
            this.txtBetriebssystem = new System.Windows.Forms.TextBox();
            this.lblBetriebssystem = new System.Windows.Forms.Label();
            this.txtKundennummer = new System.Windows.Forms.TextBox();
            this.lblKundennummer = new System.Windows.Forms.Label();
            this.lblLogin = new System.Windows.Forms.Label();
            this.txtLogo = new System.Windows.Forms.TextBox();
            this.lblLogo = new System.Windows.Forms.Label();
            this.txtVerzeichnis = new System.Windows.Forms.TextBox();
            this.lblVerzeichnis = new System.Windows.Forms.Label();
            this.cboLogin = new System.Windows.Forms.ComboBox();
            this.grpSystemInfo = new System.Windows.Forms.GroupBox();
            this.lblSystemtyp = new System.Windows.Forms.Label();
            this.txtSystemtyp = new System.Windows.Forms.TextBox();
            this.grpKundenInfo = new System.Windows.Forms.GroupBox();
            this.lblFirma = new System.Windows.Forms.Label();
            this.txtFirma = new System.Windows.Forms.TextBox();
            this.grpSetupInfo = new System.Windows.Forms.GroupBox();
            this.lblTerminalserver = new System.Windows.Forms.Label();
            this.cboTerminalserver = new System.Windows.Forms.ComboBox();
            this.btnLogo = new Albenor.Common.Update.Source.CommandButton();
            this.btnVerzeichnis = new Albenor.Common.Update.Source.CommandButton();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tpAllgemein = new System.Windows.Forms.TabPage();
            this.tpProxy = new System.Windows.Forms.TabPage();
            this.grpProxyInfo = new System.Windows.Forms.GroupBox();
            this.lblProxyPassword = new System.Windows.Forms.Label();
            this.txtProxyPassword = new System.Windows.Forms.TextBox();
            this.lblProxyDomain = new System.Windows.Forms.Label();
            this.txtProxyDomain = new System.Windows.Forms.TextBox();
            this.lblProxyServer = new System.Windows.Forms.Label();
            this.txtProxyServer = new System.Windows.Forms.TextBox();
            this.lblProxyUser = new System.Windows.Forms.Label();
            this.txtProxyUser = new System.Windows.Forms.TextBox();
            this.bwInitialize = new System.ComponentModel.BackgroundWorker();
            this.lblInfo = new System.Windows.Forms.Label();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.clientPanel = new System.Windows.Forms.Panel();
            this.lblVersion = new System.Windows.Forms.Label();
            this.btnCancel = new Albenor.Common.Update.Source.CommandButton();
            this.btnOkay = new Albenor.Common.Update.Source.CommandButton();
            this.grpSystemInfo.SuspendLayout();
            this.grpKundenInfo.SuspendLayout();
            this.grpSetupInfo.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tpAllgemein.SuspendLayout();
            this.tpProxy.SuspendLayout();
            this.grpProxyInfo.SuspendLayout();
            this.clientPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblComputer
            // 
            this.lblComputer.AutoSize = true;
            this.lblComputer.Location = new System.Drawing.Point(18, 29);
            this.lblComputer.Name = "lblComputer";
            this.lblComputer.Size = new System.Drawing.Size(108, 17);
            this.lblComputer.TabIndex = 0;
            this.lblComputer.Text = "Computername:";
            // 
            // txtComputer
            // 
            this.txtComputer.Location = new System.Drawing.Point(151, 26);
            this.txtComputer.Name = "txtComputer";
            this.txtComputer.ReadOnly = true;
            this.txtComputer.Size = new System.Drawing.Size(410, 22);
            this.txtComputer.TabIndex = 1;
            this.txtComputer.TabStop = false;
            // 
            // txtBetriebssystem
            // 
            this.txtBetriebssystem.Location = new System.Drawing.Point(151, 51);
            this.txtBetriebssystem.Name = "txtBetriebssystem";
            this.txtBetriebssystem.ReadOnly = true;
            this.txtBetriebssystem.Size = new System.Drawing.Size(410, 22);
            this.txtBetriebssystem.TabIndex = 3;
            this.txtBetriebssystem.TabStop = false;
            // 
            // lblBetriebssystem
            // 
            this.lblBetriebssystem.AutoSize = true;
            this.lblBetriebssystem.Location = new System.Drawing.Point(18, 54);
            this.lblBetriebssystem.Name = "lblBetriebssystem";
            this.lblBetriebssystem.Size = new System.Drawing.Size(108, 17);
            this.lblBetriebssystem.TabIndex = 2;
            this.lblBetriebssystem.Text = "Betriebssystem:";
            // 
            // txtKundennummer
            // 
            this.txtKundennummer.Location = new System.Drawing.Point(151, 26);
            this.txtKundennummer.Name = "txtKundennummer";
            this.txtKundennummer.Size = new System.Drawing.Size(237, 22);
            this.txtKundennummer.TabIndex = 1;
            this.txtKundennummer.Validating += new System.ComponentModel.CancelEventHandler(this.txtKundennummer_Validating);
            // 
            // lblKundennummer
            // 
            this.lblKundennummer.AutoSize = true;
            this.lblKundennummer.Location = new System.Drawing.Point(18, 29);
            this.lblKundennummer.Name = "lblKundennummer";
            this.lblKundennummer.Size = new System.Drawing.Size(112, 17);
            this.lblKundennummer.TabIndex = 0;
            this.lblKundennummer.Text = "Kundennummer:";
            // 
            // lblLogin
            // 
            this.lblLogin.AutoSize = true;
            this.lblLogin.Location = new System.Drawing.Point(18, 53);
            this.lblLogin.Name = "lblLogin";
            this.lblLogin.Size = new System.Drawing.Size(47, 17);
            this.lblLogin.TabIndex = 2;
            this.lblLogin.Text = "Login:";
            // 
            // txtLogo
            // 
            this.txtLogo.Location = new System.Drawing.Point(149, 47);
            this.txtLogo.Name = "txtLogo";
            this.txtLogo.Size = new System.Drawing.Size(385, 22);
            this.txtLogo.TabIndex = 4;
            // 
            // lblLogo
            // 
            this.lblLogo.AutoSize = true;
            this.lblLogo.Location = new System.Drawing.Point(16, 50);
            this.lblLogo.Name = "lblLogo";
            this.lblLogo.Size = new System.Drawing.Size(109, 17);
            this.lblLogo.TabIndex = 3;
            this.lblLogo.Text = "Hintergrundbild:";
            // 
            // txtVerzeichnis
            // 
            this.txtVerzeichnis.Location = new System.Drawing.Point(149, 23);
            this.txtVerzeichnis.Name = "txtVerzeichnis";
            this.txtVerzeichnis.Size = new System.Drawing.Size(385, 22);
            this.txtVerzeichnis.TabIndex = 1;
            // 
            // lblVerzeichnis
            // 
            this.lblVerzeichnis.AutoSize = true;
            this.lblVerzeichnis.Location = new System.Drawing.Point(16, 26);
            this.lblVerzeichnis.Name = "lblVerzeichnis";
            this.lblVerzeichnis.Size = new System.Drawing.Size(85, 17);
            this.lblVerzeichnis.TabIndex = 0;
            this.lblVerzeichnis.Text = "Verzeichnis:";
            // 
            // cboLogin
            // 
            this.cboLogin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboLogin.FormattingEnabled = true;
            this.cboLogin.Location = new System.Drawing.Point(151, 50);
            this.cboLogin.Name = "cboLogin";
            this.cboLogin.Size = new System.Drawing.Size(237, 24);
            this.cboLogin.TabIndex = 3;
            this.cboLogin.SelectedIndexChanged += new System.EventHandler(this.cboLogin_SelectedIndexChanged);
            // 
            // grpSystemInfo
            // 
            this.grpSystemInfo.Controls.Add(this.lblSystemtyp);
            this.grpSystemInfo.Controls.Add(this.txtSystemtyp);
            this.grpSystemInfo.Controls.Add(this.lblComputer);
            this.grpSystemInfo.Controls.Add(this.txtComputer);
            this.grpSystemInfo.Controls.Add(this.lblBetriebssystem);
            this.grpSystemInfo.Controls.Add(this.txtBetriebssystem);
            this.grpSystemInfo.Location = new System.Drawing.Point(6, 238);
            this.grpSystemInfo.Name = "grpSystemInfo";
            this.grpSystemInfo.Size = new System.Drawing.Size(577, 115);
            this.grpSystemInfo.TabIndex = 2;
            this.grpSystemInfo.TabStop = false;
            this.grpSystemInfo.Text = "Systeminformationen";
            // 
            // lblSystemtyp
            // 
            this.lblSystemtyp.AutoSize = true;
            this.lblSystemtyp.Location = new System.Drawing.Point(18, 78);
            this.lblSystemtyp.Name = "lblSystemtyp";
            this.lblSystemtyp.Size = new System.Drawing.Size(77, 17);
            this.lblSystemtyp.TabIndex = 4;
            this.lblSystemtyp.Text = "Systemtyp:";
            // 
            // txtSystemtyp
            // 
            this.txtSystemtyp.Location = new System.Drawing.Point(151, 75);
            this.txtSystemtyp.Name = "txtSystemtyp";
            this.txtSystemtyp.ReadOnly = true;
            this.txtSystemtyp.Size = new System.Drawing.Size(410, 22);
            this.txtSystemtyp.TabIndex = 5;
            this.txtSystemtyp.TabStop = false;
            // 
            // grpKundenInfo
            // 
            this.grpKundenInfo.Controls.Add(this.lblFirma);
            this.grpKundenInfo.Controls.Add(this.txtFirma);
            this.grpKundenInfo.Controls.Add(this.lblKundennummer);
            this.grpKundenInfo.Controls.Add(this.txtKundennummer);
            this.grpKundenInfo.Controls.Add(this.lblLogin);
            this.grpKundenInfo.Controls.Add(this.cboLogin);
            this.grpKundenInfo.Location = new System.Drawing.Point(6, 6);
            this.grpKundenInfo.Name = "grpKundenInfo";
            this.grpKundenInfo.Size = new System.Drawing.Size(575, 110);
            this.grpKundenInfo.TabIndex = 0;
            this.grpKundenInfo.TabStop = false;
            this.grpKundenInfo.Text = "Kunden-Information";
            // 
            // lblFirma
            // 
            this.lblFirma.AutoSize = true;
            this.lblFirma.Location = new System.Drawing.Point(18, 79);
            this.lblFirma.Name = "lblFirma";
            this.lblFirma.Size = new System.Drawing.Size(47, 17);
            this.lblFirma.TabIndex = 4;
            this.lblFirma.Text = "Firma:";
            // 
            // txtFirma
            // 
            this.txtFirma.Location = new System.Drawing.Point(151, 76);
            this.txtFirma.Name = "txtFirma";
            this.txtFirma.ReadOnly = true;
            this.txtFirma.Size = new System.Drawing.Size(237, 22);
            this.txtFirma.TabIndex = 5;
            this.txtFirma.TabStop = false;
            // 
            // grpSetupInfo
            // 
            this.grpSetupInfo.Controls.Add(this.lblTerminalserver);
            this.grpSetupInfo.Controls.Add(this.cboTerminalserver);
            this.grpSetupInfo.Controls.Add(this.btnLogo);
            this.grpSetupInfo.Controls.Add(this.btnVerzeichnis);
            this.grpSetupInfo.Controls.Add(this.lblVerzeichnis);
            this.grpSetupInfo.Controls.Add(this.txtVerzeichnis);
            this.grpSetupInfo.Controls.Add(this.lblLogo);
            this.grpSetupInfo.Controls.Add(this.txtLogo);
            this.grpSetupInfo.Location = new System.Drawing.Point(6, 122);
            this.grpSetupInfo.Name = "grpSetupInfo";
            this.grpSetupInfo.Size = new System.Drawing.Size(575, 104);
            this.grpSetupInfo.TabIndex = 1;
            this.grpSetupInfo.TabStop = false;
            this.grpSetupInfo.Text = "Installationeinstellungen";
            // 
            // lblTerminalserver
            // 
            this.lblTerminalserver.AutoSize = true;
            this.lblTerminalserver.Location = new System.Drawing.Point(16, 74);
            this.lblTerminalserver.Name = "lblTerminalserver";
            this.lblTerminalserver.Size = new System.Drawing.Size(107, 17);
            this.lblTerminalserver.TabIndex = 6;
            this.lblTerminalserver.Text = "Terminalserver:";
            // 
            // cboTerminalserver
            // 
            this.cboTerminalserver.DisplayMember = "Description";
            this.cboTerminalserver.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTerminalserver.FormattingEnabled = true;
            this.cboTerminalserver.ItemHeight = 16;
            this.cboTerminalserver.Location = new System.Drawing.Point(149, 71);
            this.cboTerminalserver.Name = "cboTerminalserver";
            this.cboTerminalserver.Size = new System.Drawing.Size(121, 24);
            this.cboTerminalserver.TabIndex = 7;
            this.cboTerminalserver.ValueMember = "Value";
            // 
            // btnLogo
            // 
            this.btnLogo.AccessKey = System.Windows.Forms.Keys.None;
            this.btnLogo.Location = new System.Drawing.Point(537, 47);
            this.btnLogo.Name = "btnLogo";
            this.btnLogo.Size = new System.Drawing.Size(29, 21);
            this.btnLogo.TabIndex = 5;
            this.btnLogo.Text = "...";
            this.btnLogo.UseVisualStyleBackColor = true;
            this.btnLogo.Click += new System.EventHandler(this.btnLogo_Click);
            // 
            // btnVerzeichnis
            // 
            this.btnVerzeichnis.AccessKey = System.Windows.Forms.Keys.None;
            this.btnVerzeichnis.Location = new System.Drawing.Point(537, 23);
            this.btnVerzeichnis.Name = "btnVerzeichnis";
            this.btnVerzeichnis.Size = new System.Drawing.Size(29, 21);
            this.btnVerzeichnis.TabIndex = 2;
            this.btnVerzeichnis.Text = "...";
            this.btnVerzeichnis.UseVisualStyleBackColor = true;
            this.btnVerzeichnis.Click += new System.EventHandler(this.btnVerzeichnis_Click);
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tpAllgemein);
            this.tabControl.Controls.Add(this.tpProxy);
            this.tabControl.Location = new System.Drawing.Point(12, 2);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(595, 401);
            this.tabControl.TabIndex = 0;
            // 
            // tpAllgemein
            // 
            this.tpAllgemein.BackColor = System.Drawing.SystemColors.Control;
            this.tpAllgemein.Controls.Add(this.grpSystemInfo);
            this.tpAllgemein.Controls.Add(this.grpSetupInfo);
            this.tpAllgemein.Controls.Add(this.grpKundenInfo);
            this.tpAllgemein.Location = new System.Drawing.Point(4, 25);
            this.tpAllgemein.Name = "tpAllgemein";
            this.tpAllgemein.Padding = new System.Windows.Forms.Padding(3);
            this.tpAllgemein.Size = new System.Drawing.Size(587, 372);
            this.tpAllgemein.TabIndex = 0;
            this.tpAllgemein.Text = "Allgemein";
            // 
            // tpProxy
            // 
            this.tpProxy.BackColor = System.Drawing.SystemColors.Control;
            this.tpProxy.Controls.Add(this.grpProxyInfo);
            this.tpProxy.Location = new System.Drawing.Point(4, 25);
            this.tpProxy.Name = "tpProxy";
            this.tpProxy.Padding = new System.Windows.Forms.Padding(3);
            this.tpProxy.Size = new System.Drawing.Size(587, 372);
            this.tpProxy.TabIndex = 1;
            this.tpProxy.Text = "Update-Proxy";
            // 
            // grpProxyInfo
            // 
            this.grpProxyInfo.Controls.Add(this.lblProxyPassword);
            this.grpProxyInfo.Controls.Add(this.txtProxyPassword);
            this.grpProxyInfo.Controls.Add(this.lblProxyDomain);
            this.grpProxyInfo.Controls.Add(this.txtProxyDomain);
            this.grpProxyInfo.Controls.Add(this.lblProxyServer);
            this.grpProxyInfo.Controls.Add(this.txtProxyServer);
            this.grpProxyInfo.Controls.Add(this.lblProxyUser);
            this.grpProxyInfo.Controls.Add(this.txtProxyUser);
            this.grpProxyInfo.Location = new System.Drawing.Point(6, 6);
            this.grpProxyInfo.Name = "grpProxyInfo";
            this.grpProxyInfo.Size = new System.Drawing.Size(575, 156);
            this.grpProxyInfo.TabIndex = 0;
            this.grpProxyInfo.TabStop = false;
            this.grpProxyInfo.Text = "Proxy-Einstellungen";
            // 
            // lblProxyPassword
            // 
            this.lblProxyPassword.AutoSize = true;
            this.lblProxyPassword.Location = new System.Drawing.Point(18, 89);
            this.lblProxyPassword.Name = "lblProxyPassword";
            this.lblProxyPassword.Size = new System.Drawing.Size(71, 17);
            this.lblProxyPassword.TabIndex = 4;
            this.lblProxyPassword.Text = "Kennwort:";
            // 
            // txtProxyPassword
            // 
            this.txtProxyPassword.Location = new System.Drawing.Point(151, 86);
            this.txtProxyPassword.Name = "txtProxyPassword";
            this.txtProxyPassword.Size = new System.Drawing.Size(237, 22);
            this.txtProxyPassword.TabIndex = 5;
            // 
            // lblProxyDomain
            // 
            this.lblProxyDomain.AutoSize = true;
            this.lblProxyDomain.Location = new System.Drawing.Point(18, 117);
            this.lblProxyDomain.Name = "lblProxyDomain";
            this.lblProxyDomain.Size = new System.Drawing.Size(65, 17);
            this.lblProxyDomain.TabIndex = 6;
            this.lblProxyDomain.Text = "Domäne:";
            // 
            // txtProxyDomain
            // 
            this.txtProxyDomain.Location = new System.Drawing.Point(151, 114);
            this.txtProxyDomain.Name = "txtProxyDomain";
            this.txtProxyDomain.Size = new System.Drawing.Size(237, 22);
            this.txtProxyDomain.TabIndex = 7;
            // 
            // lblProxyServer
            // 
            this.lblProxyServer.AutoSize = true;
            this.lblProxyServer.Location = new System.Drawing.Point(18, 33);
            this.lblProxyServer.Name = "lblProxyServer";
            this.lblProxyServer.Size = new System.Drawing.Size(111, 17);
            this.lblProxyServer.TabIndex = 0;
            this.lblProxyServer.Text = "Server-Adresse:";
            // 
            // txtProxyServer
            // 
            this.txtProxyServer.Location = new System.Drawing.Point(151, 30);
            this.txtProxyServer.Name = "txtProxyServer";
            this.txtProxyServer.Size = new System.Drawing.Size(237, 22);
            this.txtProxyServer.TabIndex = 1;
            // 
            // lblProxyUser
            // 
            this.lblProxyUser.AutoSize = true;
            this.lblProxyUser.Location = new System.Drawing.Point(18, 61);
            this.lblProxyUser.Name = "lblProxyUser";
            this.lblProxyUser.Size = new System.Drawing.Size(104, 17);
            this.lblProxyUser.TabIndex = 2;
            this.lblProxyUser.Text = "Benutzername:";
            // 
            // txtProxyUser
            // 
            this.txtProxyUser.Location = new System.Drawing.Point(151, 58);
            this.txtProxyUser.Name = "txtProxyUser";
            this.txtProxyUser.Size = new System.Drawing.Size(237, 22);
            this.txtProxyUser.TabIndex = 3;
            // 
            // bwInitialize
            // 
            this.bwInitialize.WorkerReportsProgress = true;
            this.bwInitialize.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwInitialize_DoWork);
            this.bwInitialize.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bwInitialize_ProgressChanged);
            this.bwInitialize.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwInitialize_RunWorkerCompleted);
            // 
            // lblInfo
            // 
            this.lblInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfo.Location = new System.Drawing.Point(15, 1);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(594, 23);
            this.lblInfo.TabIndex = 3;
            this.lblInfo.Text = "Bereit.";
            this.lblInfo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // openFileDialog
            // 
            this.openFileDialog.FileName = "openFileDialog1";
            // 
            // clientPanel
            // 
            this.clientPanel.Controls.Add(this.lblVersion);
            this.clientPanel.Controls.Add(this.tabControl);
            this.clientPanel.Controls.Add(this.btnCancel);
            this.clientPanel.Controls.Add(this.btnOkay);
            this.clientPanel.Location = new System.Drawing.Point(0, 21);
            this.clientPanel.Name = "clientPanel";
            this.clientPanel.Size = new System.Drawing.Size(617, 484);
            this.clientPanel.TabIndex = 4;
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblVersion.Location = new System.Drawing.Point(523, 454);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(80, 17);
            this.lblVersion.TabIndex = 8;
            this.lblVersion.Text = "Version 3.0";
            // 
            // btnCancel
            // 
            this.btnCancel.AccessKey = System.Windows.Forms.Keys.Escape;
            this.btnCancel.Location = new System.Drawing.Point(126, 423);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(108, 48);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOkay
            // 
            this.btnOkay.AccessKey = System.Windows.Forms.Keys.F1;
            this.btnOkay.Location = new System.Drawing.Point(12, 423);
            this.btnOkay.Name = "btnOkay";
            this.btnOkay.Size = new System.Drawing.Size(108, 48);
            this.btnOkay.TabIndex = 1;
            this.btnOkay.Text = "OK";
            this.btnOkay.UseVisualStyleBackColor = true;
            this.btnOkay.Click += new System.EventHandler(this.btnOkay_Click);
            // 
            // InstallForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(618, 507);
            this.Controls.Add(this.clientPanel);
            this.Controls.Add(this.lblInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "InstallForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "V6-Installation";
            this.grpSystemInfo.ResumeLayout(false);
            this.grpSystemInfo.PerformLayout();
            this.grpKundenInfo.ResumeLayout(false);
            this.grpKundenInfo.PerformLayout();
            this.grpSetupInfo.ResumeLayout(false);
            this.grpSetupInfo.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.tpAllgemein.ResumeLayout(false);
            this.tpProxy.ResumeLayout(false);
            this.grpProxyInfo.ResumeLayout(false);
            this.grpProxyInfo.PerformLayout();
            this.clientPanel.ResumeLayout(false);
            this.clientPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
