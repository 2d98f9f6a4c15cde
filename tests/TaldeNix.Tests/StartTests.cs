/*
 * Checks the add-in's state right after the host starts it with a license server that refuses
 * sign-in, and runs the Help and About ribbon commands through the host. The constructor opens
 * plan.json, so every test sees that model. Help is verified by pointing the shared data-folder
 * path at a temporary folder that holds an executable script named like the guide, which records
 * the path it was started with; the path is put back afterwards. About is checked through a dialog
 * callback that reads the version label and closes the form.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using KeycloakCsharpAuthLib;
using RevitHost;
using TaldeNix.Forms;
using Xunit;

namespace TaldeNix.Tests
{
    [Collection("host")]
    public class StartTests
    {
        private readonly HostFixture fx;
        public StartTests(HostFixture fx) { this.fx = fx; fx.Open("plan.json"); }

        [Fact]
        public void StartWithRefusingServerLeavesPanelsDisabled()
        {
            // Panels are keyed by name; with sign-in refused, the three working panels stay
            // disabled and the trace deletion panel stays hidden.
            var panels = Host.UICApp.GetRibbonPanels("TELRARO").ToDictionary(p => p.Name);
            Assert.False(panels["Принципиальная схема и расчет"].Enabled);
            Assert.False(panels["Построения и подбор сечений"].Enabled);
            Assert.False(panels["Дополнительно"].Enabled);
            Assert.False(panels["Удаление трассы"].Visible);
            Assert.DoesNotContain(FentavioLicenseStatusEnum.Success, fx.Events);
            // The data path ends with a separator, so file names can be appended to it directly.
            Assert.Equal(Path.Combine(fx.Repo, "TaldeNix", "G-SMART") + Path.DirectorySeparatorChar, FSKPaths.path_FSK_Data);
        }

        [Fact]
        public void HelpOpensTheGuideOfTheDataFolder()
        {
            // The shell runs an executable file itself: here the guide records that it was opened.
            string data = Path.Combine(fx.ConfigHome, "data") + Path.DirectorySeparatorChar, got = data + "opened.txt";
            string guide = Path.Combine(data, "GS_Руководство пользователя.pdf");
            Directory.CreateDirectory(data);
            File.WriteAllText(guide, "#!/bin/sh\necho \"$0\" > '" + got + "'\n");
            // The script must be executable to be started as the guide; WaitForExit ensures chmod
            // has finished before the command runs.
            System.Diagnostics.Process.Start("chmod", "+x '" + guide + "'").WaitForExit();
            string keep = FSKPaths.path_FSK_Data;
            FSKPaths.path_FSK_Data = data;
            try { Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbHelp", out _)); }
            finally { FSKPaths.path_FSK_Data = keep; }
            // The guide runs in its own process, so the test waits up to about 5 s (50 × 100 ms)
            // for its output file.
            for (int i = 0; i < 50 && !File.Exists(got); i++) System.Threading.Thread.Sleep(100);
            Assert.Equal(guide, File.ReadAllText(got).Trim());
        }

        [Fact]
        public void AboutShowsTheVersion()
        {
            string shown = null;
            // The callback is registered before the command runs; it reads labelVersion and closes
            // the form so that Run can return.
            Dialogs.Answer<About>(f => { shown = f.Controls.Find("labelVersion", true).Single().Text; f.Close(); });
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbAbout", out _));
            Assert.Equal("Версия " + typeof(App).Assembly.GetName().Version.ToString(3), shown);
            Assert.NotEqual("Версия 0.0.0", shown);
        }
    }
}
