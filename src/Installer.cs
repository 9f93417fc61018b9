/*
 * Performs a first-time client installation into a chosen directory and can partly undo it.
 * Install checks or creates the target directory, writes the V6 configuration, and copies the logo
 * and the setup tool. It then runs the update dialog in Client mode. Only when that dialog ends
 * with OK does it create the desktop shortcut, grant folder rights and set Succeeded. The
 * shortcutCreated and directoryCreated flags record what this instance made, so Uninstall removes
 * only that.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Windows.Forms;
using System.Text;
using IWshRuntimeLibrary;
using System.Diagnostics;
using System.Drawing;

namespace Albenor.Common.Update.Source
{
    class Installer
    {
        private readonly Form parentForm;
        private readonly InstallParam param;
        /// <summary>
        /// Read by Uninstall so that it deletes only a shortcut this instance saved and a directory
        /// this instance created.
        /// </summary>
        private bool shortcutCreated;
        private bool directoryCreated;

        public Installer(Form parentForm, InstallParam param)
        {
            this.parentForm = parentForm;
            this.param = param;
        }

        /// <summary>
        /// Stays false when the user declines overwriting, cancels the update dialog, or any step
        /// throws.
        /// </summary>
        public bool Succeeded { get; private set; }

        internal void Install()
        {
            try
            {
                if (PrepareVerzeichnis())
                {
                    // Only the URI's LocalPath is used; it goes to the update dialog as the
                    // -application argument.
                    Uri appUri = new Uri("file://" + GetAppFileName());
                    CreateConfigFile();
                    CopyLogo();
                    CopySetupTool();
                    string[] args = new string[] 
                    { 
                        "-application", appUri.LocalPath, 
                        "-mode", "Client", 
                        "-tcpChannel", param.TcpChannel 
                    };
                    // Restored in finally, so the working directory is back as before whether the
                    // update dialog changes it or throws.
                    string currentDir = Environment.CurrentDirectory;
                    try
                    {
                        using (UpdateForm form = Program.CreateUpdateForm(args))
                        {
                            // Any result other than OK ends the installation quietly. Files
                            // already written stay, no shortcut or rights are created, and
                            // Succeeded remains false.
                            if (form.ShowDialog(parentForm) != DialogResult.OK)
                            {
                                return;
                            }
                        }
                    }
                    finally
                    {
                        Environment.CurrentDirectory = currentDir;
                    }
                    CreateShortcut();
                    RechteSetzen();
                    Succeeded = true;
                }
            }
            catch (Exception ex)
            {
                // All failures, including the ApplicationExceptions thrown by the steps, are
                // handed to Program.ProcessException instead of reaching the caller.
                Program.ProcessException(ex);
            }
        }


        internal const string AppFileName = "Albenor.V6.Client.Windows.exe";

        private string GetAppFileName()
        {
            return Path.Combine(param.Verzeichnis, AppFileName);
        }


        /// <summary>
        /// Returns false only when an existing directory has content and the user does not answer
        /// Yes. An existing empty directory is used without asking, and a missing one is created
        /// and marked for Uninstall.
        /// </summary>
        private bool PrepareVerzeichnis()
        {
            if (!Directory.Exists(param.Verzeichnis))
            {
                Trace.WriteLine(string.Format("{0} wird angelegt ...", param.Verzeichnis));
                Directory.CreateDirectory(param.Verzeichnis);
                directoryCreated = true;
            }
            else
            {
                var di = new DirectoryInfo(param.Verzeichnis);
                if (di.GetFiles().Length != 0 || di.GetDirectories().Length != 0)
                {
                    var sb = new StringBuilder();
                    sb.Append("Das Verzeichnis ");
                    sb.Append(param.Verzeichnis);
                    sb.Append(" existiert bereits.");
                    sb.Append(Environment.NewLine);
                    sb.Append(Environment.NewLine);
                    sb.Append("Wollen Sie es überschreiben?");
                    if (MessageBox.Show(parentForm, sb.ToString(), "Warnung",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning)
                        != DialogResult.Yes)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Translates the well-known Everyone SID to its account name in the local Windows
        /// language, since cacls expects a name. On failure or an empty name it uses the German
        /// Jeder.
        /// </summary>
        private static string GetJederName()
        {
            try
            {
                SecurityIdentifier worldSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                string name = ((NTAccount)worldSid.Translate(typeof(NTAccount))).Value;
                if (!string.IsNullOrEmpty(name))
                {
                    return name;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            return "Jeder";
        }

        /// <summary>
        /// Wraps a value in double quotes for a command line. Embedded quotes are removed and
        /// trailing backslashes doubled so they cannot escape the closing quote; for example,
        /// C:\V6\ becomes "C:\V6\\". Null becomes an empty quoted string.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            string s = (value ?? string.Empty).Replace("\"", string.Empty);
            int trailing = 0;
            while (trailing < s.Length && s[s.Length - 1 - trailing] == '\\')
            {
                trailing++;
            }
            return "\"" + s + new string('\\', trailing) + "\"";
        }

        private void RechteSetzen()
        {
            // No rights are set in terminal server mode.
            if (param.TerminalServerModus)
            {
                return;
            }
            Trace.WriteLine("Die Rechte werden gesetzt ...");
            string domäneUsername = GetJederName();
            string fileName = "cacls.exe"; 
            // cacls switches: /E edits the existing list instead of replacing it, /C continues on
            // errors, /T recurses into the tree, and /G grants the named account full control (F).
            string arguments = QuoteArgument(param.Verzeichnis) + " /E /C /T /G " + QuoteArgument(domäneUsername) + ":F"; 
            Trace.WriteLine(fileName + " " + arguments);
            int exitCode = ProcessHelper.StartAndWait(fileName, arguments);
            // A non-zero exit code throws. Install catches it, so Succeeded stays false even
            // though files and shortcut are already in place.
            if (exitCode != 0)
            {
                throw new Exception(string.Format("Die Rechte konnten nicht gesetzt werden (ExitCode = {0}).",
                    exitCode));
            }
        }

        private void CopyLogo()
        {
            if (string.IsNullOrEmpty(param.Logo))
            {
                return;
            }
            try
            {
                // The copy is always named Logo plus the source extension; for example,
                // D:\Bilder\bild.png becomes Logo.png in the install directory, overwriting any
                // earlier one.
                string fileName = "Logo" + Path.GetExtension(param.Logo);
                string targetName = Path.Combine(param.Verzeichnis, fileName);
                Trace.WriteLine(string.Format("{0} wird angelegt ...", targetName));
                File.Copy(param.Logo, targetName, true);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Das Hintergrundbild konnte nicht kopiert werden.", ex);
            }
        }

        /// <summary>
        /// Copies the running executable into the folder given by Updater.GetUpdateExePath. A
        /// failure is only traced and does not stop the installation.
        /// </summary>
        private void CopySetupTool()
        {
            try
            {
                Trace.WriteLine("Das Setup-Tool wird kopiert ...");
                string source = Assembly.GetEntryAssembly().Location;
                string target = Path.Combine(
                    Updater.GetUpdateExePath(),
                    Path.GetFileName(source));
                File.Copy(source, target, true);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        private void CreateConfigFile()
        {
            var writer = new V6ConfigWriter();
            writer.Write(param);
        }

        /// <summary>
        /// Names the shortcut after the last segment of the install directory; for example,
        /// C:\V6\kunde1 gives V6 kunde1.lnk. It goes on the all-users desktop for administrators
        /// and on the user's own desktop otherwise.
        /// </summary>
        private string GetShortcutName()
        {
            string kuerzel = PathHelper.GetParentDirectoryNameFromDirectory(param.Verzeichnis);
            string folder;
            if (Program.IsAdmin())
            {
                folder = EnvironmentInfo.GetAllUsersDesktopFolder();
            }
            else
            {
                folder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
            return folder + @"\V6 " + kuerzel + ".lnk";
        }

        private void CreateShortcut()
        {
            try
            {
                Trace.WriteLine("Desktop-Icon wird angelegt ...");
                string shortcutFileName = GetShortcutName();
                Updater.DeleteFile(shortcutFileName);
                WshShellClass wshShell = new WshShellClass();
                var shortcut = (IWshShortcut)wshShell.CreateShortcut(shortcutFileName);
                string appName = GetAppFileName();
                shortcut.TargetPath = appName;
                shortcut.Description = "";
                // Uses icon index 0 of the application executable, and the working directory is
                // the install directory.
                shortcut.IconLocation = appName + ", 0";
                shortcut.WorkingDirectory = Path.GetDirectoryName(appName);
                shortcut.Save();
                shortcutCreated = true;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Das Desktop-Icon konnte nicht angelegt werden.", ex);
            }
        }

        /// <summary>
        /// Deletes only what the flags record. If this instance created the directory, the whole
        /// tree goes, including anything the update dialog put there.
        /// </summary>
        public void Uninstall()
        {
            if (shortcutCreated)
            {
                Updater.DeleteFile(GetShortcutName());
            }
            if (directoryCreated)
            {
                Directory.Delete(param.Verzeichnis, true);
            }
        }

        /// <summary>
        /// Terminal server mode roots the path in the user's roaming application data, otherwise in
        /// the system drive's root, with C:\ as fallback when a lookup fails or yields nothing. For
        /// example, login kunde1 in normal mode with the system in C:\Windows\System32 gives
        /// C:\V6\kunde1; an empty login gives C:\V6.
        /// </summary>
        public static string GetDefaultInstallDir(string login, bool terminalServerMode)
        {
            string root = null;
            try
            {
                if (terminalServerMode)
                {
                    root =  Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                }
                else
                {
                    root =  Path.GetPathRoot(Environment.GetFolderPath(System.Environment.SpecialFolder.System));
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            if (string.IsNullOrEmpty(root))
            {
                root = "C:\\";
            }
            string result = Path.Combine(root, "V6");
            if (!string.IsNullOrEmpty(login))
            {
                result = Path.Combine(result, login);
            }
            return result;
        }
    }
}
