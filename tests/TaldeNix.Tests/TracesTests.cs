using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitHost;
using Xunit;
using Xunit.Abstractions;

namespace TaldeNix.Tests
{
    [Collection("host")]
    public class TracesTests
    {
        private readonly HostFixture fx;
        private readonly ITestOutputHelper o;
        public TracesTests(HostFixture fx, ITestOutputHelper o) { this.fx = fx; this.o = o; }

        [Fact]
        public void Explore()
        {
            var doc = fx.Open("traces.json");
            var t = new Timer { Interval = 100 }; bool done = false;
            t.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!f.Visible) continue;
                    o.WriteLine("form " + f.GetType().FullName + " '" + f.Text + "'");
                    void Dump(Control p, string ind) { foreach (Control c in p.Controls) { o.WriteLine(ind + c.GetType().Name + " " + c.Name + " '" + c.Text + "'"); Dump(c, ind + "  "); } }
                    if (!(f is FormfTraces)) Dump(f, "  ");
                    if (f.GetType().Name == "DialogForm") { f.Close(); continue; }
                    if (f is FormfTraces ft)
                    {
                        if (done) continue; done = true;
                        foreach (DataGridViewRow r in ft.dataGridView1.Rows)
                            o.WriteLine(string.Join(" | ", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value + "/" + c.FormattedValue)));
                        ft.Controls.Find("btnCabSchedExt", true)[0].GetType().GetMethod("PerformClick").Invoke(ft.Controls.Find("btnCabSchedExt", true)[0], null);
                        ft.Close(); t.Stop();
                    }
                    else f.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "OK")?.PerformClick();
                }
            };
            t.Start();
            o.WriteLine(Host.Run("TaldeNix.rbListTraces", out _).ToString());
        }
    }
}
