/*
 * Checks the customer lookup against a local file server holding a list of two managers and each
 * manager's login file for customer 4711. The login files are named by manager id followed by
 * customer number, as in m1 and 4711. The tests cover merging logins across managers, an unknown
 * customer and an unknown login.
 */
using System;
using System.Linq;
using Xunit;

namespace Albenor.Common.Update.Source.Tests
{
    public class KundenXmlTests : IDisposable
    {
        private readonly FileServer server = new FileServer();

        public KundenXmlTests()
        {
            server.Add("V6-Manager.xml", "<manager><add id=\"m1\"/><add id=\"m2\"/></manager>");
            server.Add("m14711.xml", "<logins><add key=\"Firma\" value=\"Muster GmbH\"/>" +
                "<add key=\"zentrale\" value=\"tcp://127.0.0.1:9001/\"/>" +
                "<add key=\"filiale\" value=\"tcp://127.0.0.1:9002/\" startTime=\"2020-01-01T00:00:00Z\"/></logins>");
            // m2 spells its logins with different case and adds one with an empty value, which
            // does not appear in LoginList below.
            server.Add("m24711.xml", "<logins><add key=\"Filiale\" value=\"tcp://127.0.0.1:9003/\" startTime=\"2021-01-01T00:00:00Z\"/>" +
                "<add key=\"Zentrale\" value=\"tcp://127.0.0.1:9004/\"/><add key=\"leer\" value=\"\"/></logins>");
            Sandbox.ResetConfig(server.BaseUrl);
            // The reader is initialized so the lookup can find the UpdateServer stored by
            // ResetConfig.
            V6ConfigReader.Initialize(new RecordingContext());
        }

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public void CustomerLookupFillsCompanyAndLogins()
        {
            KundenXml kundenXml = new KundenXml();
            RecordingContext context = new RecordingContext();

            kundenXml.Initialize(context, "4711", null);

            // The company name comes from the Firma entry, which is not listed as a login.
            Assert.Equal("Muster GmbH", kundenXml.Firma);
            // "Filiale" of m2 replaces "filiale" of m1 by its newer start time; sorted by manager.
            Assert.Equal(new[] { "zentrale", "Filiale" }, kundenXml.LoginList);
            Assert.Equal("tcp://127.0.0.1:9001/", kundenXml.GetLoginInfo("zentrale").TcpChannel);
            Assert.Equal("m1", kundenXml.GetLoginInfo("zentrale").V6Manager);
            Assert.Equal("Die Verbindungsdaten werden ermittelt...", context.Reports.Single().Value);
        }

        [Fact]
        public void AnUnknownCustomerLeavesCompanyAndLoginsEmpty()
        {
            KundenXml kundenXml = new KundenXml();

            kundenXml.Initialize(new RecordingContext(), "0815", null);

            Assert.Equal("", kundenXml.Firma);
            // Without a login file, the lookup leaves Firma as an empty string rather than null
            // and leaves the login list empty.
            Assert.Empty(kundenXml.LoginList);
            Assert.Equal("Die KundenXml wurde nicht gefunden.",
                Assert.Throws<ApplicationException>(() => KundenXmlHelper.GetInfo("0815", null, null)).Message);
        }

        [Fact]
        public void AnUnknownLoginIsReported()
        {
            // The message names the missing login as the caller gave it.
            Assert.Equal("In der KundenXml fehlen das Login kasse.",
                Assert.Throws<ApplicationException>(() => KundenXmlHelper.GetInfo("4711", "kasse", null)).Message);
        }
    }
}
