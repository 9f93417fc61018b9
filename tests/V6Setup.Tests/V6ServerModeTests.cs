using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Albenor.Common.Update.Source.Tests
{
    /// <summary>
    /// The update modes that ask the V6 server (stand-in in this process) where the package lies.
    /// </summary>
    public class V6ServerModeTests : IDisposable
    {
        private readonly FileServer server = new FileServer();
        private readonly string appDir = Sandbox.NewDir();

        public V6ServerModeTests()
        {
            Sandbox.ResetConfig();
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Runs the update in-process, so an ApplicationException reaches the calling test
        /// unchanged.
        /// </summary>
        private void Update(string mode, string tcpChannel, params string[] moreArgs)
        {
            List<string> args = new List<string> { "-application", Path.Combine(appDir, "app.exe"), "-mode", mode, "-tcpChannel", tcpChannel };
            args.AddRange(moreArgs);
            CommandLine.Initialize(args.ToArray());
            new Updater().Update(new RecordingContext());
        }

        private void AddPackage(string fileName, string content)
        {
            // Each package holds only the client exe, whose text shows which package was
            // installed.
            Sandbox.WriteZip(Path.Combine(server.Root, fileName), new Dictionary<string, string> { { "Albenor.V6.Client.Windows.exe", content } });
        }

        private string ClientContent()
        {
            return File.ReadAllText(Path.Combine(appDir, "Albenor.V6.Client.Windows.exe"));
        }

        [Fact]
        public void ClientUpdateTakesVersionAndServerFromTheAdminService()
        {
            AddPackage("V6-Client-6.1.zip", "6.1");
            // The package name V6-Client-6.1.zip must be derived from Version=6.1, with the base
            // taken from UpdateServer.
            V6ServerStandIn.Answer("Version=6.1", "UpdateServer=" + server.BaseUrl);

            Update("Client", V6ServerStandIn.TcpChannel);

            Assert.Equal("6.1", ClientContent());
        }

        [Fact]
        public void ClientUpdateFallsBackToTheApplicationServiceWithoutAVersion()
        {
            AddPackage("client.zip", "application service");
            // Without a Version setting the update must take ClientUpdateUri; the
            // AlternativeUpdateUri points at loopback port 1.
            V6ServerStandIn.Answer("UpdateServer=" + server.BaseUrl, "ClientUpdateUri=" + server.BaseUrl + "client.zip", "AlternativeUpdateUri=TCP-CHANNEL:tcp://127.0.0.1:1/");

            Update("Client", V6ServerStandIn.TcpChannel);

            Assert.Equal("application service", ClientContent());
        }

        [Fact]
        public void ClientUpdateFallsBackToTheCommandLineWithoutAServer()
        {
            AddPackage("cmd.zip", "command line");

            // A freshly found free port has no listener, so the TCP channel fails and only
            // -updateLocation remains.
            Update("Client", "tcp://127.0.0.1:" + Sandbox.FreePort() + "/", "-updateLocation", server.BaseUrl + "cmd.zip");

            Assert.Equal("command line", ClientContent());
        }

        [Theory]
        [InlineData("ListLabel", "LL-25.zip", "LL")]
        [InlineData("Elster", "ERiC-38.zip", "Elster")]
        [InlineData("cwService", "cwServiceSetup.zip", "cwService")]
        [InlineData("VsRedistributables", "vc_redist_2017.x86.exe", "Elster/VSRedist")]
        public void ComponentUpdatesEmptyTheirFolderFirst(string mode, string fileName, string folder)
        {
            string targetDir = Path.Combine(appDir, folder);
            // An old subfolder and an old file, both of which must be gone afterwards.
            Directory.CreateDirectory(Path.Combine(targetDir, "alt"));
            File.WriteAllText(Path.Combine(targetDir, "alt.dll"), "");
            bool zip = fileName.EndsWith(".zip");
            if (zip)
            {
                AddPackage(fileName, mode);
            }
            else
            {
                File.WriteAllText(Path.Combine(server.Root, fileName), mode);
            }
            // One answer serves all four cases: ListLabelVersion=25 gives LL-25.zip and
            // ElsterVersion=38 gives ERiC-38.zip; the relative ListLabelDir and cwServiceDir and
            // the absolute ElsterDir all resolve under appDir.
            V6ServerStandIn.Answer("ListLabelVersion=25", "ListLabelDir=LL", "ElsterVersion=38", "ElsterDir=" + Path.Combine(appDir, "Elster"), "cwServiceDir=cwService", "UpdateServer=" + server.BaseUrl);

            Update(mode, V6ServerStandIn.TcpChannel);

            // GetFileSystemEntries also lists folders, so this proves the alt folder was removed
            // too; a zip leaves its contents plus Prüfsumme.xml, while any other file is stored as
            // is.
            Assert.Equal(zip ? new[] { "Albenor.V6.Client.Windows.exe", "Prüfsumme.xml" } : new[] { fileName },
                Array.ConvertAll(Directory.GetFileSystemEntries(targetDir), Path.GetFileName));
            Assert.Equal(mode, File.ReadAllText(Path.Combine(targetDir, zip ? "Albenor.V6.Client.Windows.exe" : fileName)));
        }

        [Fact]
        public void AComponentUpdateNeedsItsVersionFromTheServer()
        {
            // ListLabelDir is answered but ListLabelVersion is not, so the update fails even
            // though -updateLocation is given.
            V6ServerStandIn.Answer("ListLabelDir=LL", "UpdateServer=" + server.BaseUrl);

            ApplicationException exc = Assert.Throws<ApplicationException>(() => Update("ListLabel", V6ServerStandIn.TcpChannel, "-updateLocation", server.BaseUrl + "LL.zip"));

            Assert.Equal("Die LL-Version konnte nicht ermittelt werden.", exc.Message);
        }
    }
}
