// Stand-in for the V6 server, which V6Setup reaches over .NET Remoting (ServiceGateway). It serves
// AdminService.rem and ApplicationService.rem on a loopback TCP port and answers from its own
// settings file of "Key=Value" lines, read anew on every call:
//   Version, ListLabelVersion, ListLabelDir, ElsterVersion, ElsterDir, cwServiceDir, UpdateServer, Proxy...
//     are the rows of GetClientUpdateInfo;
//   ClientUpdateUri and AlternativeUpdateUri (one line each) answer the ApplicationService.
// Usage: V6Server.exe <port> <settings file>
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using Albenor.Common.Interfaces;

namespace V6Server
{
    public static class V6Server
    {
        internal static string SettingsFile { get; private set; }

        public static int Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public static void Start(int port, string settingsFile)
        {
            SettingsFile = Path.GetFullPath(settingsFile);
            Hashtable properties = new Hashtable { { "port", port }, { "bindTo", "127.0.0.1" } };
            // A channel for both sides, so that a client in the same process can use it too.
            ChannelServices.RegisterChannel(new TcpChannel(properties, null, null), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(AdminService), "AdminService.rem", WellKnownObjectMode.Singleton);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ApplicationService), "ApplicationService.rem", WellKnownObjectMode.Singleton);
            Console.WriteLine("V6-Server auf tcp://127.0.0.1:{0}/ mit {1}", port, SettingsFile);
        }

        internal static List<KeyValuePair<string, string>> ReadSettings()
        {
            List<KeyValuePair<string, string>> settings = new List<KeyValuePair<string, string>>();
            foreach (string line in File.ReadAllLines(SettingsFile))
            {
                int index = line.IndexOf('=');
                if (index > 0 && !line.StartsWith("#"))
                {
                    settings.Add(new KeyValuePair<string, string>(line.Substring(0, index).Trim(), line.Substring(index + 1).Trim()));
                }
            }
            return settings;
        }

        internal static List<string> GetValues(string key)
        {
            return ReadSettings().FindAll(pair => pair.Key == key).ConvertAll(pair => pair.Value);
        }
    }

    public class AdminService : MarshalByRefObject, IAdminService
    {
        public object Execute(string methodName, params object[] args)
        {
            Console.WriteLine("AdminService.{0}({1})", methodName, string.Join(", ", args));
            if (methodName != "GetClientUpdateInfo")
            {
                throw new ArgumentException("Unbekannte Methode: " + methodName);
            }
            DataTable table = new DataTable("ClientUpdateInfo");
            table.Columns.Add("Key");
            table.Columns.Add("Value");
            foreach (KeyValuePair<string, string> pair in V6Server.ReadSettings())
            {
                table.Rows.Add(pair.Key, pair.Value);
            }
            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(table);
            return dataSet;
        }
    }

    public class ApplicationService : MarshalByRefObject, IApplicationService
    {
        public string GetClientUpdateUriAsString()
        {
            Console.WriteLine("ApplicationService.GetClientUpdateUriAsString()");
            List<string> values = V6Server.GetValues("ClientUpdateUri");
            return values.Count > 0 ? values[0] : null;
        }

        public List<string> GetAlternativeUpdateUriList()
        {
            Console.WriteLine("ApplicationService.GetAlternativeUpdateUriList()");
            return V6Server.GetValues("AlternativeUpdateUri");
        }
    }
}
