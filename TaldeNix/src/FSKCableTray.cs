using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System;
using System.Collections.Generic;
using System.Linq;


namespace TaldeNix
{
    public class FSKCableTray
    {

        public ElementId cabtId;
        public XYZ cabP1;
        public XYZ cabP2;
        public static List<FSKCableTray> allMyCabTrays = null;
        public Line cabLine;

         

        public Element cabt = null;

        /// <summary>
        ///  путь от этой фальшиступеньки до главного щита или до ЩР:
        /// </summary>
        public Trace mytrace = null;

        /// <summary>
        ///  стояк с которго выходит КЛ
        /// </summary>
        public MyELSE startPanel = null;

        /// <summary>
        ///  щиты обдуваемые этой ступенькой
        /// </summary>
        public List<MyELSE> finishPanels = new List<MyELSE>();

        /// <summary>
        ///  щиты с которыми стыкуются лоточки напрямую
        /// </summary>
        public List<MyELSE> endPanels = new List<MyELSE>();


        /// <summary>
        /// узловой щит - место разветвления в плане вводов
        /// </summary>
        public MyELSE pathPanel = null;

        public List<FSKCableTray> nexts = new List<FSKCableTray>();
        public FSKCableTray prev = null;

        public XYZ begPointFromPrevCableTrace = null;
        public XYZ pointForNextCableTrace = null;

        public FSKCableTray nextMCT = null;

        public List<(XYZ p, string flag, Element elem, XYZ dir, ElectricalSystem els)> all_points;
        public List<ModelProvod> wires = new List<ModelProvod>();

        public FSKCableTray()
        {

        }

        public FSKCableTray(CableTray ct)
        {
            var dt_start = DateTime.Now;
            this.cabt = ct;
            this.cabtId = ct.Id;
            var lc = ct.Location as LocationCurve;
            this.cabLine = lc.Curve as Line;
            this.cabP1 = cabLine.GetEndPoint(0);
            this.cabP2 = cabLine.GetEndPoint(1);
            this.all_points = new List<(XYZ p, string flag, Element elem, XYZ dir, ElectricalSystem els)>();

            App.TimeTest.time_mycabletray += (DateTime.Now - dt_start).TotalSeconds;
        }

        public FSKCableTray(Conduit ct)
        {
            var dt_start = DateTime.Now;
            this.cabt = ct;
            this.cabtId = ct.Id;
            var lc = ct.Location as LocationCurve;
            this.cabLine = lc.Curve as Line;
            this.cabP1 = cabLine.GetEndPoint(0);
            this.cabP2 = cabLine.GetEndPoint(1);
            this.all_points = new List<(XYZ p, string flag, Element elem, XYZ dir, ElectricalSystem els)>();
            App.TimeTest.time_mycabletray += (DateTime.Now - dt_start).TotalSeconds;
        }
        public FSKCableTray(Element ct)
        {
            this.cabt = ct;
            this.cabtId = ct.Id;
            var lc = ct.Location as LocationCurve;
            this.cabLine = lc.Curve as Line;
            this.cabP1 = cabLine.GetEndPoint(0);
            this.cabP2 = cabLine.GetEndPoint(1);
            this.all_points = new List<(XYZ p, string flag, Element elem, XYZ dir, ElectricalSystem els)>();
        }


