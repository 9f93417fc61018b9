/*
 * Loads the company name and the logins of a customer key, each with its server and manager
 * values, and serves per-login lookups afterwards. Initialize must run before GetLoginInfo, since
 * it creates the lookup table, and each call starts from an empty state, so results of an earlier
 * customer never mix in.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Albenor.Common.Update.Source
{
    // <summary>httpdocs basierend (anstelle frueheren Erweiterungsprogramm Clienteinrichtung</summary> 
    class KundenXml
    {
        private Dictionary<string, LoginInfo> dictLogin;
        public void Initialize(BackgroundContext bw, string kunde, ProxyInfo proxyInfo)
        {
            Kunde = kunde;
            Reset();

            if (string.IsNullOrEmpty(kunde))
            {
                return;
            }

            try
            {
                // Progress -1 only carries a status text; UpdateForm leaves its bar unchanged for
                // values below 1.
                bw.ReportProgress(-1, "Die Verbindungsdaten werden ermittelt...");

                KundenXmlInfo info = KundenXmlHelper.GetInfo(kunde, null, proxyInfo);

                if (info != null)
                {
                    Firma = info.Firma;

                    foreach (KundenXmlLoginInfo kundenXmlLoginInfo in info.Logins)
                    {
                        string login = kundenXmlLoginInfo.Login;

                        LoginInfo loginInfo = new LoginInfo();
                        loginInfo.TcpChannel = kundenXmlLoginInfo.Server;
                        loginInfo.V6Manager = kundenXmlLoginInfo.Manager;
                        LoginList.Add(login);
                        // A login that occurs twice makes Add throw; the catch below then ends
                        // loading and keeps what was read so far, with the repeated name already
                        // in LoginList.
                        dictLogin.Add(login, loginInfo);
                    }
                }
            }
            catch (Exception exc)
            {
                System.Diagnostics.Trace.WriteLine(exc);
            }
        }

        private void Reset()
        {
            Firma = string.Empty;
            LoginList = new List<string>();
            dictLogin = new Dictionary<string, LoginInfo>();
        }

        public String Kunde { get; private set; }

        public String Firma { get; private set; }

        public List<String> LoginList { get; private set; }

        internal LoginInfo GetLoginInfo(string login)
        {
            LoginInfo loginInfo;
            // An unknown login yields null.
            dictLogin.TryGetValue(login, out loginInfo);
            return loginInfo;
        }
    }

    class LoginInfo
    {
        public String TcpChannel { get; set; }
        public String V6Manager { get; set; }
    }
}
