/*
 * Runs the licence client against a local server on a free loopback port. The fixture starts the
 * server, rewrites the client's config to its URL and disposes it at the end. Being an xUnit
 * collection fixture, it is built once for every test in the "LicenseServer" collection. The tests
 * cover a server holding no licence, an unreachable server, reading a module attribute, and the
 * activator's entry point.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using LicenseManagement.ApiClient;
using LicenseManagement.ApiClient.Module;
using LicenseManagement.ApiClient.Network;
using Xunit;

namespace Belmevex.Suite.Tests
{
    /// <summary>
    /// Starts the licence server stand-in on a free 127.0.0.1 port and points the client's
    /// LicenseServerUrl setting (the .config beside LicenseManagement.ApiClient.dll) at it.
    /// </summary>
    public class LicenseServerFixture : IDisposable
    {
        /// <summary>
        /// The port is chosen before the server is constructed, so Url is fixed from the start.
        /// </summary>
        private readonly LicenseServer.LicenseServer server = new LicenseServer.LicenseServer(FreePort());

        public LicenseServerFixture()
        {
            server.Start();
            PointClientAt(server.Url);
        }

        public string Url => server.Url;

        public static int FreePort()
        {
            // Binding to port 0 lets the system choose a free port. The listener is stopped at
            // once to release that port for the server, or for a URL where nothing listens.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static void PointClientAt(string url)
        {
            // The whole config file is overwritten, holding only the server URL setting.
            File.WriteAllText(typeof(LicenseManager).Assembly.Location + ".config",
                $"<configuration><appSettings><add key=\"{ApiClientBase.SERVER_URL_SETTING}\" value=\"{url}\" /></appSettings></configuration>");
        }

        public void Dispose() => server.Dispose();
    }

    [CollectionDefinition("LicenseServer")]
    public class LicenseServerCollection : ICollectionFixture<LicenseServerFixture>
    {
    }

    [Collection("LicenseServer")]
    public class LicenseTests
    {
        private readonly LicenseServerFixture fixture;

        public LicenseTests(LicenseServerFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// This class exists only to carry the Module attribute that GetModule reads.
        /// </summary>
        [Module(Module.pfvmanager)]
        private class PfvCommand
        {
        }

        [Fact]
        public void LicencedRefusesWhenTheServerHoldsNoLicence()
        {
            var manager = new LicenseManager();
            bool fetched = false;
            manager.LicensesFetched += (s, e) => fetched = true;
            // Wait blocks until the fetch task ends, so the LicensesFetched handler has already
            // run by the assertions.
            manager.GetLicences(Module.prefabsuite.ToString()).Wait();

            Assert.True(fetched);
            Assert.False(manager.IsOffline());
            Assert.Empty(manager.GetLicenseInfo());
            Assert.False(manager.Licenced(Module.prefabsuite, "Unix"));
        }

        [Fact]
        public void WithoutServerTheCacheServesAndLicencedRefuses()
        {
            // A first fetch against the running server comes before the switch, so the later
            // manager has something cached to serve from.
            new LicenseManager().GetLicences().Wait();
            try
            {
                // Nothing listens on a freshly freed port, so this manager cannot reach a server
                // and reports itself offline.
                LicenseServerFixture.PointClientAt($"http://127.0.0.1:{LicenseServerFixture.FreePort()}");
                var manager = new LicenseManager();
                manager.GetLicences(Module.calc.ToString()).Wait();

                Assert.True(manager.IsOffline());
                Assert.False(manager.Licenced(Module.calc, "Unix"));
            }
            finally
            {
                // The real URL is restored so the other tests in the collection reach the server
                // again.
                LicenseServerFixture.PointClientAt(fixture.Url);
            }
        }

        [Fact]
        public void GetModuleReadsTheModuleAttribute()
        {
            var manager = new LicenseManager();
            Assert.Equal(Module.pfvmanager, manager.GetModule(typeof(PfvCommand)));
            // A type with no Module attribute yields Module.Invalid.
            Assert.Equal(Module.Invalid, manager.GetModule(typeof(LicenseTests)));
        }

        [Fact]
        public void ActivatorNTSavesThePoolMachineOnlyWithBothArguments()
        {
            string poolFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "LicenseManagement.ApiClient", "NetworkLicense", "PoolMachine.json");
            File.Delete(poolFile);
            // The activator's Main is invoked by reflection. Its string[] argument is wrapped in
            // an object[] for Invoke.
            var main = System.Reflection.Assembly.Load("LicenseManagement.Activator.NT").EntryPoint;
            try
            {
                // With only a module name, no pool machine file is written.
                main.Invoke(null, new object[] { new[] { "pipefabrication" } });
                Assert.Null(NetworkLicenseHandler.LoadNetworkLicense());

                // The stand-in refuses the activation; the machine is recorded all the same.
                main.Invoke(null, new object[] { new[] { "pipefabrication", "CODE-1" } });
                var poolMachine = NetworkLicenseHandler.LoadNetworkLicense();
                // The recorded machine identifier must equal the one LicenseManager computes on
                // this machine.
                Assert.Equal(new LicenseManager().GetDeviceIdentifier(), poolMachine.MachineIdentifier);
                var licence = Assert.Single(poolMachine.NetworkLicenses);
                Assert.Equal(("pipefabrication", "CODE-1"), (licence.ModuleIdentifier, licence.ActivationCode));
            }
            finally
            {
                File.Delete(poolFile);
            }
        }
    }
}
