/*
 * Reaches the update server through .NET Remoting: GetService derives each service URL from the
 * TCP channel on the command line, and the public methods call the admin or application service
 * through the returned proxy. The URL list holds the primary update URL first, followed by the
 * alternatives in the order received.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Albenor.Common.Interfaces;

namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// httpdocs basierend
    /// </summary>
    class ServiceGateway
    {
        public static DataSet GetClientUpdateInfo(params object[] args)
        {
            try
            {
                // A result that is not a DataSet comes back as null; any failure, including an
                // unreachable server, becomes one connection error.
                return GetService<IAdminService>("AdminService.rem").Execute("GetClientUpdateInfo", args) as DataSet;
            }
            catch (Exception exc)
            {
                throw new ApplicationException("Verbindung zum V6-Server konnte nicht hergestellt werden.", exc);

            }
        }

        public static IList<Uri> GetClientUpdateUriList()
        {
            IApplicationService applicationService = GetService<IApplicationService>("ApplicationService.rem");


            List<Uri> uriList = new List<Uri>();

            string text = applicationService.GetClientUpdateUriAsString();
            AddUri(uriList, text);

            try 
            {
                // Failing to get alternatives is only logged, so the primary URL alone still
                // works; a failure on the primary call above is not caught.
                List<string> textList = applicationService.GetAlternativeUpdateUriList();
                if (textList != null)
                {
                    foreach (string s in textList)
                    {
                        AddUri(uriList, s);
                    }
                }
            }
            catch (Exception exc)
            {
                System.Diagnostics.Trace.WriteLine(exc);
            }

            return uriList;
        }

        private static void AddUri(IList<Uri> uriList, string text)
        {
            try
            {
                // Entries starting with "TCP-CHANNEL:" and text that does not parse as an absolute
                // URI are skipped; the parse error is logged.
                if (!String.IsNullOrEmpty(text) && !text.StartsWith("TCP-CHANNEL:"))
                {
                    Uri uri = new Uri(text);
                    uriList.Add(uri);
                }
            }
            catch (Exception exc)
            {
                System.Diagnostics.Trace.WriteLine(exc);
            }
        }

        private static T GetService<T>(string serviceName)
        {
            string url;

            try
            {
                Uri uri = new Uri(new Uri(CommandLine.Instance.TcpChannel), serviceName);
                url = uri.AbsoluteUri;
            }
            catch
            {
                throw new ApplicationException("Ungültiger TCP-Channel.");
            }

            T service = (T)Activator.GetObject(typeof(T), url);
            return service;
        }
    }
}
