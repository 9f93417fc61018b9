/*
 * Runs one update end to end on the worker thread. It loads the settings and the server's update
 * information, picks the fastest update source and downloads it into a temporary file. It then
 * copies or unpacks that file into the install folder and checks the result. Progress flows
 * through BackgroundContext: -1 changes only the text, and -10 resets the display between download
 * and install. V6UpdateInfo.Instance is read only after both Initialize calls have run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;

namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// Downloads the update from the fastest server and places it in the target folder.
    /// </summary>
    class Updater
    {
        /// <summary>
        /// Runs on the worker thread; every failure propagates to the form.
        /// </summary>
        public void Update(BackgroundContext bw)
        {
            V6ConfigReader.Initialize(bw);
            V6UpdateInfo.Initialize(bw);
            V6UpdateInfo info = V6UpdateInfo.Instance;
            UriCheckerParam param = info.UriCheckerParam;

            Report(bw, -1, "Der Updateserver wird ermittelt ...");
            long contentLength;
            // contentLength comes back from the server check and drives the percentage in
            // Download; a value of zero or less turns the percentage off.
            Uri uri = UriChecker.GetFastestUri(param, out contentLength);
            Trace.WriteLine(string.Format("Updateserver: {0}", uri.AbsoluteUri));

            // GetTempFileName already creates an empty file, so the finally block has a file to
            // remove even when the download or install throws.
            string tempFileName = Path.GetTempFileName();
            try
            {
                Download(bw, uri, param, contentLength, tempFileName);
                // -10 resets the progress display, so the install messages do not sit on top of
                // the download's last percentage.
                bw.ReportProgress(-10, null);
                Install(bw, uri, tempFileName, info.InstallDir);
            }
            finally
            {
                File.Delete(tempFileName);
            }

            // Reached only after a successful install; an exception from the download or install
            // leaves the method before these checks run.
            PathHelper.DeleteDubiousFiles(info.InstallDir);
            HashVerifier.Verify(info.InstallDir);
        }

        private static void Report(BackgroundContext bw, int percentProgress, string text)
        {
            Trace.WriteLine(text);
            bw.ReportProgress(percentProgress, text);
        }

        /// <summary>
        /// Progress runs from 1 to 100 % of the length the server announced; without a length only
        /// the text is shown.
        /// </summary>
        private static void Download(BackgroundContext bw, Uri uri, UriCheckerParam param, long contentLength, string fileName)
        {
            string text = "Das Update wird heruntergeladen ...";
            Report(bw, -1, text);
            using (MyWebClient client = new MyWebClient(param.NoCache))
            {
                client.Proxy = MyWebClient.CreateProxy(param.ProxyInfo, uri);
                using (Stream input = client.OpenRead(uri))
                using (FileStream output = File.Create(fileName))
                {
                    byte[] buffer = new byte[81920];
                    long total = 0;
                    int lastPercent = 0;
                    int count;
                    while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, count);
                        total += count;
                        if (contentLength > 0)
                        {
                            // Example: 30,000 of 120,000 bytes gives 25. The Max keeps the first
                            // chunk at 1 or more, and the Min caps the value at 100 when the
                            // server sends more than it announced.
                            int percent = (int)Math.Max(1, Math.Min(100, total * 100 / contentLength));
                            // Reports only when the whole percentage changes, so even a large file
                            // raises about 100 progress events rather than one per buffer.
                            if (percent != lastPercent)
                            {
                                lastPercent = percent;
                                bw.ReportProgress(percent, text);
                            }
                        }
                    }
                }
            }
            Trace.WriteLine("Download beendet.");
        }

        /// <summary>
        /// A .zip is unpacked with its sub-folders, overwriting existing files; any other file is
        /// stored under its own name.
        /// </summary>
        private static void Install(BackgroundContext bw, Uri uri, string fileName, string installDir)
        {
            Directory.CreateDirectory(installDir);
            // The name comes from the URI path with escapes decoded, so .../V6%20Client.zip gives
            // "V6 Client.zip"; its extension decides between copying and unpacking.
            string name = Path.GetFileName(Uri.UnescapeDataString(uri.AbsolutePath));
            if (!name.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
            {
                Report(bw, -1, string.Format("{0} wird gespeichert ...", name));
                File.Copy(fileName, Path.Combine(installDir, name), true);
                return;
            }
            Report(bw, -1, "Das Update wird entpackt ...");
            using (ZipArchive archive = ZipFile.OpenRead(fileName))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string target = Path.Combine(installDir, entry.FullName);
                    // An entry with an empty Name is a folder entry whose FullName ends in a
                    // slash, so only the folder is created.
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    // Parent folders are created first because ExtractToFile does not create
                    // missing folders.
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                    Trace.WriteLine(entry.FullName);
                }
            }
        }

        /// <summary>
        /// The folder of the update tool, V6-Update in the roaming application data; created when
        /// missing.
        /// </summary>
        public static string GetUpdateExePath()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "V6-Update");
            // CreateDirectory does nothing when the folder exists, so repeated calls do not fail.
            Directory.CreateDirectory(path);
            return path;
        }

        public static void DeleteFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }
    }
}
