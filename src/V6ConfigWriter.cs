/*
 * Writes one installation's settings into V6.config. It loads the current key/value pairs,
 * overwrites or removes the installation keys, and saves the whole set as a fresh appSettings
 * document. Keys it does not set survive because they come from the load. Values left null or
 * empty drop their key, so a later read returns null for them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// Stores an installation in V6.config; keys already there, such as UpdateServer, are kept.
    /// </summary>
    class V6ConfigWriter
    {
        public void Write(InstallParam param)
        {
            string fileName = V6ConfigReader.GetFileName();
            Trace.WriteLine(string.Format("{0} wird geschrieben ...", fileName));
            // Load reads the same file that is written below, which is how untouched keys such as
            // UpdateServer are carried over.
            Dictionary<string, string> values = V6ConfigReader.Load();
            SetValue(values, "Kunde", param.Kunde);
            SetValue(values, "Login", param.Login);
            SetValue(values, "TcpChannel", param.TcpChannel);
            SetValue(values, "V6Manager", param.V6Manager);
            SetValue(values, "Application", Path.Combine(param.Verzeichnis, Installer.AppFileName));
            // In terminal-server mode the user name is registered instead of the computer name.
            SetValue(values, "ComputerName", param.TerminalServerModus ? Environment.UserName : null);
            // A null ProxyInfo is treated as an empty one, so all four proxy keys are removed.
            ProxyInfo proxyInfo = param.ProxyInfo ?? new ProxyInfo();
            SetValue(values, "ProxyServer", proxyInfo.Server);
            SetValue(values, "ProxyUser", proxyInfo.User);
            SetValue(values, "ProxyPassword", proxyInfo.Password);
            SetValue(values, "ProxyDomain", proxyInfo.Domain);

            XmlDocument document = new XmlDocument();
            XmlElement appSettings = document.CreateElement("appSettings");
            // The document is rebuilt from scratch, so XML comments or other sections in an
            // earlier V6.config are not kept.
            document.AppendChild(document.CreateElement("configuration")).AppendChild(appSettings);
            foreach (KeyValuePair<string, string> pair in values)
            {
                XmlElement add = document.CreateElement("add");
                add.SetAttribute("key", pair.Key);
                add.SetAttribute("value", pair.Value);
                appSettings.AppendChild(add);
            }
            document.Save(fileName);
        }

        /// <summary>
        /// An empty value removes the key.
        /// </summary>
        private static void SetValue(Dictionary<string, string> values, string key, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                values.Remove(key);
            }
            else
            {
                values[key] = value;
            }
        }
    }
}
