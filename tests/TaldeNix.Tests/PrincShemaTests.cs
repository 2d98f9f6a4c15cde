using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitHost;
using TaldeNix.Forms;
using Xunit;

namespace TaldeNix.Tests
{
    /// <summary>
    /// ps.json: "Шкаф РП" 100 feeds by circuit 1 the floor panels 101 (level 1) and 102 (level 2), by circuit 2 the floor
    /// panel 103 (level 2, line "Гр.2"), by circuit 3 the panel 104 of class "GS_ИС" (no symbol on the schema); the floor
    /// panels feed apartment boards 111, 112 (101), 113 (102), 114 (103); wires 300-307 join each pair; boxes 120, 121.
    /// </summary>
    [Collection("host")]
    public class PrincShemaTests
    {
        private readonly HostFixture fx;
        private Document doc;
        private readonly List<string> messages = new List<string>();
        public PrincShemaTests(HostFixture fx) { this.fx = fx; doc = fx.Open("ps.json"); }

        /// <summary>Runs the command; FormPS is answered by act (the project's readiness question with OK).</summary>
        private Result Run(Action<FormPS> act)
        {
            Dialogs.Answer(act);
            using (Dialogs.Messages(messages)) return Host.Run("TaldeNix.rbPSForma", out _);
        }

        /// <summary>FormPS answered with "Построить схему" and the name typed in ShemaName.</summary>
        private void Draw(FormPS f, string name)
        {
            Dialogs.Answer<ShemaName>(d => { d.radioButtonNew.Checked = true; d.textBoxNewName.Text = name; Dialogs.Click(d, "buttonOK"); });
            Dialogs.Click(f, "buttonShema");
        }

        private List<FamilyInstance> OnView(View v, string family) => new FilteredElementCollector(doc, v.Id).OfClass(typeof(FamilyInstance))
            .Cast<FamilyInstance>().Where(x => x.Symbol.FamilyName == family).ToList();
        private static string S(Element e, string p) => e.LookupParameter(p).AsValueString();
        private string Note(View v) => new FilteredElementCollector(doc, v.Id).OfClass(typeof(TextNote)).Cast<TextNote>().Single().Text;

        [Fact]
        public void SchemaIsDrawnOnDraftingViewNamedByUser()
        {
            Assert.Equal(Result.Succeeded, Run(f => Draw(f, "ПС корпуса")));
            Assert.Contains("Загрузить семейства, параметры и спецификации, необходимые для работы плагина?", messages);
            var v = (ViewDrafting)doc.ActiveView;
            Assert.Equal("ПС корпуса", v.Name);
            Assert.Equal("Оформленные виды", S(v, "GS_Назначение вида"));
            Assert.Equal("РП.1.1", S(OnView(v, "GS_РП").Single(), "Имя панели"));
            Assert.Single(OnView(v, "GS_Шина"));
            Assert.Single(OnView(v, "GS_N PE"));
            // один автомат на стояк: линии 1, Гр.2 и 3 (щит ИС)
            Assert.All(OnView(v, "GS_Устройство"), d => Assert.Equal("Автоматический выключатель 3P C 50 1",
                $"{d.Name} {S(d, "Количество полюсов")} {S(d, "Характеристика")} {S(d, "Номинальный ток")} {S(d, "3 фазы")}"));
            Assert.Equal(3, OnView(v, "GS_Устройство").Count);
            Assert.Equal(new[] { "Уровень 1", "Уровень 2" }, OnView(v, "GS_Этаж").Select(x => S(x, "GS_Этаж")));
            var panels = OnView(v, "GS_Электрооборудование").Select(x => $"{x.Name}:{S(x, "GS_Обозначение")}:{S(x, "GS_Этаж")}:{S(x, "GS_Имя линии(Маркировка)")}").OrderBy(x => x);
            Assert.Equal(new[] { "Шкаф распределительный:ЩЭ.1.1:Этаж 1:1", "Шкаф распределительный:ЩЭ.2.1:Этаж 2:1", "Шкаф распределительный:ЩЭ.2.2:Этаж 2:Гр.2",
                "Щит квартирный:ЩК.1.1:Этаж 1:1", "Щит квартирный:ЩК.1.2:Этаж 1:1", "Щит квартирный:ЩК.2.1:Этаж 2:1", "Щит квартирный:ЩК.2.2:Этаж 2:Гр.2" }, panels);
            // участки к квартирам, у которых есть провода в модели, подкрашены зеленым
            var rooms = OnView(v, "GS_Расчетный участок");
            Assert.Equal(new[] { "1", "1", "1", "2" }, rooms.Select(x => x.Name).OrderBy(x => x));
            Assert.All(rooms, x => Assert.Equal(255, v.GetElementOverrides(x.Id).ProjectionLineColor.Green));
            // их длина в метрах: провода 7, 7, 7 и 8 футов
            Assert.Equal(new[] { 2.13, 2.13, 2.13, 2.44 }, rooms.Select(x => Math.Round(x.LookupParameter("Длина расчетного участка").AsDouble(), 2)).OrderBy(x => x));
            // кабельные линии - только у стояков с обозначениями на схеме (у щита ИС его нет)
            var lines = OnView(v, "GS_Кабельная линия");
            Assert.Equal(new[] { "1", "Гр.2" }, lines.Select(x => S(x, "Маркировка")).OrderBy(x => x));
            Assert.All(lines, x => Assert.Equal("ВВГнг(А)-LS ", S(x, "Марка, сечение проводника")));
            Assert.Equal(2, OnView(v, "GS_Вертикальный участок").Count);
            Assert.Equal("Нагрузка по зданию Pрасч=0кВт", Note(v));
        }

