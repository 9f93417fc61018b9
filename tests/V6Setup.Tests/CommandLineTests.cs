/*
 * Checks how the command line is read: options are taken by name, the mode and the application
 * path are validated, and bad input stops the update dialog with a German message. Each test calls
 * CommandLine.Initialize or CreateUpdateForm first, because the properties read from the static
 * Instance.
 */
using System;
using Xunit;

namespace Albenor.Common.Update.Source.Tests
{
    public class CommandLineTests
    {
        [Fact]
        public void OptionsAreReadByName()
        {
            CommandLine.Initialize(new[] { "-application", "/opt/v6/app.exe", "-mode", "Schulserver", "-alternativeUpdateLocation1", "TCP-CHANNEL:tcp://127.0.0.1:9000/", "-flag" });

            Assert.Equal("/opt/v6", CommandLine.Instance.ApplicationDir);
            Assert.Equal(UpdateModus.Server, CommandLine.Instance.UpdateModus);
            // The option value carries a TCP-CHANNEL: prefix that TcpChannel strips, leaving the
            // bare tcp URI.
            Assert.Equal("tcp://127.0.0.1:9000/", CommandLine.Instance.TcpChannel);
            // An option with no value after it reads as null.
            Assert.Null(CommandLine.Instance.GetValue("flag"));
        }

        [Theory]
        [InlineData("Ungültige Befehlszeilenparameter.", "-mode", "Client", "-mode", "Server")]
        [InlineData("Ungültige Befehlszeilenparameter.", "value", "-mode", "Client")]
        [InlineData("Application-Parameter fehlt.", "-mode", "Client")]
        [InlineData("Ungültiger Application-Parameter.", "-application", "app.exe")]
        public void BadCommandLinesStopTheUpdateDialog(string message, params string[] args)
        {
            ApplicationException exc = Assert.Throws<ApplicationException>(() => Program.CreateUpdateForm(args));

            Assert.Equal(message, exc.Message);
        }

        [Theory]
        [InlineData("Mode-Parameter fehlt.")]
        [InlineData("Ungültiger Mode-Parameter.", "-mode", "Desktop")]
        public void TheModeIsChecked(string message, params string[] args)
        {
            CommandLine.Initialize(args);

            Assert.Equal(message, Assert.Throws<ApplicationException>(() => CommandLine.Instance.UpdateModus).Message);
        }
    }
}
