using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitHost;
using TaldeNix.Forms;
using Xunit;

namespace TaldeNix.Tests
{
    /// <summary>
    /// oborud.json: level "Этаж 1" with its plan, a 3D view, the space "Офис" (0..20 x 0..12 ft, "Кабинет" 300 lx), a lighting
    /// fixture type 2 x 1 ft and a face-based socket type; the linked oborud_link.json holds the rooms "Офис" and "Коридор"
    /// (20.5..30.5 x 0..12 ft), their walls (a door 25..28 ft in the bottom wall) and the ceiling at 9 ft.
    /// </summary>
    [Collection("host")]
    public class OborudTests
    {
        private readonly HostFixture fx;
        private readonly Document doc;
        public OborudTests(HostFixture fx)
        {
            this.fx = fx;
            File.Copy(Path.Combine(fx.Repo, "tests", "TaldeNix.Tests", "Models", "oborud_link.json"), Path.Combine(fx.ConfigHome, "oborud_link.json"), true);
            doc = fx.Open("oborud.json");
        }

        List<XYZ> Placed(string type) => doc.Changes.Added.Select(doc.GetElement).OfType<FamilyInstance>().Where(x => x.Name == type)
            .Select(x => ((LocationPoint)x.Location).Point).ToList();

        static void Near(double x, double y, double z, XYZ p) => Assert.True(p.IsAlmostEqualTo(new XYZ(x, y, z), 1e-3), p.ToString());

        [Fact]
        public void LightsInTheOfficeByTheLumenMethod()
        {
            var texts = new List<string>();
            Dialogs.Answer<Oborud>(f => Dialogs.Click(f, "buttonSvet"));
            Dialogs.Answer<LayoutSvet>(f => Dialogs.Click(f, "buttonOK"));
            using (Dialogs.Messages(texts, "No"))
                Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbOborud", out _));

            // The linked corridor has no space: the user declined creating it.
            Assert.Equal(new[] { "Создать автоматически на текущем плане все возможные пространства?" }, texts);
            // 300 lx on 6.096 x 3.6576 m with 2000 lm at U = 0.5 gives 7 fixtures, laid out as 4 x 2 at 2700 mm.
            var lights = Placed("Светильник 2х1").OrderByDescending(p => p.Y).ThenBy(p => p.X).ToList();
            Assert.Equal(8, lights.Count);
            double z = 2700 / GSmartConsts.ft2mm;
            for (int i = 0; i < 8; i++) Near(2.5 + 5 * (i % 4), i < 4 ? 9 : 3, z, lights[i]);
        }

        [Fact]
        public void SocketsAlongTheNewCorridorSpaceSkipTheDoor()
        {
            var texts = new List<string>();
            Dialogs.Answer<Oborud>(f => { f.chListName.SetItemChecked(f.chListName.Items.IndexOf("Офис"), false); Dialogs.Click(f, "buttonRoz"); });
            Dialogs.Answer<LayoutRoz>(f => { f.dataGridMain.Rows[0].Cells["interval"].Value = "4000"; Dialogs.Click(f, "buttonOK"); });
            using (Dialogs.Messages(texts, "Yes"))
                Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbOborud", out _));

            var space = doc.Changes.Added.Select(doc.GetElement).OfType<Autodesk.Revit.DB.Mechanical.Space>().Single();
            Assert.Equal("Коридор", space.LookupParameter("Имя").AsString());
            Assert.Equal(4000 / GSmartConsts.ft2mm, space.LookupParameter("TaldeNix.Интервал").AsDouble(), 6);
            // Every 4000 mm clockwise from the top-left corner: right wall, bottom wall (moved out of the door and its
            // 100 mm clearance), left wall; 200 mm above the level, hosted on the linked walls' faces.
            var sockets = Placed("Розетка 2P+PE");
            Assert.Equal(3, sockets.Count);
            double step = 4000 / GSmartConsts.ft2mm, z = 200 / GSmartConsts.ft2mm, doorEdge = 25 - 100 / GSmartConsts.ft2mm;
            Near(30.5, 12 - (step - 10), z, sockets[0]);
            Near(doorEdge, 0, z, sockets[1]);
            Near(20.5, (22 + 30.5 - doorEdge) + step - 32, z, sockets[2]);
            Assert.All(doc.Changes.Added.Select(doc.GetElement).OfType<FamilyInstance>(), x => Assert.Equal(21, x.Host.Id.IntegerValue));
        }

