/*
 * Drives the one-line schema command end to end: each test opens ols.json, starts the ribbon
 * command through Run and works the modal FormOLS from inside the answer callback, the only time
 * the form and its grid exist. Grid cells are found by column name and by Row, which reads row
 * indexes that the command stores in COneLineShema.basePanels, so Row is usable only inside that
 * callback. After the command returns, the tests read the model: family instances by family name,
 * and element parameters by id as display strings. Messages shown during the command are collected
 * in messages for the assertions.
 */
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
    /// (1: a chain of lights 301 100 W, 302 and 304 50 W each, 2: two sockets 1000 W, 3: one light 500 W) over wires with
    /// IdBegin/IdEnd; reserves 601 (200-311), 602 (301-302), 603 (200-304).
    /// </summary>
    [Collection("host")]
    public class OneLineTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test starts from a
        /// freshly opened ols.json.
        /// </summary>
        private readonly Document doc;
        private readonly List<string> messages = new List<string>();
        public OneLineTests(HostFixture fx) { doc = fx.Open("ols.json"); }

        /// <summary>Runs the command as the host does; FormOLS is answered by act, then closed; message boxes get OK.</summary>
        private void Run(Action<FormOLS> act)
        {
            // Forms that the act callback has already closed are skipped, so tests that leave the
            // form by a button of their own don't get a second click.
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

        /// <summary>
        /// FamilyName must match exactly, and the list keeps the collector's order, which the
        /// position-by-position assertions below depend on.
        /// </summary>
        private List<FamilyInstance> Instances(string family) =>
            new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(x => x.Symbol.FamilyName == family).ToList();

        /// <summary>
        /// Reads the display string; it throws if the element was deleted or lacks the parameter.
        /// </summary>
        private string Text(int id, string param) => doc.GetElement(new ElementId(id)).LookupParameter(param).AsValueString();

        [Fact]
        public void CalculationPlacesProtectiveDevices()
        {
            // Each entry is one circuit's "L1 L2 L3" cell values joined by spaces, read inside the
            // callback while the grid still exists.
            var phases = new List<string>();
            Run(f =>
            {
                Dialogs.Click(f, "buttonRaschet");
                foreach (string c in new[] { "1", "2", "3" })
                    phases.Add(string.Join(" ", new[] { "L1", "L2", "L3" }.Select(l => f.dataGridView1[l, Row(c)].Value)));
            });
            // Single-phase lines by falling current (2: 9.153 A, 3: 2.415 A, 1: 0.966 A) go to L1, L2, L3.
            Assert.Equal(new[] { "0 0 0.966", "9.153 0 0", "0 2.415 0" }, phases);
            var zu = Instances("GS_Защитное устройство 3D");
            Assert.DoesNotContain(zu, x => x.Id.IntegerValue == 701);
            // ЩР1: incoming device, lines 1-3, one reserve; ВРУ1: incoming device and the line to ЩР1.
            var shr = zu.Where(x => x.Host.Id.IntegerValue == 200).ToList();
            Assert.Equal(new[] { "4 модуля", "1 модуль", "2 модуля", "1 модуль", "1 модуль" }, shr.Select(x => x.Symbol.Name));
            Assert.Equal(new[] { "OT25E3", "S200 1P C6", "DS201 1P+N C10 30mA", "S200 1P C6", "" }, shr.Select(x => Text(x.Id.IntegerValue, "GS_Марка")));
            Assert.All(shr, x => Assert.Equal("ЩР1", Text(x.Id.IntegerValue, "GS_ID")));
            // Single also proves that ВРУ1 (id 100) hosts exactly one 3-module device.
            Assert.Equal("S200 3P C6", Text(zu.Single(x => x.Host.Id.IntegerValue == 100 && x.Symbol.Name == "3 модуля").Id.IntegerValue, "GS_Марка"));
            // Hosted by the panel's front face, side by side in its top row.
            var pts = shr.Select(x => ((LocationPoint)x.Location).Point).ToList();
            // All five devices must lie within 0.49 of the origin in X, between 3 and 5 in Z, and
            // at exactly the first device's height.
            Assert.All(pts, p => Assert.True(Math.Abs(p.X) < 0.49 && p.Z > 3 && p.Z < 5 && Math.Abs(p.Z - pts[0].Z) < 1e-9));
            // Five distinct X values rounded to 6 places means no two devices share a position.
            Assert.Equal(5, pts.Select(p => Math.Round(p.X, 6)).Distinct().Count());
            Assert.Equal("1P+N", Text(402, "GS_Количество полюсов"));
            // Drop on wire 200-301 (10 m, 3х1,5), carrying the whole chain 301-302-304: 2 * I(0.2 kW, 230 V, cos 0.9) * 0.017 * 10 / 1.5 * 0.9.
            Assert.Equal(2 * (200 / 230.0 / 0.9) * (0.017 * 10 / 1.5) * 0.9, doc.GetElement(new ElementId(501)).LookupParameter("GS_Падение напряжения").AsDouble(), 6);
        }

        [Fact]
        public void CalculationPlacesProtectiveDevicesInAPanelHiddenInTheView()
        {
            // The panel is hidden in the active view by its own committed transaction before the
            // command starts; it must still get the same five devices as in the unhidden case.
            using (var t = new Transaction(doc, "hide")) { t.Start(); doc.ActiveView.HideElements(new List<ElementId> { new ElementId(200) }); t.Commit(); }
            Run(f => Dialogs.Click(f, "buttonRaschet"));
            Assert.Equal(5, Instances("GS_Защитное устройство 3D").Count(x => x.Host.Id.IntegerValue == 200));
        }

        [Fact]
        public void SchemasAreDrawnOnSheetsOfTenLines()
        {
            // The name dialog is accepted as proposed, so the sheet names asserted below come from
            // its default text.
            Dialogs.Answer<ShemaName>(f => Dialogs.Click(f, "buttonOK"));
            Run(f =>
            {
                Dialogs.Click(f, "buttonRaschet");
                // The reserve count is typed first; the mouse-up on column 0 of ЩР1's row then
                // marks the panel for drawing, without which button2 only shows the message
                // checked in DrawingNeedsACheckedPanel.
                f.dataGridView1["reserv", Row("0")].Value = "8";
                Raise(f.dataGridView1, "OnCellMouseUp", new DataGridViewCellMouseEventArgs(0, Row("0"), 1, 1, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0)));
                Dialogs.Click(f, "button2");
            });
            var sheets = new FilteredElementCollector(doc).OfClass(typeof(ViewSheet)).Cast<ViewSheet>().ToList();
            Assert.Equal(2, sheets.Count);
            Assert.All(sheets, s => Assert.Equal("Однолинейная схема ЩР1", s.Name));
            Assert.All(sheets, s => Assert.Equal("Однолинейные схемы", s.LookupParameter("ADSK_Штамп Раздел проекта").AsString()));
            List<FamilyInstance> On(ViewSheet s, string family) => Instances(family).Where(x => x.OwnerViewId == s.Id).ToList();
            // The first sheet's title block is Форма 3, and the continuation sheet's is Форма 6.
            Assert.Equal(new[] { "Форма 3", "Форма 6" }, sheets.Select(s => On(s, "ADSK_ОсновнаяНадпись").Single().Symbol.Name));
            Assert.All(sheets, s => Assert.Single(On(s, "GS_Шапка")));
            // 3 lines and 8 reserves: 10 on the first sheet, 1 on the second.
            var comps = sheets.Select(s => On(s, "GS_Компонент")).ToList();
            Assert.Equal(new[] { 10, 1 }, comps.Select(c => c.Count));
            Assert.Equal(new[] { "6", "10", "6" }, comps[0].Take(3).Select(x => Text(x.Id.IntegerValue, "Номинальный ток")));
            Assert.Equal("ВВГнг(А)-LS 3х2,5", Text(comps[0][1].Id.IntegerValue, "Марка, сечение проводника"));
            Assert.Equal("Резерв", Text(comps[1][0].Id.IntegerValue, "Назначение линии"));
            int svodka = On(sheets[0], "GS_РП_однолинейная схема").Single().Id.IntegerValue;
            Assert.Equal(new[] { "ЩР1", "2.7", "12.53", "9.15" }, new[] { "Имя панели", "Py", "Ip", "L1" }.Select(p => Text(svodka, p)));
            Assert.Equal("ВРУ1", Text(On(sheets[0], "GS_Вводное устройство_однолинейная схема").Single().Id.IntegerValue, "Комментарий ввода"));
            // The reserve typed into the grid is also written back to panel 200's parameter.
            Assert.Equal(8, doc.GetElement(new ElementId(200)).LookupParameter("GS_Резерв").AsInteger());
        }

        [Fact]
        public void DeletingTracesRemovesTheSelectedLinesWires()
        {
            Run(f =>
            {
                f.dataGridView1.ClearSelection();
                f.dataGridView1["markir", Row("2")].Selected = true;
                Dialogs.Click(f, "buttonDelTrace");
                Assert.Equal("0", f.dataGridView1["len", Row("2")].Value);
            });
            // Line 2 (sockets 311, 312): its wires and the reserve at 311 go; other lines keep theirs, also line 1's
            // reserve 603 with one end at the shared panel.
            Assert.All(new[] { 503, 504, 601 }, id => Assert.Null(doc.GetElement(new ElementId(id))));
            Assert.All(new[] { 501, 502, 505, 506, 602, 603 }, id => Assert.NotNull(doc.GetElement(new ElementId(id))));
            // The list is static on rbOneLineShema, so this also checks that the command dropped
            // the deleted wires from that shared state.
            Assert.DoesNotContain(rbOneLineShema.allProvs_bid_eid_InModel, x => x.Item3 == 311);
        }

        [Fact]
        public void CellEditsWriteTheirParameters()
        {
            var cells = new List<object>();
            // The text dialog that the header filter opens is answered with "щр".
            Dialogs.Answer<GetText>(f => { f.textBox1.Text = "щр"; Dialogs.Click(f, "buttonOK"); });
            Run(f =>
            {
                var g = f.dataGridView1;
                g["tipprov", Row("1")].Value = "ВВГнг(А)-FRLS";
                g["sechprov", Row("3")].Value = "3х2,5";
                g["markir", Row("3")].Value = "Гр.3";
                g["tipzu", Row("1")].Value = "ДИФ";
                g["reserv", Row("0")].Value = "2";
                Raise(g, "OnCellDoubleClick", new DataGridViewCellEventArgs(g.Columns["polusqty"].Index, Row("1")));
                Raise(g, "OnCellDoubleClick", new DataGridViewCellEventArgs(g.Columns["haractavtom"].Index, Row("1")));
                cells.AddRange(new[] { g["sechprov", Row("1")].Value, g["polusqty", Row("1")].Value, g["haractavtom", Row("1")].Value });
                // The header filter (right click on "Щит") keeps ЩР1 and its three lines.
                Raise(g, "OnColumnHeaderMouseClick", new DataGridViewCellMouseEventArgs(2, -1, 1, 1, new MouseEventArgs(MouseButtons.Right, 1, 1, 1, 0)));
                cells.AddRange(new object[] { g.Columns[2].HeaderText, g.Rows.Count });
            });
            Assert.Equal(new object[] { "3х1,5", "1P+N", "D", "Щит: щр", 4 }, cells);
            Assert.All(new[] { 501, 502 }, id => Assert.Equal("ВВГнг(А)-FRLS 3х1,5", Text(id, "GS_Обозначение") + " " + Text(id, "GS_Наименование")));
            Assert.Equal("3х2,5", Text(505, "GS_Наименование"));
            // The marking goes to both the line element 303 and its wire 505.
            Assert.Equal(new[] { "Гр.3", "Гр.3" }, new[] { 303, 505 }.Select(id => Text(id, "GS_Имя линии(Маркировка)")));
            Assert.Equal(new[] { "ДИФ", "1P+N" }, new[] { "GS_Тип устройства", "GS_Количество полюсов" }.Select(p => Text(401, p)));
            Assert.Equal("2", Text(200, "GS_Резерв"));
        }

        [Fact]
        public void ATypeWithoutSizesForTheLineLeavesTheSizeEmptyAndLaterEditsWorking()
        {
            Exception error = null;
            Run(f =>
            {
                // АВВГнг(А)-LS has no "3х" size for the single-phase line 1.
                error = Record.Exception(() => f.dataGridView1["tipprov", Row("1")].Value = "АВВГнг(А)-LS");
                // A later edit on another line must still be written, so the failed size lookup
                // must not break the grid.
                f.dataGridView1["markir", Row("3")].Value = "Гр.3";
            });
            Assert.Null(error);
            // The type is written, and the size stays empty, hence nothing after the slash.
            Assert.All(new[] { 501, 502 }, id => Assert.Equal("АВВГнг(А)-LS/", Text(id, "GS_Обозначение") + "/" + Text(id, "GS_Наименование")));
            Assert.Equal("Гр.3", Text(303, "GS_Имя линии(Маркировка)"));
        }

        [Fact]
        public void DrawingNeedsACheckedPanel()
        {
            bool open = false;
            // Without a marked panel, button2 leaves the form open, shows the message and creates
            // no sheets.
            Run(f => { Dialogs.Click(f, "button2"); open = f.Visible; });
            Assert.True(open);
            Assert.Contains("Отметьте щиты, для которых строятся однолинейные схемы", messages);
            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(ViewSheet)));
        }
    }
}
