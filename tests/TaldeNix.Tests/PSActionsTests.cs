using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitHost;
using TaldeNix.Forms;
using TaldeNix.Forms.SmallForms;
using Xunit;

namespace TaldeNix.Tests
{
    /// <summary>
    /// The principal schema form's actions on psactions.json: a "Шкаф РП" (100) with line 1 (3-phase, 380 V: floor
    /// panels 101 on level 1 and 102 on level 2, each feeding two flat boards; wires 501 20 m + 502 10 m from 102 to 100,
    /// "5х10") and line 2 (1-phase, 220 V: lights 131 100 W and 132 200 W, wires 504 10 m and 503 20 m, "3х1,5"), one reserve.
    /// Column 1 of FormPS's grids is line 1, column 2 line 2, column 3 the reserve.
    /// </summary>
    [Collection("host")]
    public class PSActionsTests
    {
        private readonly HostFixture fx;
        private Document doc;
        public PSActionsTests(HostFixture fx) { this.fx = fx; }

        /// <summary>rbPSForma as the host runs it: every message box answered OK (the first one loads the data folder's
        /// families), FormPS answered by act, then closed.</summary>
        private List<string> RunForm(Action<FormPS> act, string model = "psactions.json")
        {
            var msgs = new List<string>();
            doc = fx.Open(model);
            Dialogs.Answer<FormPS>(f => { act(f); f.Close(); });
            using (Dialogs.Messages(msgs))
                Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbPSForma", out _));
            return msgs.Skip(1).ToList();
        }

        private Parameter P(int id, string name) => doc.GetElement(new ElementId(id)).LookupParameter(name);

        private static void DoubleClick(DataGridView g, int col, int row) =>
            typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(g, new object[] { new DataGridViewCellEventArgs(col, row) });

        [Fact]
        public void CellEditsAndDoubleClicksWriteTheRiser()
        {
            string bcd = null;
            var msgs = RunForm(f =>
            {
                f.dataGridViewShina[1, 0].Value = "2";
                f.dataGridViewGilnost[1, 0].Value = "одножильная";
                f.dataGridViewKolKabLin[1, 0].Value = "2";
                f.dataGridViewCosFi[2, 0].Value = "0.9";
                f.dataGridViewKSpros[2, 0].Value = "0.8";
                f.dataGridViewCorrect[1, 0].Value = "ВН";
                f.dataGridViewCorrect[1, 1].Value = "сечение";
                f.dataGridViewMarkProv[2, 0].Value = "ВВГнг(А)-FRLS";
                DoubleClick(f.dataGridViewC_tokUtech, 2, 1);
                DoubleClick(f.dataGridViewC_tokUtech, 1, 0);
                bcd = (string)f.dataGridViewC_tokUtech[1, 0].Value;
                Dialogs.Answer<GetText>(g => { g.textBox1.Text = "ЛР-1"; Dialogs.Click(g, "buttonOK"); });
                DoubleClick(f.dataGridView1, 1, 0);
                Assert.Equal("ЛР-1", f.dataGridView1[1, 0].Value);
            });
            Assert.Empty(msgs);
            foreach (int id in new[] { 101, 102 })
            {
                Assert.Equal(2, P(id, "GS_Распределение по шинам").AsInteger());
                Assert.Equal(2, P(id, "GS_Количество кабельных линий").AsInteger());
                Assert.Equal(1, P(id, "GS_Тип кабеля. Жильность").AsInteger());
                Assert.Equal(22, P(id, "GS_Тип корректировки результатов").AsInteger()); // ВН (index 2) * 10 + сечение (index 2)
                Assert.Equal("ЛР-1", P(id, "GS_Имя линии(Маркировка)").AsString());
            }
            foreach (int id in new[] { 131, 132 })
            {
                Assert.Equal(0.9, P(id, "GS_Коэффициент мощности").AsDouble());
                Assert.Equal(0.8, P(id, "GS_Коэффициент спроса").AsDouble());
                Assert.Equal("1P+N", P(id, "GS_Количество полюсов").AsString());
            }
            Assert.Equal("D", bcd); // the characteristic changes the cell and the riser, no model parameter
            Assert.DoesNotContain(doc.Changes.ParametersWritten, x => x.Item2 == "GS_Характеристика");
            // Single cores: each of the two segments of line 1 gets four copies of its wire, sections "1х10".
            var wires1 = ModelProvod.GetAllProvodaInModelIds(doc).Where(x => x.idBegin == 102).Select(x => x.provod).ToList();
            Assert.Equal(10, wires1.Count);
            Assert.Equal(8, wires1.Count(x => x.LookupParameter("GS_Наименование").AsString() == "1х10"));
            Assert.All(wires1, x => Assert.Equal("ЛР-1", x.LookupParameter("GS_Имя линии(Маркировка)").AsString()));
            // Brand of line 2: on its wire with the mass of "3х1,5" from the cable catalogue.
            Assert.Equal("ВВГнг(А)-FRLS", P(503, "GS_Обозначение").AsString());
            Assert.Equal("151", P(503, "GS_Масса_Текст").AsString());
        }

