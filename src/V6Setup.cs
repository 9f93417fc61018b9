/*
 * Decides where an update package comes from and where it installs, reads per-customer login lists
 * from several update servers at once, checks installed files against an XML checksum list, and
 * draws a flat button. V6UpdateInfo.Initialize must run before Instance is read. It picks a reader
 * from CommandLine.Instance.UpdateModus, and that reader fills InstallDir and a UriCheckerParam
 * holding candidate package URIs. KundenXmlHelper.GetInfo first fetches V6-Manager.xml from every
 * server to learn the manager ids, then fetches one customer file per id and merges their logins.
 * HashVerifier.Verify stops at the first missing or mismatching file; CommandButton paints its
 * hover and pressed states and its access key itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace Albenor.Common.Update.Source
{
	internal static class HashVerifier
	{
		/// <summary>
		/// Returns without checking anything when the checksum file is absent. Otherwise every
		/// /Update/Datei entry with a usable Name and a non-empty Hash must name an existing file
		/// whose MD5 hex matches. The first failure is logged and rethrown, so entries after it are
		/// not checked.
		/// </summary>
		public static void Verify(string targetDir)
		{
			string checksumFile = Path.Combine(targetDir, "Prüfsumme.xml");
			if (!File.Exists(checksumFile))
			{
				return;
			}
			Trace.WriteLine("Die Hashwerte werden geprüft ...");
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(checksumFile);
			XmlNodeList xmlNodeList = xmlDocument.SelectNodes("/Update/Datei");
			foreach (XmlNode item in xmlNodeList)
			{
				string name = XmlHelper.GetAttributeValue(item, "Name");
				// Entries with no name, or with a name PathHelper rejects, are skipped instead of
				// failing, so such a name is never combined with targetDir.
				if (SkipFile(name))
				{
					continue;
				}
				string expectedHash = XmlHelper.GetAttributeValue(item, "Hash");
				// An entry without a Hash is accepted without touching the file, even when that
				// file does not exist.
				if (string.IsNullOrEmpty(expectedHash))
				{
					continue;
				}
				string fileName = Path.Combine(targetDir, name);
				try
				{
					if (!File.Exists(fileName))
					{
						throw new ApplicationException($"{name} ist nicht vorhanden");
					}
					string actualHash = GetMD5HashFromFile(fileName);
					// The comparison ignores case, so the lowercase hex from GetMD5HashFromFile
					// also matches uppercase hashes in the XML.
					if (string.Compare(expectedHash, actualHash, ignoreCase: true) != 0)
					{
						throw new ApplicationException($"{name} hat eine ungültige Prüfsumme.");
					}
					Trace.WriteLine($"OK: {name}");
				}
				catch
				{
					// The bare catch also covers IO errors from opening or reading the file; the
					// original exception is rethrown unchanged after the name is traced.
					Trace.WriteLine($"FEHLER: {name}");
					throw;
				}
			}
		}

		private static bool SkipFile(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				return true;
			}
			return PathHelper.IsDubiousFileName(fileName);
		}

		/// <summary>
		/// Hashes the whole file stream and writes each digest byte as two lowercase hex digits,
		/// giving a 32-character string for the 16-byte MD5 result.
		/// </summary>
		private static string GetMD5HashFromFile(string fileName)
		{
			byte[] hash;
			using (FileStream inputStream = File.OpenRead(fileName))
			{
				using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
				{
					hash = md5.ComputeHash(inputStream);
				}
			}
			StringBuilder stringBuilder = new StringBuilder();
			foreach (byte b in hash)
			{
				stringBuilder.Append(b.ToString("x2"));
			}
			return stringBuilder.ToString();
		}
	}
	/// <summary>
	/// Result of KundenXmlHelper.GetInfo: the company name plus one entry per distinct login.
	/// </summary>
	internal class KundenXmlInfo
	{
		public string Firma { get; set; }

		public List<KundenXmlLoginInfo> Logins { get; private set; }

		public KundenXmlInfo()
		{
			Logins = new List<KundenXmlLoginInfo>();
		}

		/// <summary>
		/// Linear, case-insensitive search that returns the first matching index or -1. GetInfo
		/// relies on it to keep only one entry per login, so "Meier" and "MEIER" count as the same
		/// login.
		/// </summary>
		public int FindLoginIndex(string login)
		{
			for (int i = 0; i < Logins.Count; i++)
			{
				if (string.Compare(Logins[i].Login, login, ignoreCase: true) == 0)
				{
					return i;
				}
			}
			return -1;
		}
	}
	internal class KundenXmlLoginInfo
	{
		public string Login { get; set; }

		public string Manager { get; set; }

		public string Server { get; set; }

		/// <summary>
		/// Null when the source node has no startTime; otherwise parsed as UTC and used to choose
		/// between duplicate logins.
		/// </summary>
		public DateTime? StartTime { get; set; }
	}
	internal static class KundenXmlHelper
	{
		/// <summary>
		/// One instance per server. It downloads every requested file from that server on its own
		/// thread, converts each stream with fn, and raises finished when done so that FetchAll can
		/// collect the results.
		/// </summary>
		private class MyDownloader<T>
		{
			/// <summary>
			/// Applied to the web client as its TimeOut before the first request.
			/// </summary>
			private const int timeout_ms = 3000;

			private readonly string baseURL;

			private readonly List<string> fileNames;

			private readonly ProxyInfo proxyInfo;

			private readonly Func<Stream, T> fn;

			/// <summary>
			/// Volatile because the worker thread writes it and the polling loop in FetchAll reads
			/// it without a lock.
			/// </summary>
			private volatile bool finished;

			private Exception error;

			private Thread thread;

			/// <summary>
			/// Keyed by file name; it holds only files that were both downloaded and converted
			/// without an exception.
			/// </summary>
			public Dictionary<string, T> Downloads { get; private set; }

			private MyDownloader(string baseURL, List<string> fileNames, ProxyInfo proxyInfo, Func<Stream, T> fn)
			{
				this.baseURL = baseURL;
				this.fileNames = fileNames;
				this.proxyInfo = proxyInfo;
				this.fn = fn;
			}

			/// <summary>
			/// Starts one downloader per server, waits 250 ms, then polls repeatedly. The result
			/// maps each file name to the values delivered for it, one per successful server, in
			/// completion order. Still-running threads are aborted once after 3.2 s, and after 4.5
			/// s whatever has been gathered is returned. A null or empty server list yields an
			/// empty dictionary.
			/// </summary>
			public static Dictionary<string, List<T>> FetchAll(List<string> serverList, List<string> fileNames, ProxyInfo proxyInfo, Func<Stream, T> fn)
			{
				Dictionary<string, List<T>> dictionary = new Dictionary<string, List<T>>(StringComparer.Ordinal);
				if (serverList == null || serverList.Count == 0)
				{
					return dictionary;
				}
				MyDownloader<T>[] downloaders = new MyDownloader<T>[serverList.Count];
				for (int i = 0; i < downloaders.Length; i++)
				{
					MyDownloader<T> downloader = (downloaders[i] = new MyDownloader<T>(serverList[i], fileNames, proxyInfo, fn));
					downloader.Start();
				}
				// Gives fast servers time to finish before the polling loop starts.
				Sleep(250);
				int finishedCount = 0;
				bool aborted = false;
				DateTime now = DateTime.Now;
				DateTime abortTime = now.AddMilliseconds(3200.0);
				DateTime giveUpTime = now.AddMilliseconds(4500.0);
				while (finishedCount < downloaders.Length)
				{
					for (int j = 0; j < downloaders.Length; j++)
					{
						MyDownloader<T> finishedDownloader = downloaders[j];
						if (finishedDownloader == null || !finishedDownloader.finished)
						{
							continue;
						}
						finishedCount++;
						// Clearing the slot makes sure a finished downloader is counted and merged
						// only once, and the abort pass skips it.
						downloaders[j] = null;
						if (finishedDownloader.Downloads != null)
						{
							foreach (string key in finishedDownloader.Downloads.Keys)
							{
								if (!dictionary.TryGetValue(key, out var value))
								{
									value = new List<T>();
									dictionary.Add(key, value);
								}
								// For example, if two servers both deliver "V6-Manager.xml", that
								// key's list holds two documents.
								value.Add(finishedDownloader.Downloads[key]);
							}
						}
						if (finishedDownloader.error != null)
						{
							// The index j matches serverList because the downloaders array was
							// filled in the same order.
							Trace.WriteLine($"{serverList[j]}: {finishedDownloader.error.Message}");
						}
						// Returns as soon as the last downloader has been merged, since
						// serverList.Count equals downloaders.Length.
						if (finishedCount == serverList.Count)
						{
							return dictionary;
						}
					}
					DateTime currentTime = DateTime.Now;
					// The abort happens only once. Afterwards the loop keeps collecting aborted
					// workers as their finally blocks raise finished, until all are counted or
					// giveUpTime has passed.
					if (!aborted && currentTime > abortTime)
					{
						aborted = true;
						for (int k = 0; k < downloaders.Length; k++)
						{
							MyDownloader<T> pendingDownloader = downloaders[k];
							if (pendingDownloader != null)
							{
								pendingDownloader.Abort();
							}
						}
					}
					else if (currentTime > giveUpTime)
					{
						return dictionary;
					}
				}
				return dictionary;
			}

			/// <summary>
			/// On an STA thread, a timed Join on the current thread waits the full timeout while
			/// still pumping messages; values of 0 or 1 go to Thread.Sleep.
			/// </summary>
			private static void Sleep(int millisecondsTimeout)
			{
				if (millisecondsTimeout > 1 && millisecondsTimeout != -1)
				{
					Thread thread = Thread.CurrentThread;
					if (thread.GetApartmentState() == ApartmentState.STA)
					{
						thread.Join(millisecondsTimeout);
						return;
					}
				}
				Thread.Sleep(millisecondsTimeout);
			}

			/// <summary>
			/// If the thread cannot be created or started, the downloader is marked finished with
			/// that error, so FetchAll still counts it and does not wait on it.
			/// </summary>
			public void Start()
			{
				try
				{
					thread = new Thread(DoWork);
					thread.Start();
				}
				catch (Exception ex)
				{
					finished = true;
					error = ex;
				}
			}

			/// <summary>
			/// Exceptions from aborting the thread are only traced, so the abort pass in FetchAll
			/// continues with the remaining downloaders.
			/// </summary>
			public void Abort()
			{
				try
				{
					if (thread != null && thread.IsAlive)
					{
						thread.Abort();
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.Message);
				}
			}

			/// <summary>
			/// A failure on one file is recorded and the loop moves to the next file. An abort is
			/// recorded and reset so the thread ends normally. The finally block raises finished in
			/// every case, which the counter in FetchAll depends on.
			/// </summary>
			private void DoWork()
			{
				try
				{
					Downloads = new Dictionary<string, T>(StringComparer.Ordinal);
					ProxyInfo proxyInfo = ProxyInfo.Normalize(this.proxyInfo);
					using (MyWebClient myWebClient = new MyWebClient(true))
					{
						Uri uri = new Uri(baseURL);
						for (int i = 0; i < fileNames.Count; i++)
						{
							try
							{
								string fileName = fileNames[i];
								Uri fileUri = new Uri(uri, fileName);
								// The proxy and timeout are set once, using the first file's URI,
								// and later requests reuse the same client.
								if (i == 0)
								{
									myWebClient.Proxy = MyWebClient.CreateProxy(proxyInfo, fileUri);
									myWebClient.TimeOut = timeout_ms;
								}
								using (Stream stream = myWebClient.OpenRead(fileUri.AbsoluteUri))
								{
									T value = fn(stream);
									// Add throws on a duplicate file name; the inner catch then
									// records it as an ordinary per-file error.
									Downloads.Add(fileName, value);
								}
							}
							catch (Exception exc)
							{
								SetFirstError(exc);
								Trace.WriteLine(exc.Message);
							}
						}
					}
				}
				catch (ThreadAbortException abortExc)
				{
					SetFirstError(abortExc);
					Thread.ResetAbort();
				}
				catch (Exception exc)
				{
					SetFirstError(exc);
				}
				finally
				{
					finished = true;
				}
			}

			/// <summary>
			/// Keeps only the earliest exception, so the message FetchAll traces reflects the first
			/// failure.
			/// </summary>
			private void SetFirstError(Exception exc)
			{
				if (error == null)
				{
					error = exc;
				}
			}
		}

		/// <summary>
		/// Null counts as empty. These are extension methods on ICollection, but GetInfo calls them
		/// in static form.
		/// </summary>
		private static bool IsNullOrEmpty(this ICollection coll)
		{
			if (coll != null)
			{
				return coll.Count == 0;
			}
			return true;
		}

		private static bool IsNonEmpty(this ICollection coll)
		{
			return !IsNullOrEmpty(coll);
		}

		/// <summary>
		/// Throws ApplicationException when there is no server, no manager id, no customer file or
		/// no matching login. It builds one file name per manager id as id + kunde + ".xml"; for
		/// example, id "M1" and kunde "4711" give "M14711.xml".
		/// </summary>
		public static KundenXmlInfo GetInfo(string kunde, string login, ProxyInfo proxyInfo)
		{
			List<string> updateServerList = GetUpdateServerList();
			if (IsNullOrEmpty(updateServerList))
			{
				throw new ApplicationException("Der Updateserver konnte nicht ermittelt werden.");
			}
			HashSet<string> managerKennerMap = GetManagerKennerMap(updateServerList, proxyInfo);
			if (managerKennerMap.Count == 0)
			{
				throw new ApplicationException("In der V6-Manager.xml fehlen die Kennungen.");
			}
			// Maps each downloaded file name back to its manager id. The ids come from a HashSet
			// and share one suffix, so the names are unique and Add cannot collide.
			Dictionary<string, string> managerByFileName = new Dictionary<string, string>();
			List<string> fileNames = new List<string>();
			string fileSuffix = kunde + ".xml";
			foreach (string item in managerKennerMap)
			{
				string fileName = item + fileSuffix;
				fileNames.Add(fileName);
				managerByFileName.Add(fileName, item);
			}
			Dictionary<string, List<XmlDocument>> documents = FetchAll(updateServerList, fileNames, proxyInfo);
			if (IsNullOrEmpty(documents))
			{
				throw new ApplicationException("Die KundenXml wurde nicht gefunden.");
			}
			// A null or empty login means every login in the documents is taken.
			bool filterByLogin = !string.IsNullOrEmpty(login);
			KundenXmlInfo kundenXmlInfo = new KundenXmlInfo();
			foreach (string documentName in documents.Keys)
			{
				foreach (XmlDocument document in documents[documentName])
				{
					try
					{
						XmlNodeList xmlNodeList = document.SelectNodes("/logins/add");
						foreach (XmlNode node in xmlNodeList)
						{
							string loginKey = GetAttr(node, "key");
							if (string.IsNullOrEmpty(loginKey))
							{
								continue;
							}
							string loginValue = GetAttr(node, "value");
							if (string.IsNullOrEmpty(loginValue))
							{
								continue;
							}
							// "Firma" is matched case-sensitively and sets the company name
							// instead of a login. It is checked before the login filter, and when
							// there are several documents the last one read wins.
							if (loginKey == "Firma")
							{
								kundenXmlInfo.Firma = loginValue;
								continue;
							}
							// The login filter ignores case, like FindLoginIndex.
							if (filterByLogin && string.Compare(login, loginKey, ignoreCase: true) != 0)
							{
								continue;
							}
							KundenXmlLoginInfo kundenXmlLoginInfo = new KundenXmlLoginInfo
							{
								Login = loginKey,
								Manager = managerByFileName[documentName],
								Server = loginValue
							};
							string startTime = GetAttr(node, "startTime");
							if (!string.IsNullOrEmpty(startTime))
							{
								// A malformed startTime throws. The catch below then skips the
								// rest of that document, but logins already taken from it stay.
								kundenXmlLoginInfo.StartTime = XmlConvert.ToDateTime(startTime, XmlDateTimeSerializationMode.Utc);
							}
							// A duplicate replaces the existing entry only when it has a startTime
							// and the existing one has none or an earlier one. For example,
							// existing 08:00 and new 09:00 means replace; a new entry without a
							// time is ignored; equal times keep the first entry.
							int index = kundenXmlInfo.FindLoginIndex(kundenXmlLoginInfo.Login);
							if (index < 0)
							{
								kundenXmlInfo.Logins.Add(kundenXmlLoginInfo);
							}
							else
							{
								if (!kundenXmlLoginInfo.StartTime.HasValue)
								{
									continue;
								}
								KundenXmlLoginInfo existing = kundenXmlInfo.Logins[index];
								if (existing.StartTime.HasValue && existing.StartTime.Value >= kundenXmlLoginInfo.StartTime.Value)
								{
									continue;
								}
								kundenXmlInfo.Logins[index] = kundenXmlLoginInfo;
							}
						}
					}
					catch (Exception exc)
					{
						Trace.WriteLine(exc.Message);
					}
				}
			}
			if (kundenXmlInfo.Logins.Count == 0)
			{
				if (filterByLogin)
				{
					throw new ApplicationException($"In der KundenXml fehlen das Login {login}.");
				}
				throw new ApplicationException("In der KundenXml gibt es keine Logins.");
			}
			// Sorts by Manager, then by Login, using culture-sensitive string comparison.
			kundenXmlInfo.Logins.Sort((KundenXmlLoginInfo x, KundenXmlLoginInfo y) => (string.Compare(x.Manager, y.Manager) != 0) ? string.Compare(x.Manager, y.Manager) : string.Compare(x.Login, y.Login));
			return kundenXmlInfo;
		}

		/// <summary>
		/// Collects the distinct, non-empty id attributes of /manager/add from every copy of
		/// V6-Manager.xml across all servers. Ids are compared case-sensitively, and a document
		/// whose query fails is traced and skipped.
		/// </summary>
		private static HashSet<string> GetManagerKennerMap(List<string> serverList, ProxyInfo proxyInfo)
		{
			HashSet<string> hashSet = new HashSet<string>();
			List<string> fileNames = new List<string> { "V6-Manager.xml" };
			Dictionary<string, List<XmlDocument>> dictionary = FetchAll(serverList, fileNames, proxyInfo);
			if (IsNonEmpty(dictionary))
			{
				foreach (List<XmlDocument> value in dictionary.Values)
				{
					foreach (XmlDocument item in value)
					{
						try
						{
							XmlNodeList xmlNodeList = item.SelectNodes("/manager/add");
							foreach (XmlNode node in xmlNodeList)
							{
								string id = GetAttr(node, "id");
								if (!string.IsNullOrEmpty(id))
								{
									hashSet.Add(id);
								}
							}
						}
						catch (Exception exc)
						{
							Trace.WriteLine(exc.Message);
						}
					}
				}
			}
			return hashSet;
		}

		private static string GetAttr(XmlNode node, string name)
		{
			if (node != null)
			{
				XmlAttribute xmlAttribute = node.Attributes[name];
				if (xmlAttribute != null)
				{
					return xmlAttribute.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// The configured UpdateServer, if set, comes first, followed by the fixed servers in this
		/// order.
		/// </summary>
		private static List<string> GetUpdateServerList()
		{
			List<string> list = new List<string>();
			string value = V6ConfigReader.Instance.GetValue("UpdateServer");
			if (!string.IsNullOrEmpty(value))
			{
				list.Add(value);
			}
			list.Add("http://www.update-one.example");
			list.Add("http://update.update-two.example");
			list.Add("http://www.client-host.example");
			list.Add("https://update.vendor.example/");
			return list;
		}

		/// <summary>
		/// Each stream is parsed into an XmlDocument. A parse error counts as a per-file error in
		/// DoWork, so that server's copy is missing from the result.
		/// </summary>
		private static Dictionary<string, List<XmlDocument>> FetchAll(List<string> serverList, List<string> fileNames, ProxyInfo proxyInfo)
		{
			return MyDownloader<XmlDocument>.FetchAll(serverList, fileNames, proxyInfo, delegate(Stream stream)
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.Load(stream);
				return xmlDocument;
			});
		}
	}
	/// <summary>
	/// Holds the install directory and URI check settings; the shared Instance is set by
	/// Initialize.
	/// </summary>
	internal class V6UpdateInfo
	{
		private static class AdminServiceReader
		{
			/// <summary>
			/// Gathers servers, proxy settings and per-component versions and directories, then
			/// derives the package name and install directory for the mode. For ListLabel, Elster,
			/// CwService and VsRedistributables, the target directory is cleared only after the
			/// version and directory checks pass.
			/// </summary>
			public static V6UpdateInfo GetV6UpdateInfo(UpdateModus updateModus)
			{
				Trace.WriteLine("Die Update-Informationen werden über den AdminService geladen ...");
				V6UpdateInfo v6UpdateInfo = new V6UpdateInfo();
				ProxyInfo proxyInfo = new ProxyInfo();
				List<string> updateServerList = new List<string>();
				// Drops empty URLs and exact, case-sensitive duplicates while keeping first-seen
				// order, so service rows can only append new servers.
				Action<string> addServer = delegate(string url)
				{
					if (!string.IsNullOrEmpty(url) && !updateServerList.Contains(url))
					{
						updateServerList.Add(url);
					}
				};
				addServer("http://www.update-one.example/download/");
				addServer("http://update.update-two.example/");
				addServer("http://www.client-host.example/");
				addServer("https://update.vendor.example/");
				addServer(V6ConfigReader.Instance.GetValue("UpdateServer"));
				string v6VersionString = null;
				string listLabelVersion = null;
				string listLabelDir = null;
				string elsterVersion = null;
				string elsterDir = null;
				string cwServiceDir = null;
				string computerName = EnvironmentInfo.ComputerName;
				string userName = Environment.UserName;
				using (DataSet dataSet = ServiceGateway.GetClientUpdateInfo(new object[] { computerName, userName }))
				{
					// Only the first table is read. Unknown keys are ignored, and a repeated key
					// overwrites the earlier value, except UpdateServer, which appends.
					foreach (DataRow row in dataSet.Tables[0].Rows)
					{
						string key = row["Key"].ToString();
						string value = row["Value"].ToString();
						switch (key)
						{
						case "Version":
							v6VersionString = value;
							break;
						case "ListLabelVersion":
							listLabelVersion = value;
							break;
						case "ListLabelDir":
							listLabelDir = PathHelper.GetFullPath(value);
							break;
						case "ElsterVersion":
							elsterVersion = value;
							break;
						case "ElsterDir":
							elsterDir = PathHelper.GetFullPath(value);
							break;
						case "cwServiceDir":
							cwServiceDir = PathHelper.GetFullPath(value);
							break;
						case "UpdateServer":
							addServer(value);
							break;
						case "ProxyServer":
							proxyInfo.Server = value;
							break;
						case "ProxyPort":
							proxyInfo.Port = value;
							break;
						case "ProxyUser":
							proxyInfo.User = value;
							break;
						case "ProxyPassword":
							proxyInfo.Password = value;
							break;
						case "ProxyDomain":
							proxyInfo.Domain = value;
							break;
						}
					}
				}
				string fileName = null;
				v6UpdateInfo.UriCheckerParam = new UriCheckerParam();
				if (updateModus == UpdateModus.Client)
				{
					if (string.IsNullOrEmpty(v6VersionString))
					{
						throw new ApplicationException("Die V6-Version konnte nicht ermittelt werden.");
					}
					// For example, version "6.2.1" gives "V6-Client-6.2.1.zip".
					fileName = "V6-Client-" + v6VersionString + ".zip";
					v6UpdateInfo.InstallDir = CommandLine.Instance.ApplicationDir;
				}
				else if (updateModus == UpdateModus.ListLabel)
				{
					if (string.IsNullOrEmpty(listLabelVersion))
					{
						throw new ApplicationException("Die LL-Version konnte nicht ermittelt werden.");
					}
					fileName = "LL-" + listLabelVersion + ".zip";
					if (string.IsNullOrEmpty(listLabelDir))
					{
						throw new ApplicationException("LL-Verzeichnis nicht definiert.");
					}
					BackupManager.ClearDirectory(listLabelDir);
					v6UpdateInfo.InstallDir = listLabelDir;
				}
				else if (updateModus == UpdateModus.Elster)
				{
					if (string.IsNullOrEmpty(elsterVersion))
					{
						throw new ApplicationException("Die Elster-Version konnte nicht ermittelt werden.");
					}
					fileName = "ERiC-" + elsterVersion + ".zip";
					if (string.IsNullOrEmpty(elsterDir))
					{
						throw new ApplicationException("Elster-Verzeichnis nicht definiert.");
					}
					BackupManager.ClearDirectory(elsterDir);
					v6UpdateInfo.InstallDir = elsterDir;
					// NoCache is set for Elster, CwService and VsRedistributables, but not for
					// Client or ListLabel.
					v6UpdateInfo.UriCheckerParam.NoCache = true;
				}
				else if (updateModus == UpdateModus.CwService)
				{
					fileName = "cwServiceSetup.zip";
					if (string.IsNullOrEmpty(cwServiceDir))
					{
						throw new ApplicationException("cwService-Verzeichnis nicht definiert.");
					}
					BackupManager.ClearDirectory(cwServiceDir);
					v6UpdateInfo.InstallDir = cwServiceDir;
					v6UpdateInfo.UriCheckerParam.NoCache = true;
				}
				else if (updateModus == UpdateModus.VsRedistributables)
				{
					fileName = "vc_redist_2017.x86.exe";
					// The redistributable folder is the VSRedist subfolder of the Elster
					// directory, so it requires ElsterDir from the service.
					string redistDir = string.IsNullOrEmpty(elsterDir) ? null : Path.Combine(elsterDir, "VSRedist");
					if (string.IsNullOrEmpty(redistDir))
					{
						throw new ApplicationException("Elster-VSRedist-Verzeichnis nicht definiert.");
					}
					BackupManager.ClearDirectory(redistDir);
					v6UpdateInfo.InstallDir = redistDir;
					v6UpdateInfo.UriCheckerParam.NoCache = true;
				}
				v6UpdateInfo.UriCheckerParam.UpdateUriList = CreateUpdateUriList(fileName, updateServerList);
				// Only this reader sets a proxy; the proxy is normalized here once for every URI
				// check.
				v6UpdateInfo.UriCheckerParam.ProxyInfo = ProxyInfo.Normalize(proxyInfo);
				return v6UpdateInfo;
			}
		}

		private static class ApplicationServiceReader
		{
			/// <summary>
			/// Takes the URI list from the service as it is, installs into the application
			/// directory, and turns off the 7-Zip check.
			/// </summary>
			public static V6UpdateInfo GetV6UpdateInfo(UpdateModus updateModus)
			{
				Trace.WriteLine("Die Update-Informationen werden über den ApplicationService geladen ...");
				V6UpdateInfo v6UpdateInfo = new V6UpdateInfo();
				v6UpdateInfo.InstallDir = CommandLine.Instance.ApplicationDir;
				v6UpdateInfo.UriCheckerParam = new UriCheckerParam();
				v6UpdateInfo.UriCheckerParam.CheckFor7Zip = false;
				IList<Uri> list = ServiceGateway.GetClientUpdateUriList();
				if (list == null || list.Count == 0)
				{
					throw new ApplicationException("Der Updateserver konnte nicht ermittelt werden.");
				}
				v6UpdateInfo.UriCheckerParam.UpdateUriList = list;
				return v6UpdateInfo;
			}
		}

		private static class CommandLineReader
		{
			/// <summary>
			/// Reads up to four URIs from the command line in priority order. Unparsable values are
			/// traced and skipped, and the method throws if none remain.
			/// </summary>
			public static V6UpdateInfo GetV6UpdateInfo(UpdateModus updateModus)
			{
				Trace.WriteLine("Die Update-Informationen werden aus der Befehlszeile ermittelt ...");
				List<Uri> list = new List<Uri>();
				AddUpdateUri(list, "updateLocation");
				AddUpdateUri(list, "alternativeUpdateLocation1");
				AddUpdateUri(list, "alternativeUpdateLocation2");
				AddUpdateUri(list, "fallbackUpdateLocation");
				if (list.Count == 0)
				{
					throw new ApplicationException("Der Updateserver konnte nicht ermittelt werden.");
				}
				V6UpdateInfo v6UpdateInfo = new V6UpdateInfo();
				v6UpdateInfo.InstallDir = CommandLine.Instance.ApplicationDir;
				v6UpdateInfo.UriCheckerParam = new UriCheckerParam();
				v6UpdateInfo.UriCheckerParam.UpdateUriList = list;
				return v6UpdateInfo;
			}

			private static void AddUpdateUri(IList<Uri> uriList, string key)
			{
				string value = CommandLine.Instance.GetValue(key);
				if (!string.IsNullOrEmpty(value))
				{
					try
					{
						Uri uri = new Uri(value);
						uriList.Add(uri);
					}
					catch (Exception ex)
					{
						Trace.WriteLine(ex);
					}
				}
			}
		}

		public static V6UpdateInfo Instance { get; private set; }

		public string InstallDir { get; private set; }

		public UriCheckerParam UriCheckerParam { get; private set; }

		/// <summary>
		/// In Server mode only the command line is used. Every mode except Client uses only the
		/// AdminService and lets its exceptions propagate. Client mode tries the AdminService, then
		/// the ApplicationService, then the command line, tracing each failure before moving on.
		/// </summary>
		public static void Initialize(BackgroundContext bw)
		{
			string text = "Die Update-Informationen werden ermittelt ...";
			Trace.WriteLine(text);
			bw.ReportProgress(-1, text);
			UpdateModus updateModus = CommandLine.Instance.UpdateModus;
			if (updateModus == UpdateModus.Server)
			{
				Instance = CommandLineReader.GetV6UpdateInfo(updateModus);
				return;
			}
			if (updateModus != UpdateModus.Client)
			{
				Instance = AdminServiceReader.GetV6UpdateInfo(updateModus);
				return;
			}
			try
			{
				Instance = AdminServiceReader.GetV6UpdateInfo(updateModus);
				if (Instance != null)
				{
					return;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
			}
			try
			{
				Instance = ApplicationServiceReader.GetV6UpdateInfo(updateModus);
				if (Instance != null)
				{
					return;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
			}
			Instance = CommandLineReader.GetV6UpdateInfo(updateModus);
		}

		/// <summary>
		/// Resolves fileName against each expanded server with Uri relative rules. A base ending in
		/// ".../download/" keeps download in the path, while ".../download" without the slash has
		/// that last segment replaced. Invalid entries are traced and skipped, and the method
		/// throws if the input or the result is empty.
		/// </summary>
		public static IList<Uri> CreateUpdateUriList(string fileName, IList<string> updateServerList)
		{
			List<Uri> list = new List<Uri>();
			if (updateServerList.Count == 0)
			{
				throw new ApplicationException("Der Updateserver konnte nicht ermittelt werden.");
			}
			foreach (string item in ExpandList(updateServerList))
			{
				try
				{
					Uri uri = new Uri(new Uri(item), fileName);
					list.Add(uri);
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex);
				}
			}
			if (list.Count == 0)
			{
				throw new ApplicationException("Der Updateserver ist ungültig.");
			}
			return list;
		}

		/// <summary>
		/// Drops null entries. When a server contains "/v4.0/" (case-insensitive search), "/v4.0"
		/// is removed, so ".../update/v4.0/" becomes ".../update/".
		/// </summary>
		private static IList<string> ExpandList(IList<string> updateServerList)
		{
			List<string> list = new List<string>();
			if (updateServerList != null)
			{
				foreach (string updateServer in updateServerList)
				{
					if (updateServer != null)
					{
						if (updateServer.IndexOf("/v4.0/", StringComparison.CurrentCultureIgnoreCase) >= 0)
						{
							string item = updateServer.Replace("/v4.0", "");
							list.Add(item);
						}
						else
						{
							list.Add(updateServer);
						}
					}
				}
			}
			return list;
		}
	}
	internal class CommandButton : Button
	{
		private bool isMouseDown;

		private bool isMouseOver;

		private Keys accessKey;

		public Keys AccessKey
		{
			get
			{
				return accessKey;
			}
			set
			{
				accessKey = value;
				Invalidate();
			}
		}

		public CommandButton()
		{
			// The button is not selectable, so clicking it does not take keyboard focus.
			SetStyle(ControlStyles.Selectable, value: false);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			if (!base.DesignMode)
			{
				isMouseOver = true;
				Invalidate();
			}
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (!base.DesignMode)
			{
				isMouseOver = false;
				Invalidate();
			}
			base.OnMouseLeave(e);
		}

		/// <summary>
		/// While the button is pressed, the hover flag follows whether the pointer is inside, so
		/// dragging out shows the unpressed look.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs mevent)
		{
			if (!base.DesignMode && isMouseDown)
			{
				Rectangle clientRectangle = ClientRectangle;
				if (isMouseOver != clientRectangle.Contains(mevent.X, mevent.Y))
				{
					isMouseOver = !isMouseOver;
					Invalidate();
				}
			}
			base.OnMouseMove(mevent);
		}

		protected override void OnMouseDown(MouseEventArgs mevent)
		{
			if (!base.DesignMode)
			{
				isMouseDown = true;
				Invalidate();
			}
			base.OnMouseDown(mevent);
		}

		protected override void OnMouseUp(MouseEventArgs mevent)
		{
			if (!base.DesignMode)
			{
				isMouseDown = false;
				Invalidate();
			}
			base.OnMouseUp(mevent);
		}

		/// <summary>
		/// Custom painting runs after the base paint and is skipped when the client area is empty.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pevent)
		{
			base.OnPaint(pevent);
			if (!base.ClientSize.IsEmpty)
			{
				OnPaintBackground(pevent);
				OnPaintForeground(pevent);
			}
		}

		/// <summary>
		/// The rectangle is one pixel smaller so the outline from DrawRectangle stays inside the
		/// client area. Only the gradient brush is disposed; system pens are shared.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			Size clientSize = base.ClientSize;
			Rectangle rectangle = new Rectangle(0, 0, clientSize.Width - 1, clientSize.Height - 1);
			Graphics graphics = pevent.Graphics;
			Pen pen = null;
			Brush brush = null;
			try
			{
				if (isMouseOver)
				{
					pen = SystemPens.ControlText;
					if (isMouseDown)
					{
						brush = new LinearGradientBrush(rectangle, NetSystemColors.SelectionColorLight, NetSystemColors.PressedColor, LinearGradientMode.Vertical);
					}
					else
					{
						brush = new LinearGradientBrush(rectangle, NetSystemColors.SelectionColorLight, NetSystemColors.SelectionColor, LinearGradientMode.Vertical);
					}
				}
				else
				{
					pen = SystemPens.ControlDark;
					brush = new LinearGradientBrush(rectangle, SystemColors.ControlLightLight, SystemColors.Control, LinearGradientMode.Vertical);
				}
				graphics.FillRectangle(brush, rectangle);
				graphics.DrawRectangle(pen, rectangle);
			}
			finally
			{
				brush?.Dispose();
			}
		}

		/// <summary>
		/// Draws the access key label top-left in a small bold font and keeps its height, then
		/// centers the caption. Two or more lines are shifted below the key label, and three or
		/// more are clipped to two lines; for example, 45 px over 3 lines gives a height of 2 × 15
		/// = 30.
		/// </summary>
		protected virtual void OnPaintForeground(PaintEventArgs pevent)
		{
			Size clientSize = base.ClientSize;
			Rectangle rectangle = new Rectangle(0, 0, clientSize.Width - 1, clientSize.Height - 1);
			Graphics graphics = pevent.Graphics;
			using (StringFormat stringFormat = new StringFormat())
			{
				int keyHeight;
				using (Font font = new Font("Tahoma", 7f, FontStyle.Bold, GraphicsUnit.Point))
				{
					string s;
					switch (accessKey)
					{
					case Keys.None:
						// A space still measures one line's height, so keyHeight stays non-zero
						// when no key is set.
						s = " ";
						break;
					case Keys.Escape:
						s = "ESC";
						break;
					default:
						s = accessKey.ToString();
						break;
					}
					SizeF keySize = graphics.MeasureString(s, font, new SizeF(rectangle.Width, rectangle.Height), stringFormat);
					graphics.DrawString(s, font, SystemBrushes.ControlDarkDark, rectangle, stringFormat);
					keyHeight = (int)Math.Floor(keySize.Height);
				}
				stringFormat.Alignment = StringAlignment.Center;
				// An ampersand in Text is shown as an underlined mnemonic instead of being drawn
				// literally.
				stringFormat.HotkeyPrefix = HotkeyPrefix.Show;
				int charactersFitted;
				int linesFilled;
				SizeF textSize = graphics.MeasureString(base.Text, base.Font, new SizeF(rectangle.Width, rectangle.Height), stringFormat, out charactersFitted, out linesFilled);
				switch (linesFilled)
				{
				case 0:
				case 1:
					stringFormat.LineAlignment = StringAlignment.Center;
					break;
				case 2:
					rectangle.Y += keyHeight;
					break;
				default:
					rectangle.Y += keyHeight;
					rectangle.Height = 2 * (int)Math.Ceiling(textSize.Height / linesFilled);
					break;
				}
				// A disabled button draws its caption in InactiveCaption instead of ForeColor.
				using (Brush textBrush = new SolidBrush(base.Enabled ? base.ForeColor : SystemColors.InactiveCaption))
				{
					graphics.DrawString(base.Text, base.Font, textBrush, rectangle, stringFormat);
				}
			}
		}
	}
}
