using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitHost;
using TaldeNix.Forms;
using Xunit;

namespace TaldeNix.Tests
{
    /// <summary>
    /// One-line schemas (ribbon "Однолинейные схемы"): the panel ВРУ1 feeds ЩР1, which feeds three circuits
    /// (1: two lights 100 W, 2: two sockets 1000 W, 3: one light 500 W) over wires with IdBegin/IdEnd.
    /// </summary>
    [Collection("host")]
    public class OneLineTests
    {
        private readonly Document doc;
        private readonly List<string> messages = new List<string>();
        public OneLineTests(HostFixture fx) { doc = fx.Open("ols.json"); }

        /// <summary>Runs the command as the host does; FormOLS is answered by act, then closed; message boxes get OK.</summary>
        private void Run(Action<FormOLS> act)
        {
            Dialogs.Answer<FormOLS>(f => { act(f); if (f.Visible) Dialogs.Click(f, "button1"); });
            using (Dialogs.Messages(messages))
                Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbOneLineShema", out _));
        }

        /// <summary>Raises a control's event as the user's mouse does (OnCellMouseUp, OnCellDoubleClick...).</summary>
        private static void Raise(Control c, string on, EventArgs e) =>
            typeof(DataGridView).GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });

        /// <summary>Grid row of ЩР1's line of the circuit with that number (0: ЩР1's own row).</summary>
        private static int Row(string circuit) => circuit == "0" ? COneLineShema.basePanels[1].rowIndex
            : COneLineShema.basePanels[1].comps.First(x => x.me_circuit.CircuitNumber == circuit).rowIndex;

        private List<FamilyInstance> Instances(string family) =>
            new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(x => x.Symbol.FamilyName == family).ToList();

        private string Text(int id, string param) => doc.GetElement(new ElementId(id)).LookupParameter(param).AsValueString();

        [Fact]
        public void CalculationPlacesProtectiveDevices()
        {
            var grid = new Dictionary<string, object>();
            Run(f =>
            {
                Dialogs.Click(f, "buttonRaschet");
                foreach (string c in new[] { "1", "2", "3" })
                    foreach (string col in new[] { "nomtokavtom", "tipzu", "polusqty", "L1", "L2", "L3", "padnaprproc" })
                        grid[c + col] = f.dataGridView1[col, Row(c)].Value;
            });
            foreach (var kv in grid) Console.WriteLine(kv.Key + "=" + kv.Value);
            foreach (var m in messages) Console.WriteLine("MSG " + m);
            foreach (var z in Instances("GS_Защитное устройство 3D"))
                Console.WriteLine(z.Id + " host " + z.Host?.Id + " " + z.Symbol.Name + " " + string.Join(";", z.Parameters.Cast<Parameter>().Select(p => p.Definition.Name + "=" + p.AsValueString())));
            foreach (var w in Instances("провод_Горизонтальный_фрагмент")) Console.WriteLine(w.Id + " dU " + Text(w.Id.IntegerValue, "GS_Падение напряжения"));
        }

        [Fact]
        public void Explore2()
        {
            Dialogs.Answer<ShemaName>(f => Dialogs.Click(f, "buttonOK"));
            Run(f =>
            {
                Dialogs.Click(f, "buttonRaschet");
                f.dataGridView1["reserv", Row("0")].Value = "8";
                Raise(f.dataGridView1, "OnCellMouseUp", new DataGridViewCellMouseEventArgs(0, Row("0"), 1, 1, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0)));
                Dialogs.Click(f, "button2");
            });
            foreach (var m in messages) Console.WriteLine("MSG " + m);
            Console.WriteLine("res " + Text(200, "GS_Резерв"));
            foreach (var sh in new FilteredElementCollector(doc).OfClass(typeof(ViewSheet)).Cast<ViewSheet>())
            {
                Console.WriteLine("SHEET " + sh.Id + " " + sh.Name + " " + sh.SheetNumber + " " + sh.LookupParameter("ADSK_Штамп Раздел проекта")?.AsString());
                foreach (var e in new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(x => x.OwnerViewId == sh.Id))
                    Console.WriteLine("  " + e.Symbol.FamilyName + "/" + e.Symbol.Name + " " + string.Join(";", e.Parameters.Cast<Parameter>().Where(p => p.AsValueString() != "0" && p.AsValueString() != "").Select(p => p.Definition.Name + "=" + p.AsValueString())));
            }
        }

        [Fact]
        public void Explore3()
        {
            var got = new List<string>();
            Dialogs.Answer<GetText>(f => { f.textBox1.Text = "щр"; Dialogs.Click(f, "buttonOK"); });
            Run(f =>
            {
                var g = f.dataGridView1;
                g.ClearSelection(); g["markir", Row("2")].Selected = true;
                Dialogs.Click(f, "buttonDelTrace");
                got.Add("del row: " + g["len", Row("2")].Value + "|" + g["tipprov", Row("2")].Value + "| provs " + rbOneLineShema.allProvs_bid_eid_InModel.Count);
                g["tipprov", Row("1")].Value = "ВВГнг(А)-FRLS";
                got.Add("sech1 " + g["sechprov", Row("1")].Value);
                g["sechprov", Row("3")].Value = "3х2,5";
                g["markir", Row("3")].Value = "Гр.3";
                g["tipzu", Row("1")].Value = "ДИФ";
                Raise(g, "OnCellDoubleClick", new DataGridViewCellEventArgs(g.Columns["polusqty"].Index, Row("1")));
                Raise(g, "OnCellDoubleClick", new DataGridViewCellEventArgs(g.Columns["haractavtom"].Index, Row("1")));
                got.Add("pol " + g["polusqty", Row("1")].Value + " har " + g["haractavtom", Row("1")].Value);
                Raise(g, "OnColumnHeaderMouseClick", new DataGridViewCellMouseEventArgs(2, -1, 1, 1, new MouseEventArgs(MouseButtons.Right, 1, 1, 1, 0)));
                got.Add("hdr " + g.Columns[2].HeaderText + " rows " + g.Rows.Count);
            });
            foreach (var m in got.Concat(messages)) Console.WriteLine(m);
            foreach (var id in new[] { 501, 502, 503, 504, 505, 506, 601, 602, 301, 302, 303, 401, 402, 403 })
            {
                var e = doc.GetElement(new ElementId(id));
                Console.WriteLine(id + (e == null ? " GONE" : " " + string.Join(";", e.Parameters.Cast<Parameter>().Where(p => p.Definition.Name.StartsWith("GS_") && p.AsValueString() != "0" && p.AsValueString() != "").Select(p => p.Definition.Name + "=" + p.AsValueString()))));
            }
        }
    }
}