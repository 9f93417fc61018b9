using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// Reads the settings file V6.config (appSettings format) from the folder of the update tool;
    /// a missing file reads as empty.
    /// </summary>
    class V6ConfigReader
    {
        public static V6ConfigReader Instance
        {
            get;
            private set;
        }

        public static void Initialize(BackgroundContext bw)
        {
            string text = "Die Einstellungen werden gelesen ...";
            Trace.WriteLine(text);
            bw.ReportProgress(-1, text);
            Instance = new V6ConfigReader(Load());
        }

        private readonly Dictionary<string, string> values;

        private V6ConfigReader(Dictionary<string, string> values)
        {
            this.values = values;
        }

        /// <summary>
        /// Returns null for a key that is not stored.
        /// </summary>
        public string GetValue(string key)
        {
            string value;
            values.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// The client program's path: the "-application" option when given, else the stored value.
        /// </summary>
        public string Application
        {
            get
            {
                Uri uri = CommandLine.Instance.GetApplicationUri(false);
                if (uri != null)
                {
                    return uri.LocalPath;
                }
                return GetValue("Application");
            }
        }

        public static string GetFileName()
        {
            return Path.Combine(Updater.GetUpdateExePath(), "V6.config");
        }

        internal static Dictionary<string, string> Load()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            string fileName = GetFileName();
            if (File.Exists(fileName))
            {
                XmlDocument document = new XmlDocument();
                document.Load(fileName);
                foreach (XmlNode node in document.SelectNodes("/configuration/appSettings/add"))
                {
                    string key = XmlHelper.GetAttributeValue(node, "key");
                    if (!string.IsNullOrEmpty(key))
                    {
                        result[key] = XmlHelper.GetAttributeValue(node, "value");
                    }
                }
            }
            return result;
        }
    }
}