        [Fact]
        public void AbortLinksPickedBoxesToLineAndReopensForm()
        {
            List<string> again = null;
            doc.Picks.Enqueue(new ScriptedPick { Ids = { 120, 121 } });
            Assert.Equal(Result.Succeeded, Run(f =>
            {
                Dialogs.Answer<FormPS>(g => { again = Column(g, "1"); g.Close(); });
                f.dataGridView1.Columns[1].Selected = true;
                Dialogs.Click(f, "buttonKorobki");
            }));
            foreach (int box in new[] { 120, 121 })
            {
                var e = doc.GetElement(new ElementId(box));
                Assert.Equal(100, e.LookupParameter("GS_IdOrig").AsInteger());
                Assert.Equal("1", S(e, "GS_Имя линии(Маркировка)"));
            }
            // линия 1 теперь идет через коробки: одна колонка, класс ее щитов с пометкой (К)
            Assert.Equal(new[] { "1", "GS_Щит этажный распределительный_тип 1 (К)", "КР.2.1", "КР.1.1" }, again);
            Assert.Equal(ViewType.FloorPlan, doc.ActiveView.ViewType);
        }

        /// <summary>The column of a line: its name, load class and the elements on level 2 and level 1.</summary>
        private static List<string> Column(FormPS f, string line)
        {
            int col = Enumerable.Range(1, f.dataGridView1.ColumnCount - 1).Single(c => (string)f.dataGridView1[c, 0].Value == line);
            return new[] { f.dataGridView1[col, 0], f.dataGridView1[col, 1], f.dataGridViewKlasifN[col, 0], f.dataGridViewKlasifN[col, 1] }.Select(c => c.Value?.ToString()).ToList();
        }

        [Fact]
        public void HighlightShowsInModelWhatIsSelectedOnSchema()
        {
            Run(f => Draw(f, "ПС"));
            var v = doc.ActiveView;
            var floor = OnView(v, "GS_Электрооборудование").Single(x => S(x, "GS_Обозначение") == "ЩЭ.1.1");
            var run2 = OnView(v, "GS_Расчетный участок").Single(x => x.Name == "2");
            doc.Picks.Enqueue(new ScriptedPick { Ids = { floor.Id.IntegerValue, run2.Id.IntegerValue } });
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbShemaMarkInModel", out _));
            var v3 = (View3D)doc.ActiveView;
            Assert.Equal(11, v3.Id.IntegerValue);
            // щит этажа и провод от него к квартире ЩК.1.2 (112)
            Assert.Equal(new[] { 101, 305 }, Marked(v3));
            var room = OnView(v, "GS_Электрооборудование").Single(x => S(x, "GS_Обозначение") == "ЩК.2.2");
            doc.Picks.Enqueue(new ScriptedPick { Ids = { room.Id.IntegerValue } });
            Host.Run("TaldeNix.rbShemaMarkInModel", out _);
            // прежняя подсветка снята
            Assert.Equal(new[] { 114 }, Marked(v3));
        }

