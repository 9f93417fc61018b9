/*
 * Starts the updater: it sets the TLS versions, opens a fresh trace log beside the executable,
 * then runs an install dialog when there are no arguments and otherwise an update dialog built
 * from the command line. Main returns 0 when the dialog's message loop ends normally and -1 after
 * any failure. Errors from every stage go through ProcessException, which logs the full exception
 * and shows its messages in a box on the UI thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Albenor.Common.Update.Source
{
    public class Program
    {

        /// <summary>
        /// Fixed name beside the executable; each run deletes and rewrites it.
        /// </summary>
        public static readonly string LogFileName = Path.Combine(Application.StartupPath, "V6-Update.Log");

        public static DateTime StartTime { get; private set; }

        [STAThread]
        public static int Main(string[] args)
        {
            int result = -1;

            try
            {

                StartTime = DateTime.Now;

                #region TLS

                try
                {
                    // If the runtime rejects the TLS 1.3 flag, the whole assignment throws and the
                    // previous protocol setting remains.
                    ServicePointManager.SecurityProtocol =
                        SecurityProtocolType.Tls13 |
                        SecurityProtocolType.Tls12;

                }
                catch (Exception)
                {
                    // ignore
                }

                #endregion TLS

                Thread.Sleep(500);

                // ggf. alte Datei gleich loeschen
                // <history>27.01.2011 bei RDP-Verbindung kann Log-Datei noch gesperrt sein vom vorigen Aufruf</history>
                try
                {
                    // A failed delete is ignored, so a leftover or locked log does not stop the
                    // update.
                    File.Delete(LogFileName);
                }
                catch { }     // ignore

                using (TextWriterTraceListener logListener = new TextWriterTraceListener(LogFileName))
                {
                    // AutoFlush writes each line at once, so the log is complete even if the
                    // process ends abruptly.
                    Trace.AutoFlush = true;
                    Trace.Listeners.Add(logListener);

                    try
                    {
                        Assembly exeAssembly = Assembly.GetExecutingAssembly();
                        Trace.WriteLine(String.Format("Gestartet: {0}", DateTime.Now));
                        Trace.WriteLine(exeAssembly.Location);
                        Trace.WriteLine(String.Format("Build: {0}", AssemblyHelper.GetBuildDateTime(exeAssembly)));
                        Trace.WriteLine(String.Format("Version: {0}", GetVersion()));

                        // Attached before Application.Run, so exceptions in UI event handlers
                        // reach ProcessException instead of the default dialog.
                        Application.ThreadException += Application_ThreadException;
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);

                        Form form = null;
                        try
                        {
                            if (args == null || args.Length == 0)
                            {
                                form = new InstallForm();
                            }
                            else
                            {
                                form = CreateUpdateForm(args);
                            }
                            Application.Run(form);
                            // Reached only when Run returns without throwing; any exception leaves
                            // the result at -1.
                            result = 0;
                        }
                        finally
                        {
                            if (form != null)
                            {
                                form.Dispose();
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        ProcessException(exc);
                    }
                    finally
                    {
                        Trace.WriteLine(String.Format("Beendet: {0}", DateTime.Now));
                        Trace.Listeners.Remove(logListener);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when creating or closing the log listener fails or when handling an
                // inner error throws; the raw exception text is shown first, then ProcessException
                // shows its short form as well.
                MessageBox.Show(ex.ToString());

                ProcessException(ex);
            }

            return result;
        }

        public static bool IsAdmin()
        {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        public static UpdateForm CreateUpdateForm(string[] args)
        {
            // CommandLine must be initialized before the form is built, since UpdateForm and
            // ServiceGateway read CommandLine.Instance.
            CommandLine.Initialize(args);

            Trace.WriteLine(Environment.NewLine);

            string dir = CommandLine.Instance.ApplicationDir;
            if (String.IsNullOrEmpty(dir))
            {
                throw new ApplicationException("Im Application-Parameter muss der vollständige Pfad stehen.");
            }

            // Later relative paths resolve against the application directory given on the command
            // line.
            Environment.CurrentDirectory = dir;
            return new UpdateForm();
        }

        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            ProcessException(e.Exception);
        }

        public static void ProcessException(Exception exc)
        {
            string error = null;
            if (exc != null)
            {
                StringBuilder sb = new StringBuilder();
                Exception tmp = exc;
                // Collects the messages of at most three exceptions along the InnerException
                // chain, separated by an empty line. Example: "Ungültige Proxy-Einstellungen."
                // wrapping "Ungültiger Proxy-Port." gives both messages in two blocks; a fourth
                // nested exception is left out.
                for (int i = 0; i < 3; i++)
                {
                    if (tmp == null)
                    {
                        break;
                    }
                    if (i > 0)
                    {
                        sb.Append(Environment.NewLine);
                    }
                    sb.AppendLine(tmp.Message);
                    tmp = tmp.InnerException;
                }

                error = sb.ToString();
            }

            // Covers a null exception as well as messages that are all empty.
            if (String.IsNullOrEmpty(error))
            {
                error = "Ein unbekannter Fehler ist aufgetreten.";
            }

            if (exc != null)
            {
                // The log gets the full exception with stack trace, the dialog only the messages.
                Trace.WriteLine(exc);
            }
            else
            {
                Trace.WriteLine(error);
            }
            ShowError(Form.ActiveForm, error);
        }

        private delegate void ShowErrorEventHandler(Form parentForm, string error);

        private static void ShowError(Form parentForm, string error)
        {
            // Off the UI thread the call is marshalled onto the form's thread with Invoke, which
            // blocks until the box is closed; without an active form the box is shown unowned on
            // the calling thread.
            if (parentForm != null && parentForm.InvokeRequired)
            {
                parentForm.Invoke(new ShowErrorEventHandler(ShowError), parentForm, error);
                return;
            }

			MessageBox.Show(parentForm, error, "Update gescheitert", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

        // <history>09.11.2010 aus BackupHelper/Captain herausgezogen</history>
        public static Version GetVersion()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            AssemblyName assemblyName = assembly.GetName();
            return assemblyName.Version;
        }

        public static bool IsRemoteSession() 
        { 
            return SystemInformation.TerminalServerSession; 
        } 

    }
}
