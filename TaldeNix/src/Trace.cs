/*
 * Links newly drawn wires to a pair of devices in a Revit model, replaces older wires on the same
 * segment and adds reserve-cable family instances at both ends. It also hides or halftones
 * elements in the active view and later undoes that, and it turns a chain of cable trays into an
 * ordered list of route segments. UseOldOrNewIfTraceExists decides which wires survive, then hands
 * the kept ones to SetBegEnd4Provoda, which tags them and inserts the reserve elements. The hide
 * methods return the id lists they changed, and these lists are what UnHideHalfTone or HideUnhide
 * with hide set to false take to restore the view. Each model change runs in its own transaction.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Electrical;
using TaldeNix.Forms;
using Line = Autodesk.Revit.DB.Line;

namespace TaldeNix
{
    /// <summary>
    /// Stateless set of static helpers; apart from the shared rbRazvodkaEtag.udlins list written at
    /// the end of the non-dialog branch, callers pass everything in.
    /// </summary>
    public class Trace
    {
        /// <summary>
        /// Проверяем есть ли трассы на отрезке.
        /// </summary>
        public static bool UseOldOrNewIfTraceExists(Document doc, int nBegId, int nEndId, List<ElementId> newProvoda, bool dlgForReplace = false)
        {
            // Both lookups run before any transaction, so they describe the model as it was on
            // entry, before old or new elements are deleted below.
            var provods = ModelProvod.GetProvsWithBegEndIds(doc, nBegId, nEndId, null, true);
            var udlins = ModelProvod.GetUdlinsWithBegEndIds(doc, nBegId, nEndId, null);
            if (dlgForReplace == true)
            {
                // The user is asked only when old wires exist; with none, the code goes straight
                // to inserting reserve elements for the new wires.
                if (provods.Count > 0)
                {
                    var formTraceExists = new TraceExists(nBegId, nEndId);
                    if (formTraceExists.ShowDialog() == System.Windows.Forms.DialogResult.Yes)
                    {
                        // The new wires are excluded from deletion, so only the pre-existing wires
                        // between the two devices are removed, and with them the old reserve
                        // elements, because new ones are inserted below.
                        using (var t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                        {
                            t.Start();
                            provods.ForEach(x =>
                            {
                                if (x.IsValidObject && !newProvoda.Contains(x.Id))
                                    doc.Delete(x.Id);
                            });
                            udlins.ForEach(x =>
                            {
                                if (x.IsValidObject)
                                    doc.Delete(x.Id);
                            });
                            t.Commit();
                        }
                    }
                    else
                    {
                        // Any result other than Yes, including closing the dialog, keeps the old
                        // trace and deletes the new wires instead; null ids in the list are
                        // skipped.
                        using (var t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                        {
                            t.Start();
                            newProvoda.ForEach(x =>
                            {
                                if (x != null && doc.GetElement(x).IsValidObject)
                                    doc.Delete(x);
                            });
                            t.Commit();
                        }
                        // False tells the caller the new wires were discarded and no reserve
                        // elements were inserted.
                        return false;
                    }
                }
                // Reserve elements are created here, also when no old wires exist, but unlike the
                // non-dialog branch they are not added to rbRazvodkaEtag.udlins.
                SetBegEnd4Provoda(doc, nBegId, nEndId, newProvoda);
            }
            else
            {
                // Without the dialog, old wires and reserve elements on this segment are always
                // replaced when any old wire is found.
                if (provods.Count > 0)
                {
                    using (var t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                    {
                        t.Start();
                        provods.ForEach(x =>
                        {
                            if (x.IsValidObject && !newProvoda.Contains(x.Id))
                                doc.Delete(x.Id);
                        });
                        udlins.ForEach(x =>
                        {
                            if (x.IsValidObject)
                                doc.Delete(x.Id);
                        });
                        t.Commit();
                    }
                }
                // If newProvoda is null or empty, the tuple holds two nulls, and both are still
                // added to the shared list.
                var fi4udlin = SetBegEnd4Provoda(doc, nBegId, nEndId, newProvoda);
                rbRazvodkaEtag.udlins.Add(fi4udlin.Item1);
                rbRazvodkaEtag.udlins.Add(fi4udlin.Item2);
            }
            // True means the new wires were kept and tagged with the two device ids.
            return true;
        }

        /// <summary>
        /// Writes the two device ids into every valid wire, adds up their lengths and places one
        /// reserve-cable instance at the begin device and one at the end device, both sized from
        /// that total. For example, wires of length 2, 3 and 5 give dlina = 10 for each instance. A
        /// null or empty list returns (null, null) without opening a transaction.
        /// </summary>
        public static (FamilyInstance, FamilyInstance) SetBegEnd4Provoda(Document doc, int begg, int endd, List<ElementId> Provoda)
        {
            if (Provoda == null || Provoda.Count == 0) return (null, null);
            FamilyInstance fi4UdlinBeg = null;
            FamilyInstance fi4UdlinEnd = null;
            using (var t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
            {
                t.Start();
                Helper.DisWarn(t);
                double dlina = 0;
                // IdBegin IdEnd
                foreach (var id in Provoda)
                {
                    // Ids of deleted or invalid elements are skipped, so they add nothing to the
                    // total length.
                    var prov = doc.GetElement(id);
                    if (prov != null && prov.IsValidObject)
                    {
                        Helper.CSetGetParams.GetParam(prov, "IdBegin", out Parameter pp);
                        pp.Set(begg);
                        Helper.CSetGetParams.GetParam(prov, "IdEnd", out pp);
                        pp.Set(endd);
                        Helper.CSetGetParams.GetParamValue(prov, FSKParams.FamilyParams.famRazmerDlina, out double ld, true);
                        dlina += ld;
                    }
                }
                // The reserve-cable family type is looked up by family name only; the two empty
                // arguments leave the rest unspecified.
                var famSym = Helper.GetFamilySymbol(doc, "GS_Запас кабельной продукции", "", "");
                // The element ids are rebuilt from the integer ids, so begg and endd must be ids
                // of family instances for these casts to give non-null hosts.
                fi4UdlinBeg = ModelProvod.CProvUdlin.InsProvUdlinOnElem(doc, begg, endd, doc.GetElement(new ElementId(begg)) as FamilyInstance, famSym, dlina);
                fi4UdlinEnd = ModelProvod.CProvUdlin.InsProvUdlinOnElem(doc, begg, endd, doc.GetElement(new ElementId(endd)) as FamilyInstance, famSym, dlina);
                t.Commit();
            }
            return (fi4UdlinBeg, fi4UdlinEnd);
        }

        /// <summary>
        /// Скрыть провода либо раскрыть ранее скрытые
        /// </summary>
        public static (List<ElementId> idsToHide2, List<ElementId> idsToHalfTone2) HideUnhide(Document doc, List<ElementId> idsToUnHide, List<ElementId> idsToUnHalfTone, List<ElementId> notHideElems, bool hide, int reg = 0)
        {
            // Hide mode hides every hideable non-type element except those in notHideElems, views,
            // cable trays and conduits, so the tray network stays visible, and then halftones what
            // remains.
            if (hide)
            {
                var fec = new FilteredElementCollector(doc);
                var idsToHide2 = fec.WhereElementIsNotElementType().ToElements()
                    .Where(x => x.CanBeHidden(doc.ActiveView) && !notHideElems.Contains(x.Id) && !(x is View) && !(x is CableTray) && !(x is Conduit)).Select(x => x.Id).ToList();
                using (var t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    doc.ActiveView.HideElements(idsToHide2);
                    t.Commit();
                }
                List<ElementId> idsToHalfTone2 = null;
                var fec2 = new FilteredElementCollector(doc);
                // With reg 0, the elements in notHideElems stay at full tone; with reg 1 they are
                // halftoned too, and only the hidden ids are excluded.
                if (reg == 0)
                    idsToHalfTone2 = fec2.WhereElementIsNotElementType().ToElements()
                    .Where(x => !idsToHide2.Contains(x.Id) && !notHideElems.Contains(x.Id)).Select(x => x.Id).ToList();
                else if (reg == 1)
                    idsToHalfTone2 = fec2.WhereElementIsNotElementType().ToElements()
                    .Where(x => !idsToHide2.Contains(x.Id)).Select(x => x.Id).ToList();
                // One override object with only halftone switched on is reused for every element
                // in the list.
                var ogs = new OverrideGraphicSettings();
                ogs.SetHalftone(true);
                using (Transaction tg = new Transaction(doc))
                {
                    tg.Start("Halftone");
                    foreach (var id in idsToHalfTone2)
                        doc.ActiveView.SetElementOverrides(id, ogs);
                    tg.Commit();
                }
                // The two lists are what a later call with hide set to false, or UnHideHalfTone,
                // needs to undo exactly these changes.
                return (idsToHide2, idsToHalfTone2);
            }
            else
            {
                // Restore mode skips null or empty lists, so either step can be left out, and it
                // always returns two nulls.
                if (idsToUnHide != null && idsToUnHide.Count > 0)
                {
                    using (var t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                    {
                        t.Start();
                        doc.ActiveView.UnhideElements(idsToUnHide);
                        t.Commit();
                    }
                }
                if (idsToUnHalfTone != null && idsToUnHalfTone.Count > 0)
                {
                    var ogs = new OverrideGraphicSettings();
                    ogs.SetHalftone(false);
                    using (Transaction tg = new Transaction(doc))
                    {
                        tg.Start("Halftone");
                        foreach (var id in idsToUnHalfTone)
                            doc.ActiveView.SetElementOverrides(id, ogs);
                        tg.Commit();
                    }
                }
                return (null, null);
            }
        }

        /// <summary>
        /// Скрыть скрыть другие элементы и элементы из idsToHalfTone сделать полупрозрачными.
        /// вернуть список скрытый элементов
        /// </summary>
        public static (List<ElementId> idsToHide2, List<ElementId> idsToHalfTone2) HideHalfTone(Document doc, Func<Element, bool> funcHide, Func<Element, bool> funcHalfTone)
        {
            // Unlike HideUnhide, the caller's predicates choose both sets; only elements that
            // CanBeHidden reports as hideable in the active view are hidden.
            var fec = new FilteredElementCollector(doc);
            var idsToHide2 = fec.WhereElementIsNotElementType().ToElements()
                .Where(x => x.CanBeHidden(doc.ActiveView) && funcHide.Invoke(x)).Select(x => x.Id).ToList();
            // The count check avoids opening a transaction when nothing matches.
            if (idsToHide2.Count > 0)
            {
                using (var t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    doc.ActiveView.HideElements(idsToHide2);
                    t.Commit();
                }
            }
            List<ElementId> idsToHalfTone2 = null;
            var fec2 = new FilteredElementCollector(doc);
            // The halftone set is built independently of the hidden set, so an element both
            // predicates accept ends up hidden and halftoned, and both lists hold its id.
            idsToHalfTone2 = fec2.WhereElementIsNotElementType().ToElements().Where(x => funcHalfTone.Invoke(x)).Select(x => x.Id).ToList();
            var ogs = new OverrideGraphicSettings();
            ogs.SetHalftone(true);
            if (idsToHalfTone2.Count > 0)
            {
                using (Transaction tg = new Transaction(doc))
                {
                    tg.Start("Halftone");
                    foreach (var id in idsToHalfTone2)
                        doc.ActiveView.SetElementOverrides(id, ogs);
                    tg.Commit();
                }
            }
            return (idsToHide2, idsToHalfTone2);
        }

        /// <summary>
        /// idsToUnHide - спрятавние элементы, которые раскрываем
        /// idsToUnHalfTone - ранее сделанные полупрозрачными, обратно делаем обычными
        /// </summary>
        public static void UnHideHalfTone(Document doc, List<ElementId> idsToUnHide, List<ElementId> idsToUnHalfTone)
        {
            // Same restore steps as the hide = false branch of HideUnhide; null or empty lists are
            // skipped.
            if (idsToUnHide != null && idsToUnHide.Count > 0)
            {
                using (var t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    doc.ActiveView.UnhideElements(idsToUnHide);
                    t.Commit();
                }
            }
            if (idsToUnHalfTone != null && idsToUnHalfTone.Count > 0)
            {
                var ogs = new OverrideGraphicSettings();
                ogs.SetHalftone(false);
                using (Transaction tg = new Transaction(doc))
                {
                    tg.Start("Halftone");
                    foreach (var id in idsToUnHalfTone)
                        doc.ActiveView.SetElementOverrides(id, ogs);
                    tg.Commit();
                }
            }
        }

        /// <summary>
        /// Построение трассы (маршрута) между переданными эл-ми
        /// </summary>
        public static List<(XYZ start, XYZ end, ElementId owner)> Trays2ProvPoints(List<FSKCableTray> trays, MyELSE me1, MyELSE me2)
        {
            // Each tuple is a segment; owner is the tray id for segments that run along a tray and
            // null for connecting legs. Trays must be ordered from me1 to me2, and an empty list
            // gives an empty result.
            var result = new List<(XYZ start, XYZ end, ElementId owner)>();
            XYZ p2 = null;
            XYZ pr2 = null;
            XYZ projection = null;
            XYZ projection45 = null;
            for (int i = 0; i < trays.Count; i++)
            {
                if (i == 0)
                {
                    var p1 = CGeometry.GetOrigin(me1.ModelFamInst);
                    p2 = Helper.NearPoint(p1, trays[0].cabP1, trays[0].cabP2).Item2;
                    // pr2 is the device origin projected onto the first tray's line, the point
                    // where the route joins the tray.
                    Helper.GetProjection(trays[0].cabLine, p1, out pr2, true, false);
                    if (!Helper.Eqq(p1, pr2, 0.001))
                    {
                        if (Helper.Eqq(p1.Z, pr2.Z, 0.0001))
                        {
                            // The leg toward the tray is split so that the longer horizontal
                            // difference comes first: from p1 = (0,0,0) to pr2 = (1,5,0), |dx| = 1
                            // < |dy| = 5 gives pr = (0,5,0), a leg of 5 along Y and then 1 along
                            // X.
                            var pr = Math.Abs(p1.X - pr2.X) < Math.Abs(p1.Y - pr2.Y) ? new XYZ(p1.X, pr2.Y, p1.Z) : new XYZ(pr2.X, p1.Y, p1.Z);
                            result.Add((p1, pr, null));
                            if (!Helper.Eqq(pr, pr2, 0.001))
                                result.Add((pr, pr2, null));
                        }
                        else
                        {
                            // At a different height the first leg rises or drops vertically to
                            // tray level, then runs horizontally to the projection.
                            var pr = new XYZ(p1.X, p1.Y, pr2.Z);
                            result.Add((p1, pr, null));
                            if (!Helper.Eqq(pr, pr2, 0.001))
                                result.Add((pr, pr2, null));
                        }
                    }
                }
                else
                {
                    // p2 is projected onto the next tray, and that point is projected back onto
                    // the previous tray, giving the hand-off points on each.
                    Helper.GetProjection(trays[i].cabLine, p2, out projection45, true, false);
                    Helper.GetProjection(trays[i - 1].cabLine, projection45, out projection, true, false);
                    // The run along the previous tray ends at its hand-off point; if the two
                    // hand-off points differ, a null-owner connector joins the trays.
                    result.Add((pr2, projection, trays[i - 1].cabtId));
                    if (!Helper.Eqq(projection, projection45, 0.001))
                        result.Add((projection, projection45, null));
                    // The entry point on tray i and its reference point p2 are moved forward for
                    // the next iteration.
                    pr2 = projection45;
                    p2 = Helper.NearPoint(pr2, trays[i].cabP1, trays[i].cabP2).Item2;
                }
                // With a single tray this block runs in the same pass as the first, so the route
                // enters and leaves the same tray.
                if (i == trays.Count - 1)
                {
                    var p1 = CGeometry.GetOrigin(me2.ModelFamInst);
                    Helper.GetProjection(trays[i].cabLine, p1, out XYZ projection3, true, false);
                    result.Add((pr2, projection3, trays[i].cabtId));
                    if (!Helper.Eqq(p1, projection3, 0.001))
                    {
                        // By default the exit runs horizontally at tray height to above or below
                        // the device, then vertically to it; when that point already matches p1,
                        // the check at the end adds no second segment.
                        var pr = new XYZ(p1.X, p1.Y, projection3.Z);
                        if (Helper.Eqq(p1.Z, projection3.Z, 0.0001))
                        {
                            if (!Helper.Eqq(p1.X, projection3.X, 0.0001) && !Helper.Eqq(p1.Y, projection3.Y, 0.0001))
                                pr = new XYZ(p1.X, projection3.Y, p1.Z);
                        }
                        result.Add((projection3, pr, null));
                        if (!Helper.Eqq(pr, p1, 0.001))
                            result.Add((pr, p1, null));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Holder with no behavior; allProvoda starts as an empty list while every other field
        /// starts null, so code reading it must check those fields first.
        /// </summary>
        public class provodTmp
        {
            public Element chainElem = null;
            public XYZ elemBegPoint = null;
            public List<XYZ> elemEndPoints = null;
            public List<ElementId> allProvoda = new List<ElementId>();
            public ElementId provTmpId = null;
            public ElementId trayId = null;
        }
    }
}
