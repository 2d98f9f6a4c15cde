using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KeycloakCsharpAuthLib;
using LicenceServer;
using Xunit;

namespace TaldeNix.Tests
{
    /// <summary>
    /// The host started once for all tests, as the host example does: the refusing licence server on this machine,
    /// the data folder of the repository, the user's files in a temporary folder. The sign-in controller is a
    /// singleton that takes its config once, so every test shares this start.
    /// </summary>
    public class HostFixture : IDisposable
    {
        public RefusingServer Server;
        public readonly string Repo, ConfigHome;
        public readonly List<FentavioLicenseStatusEnum> Events = new List<FentavioLicenseStatusEnum>();
        public FentavioAuthController Controller => FentavioAuthController.GetInstance();

        public HostFixture()
        {
            Repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(Repo, "TaldeNix.sln"))) Repo = Path.GetDirectoryName(Repo);
            ConfigHome = Path.Combine(Path.GetTempPath(), "telraro-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ConfigHome);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
            Environment.SetEnvironmentVariable("TELRARO_DATA", Path.Combine(Repo, "TaldeNix", "G-SMART") + Path.DirectorySeparatorChar);
            Server = new RefusingServer(18000 + new Random().Next(1000));
            Environment.SetEnvironmentVariable("TELRARO_AUTH_HOST", Server.Address);
            // Recorded first, before the add-in's own callback is attached at the start.
            Controller.AuthorizationEvent += (s, e) => { lock (Events) Events.Add(e.status); };
            RevitHost.Host.Start();
        }

        /// <summary>Opens a copy of a test model (tests/TaldeNix.Tests/Models/name) as the active document.</summary>
        public Autodesk.Revit.DB.Document Open(string model)
        {
            string copy = Path.Combine(ConfigHome, Guid.NewGuid().ToString("N") + "_" + model);
            File.Copy(Path.Combine(Repo, "tests", "TaldeNix.Tests", "Models", model), copy);
            return RevitHost.Host.UIApp.OpenAndActivateDocument(copy).Document;
        }

        /// <summary>Keeps the static fields of the types; the action gives them back.</summary>
        public static Action Keep(params Type[] types)
        {
            var fields = types.SelectMany(t => t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, v: f.GetValue(null))).ToList();
            return () => fields.ForEach(x => x.f.SetValue(null, x.v));
        }

        public string RefreshFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "fentavio", "refresh.cfg");

        public void Dispose() { Server.Dispose(); }
    }

    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<HostFixture> { }
}
