using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;

// The program keeps its state in static instances (command line, settings, update info).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Albenor.Common.Update.Source.Tests
{
    /// <summary>
    /// A static web server on 127.0.0.1 serving the files of a temporary folder, like the update
    /// servers ("httpdocs"); HEAD answers with the length, a missing file with 404.
    /// </summary>
    sealed class FileServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public string Root { get; } = Sandbox.NewDir();

        public string BaseUrl { get; }

        public FileServer()
        {
            BaseUrl = "http://127.0.0.1:" + Sandbox.FreePort() + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Add(string name, string text)
        {
            File.WriteAllText(Path.Combine(Root, name), text);
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string fileName = Path.Combine(Root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')));
                using (HttpListenerResponse response = context.Response)
                {
                    if (!File.Exists(fileName))
                    {
                        response.StatusCode = 404;
                        continue;
                    }
                    byte[] data = File.ReadAllBytes(fileName);
                    response.ContentLength64 = data.Length;
                    if (context.Request.HttpMethod != "HEAD")
                    {
                        response.OutputStream.Write(data, 0, data.Length);
                    }
                }
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    class RecordingContext : BackgroundContext
    {
        public List<KeyValuePair<int, string>> Reports { get; } = new List<KeyValuePair<int, string>>();

        public override void ReportProgress(int percentProgress, string message)
        {
            Reports.Add(new KeyValuePair<int, string>(percentProgress, message));
        }
    }

    static class Sandbox
    {
        /// <summary>
        /// Mono's Windows Forms post the end of a background worker to the first UI thread, so all
        /// dialogs of the tests share one.
        /// </summary>
        private static readonly BlockingCollection<Action> UiQueue = new BlockingCollection<Action>();

        static Sandbox()
        {
            // The settings file lives below the roaming application data, which Mono takes from
            // XDG_CONFIG_HOME; the tests get their own.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NewDir());
            Thread uiThread = new Thread(() =>
            {
                foreach (Action action in UiQueue.GetConsumingEnumerable())
                {
                    action();
                }
            });
            uiThread.IsBackground = true;
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.Start();
        }

        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "V6Setup.Tests", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts with an empty V6.config, or one holding only UpdateServer.
        /// </summary>
        public static void ResetConfig(string updateServer = null)
        {
            string fileName = V6ConfigReader.GetFileName();
            File.Delete(fileName);
            if (updateServer != null)
            {
                File.WriteAllText(fileName, "<configuration><appSettings><add key=\"UpdateServer\" value=\"" + updateServer + "\"/></appSettings></configuration>");
            }
        }

        public static string Md5(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// Writes an update package: the given files and a Prüfsumme.xml with their MD5 hashes,
        /// where a name listed in wrongHash gets a wrong one.
        /// </summary>
        public static void WriteZip(string fileName, IDictionary<string, string> files, params string[] wrongHash)
        {
            using (ZipArchive archive = ZipFile.Open(fileName, ZipArchiveMode.Create))
            {
                StringBuilder checksums = new StringBuilder("<Update>");
                foreach (KeyValuePair<string, string> file in files)
                {
                    byte[] data = Encoding.UTF8.GetBytes(file.Value);
                    using (Stream stream = archive.CreateEntry(file.Key).Open())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                    string hash = wrongHash.Contains(file.Key) ? Md5(new byte[0]) : Md5(data);
                    checksums.AppendFormat("<Datei Name=\"{0}\" Hash=\"{1}\"/>", file.Key, hash);
                }
                checksums.Append("</Update>");
                using (StreamWriter writer = new StreamWriter(archive.CreateEntry("Prüfsumme.xml").Open()))
                {
                    writer.Write(checksums.ToString());
                }
            }
        }

        /// <summary>
        /// Runs on the one UI thread of the tests and fails after a minute instead of waiting for
        /// a click on an error message.
        /// </summary>
        public static void RunOnUiThread(Action action)
        {
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            UiQueue.Add(() =>
            {
                try
                {
                    action();
                }
                catch (Exception exc)
                {
                    error = exc;
                }
                finally
                {
                    done.Set();
                }
            });
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)), "The dialog did not close.");
            if (error != null)
            {
                throw error;
            }
        }
    }

    /// <summary>
    /// The V6 server stand-in, started once in this process on a free loopback port; each test
    /// writes the settings it answers from.
    /// </summary>
    static class V6ServerStandIn
    {
        private static readonly string SettingsFile = Path.Combine(Sandbox.NewDir(), "V6Server.settings");

        public static string TcpChannel { get; }

        static V6ServerStandIn()
        {
            int port = Sandbox.FreePort();
            File.WriteAllText(SettingsFile, "");
            V6Server.V6Server.Start(port, SettingsFile);
            TcpChannel = "tcp://127.0.0.1:" + port + "/";
        }

        public static void Answer(params string[] settings)
        {
            File.WriteAllLines(SettingsFile, settings);
        }
    }
}
