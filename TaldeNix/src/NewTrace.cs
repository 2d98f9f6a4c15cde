/*
 * Routes wire family instances along cable trays and conduits in a Revit model, either
 * automatically or from the user's picks. In the automatic route, BuildTraceAutoNew calls
 * BuildTraceAuto. That method finds the trays next to each end element with FilterLotkOnPanel,
 * then grows paths from both ends breadth-first through FilterNexts, IsWay2NextGood and GetDist2Pt
 * until one side reaches a tray the other side holds (FilterWayToPanel); the tray chain is then
 * turned into points and wires. The manual modes prompt for one tray or device at a time, and
 * CompareBegEnd with GetTurnPoints (or the Razvodka pair) turns each pick into temporary wire runs
 * with square turns that are redrawn when the next pick arrives. The static allProvoda list is
 * shared by DrawWiresManualFromElement and DrawWiresManualRazvodka, and each model change runs in
 * its own short transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TaldeNix;
using TaldeNix.Forms;
using TaldeNix.Forms.SmallForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static TaldeNix.RevitModel;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Electrical = Autodesk.Revit.DB.Electrical;

namespace TaldeNix
{
    /// <summary>
    /// Holds only static members; the one piece of state is allProvoda.
    /// </summary>
    class NewTrace
    {
        /// <summary>
        /// Wires gathered over all passes of DrawWiresManualFromElement, which clears it at its
        /// start; DrawWiresManualRazvodka reads its count to decide whether the delete button is
        /// enabled.
        /// </summary>
        public static List<ModelProvod> allProvoda = new List<ModelProvod>();

        /// <summary>
        /// Joins a path grown from one side to a path from the other side. It looks for the id of
        /// the newly added last element in every path of work, copies the current path, and appends
        /// the matching node's prev chain, which leads back to the other side's start tray. The
        /// matching node is not added again because its id is already last in the list. Example:
        /// current A,B,C and the other side holds node C whose prev is D, whose prev is E: the
        /// result is A,B,C,D,E. Returns null when no path matches; with several matches the last
        /// one in work wins.
        /// </summary>
        internal static List<FSKCableTray> FilterWayToPanel(List<FSKCableTray> cur_path_plus_next, List<List<FSKCableTray>> work)
        {
            List<FSKCableTray> lastPath = null;
            var lastTray = cur_path_plus_next.Last();
            foreach (var path in work)
            {
                // The match is made by cabtId, not by reference, because each side creates its own
                // FSKCableTray objects for the same model element.
                var found = path.Find(x => x.cabtId == lastTray.cabtId);
                if (found == null) continue;
                lastPath = new List<FSKCableTray>(cur_path_plus_next);
                // The prev links are set in BuildTraceAuto as each node is appended, so the walk
                // stops at a node that was never given a predecessor.
                for (var prev = found.prev; prev != null; prev = prev.prev)
                    lastPath.Add(prev);
            }
            return lastPath;
        }

        /// <summary>
        /// Returns up to nOutQty trays or conduits whose bounding boxes fall within dist
        /// millimetres of the last element of curPath, excluding the path itself and anything
        /// already reached by any path in allWays, so the search never steps back.
        /// </summary>
        internal static List<FSKCableTray> FilterNexts(Document doc2, List<FSKCableTray> curPath, List<List<FSKCableTray>> allWays, int nOutQty, double dist)
        {
            var resic = new List<FSKCableTray>();
            // Ids of the whole path are kept so the collector can exclude every element already on
            // this branch.
            var cab_tray_ids = curPath.Select(x => x.cabtId).ToList();
            Element e = curPath.Last().cabt;
            // Only cable trays and conduits can become next steps; other categories are never
            // returned.
            var cab_tray_Filter = new ElementClassFilter(typeof(Electrical.CableTray));
            var cond_Filter = new ElementClassFilter(typeof(Electrical.Conduit));
            var tray_or_cond = new LogicalOrFilter(cab_tray_Filter, cond_Filter);

            var nexts = new List<Element>();

            //Находим все лотки и трубы рядом                
            double dist_mm = dist;
            // Any failure while collecting neighbours leaves the list empty and the branch ends with
            // no next steps; an element not visible in the active view is boxed by its model box.
            try
            {
                // This is the same element as e; its box is taken from the active view, or from
                // the model when the element is not shown there.
                Element element = doc2.GetElement(cab_tray_ids.Last());
                BoundingBoxXYZ eleBox = element.get_BoundingBox(doc2.ActiveView) ?? element.get_BoundingBox(null);
                // dist is in millimetres and is converted with GSmartConsts.ft2mm into the
                // internal units of the bounding box.
                double dist_feet = dist_mm / GSmartConsts.ft2mm;
                XYZ expan = new XYZ(dist_feet, dist_feet, dist_feet);
                // The box grows by the same amount on every axis, so the test is axis-aligned: a
                // neighbour up to the distance away along each axis at once still intersects.
                Outline p = new Outline(eleBox.Min - expan, eleBox.Max + expan);
                BoundingBoxIntersectsFilter room_filter = new BoundingBoxIntersectsFilter(p);

                LogicalAndFilter all_Filter = new LogicalAndFilter(tray_or_cond, room_filter);
                FilteredElementCollector collector = new FilteredElementCollector(doc2);

                // Elements of the current path are excluded here, so a branch never offers its own
                // trays as a next step.
                nexts = collector.Excluding(cab_tray_ids).WherePasses(all_Filter).Cast<Element>().ToList();
            }
            catch (Exception) { }

            // No neighbour, or an exception in the collection step, ends this branch with an empty
            // list.
            if (nexts.Count == 0) return resic;

            //То, что получится дальше, отсеиваем
            var eeLocCurve = e.Location as LocationCurve;
            var eeLine = eeLocCurve.Curve as Line;
            var eeDir = eeLine.Direction;
            var p1 = eeLine.GetEndPoint(0);
            var p2 = eeLine.GetEndPoint(1);
            // IsWay2NextGood removes parallel neighbours that overlap the current element along
            // its axis, leaving those beyond either end and all non-parallel ones.
            nexts = nexts.Where(x => IsWay2NextGood(x, eeDir, p1, p2)).ToList();
            if (nexts.Count == 0) return resic;
            var eventualy_trays = new List<FSKCableTray>();
            // A single survivor is taken without ranking and without the nOutQty limit.
            if (nexts.Count == 1) // Если один, то сразу даем
            {
                eventualy_trays = nexts.Select(x => new FSKCableTray(x)).ToList();
            }
            else
            {
                List<(Element eleme, double dist_0)> eleme_dist = new List<(Element eleme, double dist_0)>();
                // From a conduit, trays and conduits are ranked together by GetDist2Pt, the
                // closest first.
                if (e is Electrical.Conduit)
                {
                    //Сначала ищем по расстоянию координаты точек до оси трубы, затем сортируем по ним
                    eleme_dist = nexts.Select(x => (x, GetDist2Pt(eeLine, p1, p2, x))).ToList();
                    eleme_dist.Sort((x, y) => x.Item2.CompareTo(y.Item2));
                }
                else if (e is Electrical.CableTray)
                {
                    //То же, но отдельно для лотков и труб
                    List<Element> nextTs = nexts.FindAll(x => x is Electrical.CableTray);
                    var nextT_dist = nextTs.Select(x => (x, GetDist2Pt(eeLine, p1, p2, x))).ToList();
                    nextT_dist.Sort((x, y) => x.Item2.CompareTo(y.Item2));
                    List<Element> nextC = nexts.FindAll(x => x is Electrical.Conduit);
                    var nextC_dist = nextC.Select(x => (x, GetDist2Pt(eeLine, p1, p2, x))).ToList();
                    nextC_dist.Sort((x, y) => x.Item2.CompareTo(y.Item2));

                    eleme_dist.AddRange(nextT_dist);
                    eleme_dist.AddRange(nextC_dist);
                }
                // Only the first nOutQty ranked candidates are kept; BuildTraceAuto raises nOutQty
                // when a whole search fails, which widens the branching.
                for (int nn = 0; nn < nOutQty && nn < eleme_dist.Count; nn++)
                {
                    var (eleme, dist_0) = eleme_dist[nn];
                    eventualy_trays.Add(new FSKCableTray(eleme));
                }
            }
            //Отсекаем обратный путь
            resic = new List<FSKCableTray>();
            // A candidate is dropped when its id appears in any path of allWays. That list holds
            // every path this side has ever queued, so an element claimed by one branch is never
            // taken by another branch of the same side.
            foreach (FSKCableTray ct in eventualy_trays)
            {
                bool canCont = true;
                foreach (List<FSKCableTray> wayz in allWays)
                    if (wayz.Find(x => x.cabtId == ct.cabtId) != null)
                    {
                        canCont = false;
                        break;
                    }
                if (canCont) resic.Add(ct);
            }
            return resic;
        }

        /// <summary>
        /// Returns false only for a candidate that is nearly parallel to the current element
        /// (absolute dot of the unit directions above 0.999, within about 2.6 degrees) and not
        /// wholly beyond one end of it; any other candidate passes. Example: the current element
        /// runs (0,0,0)-(10,0,0). Candidate (12,1,0)-(20,1,0) gives dots 12 and 20 from p1 and 2
        /// and 10 from p2, all positive, so it is kept. Candidate (5,1,0)-(15,1,0) gives -5 against
        /// p2, so it is rejected.
        /// </summary>
        internal static bool IsWay2NextGood(Element eNext, XYZ curDir, XYZ curP1, XYZ curP2)
        {
            bool flag = true;
            var eNLocCurve = eNext.Location as LocationCurve;
            var eNLine = eNLocCurve.Curve as Line;
            double DotRes = Math.Abs(curDir.DotProduct(eNLine.Direction));
            if (DotRes > 0.999)
            {
                var peNp1 = eNLine.GetEndPoint(0);
                var peNp2 = eNLine.GetEndPoint(1);
                int signBeg = 0;
                double DotRes1 = (peNp1 - curP1).DotProduct(curDir);
                // A candidate endpoint level with a current endpoint along the axis (dot within
                // 0.0001) counts as touching, and the candidate is rejected.
                if (Helper.Eqq(DotRes1, 0, 0.0001)) return false;
                // The sign of the first endpoint measured from curP1 sets the side; the other
                // three dot products must all share it.
                signBeg = Math.Sign(DotRes1);
                double DotRes2 = (peNp2 - curP1).DotProduct(curDir);
                if (Helper.Eqq(DotRes2, 0, 0.0001)) return false;
                if (signBeg * Math.Sign(DotRes2) < 0) return false;
                DotRes1 = (peNp1 - curP2).DotProduct(curDir);
                if (Helper.Eqq(DotRes1, 0, 0.0001)) return false;
                if (signBeg * Math.Sign(DotRes1) < 0) return false;
                DotRes2 = (peNp2 - curP2).DotProduct(curDir);
                if (Helper.Eqq(DotRes2, 0, 0.0001)) return false;
                if (signBeg * Math.Sign(DotRes2) < 0) return false;
            }
            return flag;
        }

        /// <summary>
        /// Returns the tray path plus the pair of end elements in path order, and a code. Codes: 3
        /// when no tray lies near the start, 4 when none lies near the end, 7 for both (3 plus 4),
        /// the Stop form's result when the user halts after the time limit, 10 when a pass ends on
        /// a meeting rejected by mustBeTrays, 0 on success. A route found from the end side comes
        /// back with the two elements swapped, so the first element matches the path's first tray.
        /// </summary>
        public static (List<FSKCableTray>, MyELSE begElem, MyELSE endElem, int nRet) BuildTraceAuto(
            Document doc, MyELSE begElem, MyELSE endElem, int nNext_, double dist2Panel, double dist2Trays, List<ElementId> mustBeTrays = null)
        {
            // After every 30 seconds of search without a result, the Stop form is consulted.
            double lim_sec = 30;

            // Branching limit passed to FilterNexts; it grows by one each time both queues drain
            // without a route.
            int nOutQty = nNext_;  // сколько переходимых лотков в переборе

            int nRet = 0;

            //Панель начала
            List<FSKCableTray> startWays = FilterLotkOnPanel(doc, begElem, dist2Panel);
            // The end side is still checked after a failure at the start, so both failures can be
            // reported together as 7.
            if (startWays.Count == 0) nRet += 3;

            //Выбираем ближайший к начальному элементу
            if (nRet == 0)
            {
                // Only the candidate with the smallest value from Helper.GetProjection against the
                // element origin is kept, so each side starts from a single tray.
                var bs = startWays.Select(v => (Helper.GetProjection(v.cabLine, begElem.origPoint, out _, true, true), v)).ToList();
                var orbs = bs.OrderBy(x => x.Item1).ToList();
                startWays = new List<FSKCableTray> { orbs[0].v };
            }

            //Панель конца
            List<FSKCableTray> endWays = FilterLotkOnPanel(doc, endElem, dist2Panel);
            if (endWays.Count == 0) nRet += 4;

            // Any nearby-tray failure returns before the search starts, with no path.
            if (nRet > 0) return (null, begElem, endElem, nRet);

            //Выбираем ближайший к конечному элементу
            var ds = endWays.Select(v => (Helper.GetProjection(v.cabLine, endElem.origPoint, out _, true, true), v)).ToList();
            var ords = ds.OrderBy(x => x.Item1).ToList();
            // The end side likewise keeps only its nearest candidate.
            endWays = new List<FSKCableTray> { ords[0].v };

            foreach (FSKCableTray ctS in startWays)
            {
                foreach (FSKCableTray ctE in endWays)
                {
                    // When both ends chose the same element, the route is that single tray and no
                    // search is needed.
                    if (ctS.cabtId == ctE.cabtId)
                    {
                        return (new List<FSKCableTray> { ctE }, begElem, endElem, 0);
                    }
                }
            }

            var start = DateTime.Now;
            // Each pass of this loop restarts the whole search from the two start trays with the
            // current nOutQty.
            while (true)
            {
                // The plain lists are FIFO queues of paths still to extend.
                List<List<FSKCableTray>> wayToLotokBeg = new List<List<FSKCableTray>>();
                List<List<FSKCableTray>> wayToLotokEnd = new List<List<FSKCableTray>>();

                // The All lists keep every path ever created on that side. They serve both as the
                // no-revisit set for FilterNexts and as the target set for the other side's
                // meeting test.
                List<List<FSKCableTray>> wayToLotokBegAll = new List<List<FSKCableTray>>();
                List<List<FSKCableTray>> wayToLotokEndAll = new List<List<FSKCableTray>>();

                foreach (FSKCableTray ctbeg in startWays)
                {
                    wayToLotokBeg.Add(new List<FSKCableTray> { ctbeg });
                    wayToLotokBegAll.Add(new List<FSKCableTray> { ctbeg });
                }
                foreach (FSKCableTray ctend in endWays)
                {
                    wayToLotokEnd.Add(new List<FSKCableTray> { ctend });
                    wayToLotokEndAll.Add(new List<FSKCableTray> { ctend });
                }

                int step = 0;
                int nDiv = 1;
                int nAmount = 0;
                List<FSKCableTray> resBeg = null;
                // Each turn extends one path from each side. Taking from the front and appending
                // at the back makes both sides breadth-first, and the pass ends when both queues
                // are empty.
                while (wayToLotokBeg.Count > 0 || wayToLotokEnd.Count > 0)
                {
                    double tSpan;
                    //Можно ли добавить следующий лоток. nOutQty - кол-во проходимых переходов
                    if (wayToLotokBeg.Count > 0)
                    {
                        List<FSKCableTray> cur_path = wayToLotokBeg[0];
                        wayToLotokBeg.RemoveAt(0);
                        List<FSKCableTray> nexts = FilterNexts(doc, cur_path, wayToLotokBegAll, nOutQty, dist2Trays);

                        if (nexts.Count > 0)
                        {
                            foreach (FSKCableTray nt in nexts)
                            {
                                // The list is copied but the nodes are shared; curLast.nexts and
                                // nt.prev build a tree that FilterWayToPanel walks back through
                                // prev. nt is a fresh object from FilterNexts, so its prev belongs
                                // to this branch alone.
                                var cur_path_plus_next = new List<FSKCableTray>(cur_path);
                                var curLast = cur_path_plus_next.Last();
                                curLast.nexts.Add(nt);
                                nt.prev = curLast;
                                cur_path_plus_next.Add(nt);
                                // The new begin-side path is tested against every path the end
                                // side has created so far.
                                resBeg = FilterWayToPanel(cur_path_plus_next, wayToLotokEndAll);

                                if (resBeg != null)
                                {
                                    bool goodByOther = true;
                                    // Every id in mustBeTrays must appear in the joined path.
                                    // Otherwise the meeting is ignored and the new path is queued
                                    // like any other, so the search continues past it.
                                    if (mustBeTrays != null)
                                    {
                                        var mustBeTrays2 = resBeg.Select(x => x.cabtId).ToList();
                                        foreach (ElementId lid in mustBeTrays)
                                        {
                                            goodByOther = mustBeTrays2.Contains(lid);
                                            if (!goodByOther) break;
                                        }
                                    }
                                    if (goodByOther)
                                    {
                                        return (resBeg, begElem, endElem, 0);
                                    }
                                    else
                                    {
                                        wayToLotokBeg.Add(cur_path_plus_next);
                                        wayToLotokBegAll.Add(cur_path_plus_next);
                                    }
                                }
                                else
                                {
                                    wayToLotokBeg.Add(cur_path_plus_next);
                                    wayToLotokBegAll.Add(cur_path_plus_next);
                                }
                            }
                            // nAmount is a running total of next steps found on both sides; it
                            // feeds only the progress estimate.
                            nAmount += nexts.Count;
                        }
                    }
                    if (wayToLotokEnd.Count > 0)
                    {
                        List<FSKCableTray> cur_path = wayToLotokEnd[0];
                        wayToLotokEnd.RemoveAt(0);
                        List<FSKCableTray> nexts = FilterNexts(doc, cur_path, wayToLotokEndAll, nOutQty, dist2Trays);

                        if (nexts.Count > 0)
                        {
                            foreach (FSKCableTray nt in nexts)
                            {
                                var cur_path_plus_next = new List<FSKCableTray>(cur_path);
                                var curLast = cur_path_plus_next.Last();
                                curLast.nexts.Add(nt);
                                nt.prev = curLast;
                                cur_path_plus_next.Add(nt);
                                // Mirrors the begin side: the end-side path is tested against
                                // begin-side paths, so the joined result runs from the end element
                                // toward the start element.
                                resBeg = FilterWayToPanel(cur_path_plus_next, wayToLotokBegAll);

                                if (resBeg != null)
                                {
                                    bool goodByOther = true;
                                    if (mustBeTrays != null)
                                    {
                                        var mustBeTrays2 = resBeg.Select(x => x.cabtId).ToList();
                                        foreach (ElementId lid in mustBeTrays)
                                        {
                                            goodByOther = mustBeTrays2.Contains(lid);
                                            if (!goodByOther) break;
                                        }
                                    }
                                    if (goodByOther)
                                    {
                                        // The elements are swapped because this path starts on the
                                        // end element's side.
                                        return (resBeg, endElem, begElem, 0);
                                    }
                                    else
                                    {
                                        wayToLotokEnd.Add(cur_path_plus_next);
                                        wayToLotokEndAll.Add(cur_path_plus_next);
                                    }
                                }
                                else
                                {
                                    wayToLotokEnd.Add(cur_path_plus_next);
                                    wayToLotokEndAll.Add(cur_path_plus_next);
                                }
                            }
                            nAmount += nexts.Count;
                        }
                    }
                    //Отсчет прогресса
                    if (RevitModel.pf != null)
                    {
                        // nDiv grows by the running total each turn and step grows by 2. Example:
                        // the first turn finds 3 steps, so nDiv is 4, step 2 and the ratio 0.5;
                        // the next finds 2 more, so nAmount is 5, nDiv 9, step 4 and the ratio
                        // about 0.44. The ratio scales nLen4ElemElem, is offset by nMin4ElemElem
                        // and is capped at the bar maximum.
                        nDiv += nAmount;
                        step += 2;
                        var xStep = step * 1.0 / nDiv;
                        var xLength = xStep * AdnRme.ProgressForm.nLen4ElemElem;
                        int nUp = AdnRme.ProgressForm.nMin4ElemElem + (int)xLength;
                        if (nUp > RevitModel.pf.progressBar1.Maximum) nUp = RevitModel.pf.progressBar1.Maximum;
                        RevitModel.pf.progressBar1.Value = nUp;
                    }

                    tSpan = (DateTime.Now - start).TotalSeconds;

                    // When the limit passes, a positive result from the Stop form ends the search.
                    // The two end elements and every element in the still-queued paths are
                    // coloured to show where it stalled, and that result becomes the return code.
                    // Otherwise the timer restarts and the search goes on.
                    if (tSpan > lim_sec)
                    {
                        TaldeNix.Forms.Stop fs = new TaldeNix.Forms.Stop();
                        int nFsRes = fs.result;
                        if (nFsRes > 0)
                        {
                            Helper.SetColor(doc, new List<ElementId> { begElem.ModelFamInstId, endElem.ModelFamInstId },
                                new Color(255, 200, 0), null);
                            List<ElementId> waitingIds = new List<ElementId>();
                            foreach (var ctBeg in wayToLotokBeg)
                                foreach (var ct in ctBeg)
                                    waitingIds.Add(ct.cabtId);
                            foreach (var ctEnd in wayToLotokEnd)
                                foreach (var ct in ctEnd)
                                    waitingIds.Add(ct.cabtId);
                            Helper.SetColor(doc, waitingIds, new Color(255, 0, 255), null);

                            return (null, begElem, endElem, nFsRes);
                        }
                        start = DateTime.Now;
                    }
                }
                // The outer loop is left only when the last FilterWayToPanel call of the pass
                // found a meeting that mustBeTrays rejected, which gives code 10; otherwise the
                // search is retried with one more allowed branch.
                if (resBeg != null) break;
                nOutQty++;
            }
            return (null, begElem, endElem, 10);
        }

        /// <summary>
        /// Collects every cable tray and every conduit whose bounding box meets the element's box
        /// grown by dist millimetres on each axis, trays first. Each result is marked with the
        /// element as startPanel. The element's box comes from the active view when it is shown
        /// there and from the model otherwise. An empty list leads to codes 3 or 4 in
        /// BuildTraceAuto.
        /// </summary>
        internal static List<FSKCableTray> FilterLotkOnPanel(Document doc2, MyELSE elsysPanel, double dist)
        {
            //Find around beg panel and end panel    
            Element element = elsysPanel.ModelFamInst;
            BoundingBoxXYZ eleBox = element.get_BoundingBox(doc2.ActiveView) ?? element.get_BoundingBox(null);

            double dist_feet = dist / GSmartConsts.ft2mm;
            XYZ expan = new XYZ(dist_feet, dist_feet, dist_feet);
            Outline p = new Outline(eleBox.Min - expan, eleBox.Max + expan);
            BoundingBoxIntersectsFilter room_filter = new BoundingBoxIntersectsFilter(p);

            FilteredElementCollector collector1 = new FilteredElementCollector(doc2);

            FilteredElementCollector collector2 = new FilteredElementCollector(doc2);

            List<FSKCableTray> res1 = collector1.OfClass(typeof(Electrical.CableTray)).WherePasses(room_filter).Cast<Electrical.CableTray>()
                .Select(x => { var tray = new FSKCableTray(x); tray.startPanel = elsysPanel; return tray; }).ToList();

            List<FSKCableTray> res2 = collector2.OfClass(typeof(Electrical.Conduit)).WherePasses(room_filter).Cast<Electrical.Conduit>()
                .Select(x => { var tray = new FSKCableTray(x); tray.startPanel = elsysPanel; return tray; }).ToList();
            res1.AddRange(res2);

            return res1;
        }

        /// <summary>
        /// Ranking key for FilterNexts: the smallest of four distances, namely each endpoint of
        /// Elem2's line to lineElem1 and each of p1Elem1 and p2Elem1 to Elem2's line. Elem2 must
        /// have a straight location line.
        /// </summary>
        internal static double GetDist2Pt(Line lineElem1, XYZ p1Elem1, XYZ p2Elem1, Element Elem2)
        {
            var locCurve = Elem2.Location as LocationCurve;
            Line cur = locCurve.Curve as Line;
            XYZ Direction = cur.Direction;
            XYZ p1Elem2 = cur.GetEndPoint(0);
            XYZ p2Elem2 = cur.GetEndPoint(1);
            List<double> dists = new List<double>();
            dists.Add(Helper.GetDistFromPointToLine(lineElem1, p1Elem2, true));
            dists.Add(Helper.GetDistFromPointToLine(lineElem1, p2Elem2, true));
            dists.Add(Helper.GetDistFromPointToLine(cur, p1Elem1, true));
            dists.Add(Helper.GetDistFromPointToLine(cur, p2Elem1, true));
            dists.Sort();
            return dists[0];
        }

        /// <summary>
        /// Removes, in one transaction, the wires that ModelProvod.GetProvsWithBegEndIds reports
        /// for this begin and end pair, so a rerun replaces a route instead of doubling it.
        /// Instances that are no longer valid are skipped, and no transaction opens when none are
        /// found.
        /// </summary>
        internal static void DeleteOldProvs(Document doc2, int nBegId, int nEndId)
        {
            List<FamilyInstance> provs = ModelProvod.GetProvsWithBegEndIds(doc2, nBegId, nEndId, null, true);
            if (provs.Count > 0)
            {
                // The transaction name is only the text of a fresh Guid's hash code; any string
                // serves.
                using (Transaction trn = new Transaction(doc2, Guid.NewGuid().GetHashCode().ToString()))
                {
                    trn.Start();
                    provs.ForEach(x =>
                    {
                        if (x.IsValidObject) doc2.Delete(x.Id);
                    });
                    trn.Commit();
                }
            }
        }

        /// <summary>
        /// Advances a wire chain by one picked element. prev describes the run so far: elemBegPoint
        /// is its start and elemEndPoints[0] is the point it currently heads for; that list is
        /// replaced by the turn points toward eCurr. For a family instance the chain ends at its
        /// origin, which is appended, and the returned segment has no points. For a tray or conduit
        /// the new segment starts at the last turn point and ends at the endpoint Helper.NearPoint
        /// gives as Item2, with trayId set to that element.
        /// </summary>
        internal static Trace.provodTmp CompareBegEnd(Trace.provodTmp prev, Element eCurr)
        {
            if (eCurr is FamilyInstance fi)
            {
                XYZ orig = CGeometry.GetOrigin(fi, null);
                // With no line, GetTurnPoints turns toward the instance origin.
                List<XYZ> points = GetTurnPoints(prev.chainElem, prev.elemBegPoint, prev.elemEndPoints[0], null, orig);
                prev.elemEndPoints = new List<XYZ>(points);
                prev.elemEndPoints.Add(orig);
                return new Trace.provodTmp() { chainElem = eCurr, elemBegPoint = null, elemEndPoints = null };
            }
            else
            {
                LocationCurve locCurve = eCurr.Location as LocationCurve;
                Line line = locCurve.Curve as Line;
                XYZ lp1 = line.GetEndPoint(0);
                XYZ lp2 = line.GetEndPoint(1);
                // prev.elemEndPoints[0] is read here, before the next lines overwrite the list.
                var near = Helper.NearPoint(prev.elemEndPoints[0], lp1, lp2);
                List<XYZ> points = GetTurnPoints(prev.chainElem, prev.elemBegPoint, prev.elemEndPoints[0], line, null);
                prev.elemEndPoints = new List<XYZ>(points);
                return new Trace.provodTmp()
                {
                    chainElem = eCurr,
                    trayId = eCurr.Id,
                    elemBegPoint = points.Last(),
                    elemEndPoints = new List<XYZ> { near.Item2 }
                };
            }
        }

        /// <summary>
        /// Returns one or two corner points: pOnPrev on the previous run and, when it differs by
        /// more than 0.001, pOnLine toward the next target, which makes an L-shaped joint. Toward a
        /// line, the previous end is projected onto lineCur, and that point is projected back onto
        /// the previous run or, for a device, onto its local axis.
        /// </summary>
        internal static List<XYZ> GetTurnPoints(Element elemPrev, XYZ pBegPrev, XYZ pEndPrev, Line lineCur, XYZ origPanel)
        {
            XYZ pOnLine = null;
            XYZ pOnPrev = null;
            if (lineCur != null)
            {
                Helper.GetProjection(lineCur, pEndPrev, out pOnLine, true, false);
                // When the previous element is a family instance, its transform's Y axis through
                // its origin stands in for the run.
                if (elemPrev is FamilyInstance fi)
                {
                    Transform trf = fi.GetTransform();
                    Line axis = Line.CreateBound(trf.Origin, trf.Origin + trf.BasisY);
                    Helper.GetProjection(axis, pOnLine, out pOnPrev, true, false);
                    // If the Y projection lands on pEndPrev, the X axis is used instead. Example:
                    // a device at (0,0,0) with no rotation and pOnLine (5,0,0): the Y projection
                    // gives (0,0,0), the X axis gives (5,0,0), which equals pOnLine, so one point
                    // is returned.
                    if (Helper.Eqq(pEndPrev, pOnPrev, 0.001))
                    {
                        axis = Line.CreateBound(trf.Origin, trf.Origin + trf.BasisX);
                        Helper.GetProjection(axis, pOnLine, out pOnPrev, true, false);
                    }
                }
                else
                {
                    Line prevLine = Line.CreateBound(pBegPrev, pEndPrev);
                    Helper.GetProjection(prevLine, pOnLine, out pOnPrev, true, false);
                }
            }
            else
            {
                // Toward an element origin: the origin is projected onto the previous run, and the
                // second point either drops to the origin's height or, at the same height, moves
                // to the origin's X. Example: run (0,0,3)-(10,0,3) and origin (6,4,1); if the
                // projection is (6,0,3), the heights differ, so pOnLine is (6,0,1), and
                // CompareBegEnd then appends (6,4,1).
                Line prevLine = Line.CreateBound(pBegPrev, pEndPrev);
                Helper.GetProjection(prevLine, origPanel, out pOnPrev, true, false);
                if (Helper.Eqq(pOnPrev.Z, origPanel.Z, 0.0001))
                    pOnLine = new XYZ(origPanel.X, pOnPrev.Y, pOnPrev.Z);
                else
                    pOnLine = new XYZ(pOnPrev.X, pOnPrev.Y, origPanel.Z);
            }
            var res = new List<XYZ> { pOnPrev };
            if (!Helper.Eqq(pOnPrev, pOnLine, 0.001)) res.Add(pOnLine);
            return res;
        }

        /// <summary>
        /// Same contract as CompareBegEnd, but the turns come from GetTurnPointsRazvodka. When the
        /// previous element is a device and the next is a tray or conduit, the turn starts from the
        /// device origin rather than from its axes.
        /// </summary>
        internal static Trace.provodTmp CompareBegEndRazvodka(Trace.provodTmp prev, Element eCurr)
        {
            if (eCurr is FamilyInstance fi)
            {
                XYZ orig = CGeometry.GetOrigin(fi, null);
                List<XYZ> points = GetTurnPointsRazvodka(prev.chainElem, prev.elemBegPoint, prev.elemEndPoints[0], null, orig);
                prev.elemEndPoints = new List<XYZ>(points);
                prev.elemEndPoints.Add(orig);
                return new Trace.provodTmp() { chainElem = eCurr, elemBegPoint = null, elemEndPoints = null };
            }
            else if (prev.chainElem is FamilyInstance prevFi)
            {
                LocationCurve locCurve = eCurr.Location as LocationCurve;
                Line line = locCurve.Curve as Line;
                XYZ lp1 = line.GetEndPoint(0);
                XYZ lp2 = line.GetEndPoint(1);
                var near = Helper.NearPoint(prev.elemEndPoints[0], lp1, lp2);
                // The previous device's origin becomes the point the turn is built from.
                XYZ prevOrig = CGeometry.GetOrigin(prevFi, null);
                List<XYZ> points = GetTurnPointsRazvodka(prev.chainElem, prev.elemBegPoint, prev.elemEndPoints[0], line, prevOrig);
                prev.elemEndPoints = new List<XYZ>(points);
                return new Trace.provodTmp()
                {
                    chainElem = eCurr,
                    trayId = eCurr.Id,
                    elemBegPoint = points.Last(),
                    elemEndPoints = new List<XYZ> { near.Item2 }
                };
            }
            else
            {
                LocationCurve locCurve = eCurr.Location as LocationCurve;
                Line line = locCurve.Curve as Line;
                XYZ lp1 = line.GetEndPoint(0);
                XYZ lp2 = line.GetEndPoint(1);
                var near = Helper.NearPoint(prev.elemEndPoints[0], lp1, lp2);
                List<XYZ> points = GetTurnPointsRazvodka(prev.chainElem, prev.elemBegPoint, prev.elemEndPoints[0], line, null);
                prev.elemEndPoints = new List<XYZ>(points);
                return new Trace.provodTmp()
                {
                    chainElem = eCurr,
                    trayId = eCurr.Id,
                    elemBegPoint = points.Last(),
                    elemEndPoints = new List<XYZ> { near.Item2 }
                };
            }
        }

        /// <summary>
        /// Corner points for the distribution wiring, in three cases: device to line, line to line,
        /// and line to device. The first point always lies on the side of the previous element and
        /// the optional second toward the next, with points closer than 0.001 merged. When the
        /// start already lies on the target line, that single point is returned.
        /// </summary>
        internal static List<XYZ> GetTurnPointsRazvodka(Element elemPrev, XYZ pBegPrev, XYZ pEndPrev, Line cabLineCur, XYZ pointOnElem)
        {
            XYZ pOnLine = null;
            XYZ pOnPrev = null;
            if (cabLineCur != null)
            {
                if (elemPrev is FamilyInstance)
                {
                    // The device point is projected onto the new line; if it already lies on it,
                    // the wire goes straight on.
                    Helper.GetProjection(cabLineCur, pointOnElem, out pOnLine, true, false);
                    if (Helper.Eqq(pointOnElem, pOnLine, 0.001)) return new List<XYZ> { pointOnElem };
                    if (Helper.Eqq(pOnLine.Z, pointOnElem.Z, 0.0001))
                    {
                        // At the same height the longer of the X and Y offsets is covered first.
                        // Example: device (0,0,0) and pOnLine (3,8,0): 3 is less than 8, so
                        // pOnPrev is (0,8,0) and the wire runs (0,0,0) to (0,8,0) to (3,8,0).
                        if (Math.Abs(pointOnElem.X - pOnLine.X) < Math.Abs(pointOnElem.Y - pOnLine.Y))
                            pOnPrev = new XYZ(pointOnElem.X, pOnLine.Y, pOnLine.Z);
                        else
                            pOnPrev = new XYZ(pOnLine.X, pointOnElem.Y, pOnLine.Z);
                    }
                    else pOnPrev = new XYZ(pOnLine.X, pOnLine.Y, pointOnElem.Z);
                }
                else
                {
                    // Line to line: the previous end is projected onto the new line and then back
                    // onto the previous run.
                    Helper.GetProjection(cabLineCur, pEndPrev, out pOnLine, true, false);
                    if (Helper.Eqq(pEndPrev, pOnLine, 0.001)) return new List<XYZ> { pEndPrev };
                    Line prevLine = Line.CreateBound(pBegPrev, pEndPrev);
                    Helper.GetProjection(prevLine, pOnLine, out pOnPrev, true, false);
                }
            }
            else
            {
                Line prevLine = Line.CreateBound(pBegPrev, pEndPrev);
                // Line to device: the device point is projected onto the previous run, and the
                // corner toward it is chosen below.
                Helper.GetProjection(prevLine, pointOnElem, out pOnPrev, true, false);
                if (Helper.Eqq(pOnPrev.Z, pointOnElem.Z, 0.0001))
                {
                    // Here the shorter offset is covered first from the run. Example: pOnPrev
                    // (5,0,3) and device (6,4,3): 1 is less than 4, so pOnLine is (6,0,3), and the
                    // caller then appends the device origin (6,4,3).
                    if (Math.Abs(pointOnElem.X - pOnPrev.X) < Math.Abs(pointOnElem.Y - pOnPrev.Y))
                        pOnLine = new XYZ(pointOnElem.X, pOnPrev.Y, pOnPrev.Z);
                    else
                        pOnLine = new XYZ(pOnPrev.X, pointOnElem.Y, pOnPrev.Z);
                }
                else pOnLine = new XYZ(pOnPrev.X, pOnPrev.Y, pointOnElem.Z);
            }
            var res = new List<XYZ> { pOnPrev };
            if (!Helper.Eqq(pOnPrev, pOnLine, 0.001)) res.Add(pOnLine);
            return res;
        }

        /// <summary>
        /// Строит трассировку автоматически между начальным и конечным элементами
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="nProvs"></param>
        /// <param name="begElem"></param>
        /// <param name="FinishElem"></param>
        /// <returns></returns>
        public static (List<(MyELSE, MyELSE)>, List<FamilyInstance>) BuildTraceAutoNew(Document doc, int nProvs,
            MyELSE begElem, ElementId FinishElem)
        {
            // Collects the element pairs whose nearby-tray lookup failed (codes 3, 4 and 7).
            var resError = new List<(MyELSE, MyELSE)>();
            var allProvs = new List<List<FSKCableTray>>();

            var start = DateTime.Now;

            MyELSE endElem = new MyELSE(doc.GetElement(FinishElem) as FamilyInstance);

            if (RevitModel.pf != null)
            {
                // The bar span is the maximum minus 10; nMin starts at minus that span and is
                // advanced once below, so this route's progress runs from 0 to the maximum minus
                // 10.
                AdnRme.ProgressForm.nLen4ElemElem = (RevitModel.pf.progressBar1.Maximum - 10) / 1;
                AdnRme.ProgressForm.nMin4ElemElem = -AdnRme.ProgressForm.nLen4ElemElem;
            }

            var provs = new List<(List<FSKCableTray> a, MyELSE bme, MyELSE eme)>();

            // Search settings: start with four branches, panel distance RevitModel.low_dist200,
            // and a 500 mm gap between trays.
            AdnRme.ProgressForm.nMin4ElemElem += AdnRme.ProgressForm.nLen4ElemElem;
            (List<FSKCableTray> acrs, MyELSE bme, MyELSE eme, int nError) = BuildTraceAuto(doc, begElem, endElem, 4, RevitModel.low_dist200, 500d, null);

            // The element or elements with no tray nearby are coloured 255,200,0 so the user can
            // see them.
            if (nError == 3)
            {
                Helper.SetColor(doc, new List<ElementId> { begElem.ModelFamInstId }, new Color(255, 200, 0), null);
                resError.Add((bme, eme));
            }
            else if (nError == 4)
            {
                Helper.SetColor(doc, new List<ElementId> { endElem.ModelFamInstId }, new Color(255, 200, 0), null);
                resError.Add((bme, eme));
            }
            else if (nError == 7)
            {
                Helper.SetColor(doc, new List<ElementId> { begElem.ModelFamInstId }, new Color(255, 200, 0), null);
                Helper.SetColor(doc, new List<ElementId> { endElem.ModelFamInstId }, new Color(255, 200, 0), null);
                resError.Add((bme, eme));
            }
            // acrs is non-null only on code 0, so this adds the route only on success.
            if (nError != 1 && nError != 2 && acrs != null)
            {
                provs.Add((acrs, bme, eme));
                if (RevitModel.pf != null) RevitModel.pf.progressBar1.Value = AdnRme.ProgressForm.nMin4ElemElem + AdnRme.ProgressForm.nLen4ElemElem;
            }

            List<FamilyInstance> resFIs = new List<FamilyInstance>();

            foreach (var prov in provs)
            {
                List<FSKCableTray> trays = prov.a;
                // After a success found from the end side, bme is the original end element, so
                // curPanel follows the path direction.
                MyELSE curPanel = prov.bme;
                MyELSE endPanel = prov.eme;

                // The tray chain becomes segments holding two points and a tray id each.
                var segments = Trace.Trays2ProvPoints(trays, curPanel, endPanel);

                // Old wires and the elements from GetUdlinsWithBegEndIds for this pair are removed
                // first, so the new route replaces the old one.
                DeleteOldProvs(doc, curPanel.ModelId_int, endPanel.ModelId_int);
                using (Transaction trn = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    trn.Start();
                    var arr = ModelProvod.GetUdlinsWithBegEndIds(doc, curPanel.ModelId_int, endPanel.ModelId_int, null);
                    arr.ForEach(x => doc.Delete(x.Id));
                    trn.Commit();
                }

                double prLen = 0;
                foreach (var it2 in segments)
                {
                    XYZ p1 = it2.Item1;
                    XYZ p2 = it2.Item2;
                    ElementId idLotok = it2.Item3;
                    int nIdCur = 0;
                    // nProvs wires are created per segment, one CreateProvods call each; null or
                    // empty results are skipped, so prLen counts only wires that exist.
                    while (nIdCur < nProvs)
                    {
                        var newProvs = ModelProvod.CreateProvods(doc, 1, p1, p2, curPanel.ModelId_int, endPanel.ModelId_int, idLotok);
                        if (newProvs != null)
                            if (newProvs.Count > 0)
                            {
                                resFIs.Add(newProvs[0].provFamInst);
                                prLen += newProvs[0].length_m / GSmartConsts.ft2m; // в футах, как у InsProvUdlinOnElem
                            }
                        nIdCur++;
                    }
                }

                using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    t.Start();
                    Helper.DisWarn(t);
                    // Both end elements get InsProvUdlinOnElem with the total length inside one
                    // transaction, and Helper.DisWarn is applied to it first.
                    ModelProvod.CProvUdlin.InsProvUdlinOnElem(doc, curPanel.ModelId_int, endPanel.ModelId_int, curPanel.ModelFamInst, null, prLen);
                    ModelProvod.CProvUdlin.InsProvUdlinOnElem(doc, curPanel.ModelId_int, endPanel.ModelId_int, endPanel.ModelFamInst, null, prLen);
                    t.Commit();
                }
                // resFIs accumulates over every route, so each pass recolours all wires created so
                // far.
                Helper.SetColor(doc, resFIs, new Color(255, 0, 0), null, 0);
            }
            if (RevitModel.pf != null) RevitModel.pf.progressBar1.Value = RevitModel.pf.progressBar1.Maximum;
            return (resError, resFIs);
        }

        /// <summary>
        /// Ручная трассировка цепи от выбранного конечного элемента
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <returns></returns>
        public static int DrawWiresManualFromElement(UIDocument uiDoc)
        {
            // Return codes: 1 when the first pick is cancelled or the circuit has no panel, 4 when
            // the picked element is not in the circuit structure, 3 when it has no circuit element
            // or the view dialog is dismissed, 2 when no start element is found, 0 after tracing.
            Document doc = uiDoc.Document;
            FamilyInstance curFI = null;
            ElementId curId = null;
            bool needDelete = false;
            var circuits = new List<(MyELSE, Electrical.ElectricalSystem)>();
            RevitModel.GetRevitElectStruct(doc, circuits);
            var pathColor = new Color(255, 0, 255);
            var goodColor = new Color(0, 0, 255);
            ElementId eId = null;
            Element elem = null;
            FamilyInstance endFI = null;
            // Starts empty so that only this run's wires are finished or deleted at the end.
            allProvoda.Clear();
            Tools.ClearSelection(uiDoc);

            while (true)
            {
                // The prompt repeats until MyELSE.isFSKElem3 accepts the pick; a null pick returns
                // 1.
                eId = Helper.Prompt4Select(uiDoc, "Укажите конечный элемент");
                if (eId == null) return 1;
                elem = doc.GetElement(eId);
                endFI = elem as FamilyInstance;
                if (MyELSE.isFSKElem3(endFI)) break;
                MessageBox.Show("Неверный выбор");
            }

            var structWithCircuits = RevitModel.GetRevitElectStructWithCircuitsExt(doc);
            int mode = 2;
            MyELSE panel = null;
            MyELSE circuitElem = null;
            // In the structure, endElem.prev is the circuit element and its prev is the panel.
            MyELSE endElem = structWithCircuits.Item2.Find(x => x.ModelFamInstId == eId);
            if (endElem == null) return 4;
            circuitElem = endElem.prev;
            if (circuitElem == null) return 3;
            panel = circuitElem.prev;
            if (panel == null) return 1;

            FamilyInstance rpPanel = null;
            // A panel whose classification equals the literal shown switches to mode 1, which
            // starts from boxes on the level; otherwise mode 2 starts from the panel.
            if (panel.classifNagrNoPrefix == "Шкаф РП")
            {
                mode = 1;
                rpPanel = panel.ModelFamInst;
            }
            var traces = new List<(FamilyInstance, List<FamilyInstance>)>();
            FamilyInstance eCurFI = null;
            var lineElems = new List<FamilyInstance>();
            string classif = Helper.CSetGetParams.GetClassifNagrValue(endFI);
            // For an end element with this classification, wiring starts at the panel and the end
            // element is the only line element.
            if (classif == "GS_Щит квартирный")
            {
                eCurFI = panel.ModelFamInst;
                lineElems.Add(endFI);
            }
            else
            {
                Helper.CSetGetParams.GetParamValue(endFI, FSKParams.LookupParams.fskLineName, out string sline);
                // Line elements are the circuit's elements whose fskLineName equals the end
                // element's.
                lineElems = circuitElem.nexts.FindAll(x =>
                {
                    Helper.CSetGetParams.GetParamValue(x.ModelFamInst, FSKParams.LookupParams.fskLineName, out string line);
                    return line == sline;
                }).Select(x => x.ModelFamInst).ToList();

                string levelName = "";
                // The level comes from LevelId, then from the level parameter looked up by name,
                // then from Helper.GetNearestLevel.
                ElementId levelId = endFI.LevelId;
                if (levelId == ElementId.InvalidElementId)
                {
                    Parameter levelParam = endFI.LookupParameter("Уровень");
                    levelId = levelParam != null ? levelParam.AsElementId() : ElementId.InvalidElementId;
                }
                if (levelId == null || levelId == ElementId.InvalidElementId) levelName = Helper.GetNearestLevel(doc, endFI);
                else levelName = doc.GetElement(levelId).Name;

                // The end element is added when its own line value left it out.
                if (!lineElems.Select(x => x.Id).Contains(endFI.Id)) lineElems.Add(endFI);
                if (mode == 1)
                {
                    // Boxes on the level with the same line value or an empty one join the line
                    // elements. The start becomes the first box with a nonzero GS_IdOrig, else the
                    // first box, or the panel when no box qualifies; the choice made inside the
                    // filter is overwritten in both branches.
                    List<FamilyInstance> korobki = PSHelper.GetKorobkiOnLevel(doc, levelName);
                    korobki = korobki.FindAll(x =>
                    {
                        Helper.CSetGetParams.GetParamValue(x, FSKParams.LookupParams.fskLineName, out string line);
                        if (line == sline) eCurFI = x;
                        return line == "" || line == sline;
                    });
                    if (korobki.Count == 0) eCurFI = rpPanel;
                    else
                    {
                        lineElems.AddRange(korobki);
                        eCurFI = korobki.FirstOrDefault(x => Helper.CSetGetParams.GetParamValue(x, "GS_IdOrig", out int idOrig) && idOrig != 0);
                        if (eCurFI == null) eCurFI = korobki[0];
                    }
                }
                else if (mode == 2)
                {
                    eCurFI = panel.ModelFamInst;
                }
            }
            if (eCurFI == null) return 2;

            traces.Add((eCurFI, lineElems));
            FamilyInstance startFI = traces[0].Item1;
            string startLevelName = "";
            ElementId startLevelId = startFI.LevelId;
            if (startLevelId != ElementId.InvalidElementId)
            {
                Element startLevel = doc.GetElement(startLevelId);
                startLevelName = startLevel.Name;
            }

            Autodesk.Revit.DB.View activeView = doc.ActiveView;
            var planViews = new FilteredElementCollector(doc).OfClass(typeof(ViewPlan)).Cast<ViewPlan>();
            // The first list entry keeps the current view; the label shows the start element's
            // level name.
            var pv = new PlanViews();
            pv.listBoxPlanViews.Items.Add("--Исходный вид--");
            foreach (string viewName in planViews.Select(x => x.Name)) pv.listBoxPlanViews.Items.Add(viewName);
            pv.listBoxPlanViews.SelectedIndex = 0;
            pv.label2.Text = startLevelName;
            if (pv.ShowDialog() == DialogResult.OK)
            {
                if (pv.listBoxPlanViews.SelectedIndex == 0)
                {
                    uiDoc.ActiveView = activeView;
                }
                else
                {
                    string selName = pv.listBoxPlanViews.SelectedItem as string;
                    // Templates are skipped; the first plan with the chosen name becomes active.
                    ViewPlan plan = new FilteredElementCollector(doc).OfClass(typeof(ViewPlan)).Cast<ViewPlan>()
                        .FirstOrDefault(x => !x.IsTemplate && x.Name == selName);
                    if (plan != null) uiDoc.ActiveView = plan;
                }
            }
            else
            {
                return 3;
            }

            curFI = startFI;
            curId = curFI.Id;
            List<ElementId> lineIds = lineElems.Select(x => x.Id).ToList();
            // Line elements get 0,0,255 and the start 255,0,255. Trace.HideHalfTone gets a
            // predicate true for every element outside the line elements and the start, and its
            // Item2 list is restored later.
            Helper.SetColor(doc, lineIds, goodColor, null);
            var idsOnEtag = new List<ElementId>(lineIds);
            idsOnEtag.Add(curId);
            Helper.SetColor(doc, curId, pathColor, null, 0);
            var hidden = Trace.HideHalfTone(doc, x => false, x => !idsOnEtag.Contains(x.Id));

            bool fromCur = true;
            ElementId begId = null;
            // Each pass draws one trace through DrawWiresManualRazvodka, from curFI while fromCur
            // is set or else from a start the user picks; a null end element stops the loop.
            while (true)
            {
                if (fromCur) begId = curFI.Id; else begId = null;
                var tr = DrawWiresManualRazvodka(uiDoc, lineIds, begId, true);
                // Only the last trace's delete request counts.
                needDelete = tr.Item4 == 1;
                if (tr.Item1 == null) break;
                if (!fromCur) curFI = tr.Item3;
                FamilyInstance endCur = tr.Item1;
                // A trace that reached another element keeps its valid wires and moves on. curFI
                // moves to the end when that end is a box, or when neither end nor current is a
                // box, so a device reached from a box leaves the next trace starting at the same
                // box.
                if (endCur.Id != curFI.Id)
                {
                    fromCur = true;
                    var validProvs = tr.Item2.Where(x => x.provFamInst.IsValidObject).ToList();
                    allProvoda.AddRange(validProvs);
                    Helper.SetColor(doc, validProvs.Select(x => x.provFamInst.Id).ToList(), new Color(255, 0, 0), null);
                    if (MyELSE.isKorobka(tr.Item1, false))
                    {
                        curFI = tr.Item1;
                    }
                    else if (!MyELSE.isKorobka(tr.Item1, false) && !MyELSE.isKorobka(curFI, false))
                    {
                        curFI = tr.Item1;
                    }
                    Helper.SetColor(doc, curFI.Id, new Color(255, 0, 255), null, 0);
                }
                else fromCur = false;
            }

            // Halftone is removed from the elements that HideHalfTone reported.
            if (hidden.Item2 != null && hidden.Item2.Count > 0)
            {
                OverrideGraphicSettings settings = new OverrideGraphicSettings();
                settings.SetHalftone(false);
                using (Transaction tx = new Transaction(doc))
                {
                    tx.Start("Halftone");
                    foreach (ElementId id in hidden.Item2)
                        doc.ActiveView.SetElementOverrides(id, settings);
                    tx.Commit();
                }
            }
            // Colours are reset, every wire in the model is coloured, deleted instances are
            // dropped from allProvoda, and begin and end ids are refreshed from
            // PSHelper.GetBegEnd.
            Helper.SetColor(doc, idsOnEtag, new Color(0, 0, 0), null);
            Helper.SetColor(doc, ModelProvod.GetAllProvodaInModel(doc), new Color(255, 0, 0), null, 0);
            allProvoda = allProvoda.FindAll(x => x.provFamInst.IsValidObject);
            allProvoda.ForEach(x =>
            {
                var begEnd = PSHelper.GetBegEnd(x.provFamInst);
                x.nIdBegin = begEnd.Item1;
                x.nIdEnd = begEnd.Item2;
            });

            if (!needDelete)
            {
                FamilyInstance firstFI = lineElems[0];
                string sech = "";
                // Section choice: empty when any line element is an apartment panel by
                // isClassifKvartPanel, sechLight when the first element is a lighting fixture,
                // sechPlita when any element passes isRozetka4Plita, otherwise sechRozet.
                if (lineElems.Find(x => PSHelper.Iss.isClassifKvartPanel("", x)) == null)
                {
                    if (Helper.is_element_of_category(firstFI, BuiltInCategory.OST_LightingFixtures))
                        sech = ParamsForCalc.sechLight;
                    else
                    {
                        FamilyInstance plita = lineElems.Find(x => PSHelper.Iss.isRozetka4Plita(x));
                        if (plita != null) sech = ParamsForCalc.sechPlita;
                        else sech = ParamsForCalc.sechRozet;
                    }
                }
                using (Transaction trn = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    trn.Start();
                    foreach (ModelProvod prov in allProvoda)
                    {
                        // Each wire gets its designation and name from cabTipKvart and the
                        // section, and fskLineName gets the circuit number where the parameter
                        // exists.
                        Tools.SetOboznNaim(prov.provFamInst, ParamsForCalc.cabTipKvart, sech);
                        if (Helper.CSetGetParams.GetParam(prov.provFamInst, FSKParams.LookupParams.fskLineName, out Helper.parr))
                            Helper.parr.Set(circuitElem.CircuitNumber);
                    }
                    trn.Commit();
                }
            }
            else
            {
                // On a delete request the wires, their udlinBeg and udlinEnd, and every element in
                // rbRazvodkaEtag.udlins are removed together.
                using (Transaction trn = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    trn.Start();
                    foreach (ModelProvod prov in allProvoda)
                    {
                        doc.Delete(prov.provFamInst.Id);
                        if (prov.udlinBeg != null && prov.udlinBeg.IsValidObject) doc.Delete(prov.udlinBeg.Id);
                        if (prov.udlinEnd != null && prov.udlinEnd.IsValidObject) doc.Delete(prov.udlinEnd.Id);
                    }
                    foreach (FamilyInstance udlin in rbRazvodkaEtag.udlins)
                    {
                        if (udlin != null && udlin.IsValidObject) doc.Delete(udlin.Id);
                    }
                    trn.Commit();
                }
            }
            return 0;
        }

        /// <summary>
        /// Определяет трассировку для ручного выбора
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <param name="famInst1"></param>
        /// <param name="famInst2"></param>
        /// <param name="cabLinParams"></param>
        /// <returns></returns>
        public static (List<ElementId>, int begProv, int endProv) DrawWiresManual_Elem2Elem(UIDocument uiDoc,
                                                            FamilyInstance famInst1, FamilyInstance famInst2, TraceParams cabLinParams)
        {
            // Lets the user route wires from famInst1 to famInst2 by picking trays and conduits
            // and then the target. Any null pick returns (null, 0, 0) at once, leaving wires
            // already drawn in place. On success it returns the ids of created wires that are
            // still valid, with the start and target ids.
            Document doc = uiDoc.Document;
            var resChs = new List<ElementId>();
            var pathColor = new Color(255, 0, 255);
            var goodColor = new Color(0, 0, 255);
            var okColor = new Color(0, 255, 0);

            List<Trace.provodTmp> prevs = new List<Trace.provodTmp>();
            var newIds = new List<ElementId>();
            ElementId eStartId, eEndId;
            (List<ElementId>, int, int) lastRes = (null, 0, 0);
            ElementId tempId = null;
            Element elementCur = null;
            FamilyInstance elem = null;
            // nWork: 0 before the first pick, positive after a tray or conduit, -1 when the first
            // pick is a device, which is linked directly without trays.
            int nWork = 0;

            bool is_break = false;
            bool is_undo = false;

            List<(FamilyInstance familyInstance, List<FamilyInstance> manual_path)> all_traces = new List<(FamilyInstance familyInstance, List<FamilyInstance> manual_path)>();
            // One start with one target; idPrevs holds the target ids still to be reached.
            all_traces.Add((famInst1, new List<FamilyInstance> { famInst2 }));
            var ssa = new List<ElementId> { famInst1.Id, famInst2.Id };
            elem = all_traces[0].familyInstance;
            List<ElementId> idPrevs = all_traces[0].manual_path.Select(x => x.Id).ToList();
            Helper.SetColor(doc, elem.Id, pathColor, null, 0);
            Helper.SetColor(doc, idPrevs, goodColor, null);

            Trace.provodTmp curProv;
            while (true)
            {
                // Each run starts with a segment whose start and current end are both the start
                // device's origin.
                XYZ eStartOrig = CGeometry.GetOrigin(elem, null);
                curProv = new Trace.provodTmp()
                {
                    chainElem = elem,
                    trayId = null,
                    elemBegPoint = eStartOrig,
                    elemEndPoints = new List<XYZ> { eStartOrig },
                };
                prevs = new List<Trace.provodTmp> { curProv };

                var wayIds = new List<ElementId>();
                while (true)
                {
                    if (nWork == 0)
                    {
                        while (true)
                        {
                            // First pick: reselecting the start is ignored, a tray or conduit sets
                            // nWork to 1, and an element accepted by MyELSE.isFSKElem sets -1.
                            tempId = Helper.Prompt4Select(uiDoc, "Укажите лоток, короб или конечный элемент" + (cabLinParams == null ? "" : " для линии " + cabLinParams.linName));
                            if (tempId == null) return (null, 0, 0);
                            if (tempId == elem.Id) continue;
                            elementCur = doc.GetElement(tempId);
                            if (Helper.is_element_of_category(elementCur, BuiltInCategory.OST_CableTray)
                                || Helper.is_element_of_category(elementCur, BuiltInCategory.OST_Conduit))
                            {
                                nWork++;
                                break;
                            }
                            if (MyELSE.isFSKElem(elementCur, false))
                            {
                                nWork = -1;
                                Helper.SetColor(doc, new List<ElementId> { tempId }, okColor, null);
                                break;
                            }
                        }
                    }
                    else
                    {
                        while (true)
                        {
                            tempId = Helper.Prompt4Select(uiDoc, "Укажите лоток, короб или конечный элемент" + (cabLinParams == null ? "" : " для линии " + cabLinParams.linName));
                            if (tempId == null) return (null, 0, 0);
                            if (tempId == elementCur.Id) continue;
                            bool good = (Helper.is_element_of_category(elementCur, BuiltInCategory.OST_CableTray)
                                || Helper.is_element_of_category(elementCur, BuiltInCategory.OST_Conduit));
                            if (good && tempId == elementCur.Id)
                            {
                                is_undo = true;
                                break;
                            }

                            elementCur = doc.GetElement(tempId);
                            good = Helper.is_element_of_category(elementCur, BuiltInCategory.OST_CableTray)
                                || Helper.is_element_of_category(elementCur, BuiltInCategory.OST_Conduit);
                            // Later picks: family instances other than a remaining target are
                            // ignored.
                            if (elementCur is FamilyInstance && !idPrevs.Contains(tempId)) continue;

                            if (good || (elementCur is FamilyInstance fi && MyELSE.isFSKElem(fi, false)))
                            {
                                break;
                            }
                        }
                    }
                    if (elementCur is FamilyInstance curFamInst)
                    {
                        // On reaching the target, the picked trays have their colour reset and are
                        // set to halftone in the active view.
                        Helper.SetColor(doc, wayIds, new Color(0, 0, 0), null);
                        OverrideGraphicSettings settings = new OverrideGraphicSettings();
                        settings.SetHalftone(true);

                        using (Transaction tx = new Transaction(doc))
                        {
                            tx.Start("Halftone");
                            foreach (ElementId id in wayIds)
                                doc.ActiveView.SetElementOverrides(id, settings);
                            tx.Commit();
                        }
                        eStartId = elem.Id;
                        eEndId = curFamInst.Id;
                        // The target is removed; once no targets remain, is_break ends the outer
                        // loop after this wire is made.
                        idPrevs.Remove(elementCur.Id);
                        if (idPrevs.Count == 0)
                        {
                            all_traces.RemoveAt(0);
                            if (all_traces.Count == 0)
                                is_break = true;
                            else
                            {
                                elem = all_traces[0].familyInstance;
                                idPrevs = all_traces[0].manual_path.Select(x => x.Id).ToList();
                                Helper.SetColor(doc, idPrevs, goodColor, null);
                            }
                        }
                        if (!is_break)
                        {
                            Helper.SetColor(doc, new List<ElementId> { elem.Id }, pathColor, null);
                        }
                        var provIds = new List<ElementId>();
                        // Direct link: ModelProvod.CreateProvod3 joins start and target with no
                        // tray.
                        if (nWork == -1)
                        {
                            var famElemStart = doc.GetElement(eStartId) as FamilyInstance;
                            var ns = ModelProvod.CreateProvod3(doc, famElemStart, curFamInst, 1);
                            if (ns != null)
                            {
                                var nsIds = ns.Select(x => x.provFamInst.Id).ToList();
                                newIds.AddRange(nsIds);
                                Helper.SetColor(doc, nsIds, new Color(255, 0, 0), null);
                            }
                        }
                        else
                        {
                            // curProv is the same object as prevs.Last(); CompareBegEnd extends it
                            // with turn points and the target origin. Its temporary wire is then
                            // replaced: first a wire on its tray, then plain connectors between
                            // successive points.
                            CompareBegEnd(curProv, elementCur);
                            Trace.provodTmp lastProv = prevs.Last();
                            if (lastProv.provTmpId != null)
                                using (Transaction trn = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                                {
                                    trn.Start();
                                    doc.Delete(lastProv.provTmpId);
                                    newIds.Remove(lastProv.provTmpId);
                                    trn.Commit();
                                }
                            var pnew = ModelProvod.CreateOneProvod(doc, lastProv.elemBegPoint, lastProv.elemEndPoints[0], null, null, lastProv.trayId);
                            if (pnew != null) provIds.Add(pnew.provFamInst.Id);
                            for (int t = 1; t < lastProv.elemEndPoints.Count; t++)
                            {
                                pnew = ModelProvod.CreateOneProvod(doc, lastProv.elemEndPoints[t - 1], lastProv.elemEndPoints[t], null, null, null);
                                if (pnew != null) provIds.Add(pnew.provFamInst.Id);
                            }
                            newIds.AddRange(provIds);
                            Helper.SetColor(doc, provIds, new Color(255, 0, 0), null);
                        }
                        // Trace.UseOldOrNewIfTraceExists receives the start and target ids with
                        // the new wires.
                        Trace.UseOldOrNewIfTraceExists(doc, eStartId.IntegerValue, eEndId.IntegerValue, newIds, false);
                        // With line settings, direct links get only a designation, routed wires
                        // also get the section, and all get the line name.
                        if (cabLinParams != null)
                        {
                            using (Transaction tr = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                            {
                                tr.Start();
                                foreach (var itl in newIds)
                                {
                                    var fiw = doc.GetElement(itl) as FamilyInstance;
                                    if (nWork == -1) Tools.SetObozn(fiw, cabLinParams.tipCab);
                                    else Tools.SetOboznNaim(fiw, cabLinParams.tipCab, cabLinParams.sechCab);
                                    Helper.CSetGetParams.SetParam(fiw, FSKParams.LookupParams.fskLineName, cabLinParams.linName);
                                }
                                tr.Commit();
                            }
                        }
                        // lastRes keeps this route's wires and ids; newIds is cleared for any
                        // later run.
                        lastRes = (newIds, eStartId.IntegerValue, eEndId.IntegerValue);
                        newIds = new List<ElementId>();
                        break;
                    }
                    else if (is_undo)
                    {
                        Trace.provodTmp _prev = prevs.Last();
                        ElementId idTray = _prev.provTmpId;
                        ElementId devTray = _prev.trayId;
                        if (devTray != null)
                        {
                            Helper.SetColor(doc, devTray, new Color(0, 0, 0), null, 0);
                            OverrideGraphicSettings settings = new OverrideGraphicSettings();
                            settings.SetHalftone(true);

                            using (Transaction tx = new Transaction(doc))
                            {
                                tx.Start("Halftone");
                                doc.ActiveView.SetElementOverrides(devTray, settings);
                                tx.Commit();
                            }
                        }
                        using (Transaction trn = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                        {
                            trn.Start();
                            doc.Delete(idTray);
                            if (_prev.allProvoda.Count > 1)
                            {
                                for (int t = 1; t < _prev.allProvoda.Count; t++)
                                {
                                    doc.Delete(_prev.allProvoda[t]);
                                }
                            }
                            prevs.Remove(_prev);
                            curProv = prevs.Last();
                            if (curProv.trayId != null) elementCur = doc.GetElement(curProv.trayId);
                            trn.Commit();
                        }
                        is_undo = false;
                    }
                    else
                    {
                        // Tray pick: the tray is marked and curProv advanced. The previous
                        // segment's temporary wire is redrawn along its final turn points, and the
                        // new segment gets a temporary wire to the tray end; provTmpId lets the
                        // next pick replace that wire.
                        resChs.Add(elementCur.Id);
                        Helper.SetColor(doc, elementCur.Id, okColor, null, 0);
                        wayIds.Add(elementCur.Id);
                        curProv = CompareBegEnd(curProv, elementCur);
                        Trace.provodTmp prevTmp = prevs.Last();
                        prevs.Add(curProv);

                        var provIds = new List<ElementId>();

                        if (prevTmp.provTmpId != null)
                        {
                            Element oldProv = doc.GetElement(prevTmp.provTmpId);
                            if (oldProv != null && oldProv.IsValidObject)
                                using (Transaction trn = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                                {
                                    trn.Start();
                                    doc.Delete(prevTmp.provTmpId);
                                    trn.Commit();
                                }
                        }
                        var pnew = ModelProvod.CreateOneProvod(doc, prevTmp.elemBegPoint, prevTmp.elemEndPoints[0], null, null, prevTmp.trayId);
                        if (pnew != null)
                        {
                            prevTmp.provTmpId = pnew.provFamInst.Id;
                            provIds.Add(pnew.provFamInst.Id);
                        }
                        for (int t = 1; t < prevTmp.elemEndPoints.Count; t++)
                        {
                            pnew = ModelProvod.CreateOneProvod(doc, prevTmp.elemEndPoints[t - 1], prevTmp.elemEndPoints[t], null, null, null);
                            if (pnew != null) provIds.Add(pnew.provFamInst.Id);
                        }
                        // The ids of the previous segment's redrawn wires are stored on the new
                        // segment.
                        curProv.allProvoda = new List<ElementId>(provIds);
                        ElementId curProvId = ModelProvod.CreateOneProvod(doc, curProv.elemBegPoint, curProv.elemEndPoints[0], null, null, curProv.trayId)?.provFamInst.Id;
                        curProv.provTmpId = curProvId;
                        if (curProvId != null) provIds.Add(curProvId);
                        newIds.AddRange(provIds);
                        Helper.SetColor(doc, provIds, new Color(255, 0, 0), null);
                    }
                }
                if (is_break) break;
                nWork = 0;
            }

            List<ElementId> validIds = null;
            if (lastRes.Item1 != null)
            {
                // Wires deleted during the session are filtered out of the returned ids.
                validIds = lastRes.Item1.FindAll(x =>
                {
                    Element el = doc.GetElement(x);
                    return el != null && el.IsValidObject;
                });
            }
            return (validIds, lastRes.Item2, lastRes.Item3);
        }

        /// <summary>
        /// Определяет трассировку для следующего участка при ручной трассировке разводки
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <param name="idsOnEtag"></param>
        /// <param name="begIdCur"></param>
        /// <param name="oneTrace"></param>
        public static (FamilyInstance, List<ModelProvod>, FamilyInstance, int NoErrors) DrawWiresManualRazvodka(
            UIDocument uiDoc, List<ElementId> idsOnEtag, ElementId begIdCur = null, bool oneTrace = false)
        {
            // Returns the last end element, every wire created, the last start element, and 1 in
            // NoErrors when the user chose delete. The outer loop draws trace after trace until
            // the user stops; with oneTrace it returns after one.
            Document doc = uiDoc.Document;
            var eeCurr = new List<ModelProvod>();

            FamilyInstance eCB = null;
            FamilyInstance eCur = null;

            Tools.ClearSelection(uiDoc);
            int NoErrors = 0; //No errors

            while (true)
            {
                var prevs = new List<Trace.provodTmp>();
                ElementId evElemId = null;
                ElementId endElemId = null;
                ElementId tempId = null;
                Element elementCur = null;
                int nWork = 0;
                bool stopTrace = false;

                // With no start given, the prompt repeats until MyELSE.isFSKElem accepts the pick;
                // a null pick returns what has been gathered so far.
                if (begIdCur == null)
                    while (true)
                    {
                        tempId = Helper.Prompt4Select(uiDoc, "Укажите начальный элемент");
                        if (tempId == null) return (eCur, eeCurr, eCB, NoErrors);
                        begIdCur = tempId;
                        elementCur = doc.GetElement(tempId);
                        if (MyELSE.isFSKElem(elementCur as FamilyInstance, false))
                        {
                            evElemId = tempId;
                            Helper.SetColor(doc, tempId, new Color(255, 0, 255), null, 0);
                            break;
                        }
                    }
                else
                {
                    tempId = begIdCur;
                    elementCur = doc.GetElement(tempId);
                    evElemId = tempId;
                }

                // eCB is the trace's start; picks of it count as part of the circuit.
                eCB = doc.GetElement(tempId) as FamilyInstance;

                XYZ eStartOrig = CGeometry.GetOrigin(elementCur as FamilyInstance, null);

                var curProv = new Trace.provodTmp()
                {
                    chainElem = elementCur,
                    elemBegPoint = eStartOrig,
                    elemEndPoints = new List<XYZ> { eStartOrig },
                };

                prevs.Add(curProv);

                var wayIds = new List<ElementId>();

                while (true)
                {
                    if (nWork == 0)
                    {
                        while (true)
                        {
                            tempId = Helper.Prompt4Select(uiDoc, "Укажите лоток, короб, коробку или конечный элемент");
                            // A null first pick turns the start green and opens ThreeButtons, with
                            // delete disabled when neither allProvoda nor eeCurr holds a wire. OK
                            // sets NoErrors to 1 and stops, Cancel stops, and any other result
                            // prompts again.
                            if (tempId == null)
                            {
                                Helper.SetColor(doc, elementCur.Id, new Color(0, 255, 0), null, 0);

                                ThreeButtons tb = new ThreeButtons();
                                if (allProvoda.Count == 0 && eeCurr.Count == 0)
                                    tb.buttonDel.Enabled = false;
                                var resTb = tb.ShowDialog();
                                if (resTb == DialogResult.OK)
                                {
                                    NoErrors = 1; // нужно выполнить удаление трассы
                                    stopTrace = true;
                                    break;
                                }
                                if (resTb == DialogResult.Cancel)
                                {
                                    stopTrace = true;
                                    break;
                                }
                            }
                            else
                            {
                                elementCur = doc.GetElement(tempId);
                                if (Helper.is_element_of_category(elementCur, BuiltInCategory.OST_CableTray)
                                    || Helper.is_element_of_category(elementCur, BuiltInCategory.OST_Conduit))
                                {
                                    nWork = 1;
                                    Helper.SetColor(doc, new List<ElementId> { tempId }, new Color(0, 255, 0), null);
                                    break;
                                }
                                if (elementCur is FamilyInstance fi)
                                {
                                    // Family instances whose family name contains the literal
                                    // shown are ignored.
                                    if (!fi.Symbol.FamilyName.Contains("провод"))
                                    {
                                        // A device that is not in idsOnEtag, not a box and not the
                                        // start is rejected with a message.
                                        if (!idsOnEtag.Contains(elementCur.Id) && !MyELSE.isKorobkaElem(elementCur, false) && elementCur.Id != eCB.Id)
                                            MessageBox.Show("Указанный элемент не входит в выбранную цепь");
                                        else if (MyELSE.isFSKElem(elementCur, false))
                                        {
                                            nWork = -1;
                                            Helper.SetColor(doc, new List<ElementId> { tempId }, new Color(0, 255, 0), null);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        while (true)
                        {
                            tempId = Helper.Prompt4Select(uiDoc, "Укажите лоток, короб, коробку или конечный элемент");
                            if (tempId == null)
                            {
                                // A null pick after a tray leads to the three-button dialog below.
                                nWork = -2;
                                break;
                            }
                            elementCur = doc.GetElement(tempId);
                            // The same circuit membership check applies to later picks.
                            if (elementCur is FamilyInstance && !idsOnEtag.Contains(elementCur.Id) && !MyELSE.isKorobkaElem(elementCur, false) && elementCur.Id != eCB.Id)
                                MessageBox.Show("Указанный элемент не входит в выбранную цепь");
                            else if (Helper.is_element_of_category(elementCur, BuiltInCategory.OST_CableTray)
                                || Helper.is_element_of_category(elementCur, BuiltInCategory.OST_Conduit)
                                || (elementCur is FamilyInstance fi2 && MyELSE.isFSKElem(fi2, false)))
                            {
                                nWork = 1;
                                break;
                            }
                        }
                    }
                    if (stopTrace) break;

                    // OK requests deletion and Cancel just stops; any other result continues, and
                    // since nWork stays -2 the next prompt takes the later-pick path.
                    if (nWork == -2)
                    {
                        ThreeButtons tb = new ThreeButtons();
                        if (allProvoda.Count == 0 && eeCurr.Count == 0)
                            tb.buttonDel.Enabled = false;
                        var resTb = tb.ShowDialog();
                        if (resTb == DialogResult.OK)
                        {
                            NoErrors = 1;
                            break;
                        }
                        if (resTb == DialogResult.Cancel)
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (elementCur is FamilyInstance endFi)
                        {
                            // An end device is accepted only if it is a box, belongs to idsOnEtag,
                            // or is the start itself.
                            if (!MyELSE.isKorobka(endFi, false) && !idsOnEtag.Contains(endFi.Id) && elementCur.Id != eCB.Id)
                            {
                                MessageBox.Show("Указанный элемент не входит в выбранную цепь");
                                continue;
                            }
                            Helper.SetColor(doc, wayIds, new Color(0, 0, 0), null);
                            OverrideGraphicSettings settings = new OverrideGraphicSettings();
                            settings.SetHalftone(true);

                            using (Transaction tx = new Transaction(doc))
                            {
                                tx.Start("Halftone");
                                foreach (ElementId id in wayIds)
                                    doc.ActiveView.SetElementOverrides(id, settings);
                                tx.Commit();
                            }

                            eCur = endFi;
                            endElemId = endFi.Id;

                            Helper.SetColor(doc, evElemId, new Color(0, 255, 0), null, 0);
                            Helper.SetColor(doc, endElemId, new Color(0, 255, 0), null, 0);
                            List<ElementId> newIds = new List<ElementId>();
                            var provs2Put = new List<ModelProvod>();
                            // Direct link through ModelProvod.CreateProvod3, skipped when the end
                            // is the start, which lets DrawWiresManualFromElement treat that pick
                            // as the end of tracing from the current element.
                            if (nWork == -1)
                            {
                                var famElemStart = doc.GetElement(evElemId) as FamilyInstance;
                                if (evElemId != endFi.Id)
                                {
                                    var ns = ModelProvod.CreateProvod3(doc, famElemStart, endFi, 1);
                                    if (ns != null)
                                    {
                                        newIds.AddRange(ns.Select(x => x.provFamInst.Id));
                                        provs2Put.AddRange(ns);
                                        eeCurr.AddRange(provs2Put);
                                        Helper.SetColor(doc, newIds, new Color(255, 0, 0), null);
                                    }
                                }
                            }
                            else
                            {
                                // The last segment is finalised as in DrawWiresManual_Elem2Elem,
                                // but the ModelProvod objects are collected as well.
                                CompareBegEndRazvodka(curProv, elementCur);
                                Trace.provodTmp lastProv = prevs.Last();
                                if (lastProv.provTmpId != null)
                                    using (Transaction trn = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                                    {
                                        trn.Start();
                                        doc.Delete(lastProv.provTmpId);
                                        trn.Commit();
                                    }
                                var pnew = ModelProvod.CreateOneProvod(doc, lastProv.elemBegPoint, lastProv.elemEndPoints[0], null, null, lastProv.trayId);
                                if (pnew != null)
                                {
                                    lastProv.provTmpId = pnew.provFamInst.Id;
                                    newIds.Add(pnew.provFamInst.Id);
                                    provs2Put.Add(pnew);
                                }
                                for (int t = 1; t < lastProv.elemEndPoints.Count; t++)
                                {
                                    pnew = ModelProvod.CreateOneProvod(doc, lastProv.elemEndPoints[t - 1], lastProv.elemEndPoints[t], null, null, null);
                                    if (pnew != null)
                                    {
                                        newIds.Add(pnew.provFamInst.Id);
                                        provs2Put.Add(pnew);
                                    }
                                }
                                eeCurr.AddRange(provs2Put);
                                Helper.SetColor(doc, newIds, new Color(255, 0, 0), null);
                            }
                            // begIdCur is cleared, so the next outer pass asks for a new start.
                            nWork = 0;
                            begIdCur = null;
                            break;
                        }
                        else
                        {
                            // Tray pick: as in DrawWiresManual_Elem2Elem, the previous segment is
                            // redrawn with its final turns and the new segment gets a temporary
                            // wire.
                            Helper.SetColor(doc, new List<ElementId> { elementCur.Id }, new Color(0, 255, 0), null);
                            wayIds.Add(elementCur.Id);
                            curProv = CompareBegEndRazvodka(curProv, elementCur);
                            Trace.provodTmp prevTmp = prevs.Last();
                            prevs.Add(curProv);

                            List<ElementId> newIds = new List<ElementId>();
                            var provs2Put = new List<ModelProvod>();

                            if (prevTmp.provTmpId != null)
                                using (Transaction trn = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                                {
                                    trn.Start();
                                    doc.Delete(prevTmp.provTmpId);
                                    trn.Commit();
                                }
                            var pnew = ModelProvod.CreateOneProvod(doc, prevTmp.elemBegPoint, prevTmp.elemEndPoints[0], null, null, prevTmp.trayId);
                            if (pnew != null)
                            {
                                newIds.Add(pnew.provFamInst.Id);
                                provs2Put.Add(pnew);
                            }
                            for (int t = 1; t < prevTmp.elemEndPoints.Count; t++)
                            {
                                pnew = ModelProvod.CreateOneProvod(doc, prevTmp.elemEndPoints[t - 1], prevTmp.elemEndPoints[t], null, null, null);
                                if (pnew != null)
                                {
                                    newIds.Add(pnew.provFamInst.Id);
                                    provs2Put.Add(pnew);
                                }
                            }
                            var curPnew = ModelProvod.CreateOneProvod(doc, curProv.elemBegPoint, curProv.elemEndPoints[0], null, null, curProv.trayId);
                            if (curPnew != null)
                            {
                                curProv.provTmpId = curPnew.provFamInst.Id;
                                newIds.Add(curPnew.provFamInst.Id);
                                provs2Put.Add(curPnew);
                            }
                            eeCurr.AddRange(provs2Put);
                            Helper.SetColor(doc, newIds, new Color(255, 0, 0), null);
                            nWork = 1;
                        }
                    }
                }

                // A delete request after a tray pick removes this call's wires, their extensions
                // and rbRazvodkaEtag.udlins here. A delete chosen at the first pick leaves removal
                // to the caller's needDelete handling.
                if (nWork == -2)
                {
                    if (NoErrors == 1 && eeCurr.Count > 0)
                    {
                        using (Transaction trn = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                        {
                            trn.Start();
                            foreach (ModelProvod prov in eeCurr)
                            {
                                if (prov.provFamInst.IsValidObject) doc.Delete(prov.provFamInst.Id);
                                if (prov.udlinBeg != null && prov.udlinBeg.IsValidObject) doc.Delete(prov.udlinBeg.Id);
                                if (prov.udlinEnd != null && prov.udlinEnd.IsValidObject) doc.Delete(prov.udlinEnd.Id);
                            }
                            foreach (FamilyInstance udlin in rbRazvodkaEtag.udlins)
                            {
                                if (udlin != null && udlin.IsValidObject) doc.Delete(udlin.Id);
                            }
                            trn.Commit();
                        }
                    }
                }
                else if (eeCurr.Count > 0 && endElemId != null)
                {
                    var validIds = eeCurr.Where(x => x.provFamInst.IsValidObject).Select(x => x.provFamInst.Id).ToList();
                    Trace.UseOldOrNewIfTraceExists(doc, evElemId.IntegerValue, endElemId.IntegerValue, validIds, false);
                }
                if (oneTrace) break;
            }
            return (eCur, eeCurr, eCB, NoErrors);
        }

        /// <summary>
        /// Splits the current temporary wire where it meets the next tray. If the wire's infinite
        /// line crosses the tray, the wire is replaced by wires up to the crossing plus one along
        /// the tray, returned as first and third. Otherwise it looks for a vertical jog onto the
        /// tray and returns three unsaved pieces, or three nulls when none is found.
        /// </summary>
        public static (ModelProvod, ModelProvod, ModelProvod) NextProvSegment(Document doc, ModelProvod prov_tmp_cur, Line lotok_next, ElementId idLotok_next)
        {
            //Find cross point with idLotok_next
            XYZ dir = prov_tmp_cur.p2 - prov_tmp_cur.p1;
            // The line is unbounded, so a crossing beyond the wire's own end still counts.
            Line LINE2 = Line.CreateUnbound(prov_tmp_cur.p1, dir);
            IntersectionResultArray resultArray;
            SetComparisonResult result = LINE2.Intersect(lotok_next, out resultArray);

            XYZ inter_next_pArray = prov_tmp_cur.p1;

            int nIdBegin = prov_tmp_cur.nIdBegin;
            int nIdEnd = prov_tmp_cur.nIdEnd;
            int provsQty = prov_tmp_cur.provsQty;
            int nIdTray = prov_tmp_cur.nIdTray;

            ModelProvod provTmp;
            ModelProvod provTmp2;

            if (result == SetComparisonResult.Overlap)
            {
                // Overlap here means the two lines meet; the first intersection point is used.
                inter_next_pArray = resultArray.get_Item(0).XYZPoint;
                using (Transaction trn = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    trn.Start();
                    doc.Delete(prov_tmp_cur.provFamInst.Id);
                    trn.Commit();
                }

                // provsQty wires run from p1 to the crossing on the current tray nIdTray, and one
                // wire then runs on the next tray.
                List<ModelProvod> provs_before = ModelProvod.CreateProvods(doc, prov_tmp_cur.provsQty, prov_tmp_cur.p1, inter_next_pArray, nIdBegin, nIdEnd, new ElementId(nIdTray));
                provTmp = provs_before[0];
                provTmp.provsQty = provsQty;
                provTmp.provsFIs = provs_before.Select(x => x.provFamInst).ToList();

                XYZ p3_tray = lotok_next.GetEndPoint(0);
                XYZ p4_tray = lotok_next.GetEndPoint(1);
                double dist1 = inter_next_pArray.DistanceTo(p3_tray);
                double dist2 = inter_next_pArray.DistanceTo(p4_tray);
                // The farther tray endpoint is chosen. Example: crossing at (2,0,0) with ends
                // (0,0,0) and (10,0,0): the distances are 2 and 8, so the wire runs to (10,0,0).
                XYZ other_pArray = dist1 > dist2 ? p3_tray : p4_tray;

                List<ModelProvod> provs_before2 = ModelProvod.CreateProvods(doc, 1, inter_next_pArray, other_pArray, nIdBegin, nIdEnd, idLotok_next);
                provTmp2 = provs_before2[0];
                provTmp2.provsQty = provsQty;
                provTmp2.provsFIs = provs_before2.Select(x => x.provFamInst).ToList();

                return (provTmp, null, provTmp2);
            }
            else
            {
                XYZ basZ = XYZ.BasisZ;
                // dir crossed with Z is horizontal and perpendicular to the wire, so the plane is
                // vertical and contains the wire's line.
                XYZ direction = dir.CrossProduct(basZ);
                Plane plane = Plane.CreateByNormalAndOrigin(direction, prov_tmp_cur.p1);

                var res = CGeometry.Plane_Line_Intersect(plane, lotok_next, 0.001, out XYZ iPoint, out double dist);
                if (iPoint != null)
                {
                    // A vertical line through the tray's hit point meets the wire's line directly
                    // above or below it, which gives the jog.
                    Line iPointUp = Line.CreateUnbound(iPoint, XYZ.BasisZ);

                    result = LINE2.Intersect(iPointUp, out resultArray);
                    if (result == SetComparisonResult.Overlap)
                    {
                        inter_next_pArray = resultArray.get_Item(0).XYZPoint;

                        XYZ p3_tray = lotok_next.GetEndPoint(0);
                        XYZ p4_tray = lotok_next.GetEndPoint(1);
                        double dist1 = inter_next_pArray.DistanceTo(p3_tray);
                        double dist2 = inter_next_pArray.DistanceTo(p4_tray);
                        XYZ other_pArray = dist1 > dist2 ? p3_tray : p4_tray;
                        // These three pieces come from the ModelProvod constructor with a null
                        // first argument; the current wire is not deleted in this branch.
                        var provs_before = new ModelProvod(null, prov_tmp_cur.p1, inter_next_pArray);
                        var provs_middle = new ModelProvod(null, inter_next_pArray, iPoint);

                        var provs_end = new ModelProvod(null, iPoint, other_pArray);
                        return (provs_before, provs_middle, provs_end);
                    }
                }
                // Neither a crossing nor a vertical jog was found.
                return (null, null, null);
            }
        }
    }

}
