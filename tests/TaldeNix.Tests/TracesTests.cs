using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitHost;
using Xunit;

namespace TaldeNix.Tests
{
    [Collection("host")]
    public class TracesTests
    {
        private readonly HostFixture fx;
        public TracesTests(HostFixture fx) { this.fx = fx; }
        static void Log(string s) => System.IO.File.AppendAllText("/tmp/tr/log", s + "\n");
        static void Dump(Control p, string ind) { foreach (Control c in p.Controls) { Log(ind + c.GetType().FullName + " " + c.Name + " '" + c.Text + "'"); Dump(c, ind + "  "); } }
        static void Other(Action<Form> act)
        {
            var t = new Timer { Interval = 100 };
            t.Tick += (s, e) =>
            {
                var f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && !(x is FormfTraces));
                if (f == null) return;
                t.Stop();
                act(f);
            };
            t.Start();
        }

        [Fact]
        public void Explore()
        {
            var doc = fx.Open("traces.json");
            Other(f => f.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick());
            Dialogs.Answer<FormfTraces>(ft =>
            {
                Other(f => { Log("form " + f.GetType().FullName + " '" + f.Text + "'"); Dump(f, "  "); f.Close(); });
                ((Button)ft.Controls.Find("btnCabSchedExt", true)[0]).PerformClick();
                Log("after click");
                ft.Close();
            });
            Log(Host.Run("TaldeNix.rbListTraces", out _).ToString());
        }
    }
}
