/*
 * Unit tests that call four static helpers of the updater directly, without a running server.
 * Checksum lists pass over entries with a dubious name or without a hash but fail on a listed file
 * that is absent. Dubious files are deleted only from the top folder. Update URIs are built from
 * server bases and a package name, and a proxy port must be numeric.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Albenor.Common.Update.Source.Tests
{
    public class RuleTests
    {
        [Fact]
        public void ChecksumsSkipDubiousNamesAndRequireListedFiles()
        {
            string dir = Sandbox.NewDir();
            File.WriteAllText(Path.Combine(dir, "Prüfsumme.xml"),
                "<Update><Datei Name=\"\u0416.dll\" Hash=\"00\"/><Datei Name=\"ohne.dll\"/><Datei Name=\"fehlt.dll\" Hash=\"00\"/></Update>");

            Assert.Equal("fehlt.dll ist nicht vorhanden", Assert.Throws<ApplicationException>(() => HashVerifier.Verify(dir)).Message);
        }

        [Fact]
        public void DubiousFilesAreDeletedFromTheTopFolderOnly()
        {
            string dir = Sandbox.NewDir();
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            foreach (string name in new[] { "\u0416.dll", "Prüfsumme.xml", Path.Combine("sub", "\u0416.dll") })
            {
                File.WriteAllText(Path.Combine(dir, name), "");
            }

            PathHelper.DeleteDubiousFiles(dir);

            Assert.Equal(new[] { "Prüfsumme.xml" }, Directory.GetFiles(dir).Select(Path.GetFileName));
            // The copy in sub proves the deletion does not recurse into folders.
            Assert.True(File.Exists(Path.Combine(dir, "sub", "\u0416.dll")));
        }

        [Fact]
        public void UpdateAddressesJoinServerAndFileAndDropV40()
        {
            // The v4.0 base loses that segment so the package sits at the host root, /x/ is kept,
            // and the invalid entry is just left out while a valid one exists.
            IList<Uri> list = V6UpdateInfo.CreateUpdateUriList("LL-25.zip", new[] { "http://127.0.0.1/v4.0/", "http://127.0.0.1/x/", "kein Server" });

            Assert.Equal(new[] { "http://127.0.0.1/LL-25.zip", "http://127.0.0.1/x/LL-25.zip" }, list.Select(u => u.AbsoluteUri));
            // Only when no entry is valid does the call throw.
            Assert.Equal("Der Updateserver ist ungültig.",
                Assert.Throws<ApplicationException>(() => V6UpdateInfo.CreateUpdateUriList("a.zip", new[] { "kein Server" })).Message);
        }

        [Fact]
        public void AProxyPortMustBeANumber()
        {
            ProxyInfo proxy = new ProxyInfo { Server = "127.0.0.1", Port = "acht" };

            // The port error is wrapped: the outer message names the proxy settings and the inner
            // one the port.
            ApplicationException exc = Assert.Throws<ApplicationException>(() => MyWebClient.CreateProxy(proxy, new Uri("http://127.0.0.1/")));

            Assert.Equal("Ungültige Proxy-Einstellungen.", exc.Message);
            Assert.Equal("Ungültiger Proxy-Port.", exc.InnerException.Message);
            // A proxy with a port but no server normalizes to null.
            Assert.Null(ProxyInfo.Normalize(new ProxyInfo { Port = "8080" }));
        }
    }
}