        // находит соседние лоточки
        public bool GetBackFromFloorPanel(Document doc, out List<FSKCableTray> res, List<ElementId> idsExclude, MyELSE MainPanel)
        {
            res = new List<FSKCableTray>();
            List<XYZ> myp2 = new List<XYZ>();// из на котоорые пришли не брать
            var bb = cabt.get_BoundingBox(doc.ActiveView) ?? cabt.get_BoundingBox(null);
            var ee = RevitModel.big_dist;
            // The search box is the element's bounding box in the active view (its model box where
            // the tray is not visible there) grown by big_dist on every axis, so elements touching
            // or just short of this tray are included.
            XYZ xx = new XYZ(ee, ee, ee);
            Outline oo = new Outline(bb.Min - xx, bb.Max + xx);
            BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(oo);

            // найти ВРУБ - прекратить поиск
            FilteredElementCollector found_elems = new FilteredElementCollector(doc);
            var enPan = found_elems.OfClass(typeof(FamilyInstance)).Excluding(idsExclude).WherePasses(filter);
            // Reaching the main panel ends the walk: returning true tells the caller to stop, and
            // res stays empty.
            var xp = enPan.Cast<FamilyInstance>().FirstOrDefault(x => x.Id == MainPanel.ModelFamInst.Id);
            if (xp != null)
            {
                return true;
            }

            // соседние кабелеукладки
            var cons = Helper.FindConElems(cabt).Where(x => x.owner_other_elem!=null && !idsExclude.Contains(x.owner_other_elem.Id)).ToList();
            List<ElementId> idsExclude2 = new List<ElementId> { cabtId};
            foreach (var cc in cons)
            {
                idsExclude2.Add(cc.owner_other_elem.Id);
                FSKCableTray mct = null;
                if (cc.owner_other_elem is CableTray ct)
                {
                    mct = new FSKCableTray(ct);
                    myp2.Add(cc.con_my.Origin);
                }
                else
                {
                    // A connector owned by a non-tray element such as a fitting is followed one
                    // step further to the trays beyond it. The fitting itself is already in
                    // idsExclude2, so the walk does not come back through it.
                    var cons22 = Helper.FindConElems(cc.owner_other_elem).Where(x => x.owner_other_elem != null && !idsExclude2.Contains(x.owner_other_elem.Id)).ToList();
                    foreach (var cc2 in cons22)
                    {
                        if (cc2.owner_other_elem is CableTray ct2)
                        {
                            // Each tray beyond the fitting is linked at once, so every branch of a
                            // tee or cross is kept.
                            var mct2 = new FSKCableTray(ct2) { prev = this };
                            nexts.Add(mct2);
                            res.Add(mct2);
                            idsExclude2.Add(ct2.Id);
                            // The stored point is the connector on this tray, not on the far tray,
                            // so the proximity test below is measured against this tray's own
                            // joints.
                            myp2.Add(cc.con_my.Origin);
                        }
                    }
                }

                // A tray joined directly is linked here; trays beyond a fitting were linked above.
                if (mct != null)
                {
                    mct.prev = this;
                    nexts.Add(mct);
                    res.Add(mct);
                }
            }

            // The exclusion list is rebuilt from this tray and its whole prev chain, so the
            // proximity search never returns a tray already on the path back. Trays found by
            // connectors above are not excluded here.
            idsExclude2 = new List<ElementId> { cabtId };
            for (FSKCableTray fs = this; fs.prev != null; fs = fs.prev)
            {
                idsExclude2.Add(fs.prev.cabtId);
            }

            XYZ pp = (cabP1 + cabP2) / 2;

            // все кабелеукладки в БД
            FilteredElementCollector alCable = new FilteredElementCollector(doc);
            var allCables = alCable.OfClass(typeof(CableTray)).Excluding(idsExclude2).WherePasses(filter)
                    .Cast<CableTray>().Where(x =>               // где непараллельная (по углу большему 0,001) или где дальняя от вершины (по расстоянию большему, чем 1/2 от суммы сторон)
                    {
                        XYZ n1, n2;
                        CGeometry.CableTrayLine(x, out n1, out n2);
                        // A zero cross product means the two trays are parallel. Parallel trays
                        // are kept only when their midpoints are farther apart than half the sum
                        // of their lengths. For lengths 10 and 6, the midpoints must be more than
                        // 8 apart, which drops overlapping or end-on neighbours.
                        var cross = (cabP2 - cabP1).CrossProduct(n2 - n1);
                        return !Helper.Eqq(cross, XYZ.Zero, 0.001)
                            || pp.DistanceTo((n1 + n2) / 2) > (cabP1.DistanceTo(cabP2) + n1.DistanceTo(n2)) / 2;
                    }
                    )
                    .Select(x => new FSKCableTray(x)).ToList();
            foreach (var mt in allCables)
            {
                var flag = true;
                foreach (var pp2 in myp2)
                {
                    // A nearby tray with either end within 2 × big_dist of a joint already
                    // followed is treated as the connected tray itself and skipped.
                    if (pp2.DistanceTo(mt.cabP1) < RevitModel.big_dist * 2) flag = false;
                    else if (pp2.DistanceTo(mt.cabP2) < RevitModel.big_dist * 2) flag = false;
                    if (!flag) break;
                }
                if(flag) //если нет стыка с ближайшим к вершине
                {
                    res.Add(mt);
                    // Adding to the caller's idsExclude stops later steps of the walk from finding
                    // this tray again.
                    idsExclude.Add(mt.cabtId);
                }
            }

            // False means the main panel was not reached here, and the walk goes on from the trays
            // in res.
            return false;

        }
    }
}
