/*
 * Runs a full installation against a local file server and the V6 server, then rolls it back.
 * Separately, it checks that waiting on a child process does not hang when the process floods its
 * error output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Albenor.Common.Update.Source.Tests
{
    public class InstallerTests : IDisposable
    {
        private readonly FileServer server = new FileServer();

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public void InstallPlacesTheClientAndRollsBack()
        {
            string desktop = Sandbox.NewDir();
            // The desktop folder is redirected through XDG_DESKTOP_DIR, so the shortcut lands in a
            // fresh test folder.
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
            string dir = Path.Combine(Sandbox.NewDir(), "zentrale");
            string logo = Path.Combine(Sandbox.NewDir(), "bild.png");
            File.WriteAllText(logo, "png");
            Sandbox.WriteZip(Path.Combine(server.Root, "V6-Client-6.1.zip"), new System.Collections.Generic.Dictionary<string, string> { { "Albenor.V6.Client.Windows.exe", "client" } });
            // The server's GetClientUpdateInfo rows give the client version and an update server
            // URL pointing at the file server above.
            V6ServerStandIn.Answer("Version=6.1", "UpdateServer=" + server.BaseUrl);
            Sandbox.ResetConfig();
            InstallParam param = new InstallParam
            {
                Kunde = "10001",
                Login = "zentrale",
                TcpChannel = V6ServerStandIn.TcpChannel,
                V6Manager = "V6M",
                Verzeichnis = dir,
                Logo = logo,
            };
            Installer installer = new Installer(null, param);

            Sandbox.RunOnUiThread(installer.Install);

            Assert.True(installer.Succeeded);
            Assert.Equal("client", File.ReadAllText(Path.Combine(dir, "Albenor.V6.Client.Windows.exe")));
            Assert.Equal("png", File.ReadAllText(Path.Combine(dir, "Logo.png")));
            V6ConfigReader.Initialize(new RecordingContext());
            Assert.Equal("10001", V6ConfigReader.Instance.GetValue("Kunde"));
            string shortcut = Path.Combine(desktop, "V6 zentrale.lnk");
            Assert.Contains("TargetPath=" + Path.Combine(dir, "Albenor.V6.Client.Windows.exe"), File.ReadAllLines(shortcut));
            Process stat = Process.Start(new ProcessStartInfo("stat", "-c %a \"" + dir + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            // stat -c %a prints the octal permission bits; 777 means every user may read, write
            // and enter the install folder.
            Assert.Equal("777", stat.StandardOutput.ReadToEnd().Trim());

            installer.Uninstall();

            Assert.False(File.Exists(shortcut));
            Assert.False(Directory.Exists(dir));
        }

        [Fact]
        public void AToolWhoseErrorsFillTheirPipeFirstIsWaitedFor()
        {
            // The tool writes 200,000 bytes to standard error before its one line of output, more
            // than a pipe buffer usually holds. It therefore finishes only if the error stream is
            // drained while the setup waits.
            Task<int> run = Task.Run(() => ProcessHelper.StartAndWait("sh", "-c \"yes Fehler | head -c 200000 >&2; echo fertig\""));

            // The 30-second limit turns a hang into a failed assertion instead of a stuck test
            // run.
            Assert.True(run.Wait(TimeSpan.FromSeconds(30)), "The tool and the setup wait for each other.");
            Assert.Equal(0, run.Result);
        }
    }
}
