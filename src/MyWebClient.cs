/*
 * Prepares web requests for downloads: a WebClient subclass gives every request a fixed user
 * agent, a timeout and, if asked, a cache bypass, and a static helper turns stored proxy settings
 * into an IWebProxy. CreateProxy is also called by UriChecker for its HEAD requests, so downloads
 * and probes follow the same proxy rules.
 */
using System;
using System.Net;
using System.Net.Cache;

namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// httpdocs basierend
    /// </summary>
    class MyWebClient : System.Net.WebClient
    {
        public MyWebClient(bool noCache)
        {
            TimeOut = 10 * 1000;
            NoCache = noCache;

            if (noCache)
            {
                // GetWebRequest checks policy and header again on each request and adds them only
                // when missing, so a header already carried over is not sent twice.
                CachePolicy = new RequestCachePolicy(RequestCacheLevel.BypassCache);
                Headers.Add("Cache-Control", "no-cache");
            }
        }

        public static IWebProxy CreateProxy(ProxyInfo proxy, Uri uri)
        {
            if (uri == null)
            {
                System.Diagnostics.Trace.WriteLine("URL unbekannt!");
            }
            else
            {
                System.Diagnostics.Trace.WriteLine(uri.AbsoluteUri);
            }

            // ProxyInfo.Normalize turns empty settings into null, so they land here and the
            // system-wide default proxy is used.
            if (proxy == null)
            {
                System.Diagnostics.Trace.WriteLine("DefaultWebProxy wird verwendet.");
                return WebRequest.DefaultWebProxy;
            }

            System.Diagnostics.Trace.WriteLine(String.Format("Proxy.Server: {0}", proxy.Server));
            System.Diagnostics.Trace.WriteLine(String.Format("Proxy.Port: {0}", proxy.Port));
            System.Diagnostics.Trace.WriteLine(String.Format("Proxy.User: {0}", proxy.User));
            // Only whether a password is set is logged, never its value.
            System.Diagnostics.Trace.WriteLine(String.Format("Proxy.Password: {0}", String.IsNullOrEmpty(proxy.Password) ? "(leer)" : "(gesetzt)"));
            System.Diagnostics.Trace.WriteLine(String.Format("Proxy.Domain: {0}", proxy.Domain));

            int port;
            WebProxy webProxy;

            try
            {
                port = 0;
                // An empty port leaves port at 0; a non-numeric one such as "80a" throws, and the
                // catch below wraps it.
                if (!String.IsNullOrEmpty(proxy.Port) && !int.TryParse(proxy.Port, out port))
                {
                    throw new ApplicationException("Ungültiger Proxy-Port.");
                }

                // A port of 0 or below uses the one-argument constructor, which takes the server
                // string on its own.
                if (port > 0)
                {
                    webProxy = new WebProxy(proxy.Server, port);
                }
                else
                {
                    webProxy = new WebProxy(proxy.Server);
                }

                // Any one of user, password or domain selects explicit credentials; only when all
                // three are empty are the logged-on user's default credentials used.
                if (!String.IsNullOrEmpty(proxy.User) ||
                    !String.IsNullOrEmpty(proxy.Password) ||
                    !String.IsNullOrEmpty(proxy.Domain))
                {
                    webProxy.Credentials = new NetworkCredential(proxy.User, proxy.Password, proxy.Domain);
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("DefaultCredentials wird verwendet.");
                    ICredentials credentials = CredentialCache.DefaultCredentials;
                    webProxy.Credentials = credentials.GetCredential(uri, "Basic");
                }
            }
            catch (Exception exc)
            {
                // Every failure here, including a server string that WebProxy rejects, surfaces as
                // one ApplicationException with the cause as inner exception.
                throw new ApplicationException("Ungültige Proxy-Einstellungen.", exc);
            }

            return webProxy;
        }

		/// <summary>
		/// in Millisekunden
		/// </summary>
		public int TimeOut { get; set; }

        public bool NoCache { get; private set; }

        protected override WebRequest GetWebRequest(Uri address)
        {
            // Called for each request the client builds, so user agent, cache bypass and timeout
            // apply to every download.
            WebRequest request = base.GetWebRequest(address);


            // <history>19.06.2016 Änderung fuer direkten Download von GitHub</history>

            // HttpWebRequest anstelle WebRequest
            HttpWebRequest httpWebRequest = request as HttpWebRequest;
            if (httpWebRequest != null)
            {
                // UserAgent muss gesetzt werden
                httpWebRequest.UserAgent = "V6-Update";
            }

            if (NoCache)
            {
                if (request.CachePolicy == null || request.CachePolicy.Level != RequestCacheLevel.BypassCache)
                {
                    request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.BypassCache);
                }

                string cacheControl = request.Headers.Get("Cache-Control");
                if (String.IsNullOrEmpty(cacheControl) || !cacheControl.Contains("no-cache"))
                {
                    request.Headers.Add("Cache-Control", "no-cache");
                }
            }

            // WebClient has no timeout of its own, so TimeOut in milliseconds, 10 000 by default,
            // is copied onto each request.
            request.Timeout = TimeOut;
            return request;
        }
    }
}
