/*
 * Parses the process's command-line arguments into a name-to-value map and exposes typed, checked
 * views of them. Initialize replaces the shared Instance with a fresh parse. Other code then reads
 * ApplicationUri, ApplicationDir, UpdateModus and TcpChannel, which look values up through
 * GetValue. Each of these throws ApplicationException with a German message when a required value
 * is missing or malformed. The application URI and the mode are resolved on first access and
 * cached, while TcpChannel is recomputed on every read.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Albenor.Common.Update.Source
{
    class CommandLine
    {
        /// <summary>
        /// Null until Initialize runs, so callers such as PathHelper.GetFullPath depend on
        /// Initialize having been called first.
        /// </summary>
        public static CommandLine Instance
        {
            get;
            private set;
        }

        public static void Initialize(string[] args)
        {
            Instance = new CommandLine();
            Instance.Parse(args);
        }

        /// <summary>
        /// Returns null both for an unknown key and for a flag given without a value, because Parse
        /// stores such flags with a null value.
        /// </summary>
        public string GetValue(string key)
        {
            string value;
            dict.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// Cache shared by ApplicationUri and GetApplicationUri. Once set, it is returned without
        /// rereading the arguments, even after another Parse on the same instance.
        /// </summary>
        private Uri applicationUri;
        public Uri ApplicationUri
        {
            get 
            {
                if (applicationUri == null)
                {
                    applicationUri = GetApplicationUri(true);
                }
                return applicationUri;
            }
        }

        /// <summary>
        /// With throwIfMissing false, an absent or empty -application gives null instead of an
        /// exception. A present but unparsable value throws either way; for example, a relative
        /// path such as app.exe is rejected by the Uri constructor.
        /// </summary>
        public Uri GetApplicationUri(bool throwIfMissing)
        {
            if (applicationUri == null)
            {
                string app = GetValue("application");
                if (string.IsNullOrEmpty(app))
                {
                    if (throwIfMissing)
                    {
                        throw new ApplicationException("Application-Parameter fehlt.");
                    }
                    else
                    {
                        return null;
                    }
                }
                try
                {
                    applicationUri = new Uri(app);
                }
                catch
                {
                    throw new ApplicationException("Ungültiger Application-Parameter.");
                }
            }
            return applicationUri;
        }

        /// <summary>
        /// Directory of the application's local path; for example, -application C:\V6\app.exe gives
        /// C:\V6. Throws through ApplicationUri when the parameter is missing.
        /// </summary>
        public string ApplicationDir
        {
            get { return Path.GetDirectoryName(ApplicationUri.LocalPath); }
        }

        /// <summary>
        /// None means "not yet resolved", so a missing or invalid mode is evaluated again and
        /// throws again on every access.
        /// </summary>
        private UpdateModus updateModus = UpdateModus.None;
        public UpdateModus UpdateModus
        {
            get
            {
                if (updateModus == UpdateModus.None)
                {
                    string mode = GetValue("mode");
                    if (string.IsNullOrEmpty(mode))
                    {
                        throw new ApplicationException("Mode-Parameter fehlt.");
                    }
                    // Matching is case-sensitive, and both Server and Schulserver map to
                    // UpdateModus.Server.
                    switch (mode)
                    {
                        case "Client":
                            updateModus = UpdateModus.Client;
                            break;
                        case "Server":
                        case "Schulserver":
                            updateModus = UpdateModus.Server;
                            break;
                        case "ListLabel":
                            updateModus = UpdateModus.ListLabel;
                            break;
                        case "Elster":
                            updateModus = UpdateModus.Elster;
                            break;
                        case "cwService":
                            updateModus = UpdateModus.CwService;
                            break;
                        case "VsRedistributables":
                            updateModus = UpdateModus.VsRedistributables;
                            break;
                        default:
                            throw new ApplicationException("Ungültiger Mode-Parameter.");
                    }
                }
                return updateModus;
            }
        }

        public string TcpChannel
        {
            get
            {
                // Prefers an explicit -tcpChannel and falls back to tcpChannel2, which Parse
                // derives from an alternative update location that carries the TCP-CHANNEL:
                // prefix.
                string result = GetValue("tcpChannel");
                if (string.IsNullOrEmpty(result))
                {
                    result = GetValue("tcpChannel2");
                    if (string.IsNullOrEmpty(result))
                    {
                        throw new ApplicationException("TcpChannel-Parameter fehlt.");
                    }
                }
                return result;
            }
        }

        private readonly IDictionary<string, string> dict = new Dictionary<string, string>();

        public void Parse(string[] args)
        {
            if (args == null)
            {
                args = new string[] { };
            }
            dict.Clear();
            for (int i = 0; i < args.Length; i++)
            {
                // Every raw argument is traced, numbered from 1, before validation, so a rejected
                // command line still shows up in the log.
                System.Diagnostics.Trace.WriteLine(string.Format("Parameter {0}: {1}", i + 1, args[i]));
            }
            int index = 0;
            while (index < args.Length)
            {
                // Each pass consumes a name and, if the next argument does not start with a dash,
                // its value. For example, -mode Client -x -tcpChannel host gives mode=Client,
                // x=null, tcpChannel=host.
                string name = args[index++];
                if (name.StartsWith("-"))
                {
                    name = name.Substring(1);
                    if (!string.IsNullOrEmpty(name))
                    {
                        string value = null;
                        if (index < args.Length)
                        {
                            string temp = args[index];
                            if (!temp.StartsWith("-"))
                            {
                                value = temp;
                                index++;
                            }
                        }
                        // An alternative update location of the form TCP-CHANNEL:host is stored as
                        // tcpChannel2=host. One without the prefix keeps its own name and value.
                        if (name == "alternativeUpdateLocation1" ||
                            name == "alternativeUpdateLocation2")
                        {
                            if (value != null)
                            {
                                const string s = "TCP-CHANNEL:";
                                if (value.StartsWith(s))
                                {
                                    name = "tcpChannel2";
                                    // A value that consists only of the prefix leaves tcpChannel2
                                    // present but null, so TcpChannel still throws when
                                    // -tcpChannel is absent.
                                    if (value.Length <= s.Length)
                                    {
                                        value = null;
                                    }
                                    else
                                    {
                                        value = value.Substring(s.Length);
                                    }
                                }
                            }
                        }
                        // A repeated name is rejected. This includes two alternative locations
                        // that both carry the TCP-CHANNEL: prefix, since both become tcpChannel2.
                        if (!dict.ContainsKey(name))
                        {
                            dict.Add(name, value);
                            continue;
                        }
                    }
                }
                // Reached for a token without a leading dash in name position, a bare dash, or a
                // repeated name. The whole parse fails, and dict keeps the entries added so far.
                throw new ApplicationException("Ungültige Befehlszeilenparameter.");
            }
        }
    }
}
