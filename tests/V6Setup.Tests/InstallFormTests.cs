/*
 * Drives the installation dialog on a UI thread against a local file server holding the manager
 * list and one customer's logins. A timer waits until the form's start-up has filled in the
 * computer name, then runs steps that read and set controls by name. The steps press keys through
 * ProcessCmdKey. The tests check what the dialog shows from the stored installation and the order
 * of checks made when OK is pressed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace Albenor.Common.Update.Source.Tests
{
    public class InstallFormTests : IDisposable
    {
        private class TestInstallForm : InstallForm
        {
            /// <summary>
            /// Sends the key straight to ProcessCmdKey with an empty message, so the form's
            /// shortcut handling runs without real keyboard input.
            /// </summary>
            public void Press(Keys keys)
            {
                Message msg = new Message();
                ProcessCmdKey(ref msg, keys);
            }

            public string Text(string name)
            {
                // Searches child controls recursively and takes the first match; an unknown name
                // throws IndexOutOfRangeException.
                return Controls.Find(name, true)[0].Text;
            }

            public void SetText(string name, string text)
            {
                Controls.Find(name, true)[0].Text = text;
            }
        }

        private readonly FileServer server = new FileServer();

        public InstallFormTests()
        {
            server.Add("V6-Manager.xml", "<manager><add id=\"m1\"/></manager>");
            server.Add("m14711.xml", "<logins><add key=\"Firma\" value=\"Muster GmbH\"/>" +
                "<add key=\"filiale\" value=\"tcp://127.0.0.1:9002/\"/><add key=\"zentrale\" value=\"tcp://127.0.0.1:9001/\"/></logins>");
            // The config's UpdateServer points at this server, so the dialog's customer lookup can
            // reach the files added above.
            Sandbox.ResetConfig(server.BaseUrl);
            CommandLine.Initialize(null);
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Opens the dialog, runs the steps once its start has filled the system information, and
        /// returns how the dialog closed.
        /// </summary>
        private static DialogResult Show(Action<TestInstallForm> steps)
        {
            DialogResult result = DialogResult.None;
            Sandbox.RunOnUiThread(() =>
            {
                using (TestInstallForm form = new TestInstallForm())
                using (Timer timer = new Timer { Interval = 100 })
                {
                    timer.Tick += (sender, e) =>
                    {
                        // An empty computer name means start-up has not finished. The timer keeps
                        // polling every 100 ms until it has, then stops, so the steps run once.
                        if (form.Text("txtComputer").Length > 0)
                        {
                            timer.Stop();
                            steps(form);
                        }
                    };
                    timer.Start();
                    // ShowDialog blocks while pumping messages, which is what lets the timer fire
                    // on this thread.
                    result = form.ShowDialog();
                }
            });
            return result;
        }

        [Fact]
        public void StartShowsTheStoredInstallationAndEscapeCloses()
        {
            new V6ConfigWriter().Write(new InstallParam { Kunde = "4711", Login = "zentrale", Verzeichnis = "/opt/V6/zentrale" });
            Dictionary<string, string> shown = new Dictionary<string, string>();

            DialogResult result = Show(form =>
            {
                foreach (string name in new[] { "txtKundennummer", "txtFirma", "cboLogin", "txtVerzeichnis", "txtComputer", "txtSystemtyp", "lblVersion" })
                {
                    shown[name] = form.Text(name);
                }
                // Escape closes the dialog with Cancel, the result checked below.
                form.Press(Keys.Escape);
            });

            Assert.Equal(DialogResult.Cancel, result);
            Assert.Equal("4711", shown["txtKundennummer"]);
            Assert.Equal("Muster GmbH", shown["txtFirma"]);
            Assert.Equal("zentrale", shown["cboLogin"]);
            Assert.Equal("/opt/V6/zentrale", shown["txtVerzeichnis"]);
            Assert.Equal(Environment.MachineName, shown["txtComputer"]);
            Architecture os = RuntimeInformation.OSArchitecture;
            Assert.Equal(os == Architecture.X64 ? "64 Bit-Betriebssystem" : os == Architecture.X86 ? "32 Bit-Betriebssystem" : "(unbekannt)",
                shown["txtSystemtyp"]);
            Assert.Equal("Version 6.0", shown["lblVersion"]);
        }

        [Fact]
        public void OkChecksCustomerLoginAndFolderFirst()
        {
            List<string> messages = new List<string>();

            Show(form =>
            {
                Action pressOk = () =>
                {
                    // F1 acts as the OK key here; each press is followed by reading lblInfo to
                    // record the message it left.
                    form.Press(Keys.F1);
                    messages.Add(form.Text("lblInfo"));
                };
                // Trace: an empty customer asks for the number; 0815 is new, so it is loaded
                // first; a second press finds it has no logins; 4711 is loaded again; a blank
                // folder then fails the folder check.
                pressOk();
                form.SetText("txtKundennummer", "0815");
                pressOk();
                pressOk();
                form.SetText("txtKundennummer", "4711");
                pressOk();
                form.SetText("txtVerzeichnis", " ");
                pressOk();
                form.Press(Keys.Escape);
            });

            Assert.Equal(new[]
            {
                "Bitte erfassen Sie die Kundennummer.",
                "Kunde wurde neu geladen",
                "Der Kunde hat keine Logins.",
                "Kunde wurde neu geladen",
                "Bitte wählen Sie ein Verzeichnis.",
            }, messages);
        }
    }
}