        [Fact]
        public void BadBusAndLineCountsAreRejected()
        {
            var msgs = RunForm(f =>
            {
                f.dataGridViewShina[1, 0].Value = "-1";
                f.dataGridViewShina[1, 0].Value = "вторая";
                f.dataGridViewKolKabLin[1, 0].Value = "-2";
                f.dataGridViewKolKabLin[1, 0].Value = "две";
            });
            Assert.Equal(2, msgs.Count(x => x == "Номер шины должен быть целым числом больше 0"));
            Assert.Equal(2, msgs.Count(x => x == "Количество кабельных линий должно быть целым числом больше 0"));
            Assert.DoesNotContain(doc.Changes.ParametersWritten, x => x.Item2 == "GS_Распределение по шинам" || x.Item2 == "GS_Количество кабельных линий");
        }

        /// <summary>
        /// pswires.json: line 1 of "Шкаф РП" 100 feeds floor panels 101..103 (top 103) with two cable lines: wires 501 and
        /// 511 on one segment drawn in opposite directions, 502 and 512 on the next, 505 and 506 joining 101 and 102; line 2
        /// (lights 131, 132) has two cable lines on its one wire 503 ("3х1,5"). A flat board 140 with its own light is the
        /// first root of the structure; the panel has one reserve.
        /// </summary>
        [Fact]
        public void CoreTypeChangesOnSegmentsOfTwoCableLines()
        {
            RunForm(f =>
            {
                f.dataGridViewGilnost[1, 0].Value = "одножильная";
                f.dataGridViewGilnost[2, 0].Value = "многожильная";
                Assert.Equal("3х1,5", P(503, "GS_Наименование").AsString()); // the one wire stays
                f.dataGridViewGilnost[2, 0].Value = PSParams.prefixPE + "1х1,5";
            }, "pswires.json");
            // Single cores: each segment's two wires get four copies per cable line, 2 + 8.
            var wires = ModelProvod.GetAllProvodaInModelIds(doc);
            Assert.Equal(20, wires.Count(x => x.idBegin == 103));
            Assert.Equal(16, wires.Count(x => x.idBegin == 103 && x.provod.LookupParameter("GS_Наименование").AsString() == "1х10"));
            Assert.Equal(10, wires.Count(x => x.idBegin == 101));
            // Line 2's segment has fewer wires than cable lines: its one wire takes the PE section.
            Assert.Single(wires, x => x.idBegin == 132);
            Assert.Equal("1х1,5", P(503, "GS_Наименование").AsString());
        }

        [Fact]
        public void CalculationGivesOnePEWireOnASegmentWithWiresDrawnBothWays()
        {
            RunForm(f =>
            {
                f.dataGridViewGilnost[1, 0].Value = "одножильная";
                Dialogs.Answer<PowerAndSech>(d => Dialogs.Click(d, "buttonOK"));
                Dialogs.Click(f, "buttonRaschet");
            }, "pswires.json");
            // Both segments of line 1 (501 and its reverse 511, 502 and 512, with their copies): the first wire of each is PE.
            var pe = ModelProvod.GetAllProvodaInModelIds(doc).Where(x => x.idBegin == 103 && x.provod.LookupParameter("GS_Сечение PE").AsString() != "");
            Assert.Equal(new[] { 501, 502 }, pe.Select(x => x.provod.Id.IntegerValue).OrderBy(x => x));
        }

        [Fact]
        public void PanelOrderListsThePanelsAndKeepsAReserveGivenAsText()
        {
            var rows = new List<object>();
            RunForm(f =>
            {
                Dialogs.Answer<RPorder>(d =>
                {
                    rows.AddRange(d.dataGridView1.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value));
                    d.dataGridView1[1, 0].Value = "два";
                    Dialogs.Click(d, "buttonOK");
                });
                Dialogs.Click(f, "buttonRPorder");
            }, "pswires.json");
            Assert.Equal(new object[] { CPSForma.CRPorderAndReserv.rps.Single().FSK_ID_obozn }, rows); // not the flat board 140
            Assert.Equal(1, P(100, "GS_Резерв").AsInteger());
        }

