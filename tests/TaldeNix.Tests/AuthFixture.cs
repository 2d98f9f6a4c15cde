using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using KeycloakCsharpAuthLib;
using LicenceServer;
using Xunit;

namespace TaldeNix.Tests
{
    /// <summary>
    /// One process holds one sign-in controller (a singleton that takes its config once), so all tests share it.
    /// The refusing licence server runs on this machine; the user's files go to a temporary folder.
    /// </summary>
    public class AuthFixture : IDisposable
    {
        public readonly RefusingServer Server;
        public readonly string ConfigHome;
        public readonly List<FentavioLicenseStatusEnum> Events = new List<FentavioLicenseStatusEnum>();
        public FentavioAuthController Controller => FentavioAuthController.GetInstance();

        public AuthFixture()
        {
            ConfigHome = Path.Combine(Path.GetTempPath(), "telraro-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ConfigHome);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
            Server = new RefusingServer(18000 + new Random().Next(1000));
            Environment.SetEnvironmentVariable("TELRARO_AUTH_HOST", Server.Address);
            // Recorded first, before the add-in's own callback is attached.
            Controller.AuthorizationEvent += (s, e) => { lock (Events) Events.Add(e.status); };
            var config = new ClientConfig { scope = "openid", secret = "s", client_id = "c", realm = "dalnotia", host = Server.Address, TryDelay = 10, maxAttempts = 3, certificate = "" };
            Controller.SetConfig(config).SetService(new FentavioAuthServiceBouncyCastle(config)).SetCancellationToken(new CancellationTokenSource().Token);
        }

        public string RefreshFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "fentavio", "refresh.cfg");

        public void Dispose() { Server.Dispose(); }
    }

    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<AuthFixture> { }
}