        private int[] Marked(View v) => doc.Changes.Overrides.Where(o => o.view == v.Id).Select(o => o.elem).Distinct()
            .Where(e => v.GetElementOverrides(e).ProjectionLineColor is Color c && c.Red == 255 && c.Blue == 255).Select(e => e.IntegerValue).OrderBy(x => x).ToArray();

        [Fact]
        public void TotalLoadSumsOnlyRisersDrawnOnSchema()
        {
            // расчетные мощности стояков, как их оставляет расчет формы; у щита ИС (линия 3) обозначения на схеме нет
            Run(f =>
            {
                var sts = rbPSForma.formData.allInputStojaks;
                sts[0].PowerRasch_kW = 12.5; sts[1].PowerRasch_kW = 7.5; sts[2].PowerRasch_kW = 30;
                Draw(f, "ПС");
            });
            Assert.Equal("Нагрузка по зданию Pрасч=20кВт", Note(doc.ActiveView));
            Assert.Equal(new[] { "1:12.5", "Гр.2:7.5" }, OnView(doc.ActiveView, "GS_Кабельная линия").Select(x => S(x, "Маркировка") + ":" + S(x, "Расчетная нагрузка")));
        }

        [Fact]
        public void RisersAreCircuitsOfPanelSortedTopDownAndBoxLinesReplaceTheirDirectTwin()
        {
            using (var t = new Transaction(doc, "boxes"))
            {
                t.Start();
                foreach (int box in new[] { 120, 121 })
                {
                    doc.GetElement(new ElementId(box)).LookupParameter("GS_IdOrig").Set(100);
                    doc.GetElement(new ElementId(box)).LookupParameter("GS_Имя линии(Маркировка)").Set("1");
                }
                t.Commit();
            }
            rbPSForma.PrepStojaks(doc);
            var sts = rbPSForma.formData.allInputStojaks;
            Assert.Equal(new[] { "Гр.2:103:", "3:104:", "1:121,120:102,101" }, sts.Select(x =>
                $"{x.lineName}:{string.Join(",", x.myELSEs.Select(m => m.ModelId_int))}:{string.Join(",", x.hostMyELSE?.Select(m => m.ModelId_int) ?? new int[0])}"));
            Assert.True(sts[2].isKorob);
            Assert.Equal("GS_Щит этажный распределительный_тип 1 (К)", sts[2].classifNagr);
            // без имени линии стояк получает номер цепи, и он пишется его элементам
            Assert.Equal("3", S(doc.GetElement(new ElementId(104)), "GS_Имя линии(Маркировка)"));
        }

        [Fact]
        public void TwoLinesOfPanelWithOneNameAndBorrowedLoadClassBothStay()
        {
            // pssameline.json: "Шкаф РП" 100 feeds the fans 141 and 142 by two circuits, both named "Л1"; fans have no load class,
            // so both borrow "Освещение (К)" from the light 131 of line "Л1" (on the lighting panel 98)
            doc = fx.Open("pssameline.json");
            List<string> lines = null;
            Assert.Equal(Result.Succeeded, Run(f =>
            {
                lines = Enumerable.Range(1, f.dataGridView1.ColumnCount - 1).Select(c => $"{f.dataGridView1[c, 0].Value}:{f.dataGridView1[c, 1].Value}").ToList();
                f.Close();
            }));
            Assert.Equal(new[] { "Л1:Освещение (К)", "Л1:Освещение (К)" }, lines);
        }
    }
}