        [Fact]
        public void BrandWithoutTheWiresSectionGivesItsOwnFirstSection()
        {
            RunForm(f => f.dataGridViewMarkProv[2, 0].Value = "АВВГнг(А)-LS"); // no "3х1,5" of this brand in the catalogue
            Assert.Equal("1х2,5", P(503, "GS_Наименование").AsString());
            Assert.Equal("63", P(503, "GS_Масса_Текст").AsString());
        }

        [Fact]
        public void PanelOrderAndReservesAreSavedAndRedrawn()
        {
            int columns = 0;
            RunForm(f =>
            {
                Dialogs.Answer<RPorder>(d => { d.dataGridView1[1, 0].Value = "2"; Dialogs.Click(d, "buttonOK"); });
                Dialogs.Click(f, "buttonRPorder");
                columns = f.dataGridView1.Columns.Count;
            });
            Assert.Equal(2, P(100, "GS_Резерв").AsInteger());
            Assert.Equal(5, columns); // captions, two lines, two reserves
            var register = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).First(x => x.Name == "GS_Register");
            Assert.Contains("rps=\"0\"", register.LookupParameter("Register Сonfiguration").AsString());
        }

        [Theory, InlineData(false), InlineData(true)]
        public void CalculationWritesPowersSectionsAndBreakers(bool withoutDrop)
        {
            var res = new List<object[]>();
            var msgs = RunForm(f =>
            {
                // Power and sections, by current only or also by the voltage drop (2 %).
                Dialogs.Answer<PowerAndSech>(d => { d.rbWithOutU.Checked = withoutDrop; Dialogs.Click(d, "buttonOK"); });
                Dialogs.Click(f, "buttonRaschet");
                for (int c = 1; c <= 2; c++)
                    res.Add(new[] { 0, 1, 2, 3, 4 }.Select(r => f.dataGridViewRaschRes[c, r].Value)
                        .Concat(new[] { 2, 3, 5 }.Select(r => f.dataGridViewC_tokUtech[c, r].Value)).ToArray());
            });
            Assert.Empty(msgs);
            // Line 1: 2 + 2 flats at 10 kW each (up to 5 flats) = 40 kW; I = 40000 / (380 * √3) = 60.77 A -> 16 mm²
            // (75 A); L = 30 m; ΔU = √3 * 60.77 * 30 * 0.017 / 16 = 3.355 V = 0.88 %; Iкз = 220 / (2 * 30 * 0.017 / 16)
            // = 3450.98 A; breaker 3P C above 60.77 A: 63 A, 6 kA.
            Assert.Equal(new object[] { 40.0, 1200.0, 60.77, 3450.98, (withoutDrop ? 0 : 0.88) + "%", 63, 6.0, "5х16" }, res[0]);
            // Line 2: 0.1 + 0.2 kW; I = 300 / 220 = 1.36 A -> 1.5 mm²; L = 20 + 10 m; ΔU = 2 * 1.364 * 30 * 0.017 / 1.5
            // = 0.927 V = 0.42 %; Iкз = 220 / (2 * 30 * 0.017 / 1.5) = 323.53 A; breaker 1P C: 6 A.
            Assert.Equal(new object[] { 0.3, 9.0, 1.36, 323.53, (withoutDrop ? 0 : 0.42) + "%", 6, 6.0, "3х1,5" }, res[1]);
            double w = PSParams.ValOnWatt;
            Assert.Equal(10000 * w, P(121, "GS_Номинальная мощность").AsDouble(), 6);
            Assert.Equal(20000 * w, P(102, "GS_Номинальная мощность").AsDouble(), 6);
            Assert.Equal(40000 * w, P(101, "GS_Номинальная мощность").AsDouble(), 6);
            foreach (var (id, sech, mass) in new[] { (501, "5х16", "974"), (502, "5х16", "974"), (503, "3х1,5", "151") })
            {
                Assert.Equal(sech, P(id, "GS_Наименование").AsString());
                Assert.Equal(mass, P(id, "GS_Масса_Текст").AsString());
            }
        }

        /// <summary>pscalc.json: "Шкаф РП" 100; line 1: lights 131, 132 (100 W) through the boxes 121 -> 120 -> 100, the wire
        /// 121 -> 120 missing; line 2: lights 135, 136 (100 W), only 135 wired to the panel (10 m); line 3: the lighting panel 106
        /// (1 kW, wired 10 m) feeding the light 133 (100 W) and the light 134 without power.</summary>
        [Fact]
        public void LinesWithMissingWireGetNoSectionAndPanelPowerIsNotDoubled()
        {
            var msgs = new List<string>();
            var res = new List<string>();
            doc = fx.Open("pscalc.json");
            Dialogs.Answer<FormPS>(f =>
            {
                int Col(string line) => Enumerable.Range(1, f.dataGridView1.ColumnCount - 1).Single(c => (string)f.dataGridView1[c, 0].Value == line);
                f.dataGridViewMarkProv[Col("1"), 0].Value = "ВВГнг(А)-LS";
                Dialogs.Answer<PowerAndSech>(d => { d.rbWithOutU.Checked = true; Dialogs.Click(d, "buttonOK"); });
                Dialogs.Click(f, "buttonRaschet");
                res.AddRange(new[] { "1", "2", "3" }.Select(l => $"{l}: {f.dataGridViewRaschRes[Col(l), 0].Value} kW, Iкз {f.dataGridViewRaschRes[Col(l), 3].Value}"));
                f.Close();
            });
            using (Dialogs.Messages(msgs)) Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbPSForma", out _));
            Assert.Equal("Подбор сечений произведен только для построенных трасс", msgs.Last());
            // Line 3: the panel's own 1 kW, not plus the 100 W of 133; 4.55 A -> 1.5 mm²; Iкз = 220 / (2 * 10 * 0.017 / 1.5).
            Assert.Equal(new[] { "1: 0.2 kW, Iкз 0", "2: 0.2 kW, Iкз 0", "3: 1 kW, Iкз 970.59" }, res);
        }

        [Fact]
        public void CharacteristicToggledToDChoosesADBreaker()
        {
            string device = null;
            RunForm(f =>
            {
                DoubleClick(f.dataGridViewC_tokUtech, 1, 0); // C -> D
                Dialogs.Answer<PowerAndSech>(d => Dialogs.Click(d, "buttonOK"));
                Dialogs.Click(f, "buttonRaschet");
                device = rbPSForma.formData.allInputStojaks[0].avtomatKeyName;
            });
            Assert.Equal("S200 3P D63", device);
        }

        [Fact]
        public void PhaseBalanceWritesPhasesOfSinglePhaseReceivers()
        {
            var razbal = new List<object>();
            RunForm(f =>
            {
                Dialogs.Answer<PowerAndSech>(d => { d.chbSech.Checked = false; Dialogs.Click(d, "buttonOK"); });
                Dialogs.Click(f, "buttonRaschet");
                Dialogs.Answer<FormBalans>(b =>
                {
                    var g = b.dataGridView1;
                    razbal.AddRange(g.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["razbal"].Value).Where(x => x != null));
                    // The user moves light 132 (EL.2.1) from L2 to L3.
                    var row = g.Rows.Cast<DataGridViewRow>().Single(r => Equals(r.Cells["ElectroPr"].Value, "EL.2.1"));
                    // each value under its header: power, phase count, cos phi, phase currents
                    Assert.Equal(new object[] { null, 0.2, 1, 1.0, 0.0, 0.91, 0.0 }, new[] { "Col", "PowerUst", "FazQty", "Cosfi", "TokL1", "TokL2", "TokL3" }.Select(c => row.Cells[c].Value));
                    row.Cells["TokL3"].Value = row.Cells["TokL2"].Value;
                    row.Cells["TokL2"].Value = 0.0;
                    Dialogs.Click(b, "buttonOK");
                });
                Dialogs.Click(f, "buttonBalans");
            });
            // Four flat boards at 10 kW, 3-phase: 10000 / (380 * √3) / 3 = 5.064 A per phase each; light 131 0.45 A on L1
            // (round robin 1,2,3,3,2,1 over all receivers), 132 0.91 A on L2. Board: 20.71, 21.17, 20.26 A ->
            // (21.17 - 20.26) / 20.71 = 4.4 %; flat line 0 %; line 2: 0.45, 0.91, 0 -> 0.91 / 0.4533 = 200.7 %.
            Assert.Equal(new object[] { 4.4 + "%", 0.0 + "%", 200.7 + "%" }, razbal);
            Assert.Equal(1, P(131, "GS_Номер фазы").AsInteger());
            Assert.Equal(3, P(132, "GS_Номер фазы").AsInteger());
        }

        [Fact]
        public void SectionFromCurrentAndVoltageDrop()
        {
            var st = new FormData.RP.PSStoyak { markProv = "ВВГнг(А)-LS", TokRasch = 60.77, nFazQty = 3, nJilnost = 2, cosFi = 1, Lmax2Floor_m = 30, kolichKabLinij = 1 };
            Assert.Equal((2, 2, 16.0, "5х16", 5, "х16"), CCalculations.CalcSech(st, -1)); // copper cable: 16 mm² carries 75 A
            Assert.Equal((2, 2, 25.0, "5х25", 6, "х25"), CCalculations.CalcSech(st, 5)); // next row when the drop is too big
            Assert.Equal(3.355, CCalculations.PadenieNapr(st, 0.017, 16), 3); // √3 * 60.77 * 30 * 0.017 / 16
            st.kolichKabLinij = 2;
            Assert.Equal(1.678, CCalculations.PadenieNapr(st, 0.017, 16), 3); // two cable lines halve it
            // Aluminium single cores, 1 phase, PE given: 28 A -> 4 mm² (31 A); 2 * 28 * 30 * 0.028 / 4 = 11.76 V.
            st = new FormData.RP.PSStoyak { markProv = "АВВГнг(А)-LS", TokRasch = 28, nFazQty = 1, nJilnost = 3, PE = "2,5" };
            Assert.Equal((1, 3, 4.0, "2(1х4)+1х2,5", 1, "х4"), CCalculations.CalcSech(st, -1));
            Assert.Equal(11.76, CCalculations.PadenieNapr(1, 0.028, 4, 28, 30, 1.0, 1), 6);
            Assert.Equal(-1, CCalculations.CalcSech(new FormData.RP.PSStoyak { markProv = "ВВГ", TokRasch = 2000, nJilnost = 2 }, -1).Item5);
            // 240 mm² cables carry 440 A (copper) and 345 A (aluminium): none for 500 A and 400 A
            Assert.Equal(-1, CCalculations.CalcSech(new FormData.RP.PSStoyak { markProv = "ВВГ", TokRasch = 500, nJilnost = 2 }, -1).Item5);
            Assert.Equal(-1, CCalculations.CalcSech(new FormData.RP.PSStoyak { markProv = "АВВГ", TokRasch = 400, nJilnost = 2 }, -1).Item5);
        }

        [Fact]
        public void BreakerChoiceAndPhaseCurrents()
        {
            var zu = new List<List<string>>
            {
                new List<string> { "ABB", "АВ", "S200", "63 А", "3P", "C", "", "6 кА", "c63", "S200 3P C63" },
                new List<string> { "ABB", "АВ", "T1", "80 А", "3P", "C", "", "16 кА", "c80", "T1 3P C80" },
                new List<string> { "ABB", "ДИФ", "DS201", "16 А", "1P+N", "C", "30 мА", "6 кА", "d16", "DS201 1P+N C16 30mA" },
            };
            Assert.Equal(63, CCalculations.PodborAvtomata(null, "АВ", "C", 60.77, 3450.98, "3P", true, zu).Item1);
            Assert.Equal(80, CCalculations.PodborAvtomata(null, "АВ", "C", 60.77, 7000, "3P", true, zu).Item1); // 7 kA > 6 kA of 63 A
            Assert.Equal(0, CCalculations.PodborAvtomata(null, "АВ", "C", 60.77, 500, "3P", true, zu).Item1); // Iкз below 10 * I
            Assert.Equal((16, 6.0, "ABB", "d16", "DS201 1P+N C16 30mA", 30.0, "30"), CCalculations.PodborAvtomata(null, "ДИФ", "C", 9, 0, "1P+N", true, zu));
            // Flats: 10 kW each up to 5, 5.1 kW at 6, 3.8 kW at 9, 3.2 kW at 12.
            Assert.Equal(new[] { 10, 5.1, 3.8, 3.2 }, new[] { 5, 6, 9, 12 }.Select(n => Math.Round(CCalculations.UdelnayaRaschNagruzka4Rooms(n), 6)));
            // Lifts: 0.65 at 6 and 0.5 at 10 (below 12 floors), so 8 lifts take 0.575.
            Assert.Equal(0.575, CCalculations.CoefficSprosaLift(9, 8), 6);
            Assert.Equal(15.19, Math.Round(CCalculations.Tok4LinNapr(10000, 380, 3, 1), 2));
            Assert.Equal(50.51, Math.Round(CCalculations.Tok4LinNapr(10000, 220, 1, 0.9), 2));
            Assert.Equal(40 + "%", CBalans.PerekosFaz(10, 12, 8));
            Assert.Equal("не опред.", CBalans.PerekosFaz(0, 0, 0));
        }
    }
}
