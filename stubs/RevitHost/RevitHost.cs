// Stand-in for the host program: does the host's part and no more. Reads the add-in manifest, loads telraro.dll, starts the
// add-in, opens a model file and runs each command, then prints the result and what the command changed.
// Usage: RevitHost <model.json> [CommandClass ...] (commands run in order on the same document, in one session)
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TaldeNix;
using Color = System.Drawing.Color;

namespace RevitHost
{
    public static class Host
    {
        public static Application App;
        public static UIApplication UIApp;
        public static UIControlledApplication UICApp;
        public static Assembly AddIn;
        static readonly string dir = AppDomain.CurrentDomain.BaseDirectory;
        static XElement Manifest => XElement.Load(Path.Combine(dir, "TaldeNix.addin"));

        /// <summary>The host's start: the manifest's Application gets OnStartup; under Mono it fails for want of WPF.</summary>
        public static void Start()
        {
            App = new Application();
            UIApp = new UIApplication(App);
            UICApp = new UIControlledApplication(App);
            var entry = Manifest.Elements("AddIn").First(a => (string)a.Attribute("Type") == "Application");
            AddIn = Assembly.LoadFrom(Path.Combine(dir, (string)entry.Element("Assembly")));
            var app = (IExternalApplication)AddIn.CreateInstance((string)entry.Element("FullClassName"));
            try { Console.WriteLine("OnStartup: " + app.OnStartup(UICApp)); }
            catch (Exception ex)
            {
                Console.WriteLine("OnStartup failed (no WPF here): " + ex.GetType().Name + ": " + ex.Message);
                StartWithoutWpf(UICApp);
            }
        }

        /// <summary>
        /// The steps of App.OnStartup that need no WPF, through the add-in's own members and in its order: data paths, the
        /// ribbon panels and buttons that the commands switch (App's names, no images), the view hook, the level colours,
        /// the sign-in (which disables the panels until the licence server confirms the user) and the parameter map.
        /// </summary>
        public static void StartWithoutWpf(UIControlledApplication application)
        {
            TaldeNix.App.UICApplication = application;
            TaldeNix.App.RevitVersion = application.ControlledApplication.VersionNumber;
            FSKPaths.FSKPathsIni(TaldeNix.App.RevitVersion);
            application.CreateRibbonTab("TELRARO");
            TaldeNix.App.ribPanelPrincShema = application.CreateRibbonPanel("TELRARO", "Принципиальная схема и расчет");
            TaldeNix.App.ribPanelDraw = application.CreateRibbonPanel("TELRARO", "Построения и подбор сечений");
            TaldeNix.App.ribPanelOther = application.CreateRibbonPanel("TELRARO", "Дополнительно");
            TaldeNix.App.RibPushButtons.pb1ProvInLotok = TaldeNix.App.ribPanelOther.AddItem(new PushButtonData("rensalor_lotok", "Сечение\nпо лотку", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbLotok")) as PushButton;
            TaldeNix.App.RibPushButtons.pbDelTr = TaldeNix.App.ribPanelOther.AddItem(new PushButtonData("rensalor_delTrPanel", "Удалить\nтрассы", FSKPaths.thisAssemblyPathAndName, "TaldeNix.rbDelTrace")) as PushButton;
            TaldeNix.App.deltrRibbonPanel = application.CreateRibbonPanel("TELRARO", "Удаление трассы");
            TaldeNix.App.deltrRibbonPanel.Visible = false;
            application.ViewActivated += SettingProject.OnViewActivated;
            PSHelper.levColors = new List<(Color, Color)>
            {
                new (Color.FromArgb(255,155,155), Color.FromArgb(255,217,217)),
                new (Color.FromArgb(176,176,249), Color.FromArgb(228, 228, 253)),
                new (Color.FromArgb(98,255,137), Color.FromArgb(198,255,213)),
                new (Color.FromArgb(255,125,255), Color.FromArgb(255,198,255)),
                new (Color.FromArgb(255,155,55), Color.FromArgb(255,216,176)),
                new (Color.FromArgb(158,170,46), Color.FromArgb(189,193,160)),
                new (Color.FromArgb(156,183,212), Color.FromArgb(205,219, 232)),
                new (Color.FromArgb(84,175,254), Color.FromArgb(156,208,255)),
                new (Color.FromArgb(231,128,201), Color.FromArgb(243,191,229)),
                new (Color.FromArgb(183,120,89), Color.FromArgb(217,188,172))
            };
            CAuthKeycloak.IniAuth();
            CParamsMap.parmap = new CParamsMap();
        }

        /// <summary>Runs a command as the host does when its button is pressed: Execute with the active document.</summary>
        public static Result Run(string className, out string message)
        {
            var cmd = (IExternalCommand)AddIn.CreateInstance(className) ?? throw new ArgumentException("no command " + className);
            message = "";
            return cmd.Execute(new ExternalCommandData(UIApp), ref message, new ElementSet());
        }

        public static void Main(string[] args)
        {
            Start();
            foreach (var p in UICApp.GetRibbonPanels("TELRARO")) Console.WriteLine($"panel {p.Name}: Enabled={p.Enabled} Visible={p.Visible}");
            if (args.Length == 0) return;
            var doc = UIApp.OpenAndActivateDocument(args[0]).Document;
            Console.WriteLine("opened " + doc.PathName);
            foreach (var command in args.Skip(1)) // the add-in stays loaded between commands, as between button presses
            {
                var res = Run(command, out string message);
                Console.WriteLine($"{command}: {res} {message}");
                foreach (var id in doc.Changes.Added) Console.WriteLine("added " + Describe(doc, id));
                foreach (var id in doc.Changes.Removed) Console.WriteLine("removed " + id.IntegerValue);
                foreach (var (e, p, v) in doc.Changes.ParametersWritten) Console.WriteLine($"set {e.IntegerValue} {p} = {v}");
                foreach (var (v, e, what) in doc.Changes.Overrides) Console.WriteLine($"view {v.IntegerValue}: {e.IntegerValue} {what}");
                doc.Changes.Added.Clear(); doc.Changes.Removed.Clear(); doc.Changes.ParametersWritten.Clear(); doc.Changes.Overrides.Clear();
            }
        }

        static string Describe(Document doc, ElementId id)
        {
            var e = doc.GetElement(id);
            return e == null ? id.IntegerValue + " (gone)" : $"{id.IntegerValue} {e.GetType().Name} {e.Name}";
        }
    }
}
