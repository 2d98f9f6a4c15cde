using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ClosedXML.Excel;
using RevitHost;
using Xunit;

namespace TaldeNix.Tests
{
    /// <summary>
    /// The list of traces (rbListTraces -> FormfTraces) on traces.json: a main panel ВРУ1 (101) feeding the lighting panel
    /// ЩО1 (102, line Л1, built along tray 301 and conduit 302), the riser Ст1 of floor panels ЩЭ1/ЩЭ2 (103/104, tray 303) with
    /// apartment boards ЩК1/ЩК2 (105/106; ЩК1 reachable by tray 304) and the line К1 through junction boxes КР1/КР2 (107/108, built).
    /// Grid rows: 0 Л1, 1 Ст1, 2 Кв2, 3 Кв1, 4 К1.
    /// </summary>
    [Collection("host")]
    public class TracesTests
    {
        private readonly HostFixture fx;
        private readonly List<string> msgs = new List<string>();
        public TracesTests(HostFixture fx) { this.fx = fx; }

        // The command from its start: the question about loading the data folder's families is answered OK, the form by act.
        Document Run(Action<FormfTraces, Document> act)
        {
            var doc = fx.Open("traces.json");
            Dialogs.Answer<FormfTraces>(f => act(f, doc));
            using (Dialogs.Messages(msgs)) Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbListTraces", out _));
            return doc;
        }

        static void Click(Form f, string name) => ((Button)f.Controls.Find(name, true).Single()).PerformClick();
        static string P(Document doc, int id, string name) => doc.GetElement(new ElementId(id)).LookupParameter(name).AsValueString();
        static List<string> Lines(DataGridView g) => g.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["TraceName"].Value).ToList();
        static List<FamilyInstance> Wires(Document doc, int b, int e) => new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
            .Where(x => x.Symbol.FamilyName.Contains("провод") && P(doc, x.Id.IntegerValue, "IdBegin") == b.ToString() && P(doc, x.Id.IntegerValue, "IdEnd") == e.ToString()).ToList();
        static List<FamilyInstance> Family(Document doc, string name) => new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(x => x.Symbol.FamilyName == name).ToList();
        static double Length(Document doc, IEnumerable<FamilyInstance> w) => Math.Round(w.Sum(x => x.LookupParameter("IdLength").AsDouble()), 6);

        // "Отметить выбранные": the user selects a cell in each row and presses the button.
        static void Check(FormfTraces ft, params int[] rows)
        {
            ft.dataGridView1.ClearSelection();
            foreach (int r in rows) ft.dataGridView1.Rows[r].Cells[1].Selected = true;
            Click(ft, "btnCheckSelected");
        }

