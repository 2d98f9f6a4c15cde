/*
 * Drives the add-in's trace and wire commands through the host and checks the model they leave
 * behind: which wire and reserve elements run between two element ids, their end coordinates,
 * their parameters and their line colours in views 10, 11 and 13. User input is scripted before a
 * command runs. Picks are queued on the document in the order the command asks for them, and
 * dialogs are answered by callbacks registered per form type. Each test opens its model again,
 * mostly through Open, which also loads the data folder's families. Static command state, such as
 * rbRazvodkaEtag.udlins, rbShowTrace.idds and the ribbon panels' visibility, outlives a test, and
 * some tests reset or read it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitHost;
using TaldeNix.Forms.SmallForms;
using Xunit;

namespace TaldeNix.Tests
{
    /// <summary>
    /// Traces on trace.json: panel 40 (circuit 1: lights 41, 42 on line "Гр1"; circuit 2: apartment panel 43), tray 50,
    /// conduit 51, junction box 44; an old trace 40-41 (wires 65, 66, reserve 67), a trace 40-42 (wires 60, 61 on the tray,
    /// reserve 62) with clamp 63 and its conductor 64; the schema view 13 (panel symbol 80, calculation sections 81, 82).
    /// </summary>
    [Collection("host")]
    public class TraceCommandsTests
    {
        private readonly HostFixture fx;
        public TraceCommandsTests(HostFixture fx) { this.fx = fx; }

        // The model stands for a project already prepared for the add-in: the data folder's families are loaded.
        Document Open()
        {
            var doc = fx.Open("trace.json");
            SettingProject.CheckLoad_Families(doc, false);
            return doc;
        }

        /// <summary>
        /// Queues one single-element pick per id, in order; a command that reads past the queued
        /// picks gets an empty pick, which ends its pick loop.
        /// </summary>
        static void Pick(Document doc, params int[] ids) { foreach (var id in ids) doc.Picks.Enqueue(new ScriptedPick { Ids = { id } }); }
        /// <summary>
        /// Wires between two element ids, sorted by element id so that sequences can be compared in
        /// a stable order.
        /// </summary>
        static List<FamilyInstance> Wires(Document doc, int beg, int end) => ModelProvod.GetProvsWithBegEndIds(doc, beg, end).OrderBy(x => x.Id.IntegerValue).ToList();
        /// <summary>
        /// Reserve elements between two ids, in the same id order.
        /// </summary>
        static List<FamilyInstance> Reserves(Document doc, int beg, int end) => ModelProvod.GetUdlinsWithBegEndIds(doc, beg, end).OrderBy(x => x.Id.IntegerValue).ToList();
        static string P(Element e, string name) => e.LookupParameter(name).AsValueString();
        /// <summary>
        /// Formats both ends with at most two decimals and no trailing zeros; a wire from (0,1,6)
        /// to (0,2,6) gives 0,1,6-0,2,6.
        /// </summary>
        static string Ends(FamilyInstance w) { var (a, b) = ModelProvod.GetProvEnds(w); return $"{a.X:0.##},{a.Y:0.##},{a.Z:0.##}-{b.X:0.##},{b.Y:0.##},{b.Z:0.##}"; }
        /// <summary>
        /// Projection line colour override of element id in the given view, as R,G,B, or - when no
        /// colour is overridden.
        /// </summary>
        static string Color(Document doc, int view, int id) { var c = ((View)doc.GetElement(new ElementId(view))).GetElementOverrides(new ElementId(id)).ProjectionLineColor; return c == null ? "-" : $"{c.Red},{c.Green},{c.Blue}"; }
        /// <summary>
        /// True only when none of the ids has an element left in the document; with no ids it is
        /// true.
        /// </summary>
        static bool Gone(Document doc, params int[] ids) => ids.All(i => doc.GetElement(new ElementId(i)) == null);
        /// <summary>
        /// Expected reserve length: zapas_m divided by GSmartConsts.ft2m, plus 1% of the wire
        /// length (len × 2 / 200); for example, zapas_m 1 and len 23 give 1/ft2m + 0.23.
        /// </summary>
        static double Reserve(double zapas_m, double len) => zapas_m / GSmartConsts.ft2m + len * 2 / 200;

        [Fact]
        public void TraceFromPickedDeviceRunsFromItsPanelOverTheTrayAndReplacesTheOldTrace()
        {
            var doc = Open();
            Pick(doc, 41, 50, 41); // конечный элемент, лоток, снова конечный элемент; затем пустой выбор
            string level = null;
            // The plan view dialog shows the level of the picked device; choosing План 2 makes
            // view 11 active, and the new wires are painted there.
            Dialogs.Answer<PlanViews>(f => { level = f.label2.Text; f.listBoxPlanViews.SelectedItem = "План 2"; Dialogs.Click(f, "buttonOK"); });
            // Ending at the three-button prompt keeps what was drawn.
            Dialogs.Answer<ThreeButtons>(f => Dialogs.Click(f, "buttonEnd"));
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbRazvodkaEtag", out _));

            Assert.Equal("Этаж 1", level);
            Assert.Equal(11, doc.ActiveView.Id.IntegerValue);
            // The earlier wires and reserve between 40 and 41 are removed as part of the
            // replacement.
            Assert.True(Gone(doc, 65, 66, 67));
            var wires = Wires(doc, 40, 41);
            // The third segment, from x 0 to 15 at height 9, is the only one on tray 50, as the
            // IdTray values below show.
            Assert.Equal(new[] { "0,1,6-0,2,6", "0,2,6-0,2,9", "0,2,9-15,2,9", "15,2,9-15,6,9" }, wires.Select(Ends));
            Assert.All(wires, w =>
            {
                Assert.Equal(("40", "41"), (P(w, "IdBegin"), P(w, "IdEnd")));
                Assert.Equal(("ВВГнг(А)-LS", "3х1,5", "1"), (P(w, "GS_Обозначение"), P(w, "GS_Наименование"), P(w, "GS_Имя линии(Маркировка)")));
                Assert.Equal("255,0,0", Color(doc, 11, w.Id.IntegerValue));
            });
            Assert.Equal(new[] { "0", "0", "50", "0" }, wires.Select(w => P(w, "IdTray")));
            var res = Reserves(doc, 40, 41);
            // There are two reserves, with margins 1 at the panel and 0.3 at the device, each
            // adding 1% of the trace length 23, which is the sum of the segments 1 + 3 + 15 + 4.
            Assert.Equal(new[] { Reserve(1, 23), Reserve(0.3, 23) }, res.Select(x => x.LookupParameter("IdLength").AsDouble()), new RoundEq());
            Assert.Equal(new[] { 40, 41 }.Select(i => ((LocationPoint)doc.GetElement(new ElementId(i)).Location).Point.ToString()), res.Select(x => ((LocationPoint)x.Location).Point.ToString()));
        }

        [Fact]
        public void SimpleTraceDrawsADirectWirePaintedRed()
        {
            var doc = Open();
            Pick(doc, 40, 41);
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbSimpleTrace", out _));
            var wires = Wires(doc, 40, 41);
            // A simple trace rises from the panel to height 9 and then runs in one straight
            // segment to the device.
            Assert.Equal(new[] { "0,1,6-0,1,9", "0,1,9-15,6,9" }, wires.Select(Ends));
            Assert.All(wires, w => Assert.Equal("255,0,0", Color(doc, 10, w.Id.IntegerValue)));
            // The panel itself also receives a colour override in view 10.
            Assert.Equal("255,0,255", Color(doc, 10, 40));
            Assert.True(Gone(doc, 65, 66, 67));
            Assert.Equal(2, Reserves(doc, 40, 41).Count);
        }

        [Fact]
        public void WiresForSchemaPanelsAndTheirSectionsGreen()
        {
            var doc = Open();
            // Every form reaches the callback, but only the one named SelectPrincShema is
            // confirmed.
            Dialogs.Answer<System.Windows.Forms.Form>(f => { if (f.Name == "SelectPrincShema") Dialogs.Click(f, "buttonOK"); });
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbProvs4ShemaPanel", out _));
            var wires = Wires(doc, 40, 43);
            // Five segments run to the apartment panel 43; the last one lies between heights 8 and
            // 9 at the board.
            Assert.Equal(new[] { "0,1,6-0,1,9", "0,1,9-0,2,9", "0,2,9-20,2,9", "20,2,9-20,3,9", "20,3,8-20,3,9" }, wires.Select(Ends));
            Assert.All(wires, w => Assert.Equal("ЩК-1", P(w, "GS_Имя линии(Маркировка)")));
            Assert.Equal(2, Reserves(doc, 40, 43).Count);
            Assert.Equal(13, doc.ActiveView.Id.IntegerValue);
            Assert.Equal(("0,255,0", "0,0,0"), (Color(doc, 13, 81), Color(doc, 13, 82)));
        }

        [Fact]
        public void WiresForSchemaPanelsNameABoardWhoseCircuitHasNoPanelYet()
        {
            var doc = fx.Open("trace_nopanel.json"); // цепь 46 щита КВ1 еще не подключена к щиту
            SettingProject.CheckLoad_Families(doc, false);
            var texts = new List<string>();
            // This overload filters forms first, so only SelectPrincShema is answered.
            Dialogs.Answer<System.Windows.Forms.Form>(f => f.Name == "SelectPrincShema", f => Dialogs.Click(f, "buttonOK"));
            // Messages collects shown message texts into texts until disposed; the command fails,
            // names the board whose circuit has no panel, and draws no wires.
            using (Dialogs.Messages(texts)) Assert.Equal(Result.Failed, Host.Run("TaldeNix.rbProvs4ShemaPanel", out _));
            Assert.Equal(new[] { "Провода не построены к щитам: КВ1" }, texts);
            Assert.Empty(Wires(doc, 40, 43));
        }

        [Fact]
        public void ColorResetPaintsModelBlackWiresRedAndSchemaSectionsBlack()
        {
            var doc = Open();
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbColorReset", out _));
            // After a reset in the model view, devices, boxes, tray, conduit, reserve and clamp
            // are black, while wires and the conductor are red.
            Assert.All(new[] { 40, 41, 43, 44, 50, 51, 62, 63 }, id => Assert.Equal("0,0,0", Color(doc, 10, id)));
            Assert.All(new[] { 60, 61, 64, 65, 66 }, id => Assert.Equal("255,0,0", Color(doc, 10, id)));
            // With the schema view active, the same command turns both calculation sections black
            // and leaves the panel symbol 80 without a colour override.
            Host.UIApp.ActiveUIDocument.ActiveView = (View)doc.GetElement(new ElementId(13));
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbColorReset", out _));
            Assert.Equal(("0,0,0", "0,0,0", "-"), (Color(doc, 13, 81), Color(doc, 13, 82), Color(doc, 13, 80)));
        }

        [Fact]
        public void ShowTraceOfAWireAndItsCancel()
        {
            var doc = Open();
            Pick(doc, 60);
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbShowTrace", out _));
            // Showing the trace of wire 60 paints both wires of that trace and colours its ends,
            // panel 40 and light 42; the conductor 64 gets no override.
            Assert.Equal(new[] { "255,0,255", "255,0,255", "-", "0,255,0", "0,255,0" }, new[] { 60, 61, 64, 40, 42 }.Select(i => Color(doc, 10, i)));
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbShowTraceCancel", out _));
            // Cancel returns the wires to red and the two ends to black.
            Assert.Equal(new[] { "255,0,0", "255,0,0", "0,0,0", "0,0,0" }, new[] { 60, 61, 40, 42 }.Select(i => Color(doc, 10, i)));
        }

        [Fact]
        public void DeleteTraceMarksItHidesThePanelsAndDeletesOnOk()
        {
            var doc = Open();
            var panels = Host.UICApp.GetRibbonPanels("TELRARO");
            bool[] Visible() => panels.Select(p => p.Visible).ToArray(); // три основные панели и "Удаление трассы"
            // Picking one wire marks its whole trace: wires 60 and 61, reserve 62, clamp 63 and
            // conductor 64.
            doc.Picks.Enqueue(new ScriptedPick { Ids = { 60 } });
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbDelTrace", out _));
            var marked = new[] { 60, 61, 62, 63, 64 };
            Assert.All(marked, id => Assert.Equal("0,255,255", Color(doc, 10, id)));
            Assert.Equal(4, doc.ActiveView.GetElementOverrides(new ElementId(60)).ProjectionLineWeight);
            // While a deletion is pending only the deletion panel is visible; confirming or
            // cancelling swaps the visibility back.
            Assert.Equal(new[] { false, false, false, true }, Visible());
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbDelTrOK", out _));
            Assert.True(Gone(doc, marked));
            // The old trace 40-41 and the end device 42 remain.
            Assert.False(Gone(doc, 65, 66, 67, 42));
            Assert.Equal(new[] { true, true, true, false }, Visible());
        }

        [Fact]
        public void DeleteTraceCancelRepaintsAndRestoresThePanels()
        {
            var doc = Open();
            doc.Picks.Enqueue(new ScriptedPick { Ids = { 64 } });
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbDelTrace", out _));
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbDelTrCancel", out _));
            // Cancel repaints the clamp and its conductor red and deletes nothing.
            Assert.Equal(new[] { "255,0,0", "255,0,0" }, new[] { 63, 64 }.Select(i => Color(doc, 10, i)));
            Assert.False(Gone(doc, 64));
            Assert.True(App.ribPanelOther.Visible);
            Assert.False(App.deltrRibbonPanel.Visible);
        }

        [Fact]
        public void TraceFromRpCabinetStartsAtItsJunctionBoxAndAPickedDeviceGetsADirectWire()
        {
            var doc = Open();
            // With the panel's load classification set to element id 4, the trace starts at
            // junction box 44 instead of at panel 40.
            using (var t = new Transaction(doc, "РП")) { t.Start(); doc.GetElement(new ElementId(40)).LookupParameter("GS_Классификация нагрузок").Set(new ElementId(4)); t.Commit(); }
            Pick(doc, 41, 41);
            Dialogs.Answer<PlanViews>(f => Dialogs.Click(f, "buttonOK"));
            Dialogs.Answer<ThreeButtons>(f => Dialogs.Click(f, "buttonEnd"));
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbRazvodkaEtag", out _));
            Assert.Equal(new[] { "5,2,9-15,6,9" }, Wires(doc, 44, 41).Select(Ends));
            // Only the old wires, with ids up to 67, may still run between 40 and 41.
            Assert.Empty(Wires(doc, 40, 41).Where(w => w.Id.IntegerValue > 67));
            // The single wire from (5,2,9) to (15,6,9) has length √(10² + 4²) = √116 ≈ 10.77, and
            // its reserves use margins 0.2 and 0.3.
            double len = Math.Sqrt(116);
            Assert.Equal(new[] { Reserve(0.2, len), Reserve(0.3, len) }, Reserves(doc, 44, 41).Select(x => x.LookupParameter("IdLength").AsDouble()), new RoundEq());
        }

        [Fact]
        public void DeleteChosenOnAnEmptyPickRemovesWhatWasDrawn()
        {
            var doc = Open();
            // udlins is static and survives earlier tests, so it is cleared to hold only what this
            // run draws.
            rbRazvodkaEtag.udlins.Clear();
            int before = ModelProvod.GetAllProvodaInModel(doc).Count;
            Pick(doc, 41, 50);
            Dialogs.Answer<PlanViews>(f => Dialogs.Click(f, "buttonOK"));
            bool delEnabled = false;
            // The delete button must be enabled once something has been drawn; choosing it removes
            // the new wires, so the wire count returns to its starting value and the old trace
            // stays.
            Dialogs.Answer<ThreeButtons>(f => { delEnabled = f.buttonDel.Enabled; Dialogs.Click(f, "buttonDel"); });
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbRazvodkaEtag", out _));
            Assert.True(delEnabled);
            Assert.Equal(before, ModelProvod.GetAllProvodaInModel(doc).Count);
            Assert.False(Gone(doc, 65, 66, 67));
        }

        [Fact]
        public void ShowTraceOfAnEndElementAndOfAnElementWithoutTrace()
        {
            var doc = Open();
            Pick(doc, 42);
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbShowTrace", out _));
            // Picking the end device 42 finds its trace, wires 60 and 61 and conductor 64, which
            // are read from the command's static idds list.
            Assert.Equal(new[] { 60, 61, 64 }, rbShowTrace.idds.Select(x => x.IntegerValue).OrderBy(x => x));
            Assert.Equal("255,0,255", Color(doc, 10, 64));
            var texts = new List<string>();
            Pick(doc, 51);
            using (Dialogs.Messages(texts)) Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbShowTrace", out _));
            // Conduit 51 lies on no trace, so a message is shown and nothing is painted.
            Assert.Equal(new[] { "Трасса не найдена" }, texts);
            Assert.Equal("-", Color(doc, 10, 51));
        }

        [Fact]
        public void TrayPickForTheSectionProjectsThePointOntoTheTrayAxis()
        {
            var doc = Open();
            var ui = Host.UIApp.ActiveUIDocument;
            Pick(doc, 50);
            // The tray pick is followed by a point pick; the point (10, 2.3, 9) is projected onto
            // the tray axis as (10, 2, 9), and a sketch plane is set on the active view.
            doc.Picks.Enqueue(new ScriptedPick { Point = new XYZ(10, 2.3, 9) });
            Assert.True(CGeometry.SetWorkPlaneAndPickObject(ui, out Element tray, out XYZ p));
            Assert.Equal((50, "(10, 2, 9)"), (tray.Id.IntegerValue, $"({p.X:0.##}, {p.Y:0.##}, {p.Z:0.##})"));
            Assert.NotNull(doc.ActiveView.SketchPlane);
            // A pick that is not a tray, and then an empty pick, each make the method return
            // false.
            Pick(doc, 41);
            Assert.False(CGeometry.SetWorkPlaneAndPickObject(ui, out _, out _));
            Assert.False(CGeometry.SetWorkPlaneAndPickObject(ui, out _, out _));
        }

        /// <summary>
        /// Compares doubles with an absolute tolerance of 1e-6; GetHashCode returns a constant so
        /// that values counted as equal always share a hash.
        /// </summary>
        class RoundEq : IEqualityComparer<double>
        {
            public bool Equals(double a, double b) => Math.Abs(a - b) < 1e-6;
            public int GetHashCode(double a) => 0;
        }
    }
}
