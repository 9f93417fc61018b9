/*
 * Round-trips V6.config through V6ConfigWriter and V6ConfigReader, and checks how the computer
 * name and the application path are derived from it. The constructor resets the config to just an
 * UpdateServer entry and an empty command line, so each test starts from the same state.
 */
using System;
using System.IO;
using Xunit;

namespace Albenor.Common.Update.Source.Tests
{
    public class ConfigTests
    {
        public ConfigTests()
        {
            Sandbox.ResetConfig("http://127.0.0.1:8080/");
            CommandLine.Initialize(null);
        }

        private static InstallParam Param(bool terminalServer)
        {
            return new InstallParam
            {
                Kunde = "4711",
                Login = "zentrale",
                TcpChannel = "tcp://127.0.0.1:9001/",
                V6Manager = "m1",
                Verzeichnis = "/opt/V6/zentrale",
                TerminalServerModus = terminalServer,
                ProxyInfo = new ProxyInfo { Server = "proxy", User = "anna", Password = "geheim", Domain = "" },
            };
        }

        [Fact]
        public void WrittenSettingsAreReadBack()
        {
            new V6ConfigWriter().Write(Param(false));
            RecordingContext context = new RecordingContext();

            V6ConfigReader.Initialize(context);

            V6ConfigReader reader = V6ConfigReader.Instance;
            Assert.Equal("4711", reader.GetValue("Kunde"));
            Assert.Equal("zentrale", reader.GetValue("Login"));
            Assert.Equal("tcp://127.0.0.1:9001/", reader.GetValue("TcpChannel"));
            Assert.Equal("m1", reader.GetValue("V6Manager"));
            Assert.Equal("http://127.0.0.1:8080/", reader.GetValue("UpdateServer"));
            Assert.Equal("proxy", reader.GetValue("ProxyServer"));
            Assert.Equal("anna", reader.GetValue("ProxyUser"));
            Assert.Equal("geheim", reader.GetValue("ProxyPassword"));
            // Domain is empty in Param and SetValue removes empty values, so the key is absent and
            // reads as null.
            Assert.Null(reader.GetValue("ProxyDomain"));
            // Without terminal-server mode the writer removes ComputerName, so EnvironmentInfo
            // falls back to the machine name.
            Assert.Null(reader.GetValue("ComputerName"));
            // The stored path is Verzeichnis joined with the client program's file name, as the
            // writer builds it.
            Assert.Equal("/opt/V6/zentrale/Albenor.V6.Client.Windows.exe", reader.Application);
            Assert.Equal(Environment.MachineName, EnvironmentInfo.ComputerName);
            // The first report is the reader's text-only message, marked by -1.
            Assert.Equal(-1, context.Reports[0].Key);
        }

        [Fact]
        public void TerminalServerModeRegistersTheUserName()
        {
            new V6ConfigWriter().Write(Param(true));
            V6ConfigReader.Initialize(new RecordingContext());

            Assert.Equal(Environment.UserName, EnvironmentInfo.ComputerName);

            // Writing again without terminal-server mode removes the stored user name; the reader
            // must be initialized again to see the change.
            new V6ConfigWriter().Write(Param(false));
            V6ConfigReader.Initialize(new RecordingContext());

            Assert.Equal(Environment.MachineName, EnvironmentInfo.ComputerName);
        }

        [Fact]
        public void TheApplicationOptionOverridesTheStoredPathAndAMissingFileReadsEmpty()
        {
            Sandbox.ResetConfig();
            CommandLine.Initialize(new[] { "-application", "/srv/v6/app.exe" });

            V6ConfigReader.Initialize(new RecordingContext());

            // Kunde reading null shows that no stored values are present after this reset.
            Assert.Null(V6ConfigReader.Instance.GetValue("Kunde"));
            Assert.Equal("/srv/v6/app.exe", V6ConfigReader.Instance.Application);
        }
    }
}
