/*
 * Chooses the update URL by sending a HEAD request to each candidate on its own thread and taking
 * the successful one that answered quickest among those finished when polled. Each UriChecker owns
 * one thread, which writes the volatile fields started, succeeded and error along with the timing
 * and length; the static methods on the caller's thread only read them while polling. With 7-Zip
 * checking on, candidates are first tried with ".7z" in place of ".zip", and only if none answers
 * are the original URLs tried; only that second pass throws when no URL answers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Cache;
using System.Threading;

namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// Inputs for GetFastestUri: candidate URLs, of which the first is checked alone before the
    /// others, optional proxy settings, the 7-Zip switch and cache bypass.
    /// </summary>
    internal class UriCheckerParam
    {
        public IList<Uri> UpdateUriList { get; set; }
        public ProxyInfo ProxyInfo { get; set; }
        public bool CheckFor7Zip { get; set; }

        public bool NoCache { get; set; }
    }

    /// <summary>
    /// httpdocs basierend
    /// </summary>
    class UriChecker : IDisposable
    {
        private readonly Uri uri;
        private readonly ProxyInfo proxyInfo;
        private readonly bool noCache;

        private readonly Thread thread;

        private volatile bool started;

        /// <summary>
        /// Written only by the checker thread and read by the polling thread; volatile makes each
        /// read see the latest write.
        /// </summary>
        public volatile bool succeeded;
        public volatile Exception error;

        /// <summary>
        /// Ermittelt den schnellsten Uri. Prüft zuerst die 7-Zip-Datei
        /// </summary>
        public static Uri GetFastestUri(UriCheckerParam updateInfo, out long contentLength)
        {
            // zuerst mit 7-Zip probieren
            if (updateInfo.CheckFor7Zip)
            {
                // Null means no .7z variant answered; contentLength is then overwritten by the
                // second pass.
                Uri uri = InternalGetFastestUri(updateInfo, true, out contentLength);
                if (uri != null)
                {
                    return uri;
                }
            }
            return InternalGetFastestUri(updateInfo, false, out contentLength);
        }

        private static Uri InternalGetFastestUri(UriCheckerParam updateInfo, bool checkFor7Zip, out long contentLength)
        {
            // Only the pass with the original URLs throws; the 7-Zip pass returns null so the
            // caller can fall back.
            bool throwOnError = !checkFor7Zip;

            IList<Uri> uriList = null;
            ProxyInfo proxy = null;
            if (updateInfo != null)
            {
                uriList = updateInfo.UpdateUriList;
                proxy = ProxyInfo.Normalize(updateInfo.ProxyInfo);
            }
            // A null updateInfo also lands here, so the later reads of updateInfo.NoCache never
            // see null.
            if (uriList == null || uriList.Count == 0)
            {
                throw new ApplicationException("Kein Update-Server definiert.");
            }

            Uri uri = null;
            List<UriChecker> checkerList = new List<UriChecker>();

            // <history>13.04.2011 erst nach Start des ersten Threads die weiteren starten, evtl. bei Proxy besser</history>
            UriChecker checker = new UriChecker(GetUri(uriList[0], checkFor7Zip), proxy, updateInfo.NoCache);
            checkerList.Add(checker);

            // The first URL gets a 500 ms head start; if it has already answered, the others are
            // never contacted.
            Thread.Sleep(500);
            if (!TryGetFastestUri(checkerList, out uri, out contentLength, out bool isBusy))
            {
                for (int i = 1; i < uriList.Count; i++)
                {
                    checker = new UriChecker(GetUri(uriList[i], checkFor7Zip), proxy, updateInfo.NoCache);
                    checkerList.Add(checker);
                }

                // Polls at most 60 times at 500 ms, about 30 s in all, and stops early once any
                // checker succeeds or none is still running. The winner is the quickest among
                // those finished at that poll, not necessarily the quickest overall.
                for (int i = 0; i < 60; i++)
                {
                    if (TryGetFastestUri(checkerList, out uri, out contentLength, out isBusy))
                    {
                        break;
                    }
                    else
                    {
                        if (!isBusy)
                        {
                            break;
                        }
                        Thread.Sleep(500);
                    }
                }
            }

            // Threads still running are left to finish on their own; their results are no longer
            // read.
            if (uri == null)
            {
                LogError(checkerList);

				if (throwOnError)
                {
                    ThrowError(checkerList);
                }
            }

            return uri;
        }

        private static void LogError(List<UriChecker> checkerList)
        {
            foreach (UriChecker checker in checkerList)
            {
                if (checker.error != null)
                {
                    Trace.WriteLine(String.Format("{0}:", checker.uri.AbsoluteUri));
                    Trace.WriteLine(checker.error);
                }
            }
        }

        /// <history>10.06.2016 Unterstützung für 7-Zip</history>
        private static Uri GetUri(Uri uri, bool checkFor7Zip)
        {
            if (checkFor7Zip)
            {
                string text = uri.AbsoluteUri;
                if (text.EndsWith(".zip"))
                {
                    text = text.Substring(0, text.Length - 4) + ".7z";
                    return new Uri(text);
                }
            }
            return uri;
        }

        private static void ThrowError(IList<UriChecker> checkerList)
        {
            UriChecker erroredChecker = null;
            foreach (UriChecker checker in checkerList)
            {
                // Takes the first failure in list order, passing over aborted threads. If no
                // checker recorded an error, as when all were still running at the timeout, the
                // first URL is reported without an inner exception.
                if (checker.error != null && !(checker.error is ThreadAbortException))
                {
                    erroredChecker = checker;
                    break;
                }
            }

            if (erroredChecker == null)
            {
                erroredChecker = checkerList[0];
            }

            string message = String.Format("Download gescheitert: {0}", erroredChecker.uri.AbsoluteUri);
            if (erroredChecker.error != null)
            {
                throw new ApplicationException(message, erroredChecker.error);
            }
                
            throw new ApplicationException(message);
        }

        private static bool TryGetFastestUri(IList<UriChecker> checkerList, out Uri fastest, out long contentLength, out bool isBusy)
        {
            long ticks = long.MaxValue;
            UriChecker uriChecker = null;
            isBusy = false;
            foreach (UriChecker checker in checkerList)
            {
                // Example: A succeeded in 2 000 000 ticks (0.2 s), B in 1 500 000 and C still
                // runs, so B is returned and isBusy is true. Without a success, isBusy tells the
                // caller whether waiting can still help.
                if (checker.succeeded)
                {
                    if (checker.Ticks < ticks)
                    {
                        ticks = checker.Ticks;
                        uriChecker = checker;
                    }
                }
                else
                {
                    if (!isBusy && checker.IsAlive)
                    {
                        isBusy = true;
                    }
                }
            }

            if (uriChecker != null)
            {
                contentLength = uriChecker.ContentLength;
                fastest = uriChecker.uri;
                return true;
            }

            contentLength = 0;
            fastest = null;
            return false;
        }

        /// <summary>
        /// The thread starts inside the constructor, so a checker is already working when it is
        /// added to the list.
        /// </summary>
        private UriChecker(Uri uri, ProxyInfo proxyInfo, bool noCache)
        {
            this.uri = uri;
            this.proxyInfo = proxyInfo;
            this.noCache = noCache;

            thread = new Thread(CheckUri);
            thread.Start();
        }

        public void Dispose()
        {
        }

        public bool IsAlive
        {
            get
            {
                // <history>13.04.2011 evtl. fehlgeschlagen bei schneller Abfrage</history>
                if (!started)
                {
                    return true;
                }

                return thread.IsAlive;
            }
        }

        /// <summary>
        /// Duration of the HEAD request in 100 ns ticks, set before the response is validated.
        /// </summary>
        public long Ticks { get; private set; }

        /// <summary>
        /// Taken from the response header; -1 when the server sends none.
        /// </summary>
        public long ContentLength { get; private set; }

        private void CheckUri()
        {
            try
            {
                started = true;

                // <history>19.06.2016 Änderung fuer direkten Download von GitHub</history>
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);

                // UserAgent muss gesetzt werden
                request.UserAgent = "V6-Update";

                request.Timeout = 10 * 1000;
                request.Proxy = MyWebClient.CreateProxy(proxyInfo, uri);

                if (noCache)
                {
                    request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.BypassCache);
                    request.Headers.Add("Cache-Control", "no-cache");
                }

                // HEAD fetches only headers, so the probe measures response time and reads the
                // length without downloading the file.
                request.Method = "HEAD";
                request.Credentials = CredentialCache.DefaultCredentials;

                // Only GetResponse is timed, which includes connecting, proxy negotiation and the
                // server's reply.
                DateTime startUtc = DateTime.Now;
                // while updating (modifying zip-file and copy another one) the server listens but can not manage requests 
                // `-> System.Net.WebException: Anforderung wurde abgebrochen: Beim Senden oder Empfangen ist ein Fehler aufgetreten.
                // `-> System.Net.WebException: The underlying connection was closed: An unexpected error occurred on a receive.
                WebResponse webResponse = request.GetResponse();
                try
                {
                    DateTime endUtc = DateTime.Now;
                    TimeSpan ts = endUtc.Subtract(startUtc);
                    Ticks = ts.Ticks;

                    HttpWebResponse hwr = webResponse as HttpWebResponse;
                    if (hwr != null)
                    {
                        // GetResponse already throws WebException for error statuses, so this
                        // rejects other success codes such as 204.
                        if (hwr.StatusCode != HttpStatusCode.OK)
                        {
                            throw new ApplicationException(String.Format("{0}: {1}", uri.AbsoluteUri, hwr.StatusCode));
                        }

                        // ResponseUri differs from the request when redirects were followed; the
                        // comparison ignores case.
                        if (!UriMatches(hwr.ResponseUri, uri))
                        {
                            throw new ApplicationException(String.Format("RequestUri {0} <> RequestUri {1}", uri.AbsoluteUri, hwr.ResponseUri.AbsoluteUri));
                        }

                        ContentLength = hwr.ContentLength;
                        // succeeded is written after Ticks and ContentLength, so a poller that
                        // sees it true also sees those values.
                        succeeded = true;
                    }
                    else
                    {
                        if (!UriMatches(webResponse.ResponseUri, uri))
                        {
                            throw new ApplicationException(String.Format("RequestUri {0} <> RequestUri {1}", uri.AbsoluteUri, webResponse.ResponseUri.AbsoluteUri));
                        }

                        ContentLength = webResponse.ContentLength;
                        succeeded = true;
                    }
                }
                finally
                {
                    if (webResponse != null)
                    {
                        webResponse.Close();
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // ResetAbort cancels the abort so the thread ends normally, with succeeded and
                // error left unset.
                Thread.ResetAbort();
            }
            catch (Exception exc)
            {
                // Any failure, including a wrong status or a redirect, is recorded for LogError
                // and ThrowError. The response of an error status is closed, so its connection is
                // released.
                WebException webException = exc as WebException;
                if (webException != null && webException.Response != null)
                {
                    webException.Response.Close();
                }
                error = exc;
            }
        }

        private static bool UriMatches(Uri x, Uri y)
        {
            // Two null URIs count as equal; a null against a non-null URI does not.
            return String.Equals(AbsoluteUri(x), AbsoluteUri(y), StringComparison.OrdinalIgnoreCase);
        }

        private static string AbsoluteUri(Uri x)
        {
            if (x == null)
            {
                return null;
            }
            return x.AbsoluteUri;
        }
    }
}