        /// <summary>oborud_host.json: the office of oborud.json with its own walls (31..34), a room-bounding column in the
        /// bottom wall and the ceiling at 9 ft, all in the host model.</summary>
        [Fact]
        public void LightsUnderTheHostModelsOwnCeiling()
        {
            Document host = fx.Open("oborud_host.json");
            Dialogs.Answer<Oborud>(f => Dialogs.Click(f, "buttonSvet"));
            Dialogs.Answer<LayoutSvet>(f => Dialogs.Click(f, "buttonOK"));
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbOborud", out _));
            Assert.Equal(8, host.Changes.Added.Select(host.GetElement).OfType<FamilyInstance>().Count(x => x.Name == "Светильник 2х1"));
        }

        [Fact]
        public void SocketsOnTheHostModelsOwnWallsAtTheDefaultIntervalWhenItIsCleared()
        {
            Document host = fx.Open("oborud_host.json");
            Dialogs.Answer<Oborud>(f => Dialogs.Click(f, "buttonRoz"));
            Dialogs.Answer<LayoutRoz>(f => { f.dataGridMain.Rows[0].Cells["interval"].Value = ""; Dialogs.Click(f, "buttonOK"); });
            Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbOborud", out _));

            // Every 3000 mm clockwise from the top-left corner of the 20 x 12 ft office, on the faces of its own walls.
            var sockets = host.Changes.Added.Select(host.GetElement).OfType<FamilyInstance>().ToList();
            double step = 3000 / GSmartConsts.ft2mm, z = 200 / GSmartConsts.ft2mm;
            Assert.Equal(6, sockets.Count);
            Near(step, 12, z, ((LocationPoint)sockets[0].Location).Point);
            Near(20 - (4 * step - 32), 0, z, ((LocationPoint)sockets[3].Location).Point);
            Assert.Equal(new[] { 33, 33, 32, 31, 31, 34 }, sockets.Select(x => x.Host.Id.IntegerValue));
        }

        /// <summary>
        /// oborud_turned.json links oborud_link.json turned by 90° about (100, 0, 10) on its level at 10 ft: the linked
        /// corridor (20.5..30.5 x 0..12) lies at 88..100 x 20.5..30.5 and has a space there, its door (25..28 in the linked
        /// bottom wall) is at 25..28 in the right wall; the linked office has no space.
        /// </summary>
        [Fact]
        public void SocketsAndSpacesOfALinkPlacedWithAnOffsetAndATurn()
        {
            Document turned = fx.Open("oborud_turned.json");
            var texts = new List<string>();
            Dialogs.Answer<Oborud>(f => Dialogs.Click(f, "buttonRoz"));
            Dialogs.Answer<LayoutRoz>(f => { f.dataGridMain.Rows[0].Cells["interval"].Value = "5000"; Dialogs.Click(f, "buttonOK"); });
            using (Dialogs.Messages(texts, "Yes"))
                Assert.Equal(Result.Succeeded, Host.Run("TaldeNix.rbOborud", out _));

            // Only the linked office lacks a space; it is made at the office's point taken into the host: (10, 6) -> (94, 10).
            Assert.Equal(new[] { "Создать автоматически на текущем плане все возможные пространства?" }, texts);
            var space = turned.Changes.Added.Select(turned.GetElement).OfType<Autodesk.Revit.DB.Mechanical.Space>().Single();
            Near(94, 10, 10, ((LocationPoint)space.Location).Point);
            // Every 5000 mm clockwise from (88, 30.5): the first falls in the door and moves to its far edge (100 mm clear),
            // the next is on the left wall.
            var sockets = turned.Changes.Added.Select(turned.GetElement).OfType<FamilyInstance>().ToList();
            double step = 5000 / GSmartConsts.ft2mm, z = 10 + 200 / GSmartConsts.ft2mm, doorEdge = 25 - 100 / GSmartConsts.ft2mm;
            Assert.Equal(2, sockets.Count);
            Near(100, doorEdge, z, ((LocationPoint)sockets[0].Location).Point);
            Near(88, 20.5 + (30.5 - doorEdge + 12) + step - 34, z, ((LocationPoint)sockets[1].Location).Point);
        }

        [Theory]
        [InlineData(300, 6000, 4000, 1.0, 2000, 8)]    // 300 * 24 m2 / (0.5 * 2000) = 7.2
        [InlineData(200, 5000, 2000, 1.0, 4000, 1)]    // 200 * 10 / 2000 = 1
        public void LumenMethodCount(double lux, double a_mm, double b_mm, double kz, double lumen, int count)
        {
            var rc = typeof(rbOborud).GetMethod("GetCountSvetilnikov", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            Assert.Equal(count, rc.Invoke(null, new object[] { 1, a_mm, b_mm, 3000.0, 0.2, 0.5, 0.7, 2700.0, 800.0, kz, lux, lumen }));
        }
    }
}
