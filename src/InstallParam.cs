/*
 * Bundles the settings one installation needs. Installer reads them to place files, write the
 * configuration, name the shortcut and decide whether to set folder rights.
 */
namespace Albenor.Common.Update.Source
{
    class InstallParam
    {
        public string Kunde { get; set; }
        public string Login { get; set; }
        public string TcpChannel { get; set;}
        public string V6Manager { get; set; }
        public string Verzeichnis { get; set; }
        public string Logo { get; set; }
        public bool TerminalServerModus { get; set; }
        public ProxyInfo ProxyInfo { get; set; }
    }
}
