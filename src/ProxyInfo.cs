/*
 * Holds user-entered proxy settings as strings, with Normalize mapping absent or empty settings to
 * null.
 */
using System;

namespace Albenor.Common.Update.Source
{
    internal class ProxyInfo
    {
        public string Server { get; set; }

        public string Port { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        public string Domain { get; set; }

        public bool IsEmpty
        {
            get
            {
                // Port is not checked, so a port without server or credentials still counts as
                // empty and Normalize discards it.
                return String.IsNullOrEmpty(Server) &&
                    String.IsNullOrEmpty(User) &&
                    String.IsNullOrEmpty(Password) &&
                    String.IsNullOrEmpty(Domain);
            }
        }

        public static ProxyInfo Normalize(ProxyInfo proxyInfo)
        {
            if (proxyInfo == null || proxyInfo.IsEmpty)
            {
                return null;
            }

            return proxyInfo;
        }
    }
}