        // A right click on a column header, as the mouse gives it.
        static void HeaderRightClick(DataGridView g, string column) =>
            typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(g, new object[] {
                new DataGridViewCellMouseEventArgs(g.Columns[column].Index, -1, 0, 0, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0)) });

        // Mono's save dialog (a CommonDialog form): the file name goes into its editable combo box, then "Save".
        static void SaveAs(string path) => Dialogs.Answer<Form>(f => f.GetType().Name == "DialogForm", f =>
        {
            f.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            f.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
        });

        [Fact]
        public void EditsWriteTypeSectionMassAndNameToTheLine()
        {
            var doc = Run((ft, d) =>
            {
                var g = ft.dataGridView1;
                g.Rows[0].Cells["Column4"].Value = "ВВГнг(А)-FRLS";
                // A section picked in the combo box: Mono's combo commits the text shown.
                g.Rows[0].Cells["Column5"].Value = "5х2,5";
                g.Rows[0].Cells["TraceName"].Value = "Л9";
                g.Rows[1].Cells["Column4"].Value = "ВВГнг(А)-LS";
                g.Rows[1].Cells["TraceName"].Value = "Ст2";
                g.Rows[4].Cells["Column4"].Value = "АВВГнг(А)-LS";
                ft.Close();
            });
            foreach (int w in new[] { 401, 402, 403 })
            {
                Assert.Equal("ВВГнг(А)-FRLS", P(doc, w, "GS_Обозначение"));
                Assert.Equal("5х2,5", P(doc, w, "GS_Наименование"));
                Assert.Equal("283", P(doc, w, "GS_Масса_Текст"));
                Assert.Equal("Л9", P(doc, w, "GS_Имя линии(Маркировка)"));
            }
            // the ends of a line get its type; a riser's type and name go to all its floor panels
            Assert.Equal("ВВГнг(А)-FRLS", P(doc, 101, "GS_Тип кабеля. Марка проводника"));
            Assert.Equal("ВВГнг(А)-FRLS", P(doc, 102, "GS_Тип кабеля. Марка проводника"));
            foreach (int fp in new[] { 103, 104 })
            {
                Assert.Equal("ВВГнг(А)-LS", P(doc, fp, "GS_Тип кабеля. Марка проводника"));
                Assert.Equal("Ст2", P(doc, fp, "GS_Имя линии(Маркировка)"));
            }
            // a line through junction boxes: the wires from the panel through all its boxes
            Assert.Equal("АВВГнг(А)-LS", P(doc, 404, "GS_Обозначение"));
            Assert.Equal("АВВГнг(А)-LS", P(doc, 405, "GS_Обозначение"));
            Assert.True(string.IsNullOrEmpty(P(doc, 107, "GS_Тип кабеля. Марка проводника")));
        }

        [Fact]
        public void FiltersLevelsMarksAndTraceFilter()
        {
            List<string> byName = null, level1 = null, level2 = null, all = null;
            string header = null;
            bool[] marked = null;
            int hiddenByFilter = 0, unhidden = 0;
            var doc = Run((ft, d) =>
            {
                var g = ft.dataGridView1;
                Dialogs.Answer<Forms.GetText>(f => { f.textBox1.Text = "кв"; Click(f, "buttonOK"); });
                HeaderRightClick(g, "TraceName");
                byName = Lines(g);
                header = g.Columns["TraceName"].HeaderText;
                Dialogs.Answer<Forms.GetText>(f => { f.textBox1.Text = ""; Click(f, "buttonOK"); });
                HeaderRightClick(g, "TraceName");
                all = Lines(g);
                // levels: the user clears and ticks the boxes
                var lev1 = (CheckBox)ft.Controls.Find("checkBoxFromRP", true)[0];
                var lev2 = (CheckBox)ft.Controls.Find("checkBoxFromFloorPanels", true)[0];
                lev1.CheckState = CheckState.Unchecked; level2 = Lines(g); lev1.CheckState = CheckState.Checked;
                lev2.CheckState = CheckState.Unchecked; level1 = Lines(g); lev2.CheckState = CheckState.Checked;
                Check(ft, 0, 4);
                marked = g.Rows.Cast<DataGridViewRow>().Select(r => (bool)r.Cells[0].Value).ToArray();
                Click(ft, "butShowInModel");
                Click(ft, "btnFilter");
                hiddenByFilter = d.Changes.Overrides.Count(x => x.what == "hidden");
                Assert.DoesNotContain(d.Changes.Overrides, x => x.what == "hidden" && new[] { 101, 102, 108, 301, 303 }.Contains(x.elem.IntegerValue));
                Assert.Contains(d.Changes.Overrides, x => x.what == "hidden" && x.elem.IntegerValue == 104);
                Click(ft, "btnCancelFilter");
                unhidden = d.Changes.Overrides.Count(x => x.what == "unhidden");
                ft.Close();
            });
            Assert.Equal(new[] { "Кв2", "Кв1" }, byName);
            Assert.Equal("Имя линии: кв", header);
            Assert.Equal(new[] { "Л1", "Ст1", "Кв2", "Кв1", "К1" }, all);
            Assert.Equal(new[] { "Кв2", "Кв1" }, level2);
            Assert.Equal(new[] { "Л1", "Ст1", "К1" }, level1);
            Assert.Equal(new[] { true, false, false, false, true }, marked);
            // shown in the model: starts magenta, ends green (the filter then repaints its last row the same)
            var view = doc.ActiveView;
            Assert.Equal((255, 0, 255), Rgb(view.GetElementOverrides(new ElementId(101)).ProjectionLineColor));
            Assert.Equal((0, 255, 0), Rgb(view.GetElementOverrides(new ElementId(102)).ProjectionLineColor));
            Assert.Equal((0, 255, 0), Rgb(view.GetElementOverrides(new ElementId(108)).ProjectionLineColor));
            Assert.True(hiddenByFilter > 0);
            Assert.Equal(hiddenByFilter, unhidden);
        }

        static (int, int, int) Rgb(Color c) => (c.Red, c.Green, c.Blue);

        [Fact]
        public void SetParamsForCheckedRows()
        {
            List<object[]> rows = null;
            Run((ft, d) =>
            {
                Check(ft, 2, 3);
                Dialogs.Answer<SetTraceParams>(f =>
                {
                    ((ComboBox)f.Controls.Find("comboBoxTipCab", true)[0]).SelectedItem = "ВВГнг(А)-LS";
                    ((ComboBox)f.Controls.Find("comboBoxSech", true)[0]).SelectedItem = "5х4";
                    ((ComboBox)f.Controls.Find("comboBoxGiln", true)[0]).SelectedItem = "одножильная";
                    f.Controls.Find("textBoxCabQty", true)[0].Text = "2";
                    Click(f, "buttonOK");
                });
                Click(ft, "btnSetParams");
                rows = ft.dataGridView1.Rows.Cast<DataGridViewRow>().Select(r => new[] { r.Cells["razv_cabQty"].Value, r.Cells["razv_giln"].Value, r.Cells["Column4"].Value }).ToList();
                ft.Close();
            });
            Assert.Equal(new object[] { 2, "одножильная", "ВВГнг(А)-LS" }, rows[2]);
            Assert.Equal(new object[] { 2, "одножильная", "ВВГнг(А)-LS" }, rows[3]);
            Assert.Equal(new object[] { 1, "многожильная", "не задано" }, rows[1]);
            var tr = CListTraces.trs.Single(x => x.id1 == 103 && x.id2 == 105);
            Assert.Equal(("ВВГнг(А)-LS", "5х4", "одножильная", 2), (tr.tipCab, tr.sechCab, tr.sJilnost, tr.nCabLinQty));
        }

        [Fact]
        public void BuildManuallyByPickedTrays()
        {
            var doc = Run((ft, d) =>
            {
                var g = ft.dataGridView1;
                Click(ft, "buttonWiresUser");   // nothing checked: a message, the form stays
                g.Rows[1].Cells["Column4"].Value = "ВВГнг(А)-LS";
                g.Rows[3].Cells["Column4"].Value = "ВВГнг(А)-LS";
                g.Rows[3].Cells["Column5"].Value = "3х2,5";
                Check(ft, 1, 3);
                foreach (int id in new[] { 303, 104, 304, 105 }) d.Picks.Enqueue(new ScriptedPick { Ids = { id } });
                Click(ft, "buttonWiresUser");
            });
            Assert.Equal("Отметьте нужные трассы", msgs[1]);
            // ЩЭ1 - ЩК1: up to tray 304, along it, down to the board
            var kv1 = Wires(doc, 103, 105);
            Assert.Equal(14, Length(doc, kv1));
            Assert.Equal(10, Length(doc, kv1.Where(w => P(doc, w.Id.IntegerValue, "IdTray") == "304")));
            Assert.All(kv1, w => Assert.Equal(("ВВГнг(А)-LS", "3х2,5", "Кв1"), (P(doc, w.Id.IntegerValue, "GS_Обозначение"), P(doc, w.Id.IntegerValue, "GS_Наименование"), P(doc, w.Id.IntegerValue, "GS_Имя линии(Маркировка)"))));
            Assert.Equal(2, Family(doc, "GS_Запас кабельной продукции").Count(x => P(doc, x.Id.IntegerValue, "IdEnd") == "105"));
            // the riser: up tray 303 to ЩЭ2, a clamp on the vertical wire at the height of ЩЭ1 and a wire from it to ЩЭ1
            var st = Wires(doc, 101, 104);
            Assert.Contains(st, w => w.Symbol.Name == "GS_Вертикальный провод" && w.LookupParameter("IdLength").AsDouble() == 20);
            var sj = Family(doc, "GS_Сжим").Single();
            Assert.True(((LocationPoint)sj.Location).Point.IsAlmostEqualTo(new XYZ(0, 0.6, 13)));
            Assert.Equal(("Ст1", "ABB"), (P(doc, sj.Id.IntegerValue, "GS_Имя линии(Маркировка)"), P(doc, sj.Id.IntegerValue, "GS_Завод изготовитель")));
            Assert.Equal(0.6, Length(doc, Wires(doc, sj.Id.IntegerValue, 103)));
        }

        [Fact]
        public void BuildManuallyTakesNoWallForATray()
        {
            var doc = fx.Open("traces_wall.json");
            Dialogs.Answer<FormfTraces>(ft =>
            {
                ft.dataGridView1.Rows[3].Cells["Column4"].Value = "ВВГнг(А)-LS";
                ft.dataGridView1.Rows[3].Cells["Column5"].Value = "3х2,5";
                Check(ft, 3);
                foreach (int id in new[] { 304, 500, 105 }) doc.Picks.Enqueue(new ScriptedPick { Ids = { id } }); // лоток, стена, щит
                Click(ft, "buttonWiresUser");
            });
            using (Dialogs.Messages(msgs)) Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbListTraces", out _));
            var kv1 = Wires(doc, 103, 105);
            Assert.Equal(14, Length(doc, kv1));
            Assert.DoesNotContain(kv1, w => P(doc, w.Id.IntegerValue, "IdTray") == "500");
        }

        [Fact]
        public void BuildAutomaticallyAlongTraysWithClamps()
        {
            string status = null, statusFailed = null;
            var doc = Run((ft, d) =>
            {
                Check(ft, 1, 2);
                Click(ft, "buttonWiresAuto");
                status = (string)ft.dataGridView1.Rows[1].Cells["linestatus"].Value;
                statusFailed = (string)ft.dataGridView1.Rows[2].Cells["linestatus"].Value;
                ft.Close();
            });
            Assert.Contains("Не найдены лотки для трасс:\nКв2: ЩЭ2 - ЩК2", msgs);
            Assert.Empty(Wires(doc, 104, 106));
            Assert.Equal((255, 200, 0), Rgb(doc.ActiveView.GetElementOverrides(new ElementId(106)).ProjectionLineColor));
            // ВРУ1 - ЩЭ2: across to riser tray 303, up it 20 ft, across to the panel; reserves at both ends
            var st = Wires(doc, 101, 104);
            Assert.Equal(21.2, Length(doc, st));
            Assert.Contains(st, w => w.Symbol.Name == "GS_Вертикальный провод" && P(doc, w.Id.IntegerValue, "IdTray") == "303");
            // each reserve: 1 m at a panel plus 1 % of the 21.2 ft of wire, in feet
            Assert.All(Family(doc, "GS_Запас кабельной продукции"), x => Assert.Equal(1 / GSmartConsts.ft2m + 0.212, x.LookupParameter("IdLength").AsDouble(), 6));
            Assert.Equal(2, Family(doc, "GS_Запас кабельной продукции").Count);
            var sj = Family(doc, "GS_Сжим").Single();
            Assert.True(((LocationPoint)sj.Location).Point.IsAlmostEqualTo(new XYZ(0, 0.6, 13)));
            Assert.Equal("Ст1", P(doc, sj.Id.IntegerValue, "GS_Имя линии(Маркировка)"));
            // the clamp's wire to ЩЭ1 takes the riser's name, not that of the other ticked line
            var sjWires = Wires(doc, sj.Id.IntegerValue, 103);
            Assert.Equal(0.6, Length(doc, sjWires));
            Assert.All(sjWires, w => Assert.Equal("Ст1", P(doc, w.Id.IntegerValue, "GS_Имя линии(Маркировка)")));
            Assert.Equal("построена", status);
            Assert.NotEqual("построена", statusFailed);
        }

        [Fact]
        public void BuildAutomaticallyWithThePanelAndTraysHiddenInTheView()
        {
            Exception err = null;
            Dialogs.Answer<Forms.Stop>(f => Click(f, "buttonStop")); // a search that finds no way is stopped here
            var doc = Run((ft, d) =>
            {
                using (var t = new Transaction(d, "hide")) { t.Start(); d.ActiveView.HideElements(new[] { 101, 302, 303 }.Select(i => new ElementId(i)).ToList()); t.Commit(); }
                Check(ft, 0);
                // a failure is kept, so that the form still closes
                try { Click(ft, "buttonWiresAuto"); } catch (Exception ex) { err = ex; }
                ft.Close();
            });
            Assert.Null(err);
            // Л1 from ЩО1: conduit 302, tray 301, riser tray 303 down to ВРУ1
            Assert.Equal(new[] { "301", "302", "303" }, Wires(doc, 102, 101).Select(w => P(doc, w.Id.IntegerValue, "IdTray")).Where(x => x != "0").Distinct().OrderBy(x => x));
        }

        [Fact]
        public void BuildAutomaticallyStopsASearchThatFindsNoWay()
        {
            var doc = fx.Open("traces_apart.json"); // ЩК2 has a tray of its own, joined to no other
            Dialogs.Answer<Forms.Stop>(f => Click(f, "buttonStop"));
            Dialogs.Answer<FormfTraces>(ft => { Check(ft, 2); Click(ft, "buttonWiresAuto"); ft.Close(); });
            using (Dialogs.Messages(msgs)) Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbListTraces", out _));
            Assert.Contains("Не найдены лотки для трасс:\nКв2: ЩЭ2 - ЩК2", msgs);
            Assert.Empty(Wires(doc, 104, 106));
        }

        [Fact]
        public void CableJournalsWithAndWithoutTrays()
        {
            string plain = Path.Combine(fx.ConfigHome, "journal.xlsx"), trays = Path.Combine(fx.ConfigHome, "journal trays.xlsx");
            string sech0 = null, sech4 = null;
            Run((ft, d) =>
            {
                sech0 = (string)ft.dataGridView1.Rows[0].Cells["Column5"].FormattedValue;
                sech4 = (string)ft.dataGridView1.Rows[4].Cells["Column5"].FormattedValue;
                SaveAs(plain);
                Click(ft, "btnCabSched");
                SaveAs(trays);
                Click(ft, "btnCabSchedExt");
                ft.Close();
            });
            // built lines only (Л1, К1); the section is the section cell's formatted value (under Mono's WinForms a combo
            // cell with a data source formats to its value, the row code of the cable table; .NET shows the section text)
            using (var wb = new XLWorkbook(plain))
            {
                var ws = wb.Worksheet(1);
                Assert.Equal(new[] { "Л1", "ВРУ1", "ЩО1", "", "", "", "", "ВВГнг(А)-LS", sech0, "12.8" }, Row(ws, 4, 10));
                Assert.Equal(new[] { "К1", "ВРУ1", "КР2", "", "", "", "", "ВВГнг(А)-LS", sech4, "9.14" }, Row(ws, 5, 10));
                Assert.Equal("", ws.Cell(6, 1).GetString());
            }
            using (var wb = new XLWorkbook(trays))
            {
                var ws = wb.Worksheet(1);
                Assert.Equal(new[] { "Л1", "ВРУ1", "ЩО1", "Труба ПВХ", "20", "1.83", "", "Лоток 1", "76.2x152.4", "9.14", "", "ВВГнг(А)-LS", sech0, "12.8" }, Row(ws, 4, 14));
                Assert.Equal(new[] { "К1", "ВРУ1", "КР2", "", "", "", "", "", "", "0", "", "ВВГнг(А)-LS", sech4, "9.14" }, Row(ws, 5, 14));
            }
        }

        [Fact]
        public void SchedulesCopiedFromTheTemplateLeaveItClosed()
        {
            Run((ft, d) => ft.Close());
            string template = Path.GetFullPath(FSKPaths.path_FSK_Template);
            Assert.DoesNotContain(Host.App.Documents.Cast<Document>(), x => x.PathName == template);
        }

        static string[] Row(IXLWorksheet ws, int row, int cols) => Enumerable.Range(1, cols).Select(c => ws.Cell(row, c).GetString()).ToArray();
    }
}
