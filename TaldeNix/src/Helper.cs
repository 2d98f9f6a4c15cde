/*
 * Static helpers for a Revit add-in. They prompt the user to pick elements, compare and project
 * points, rotate family instances, walk chains of connected MEP elements, colour elements in a
 * view, read and write parameters by name or GUID, parse numbers from text and grid cells, and
 * export a DataGridView to an Excel workbook. The static field parr is the only shared state, and
 * each SetParam overload overwrites it. SetColor with a list opens and commits its own
 * transaction, so it must not be called while another transaction is open on the document.
 * SetColorNoTran and the rotation helpers change the model without opening one, so the caller must
 * already have a transaction started.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel; // add reference Microsoft.Office.Interop.Excel
using System.Windows.Forms;
using System.Collections;
using static TaldeNix.FSKParams;
using View = Autodesk.Revit.DB.View;

namespace TaldeNix
{
    public class Helper
    {
        /// <summary>
        /// Shared scratch slot that the SetParam overloads pass as the out target when they write
        /// the mapped sibling parameter; after any SetParam call it holds that lookup's result,
        /// which may be null.
        /// </summary>
        static public Parameter parr = null;
        /// <summary>
        /// The comparison is strict, so a difference equal to eps counts as unequal: Eqq(1.00005,
        /// 1) is true, while Eqq(1.0002, 1) is false.
        /// </summary>
        static public bool Eqq(double xx, double toxx, double eps = 0.0001) // функция сравнения двух чисел с заранее заданной точностью
        {
            return Math.Abs(xx - toxx) < eps;
        }
        static public bool Eq0(double xx, double eps = 0.0001) // функция сравнения числа с нулём с заранее заданной точностью
        {
            return Math.Abs(xx) < eps;
        }
        /// <summary>
        /// Sums the absolute coordinate differences rather than taking the Euclidean distance. For
        /// (0,0,0) against (0.0004,0.0004,0.0004) the sum is 0.0012, which is not below 0.001, so
        /// the points count as different even though their true distance is about 0.0007.
        /// </summary>
        static public bool Eqq(XYZ p1, XYZ p2, double eps = 0.001)
        {
            return Math.Abs(p1.X - p2.X) + Math.Abs(p1.Y - p2.Y) + Math.Abs(p1.Z - p2.Z) < eps;
        }

        static public double mm2f(double mm) // перевод из мм в футы
        {
            return mm / GSmartConsts.ft2mm;
        }        

        /// <summary>
        /// Returns the id of a pre-selected element if there is one; otherwise it asks the user to
        /// pick a single element. It returns null when the pick is cancelled or fails.
        /// </summary>
        static public ElementId Prompt4Select(UIDocument uiDoc, string prompt)
        {
            Reference sel = null;
            ElementId res = null;

            Selection sel0 = uiDoc.Selection;
            ICollection<ElementId> ssel = sel0.GetElementIds();

            // An existing selection takes priority and no prompt is shown; with several elements
            // pre-selected, only the first that the collection yields is used.
            if (ssel.Count == 0)
            {
                try
                {
                    sel = sel0.PickObject(ObjectType.Element, prompt);
                }
                catch
                {
                    // Any exception from PickObject, including the one thrown when the user
                    // presses Escape, ends the call with null.
                    return res;
                }
                if (sel == null)
                    return res;
                res = sel.ElementId;
            }
            else
                res = ssel.First();

            return res;

        }

        /// <summary>
        /// Same flow as Prompt4Select, but resolves the chosen id to its Element in the active
        /// document. It returns null on cancel.
        /// </summary>
        static public Element Prompt4SelectReturnElem(UIDocument uiDoc, string prompt)
        {
            Reference sel = null;
            ElementId res = null;

            Selection sel0 = uiDoc.Selection;
            ICollection<ElementId> ssel = sel0.GetElementIds();

            if (ssel.Count == 0)
            {
                try
                {
                    sel = sel0.PickObject(ObjectType.Element, prompt);
                }
                catch
                {
                    return null;
                }
                if (sel == null)
                    return null;
                res = sel.ElementId;
            }
            else
                res = ssel.First();

            if (res != null)
                return uiDoc.Document.GetElement(res);
            else
                return null;
        }


        /// <summary>
        /// Returns the current selection, or the elements the user picks in a multi-pick prompt. It
        /// returns null, not an empty list, when the pick is cancelled or nothing is picked, so
        /// callers must check for null.
        /// </summary>
        static public List<ElementId> Prompt4Select_Many(UIDocument uiDoc, string prompt, bool cancelSelect = false)
        {
            ICollection<Reference> sel = null;
            ICollection<ElementId> res = null;

            Selection sel0 = uiDoc.Selection;
            ICollection<ElementId> ssel = sel0.GetElementIds();

            if (ssel.Count == 0)
            {
                try
                {
                    sel = sel0.PickObjects(ObjectType.Element, prompt);
                }
                catch
                {
                    return null;
                }
                if (sel.Count == 0)
                    return null;
                res = new List<ElementId>();
                foreach (Reference rr in sel)
                {
                    res.Add(rr.ElementId);
                }
            }
            else
            {
                // The pre-selection is used as it is; with cancelSelect set, the user's selection
                // is cleared after its ids have been taken.
                res = ssel;
                if (cancelSelect) Tools.ClearSelection(uiDoc);
            }

            return res.ToList();
        }

        /// <summary>
        /// Lets the user pick boxes one at a time until they cancel, and returns the collected ids.
        /// Each accepted pick recolours all boxes chosen so far through SetColor, which commits a
        /// transaction, so no transaction may be open when this is called.
        /// </summary>
        static public List<ElementId> Prompt4Select_ManyKorobki(UIDocument uiDoc, string prompt)
        {
            // 1 убрать выделенные элементы
            Tools.ClearSelection(uiDoc);
            List<ElementId> res = new List<ElementId>();

            while (true)
            {
                // Selection was cleared above and is not changed inside the loop, so Prompt4Select
                // prompts on every pass. A cancel returns null here, which is the only way out of
                // the loop.
                ElementId id = Prompt4Select(uiDoc, prompt);
                if (id == null)
                    return res;
                // A pick that MyELSE.isKorobkaElem rejects shows a message and re-prompts without
                // ending the loop.
                if (!MyELSE.isKorobkaElem(uiDoc.Document.GetElement(id)))
                {
                    MessageBox.Show("Необходимо указать коробку");
                    continue;
                }
                // Picking the same box twice is ignored, so the list holds no duplicates.
                if (!res.Contains(id))
                {
                    res.Add(id);
                    Helper.SetColor(uiDoc.Document, res, new Color(0, 0, 255));
                }
            }
        }


        /// <summary>
        /// Variant that reports through isSelect whether a pre-selection existed. In that case the
        /// selection is cleared and the freshly created list is returned.
        /// </summary>
        static public List<ElementId> Prompt4Select_Many(UIDocument uiDoc, string prompt, out bool isSelect)
        {
            isSelect = false;
            ICollection<Reference> sel = null;
            ICollection<ElementId> res = null;

            Selection sel0 = uiDoc.Selection;
            ICollection<ElementId> ssel = sel0.GetElementIds();

            if (ssel.Count == 0)
            {
                try
                {
                    sel = sel0.PickObjects(ObjectType.Element, prompt);
                }
                catch
                {
                    return null;
                }
                if (sel.Count == 0)
                    return null;
                res = new List<ElementId>();
                foreach (Reference rr in sel)
                {
                    res.Add(rr.ElementId);
                }
            }
            else
            {
                isSelect = true;
                res = new List<ElementId>();
                // 1 убрать выделенные элементы
                Tools.ClearSelection(uiDoc);
            }

            return res.ToList();
        }

        /// <summary>
        /// Compares the category id's integer value with the enum value; an element with no
        /// category, such as some internal or view-specific elements, gives false.
        /// </summary>
        static public bool is_element_of_category(Element e, BuiltInCategory c)
        {
            if (e.Category == null)
                return false;
            return e.Category.Id.IntegerValue.Equals((int)c);
        }
        /// <summary>
        /// Finds a family type by family name, then optionally by type name. It returns null when
        /// the family has no types or no type matches.
        /// </summary>
        static public FamilySymbol GetFamilySymbol(Document doc, string famname, string symbname = "", string defsymbname = "")
        {
            FilteredElementCollector famSymbCollector = new FilteredElementCollector(doc);
            List<FamilySymbol> fss = famSymbCollector.OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Where(a => a.FamilyName == famname).ToList();
            if (fss == null || fss.Count == 0) return null;
            // With no type name given, the first type in collector order is returned, and that
            // order is not specified by the filter.
            if (string.IsNullOrEmpty(symbname))
                return fss[0];
            else
            {
                // With a fallback name, Find returns whichever of the two names appears first in
                // the list, so the fallback can win over symbname if it comes earlier.
                if (defsymbname == "")
                    return fss.Find(x => x.Name == symbname);
                else
                    return fss.Find(x => x.Name == symbname || x.Name == defsymbname);
            }
        }


        // повернуть элемент так, чтобы dir_orig стал колинеарен с dir_target
        // центр вращения - centr или начало трансформации элемента
        static public bool RotateElementDir2Dir(Document doc, FamilyInstance famInst, XYZ centr, XYZ dir_orig, XYZ dir_target)
        {
            // AngleTo gives an angle in the range 0..π, so the two checks below cover the parallel
            // case and the opposite case, where the cross product is zero.
            double angle = dir_orig.AngleTo(dir_target);
            if (Eqq(angle, 0, 0.0001))  // направлен в ту же сторону
                return false;
            // For opposite directions the cross product has no length, so the element is turned
            // half a turn about a vertical axis through the centre instead. That matches the
            // target only when the directions are horizontal.
            if (Eqq(angle, Math.PI, 0.0001))
            {
                // разворот на 180
                XYZ p1 = centr ?? famInst.GetTransform().Origin;
                XYZ p2 = XYZ.BasisZ;
                Line axis = Line.CreateBound(p1, p1.Add(p2));
                ElementTransformUtils.RotateElement(doc, famInst.Id, axis, Math.PI);
            }
            else
            {
                XYZ p1 = centr ?? famInst.GetTransform().Origin;
                // The rotation axis is dir_orig × dir_target; by the right-hand rule, a positive
                // angle about it turns dir_orig onto dir_target.
                XYZ p2 = dir_orig.CrossProduct(dir_target);
                // A near-zero axis is rejected because Line.CreateBound fails for lines shorter
                // than the short curve tolerance.
                if (p2.GetLength() < doc.Application.ShortCurveTolerance)
                    return false;
                Line axis = Line.CreateBound(p1, p1.Add(p2));
                ElementTransformUtils.RotateElement(doc, famInst.Id, axis, angle);
            }
            return true;
        }

        /// <summary>
        /// Rotates the element so that vect_cur points along vect_target, or by half a turn about
        /// os180 when that axis is given, in which case the vectors are ignored. It returns whether
        /// a rotation was applied, and the caller's transaction must be open.
        /// </summary>
        static public bool Rotate(Document doc, Element ee, XYZ centr, XYZ vect_cur, XYZ vect_target, XYZ os180 = null, double minlen = 0.01)
        {
            bool isRot = false;
            if (os180 != null)
            {
                Line axis180 = Line.CreateBound(centr, centr.Add(os180));
                ElementTransformUtils.RotateElement(doc, ee.Id, axis180, Math.PI);
                isRot = true;
            }
            else
            {
                double angle = vect_cur.AngleTo(vect_target);
                var p2 = vect_cur.CrossProduct(vect_target);

                // The cross product's length is sin θ for unit vectors, so with minlen 0.01 any
                // angle below about 0.57° is skipped. So are opposite vectors, which need os180 to
                // be turned.
                if (!Eqq(p2.GetLength(), 0, minlen))
                {
                    Line axis = Line.CreateBound(centr, centr.Add(p2));
                    ElementTransformUtils.RotateElement(doc, ee.Id, axis, angle);
                    isRot = true;
                }
            }
            return isRot;
        }
        /// <summary>
        /// Rotates by an explicit angle in radians about os_rot through centr and always reports
        /// true; os_rot must not be zero-length or the line cannot be built.
        /// </summary>
        static public bool Rotate(Document doc, Element ee, XYZ centr, XYZ os_rot, double angle)
        {
            Line axis = Line.CreateBound(centr, centr.Add(os_rot));
            ElementTransformUtils.RotateElement(doc, ee.Id, axis, angle);
            return true;
        }

        /// <summary>
        /// Lists one C2CElemId per End or Curve connector of a cable tray, duct or MEP family
        /// instance, filled with the element at the other end when that connector is joined.
        /// Elements of other kinds give an empty list.
        /// </summary>
        static public List<C2CElemId> FindConElems(Element fi)
        {
            var res = new List<C2CElemId>();
            if (fi == null)
                return res;
            ConnectorSet conset = null;
            if (fi is CableTray)
                conset = ((CableTray)fi).ConnectorManager.Connectors;
            else if (fi is Duct)
                conset = ((Duct)fi).ConnectorManager.Connectors;
            else if (fi is FamilyInstance)
            {
                // MEPModel is null for a family instance with no MEP part: no connectors then.
                ConnectorManager conmen = ((FamilyInstance)fi).MEPModel?.ConnectorManager;
                if (conmen != null) conset = conmen.Connectors;
            }

            if (conset == null)
                return res;
            foreach (Connector cc in conset)
            {
                // Only End and Curve connectors are kept, so Logical and Reference connectors
                // never show up in the result.
                if (cc.ConnectorType != ConnectorType.End
                    && cc.ConnectorType != ConnectorType.Curve)
                    continue;
                var conel = new C2CElemId()
                {
                    elem_my_id = fi.Id,
                    con_my = cc,
                    elem_my = fi
                };
                // AllRefs includes the connector's own partners; refs owned by this same element
                // are skipped, and if several qualify, the last one found overwrites the earlier
                // ones.
                ConnectorSet conrefs = cc.AllRefs;
                ConnectorSetIterator csi = conrefs.ForwardIterator();
                while (csi.MoveNext())
                {
                    Connector cr = csi.Current as Connector;
                    if (cr == null)
                    {
                        continue;
                    }
                    else if (cr.ConnectorType == ConnectorType.End || cr.ConnectorType == ConnectorType.Curve)
                    {
                        ElementId ownerId = cr.Owner.Id;
                        if (ownerId != fi.Id)
                        {
                            conel.con_other = cr;
                            conel.owner_other_id = ownerId;
                            conel.owner_other_elem = cr.Owner;
                        }
                    }
                }
                // Connectors with no partner are still added, with con_other and owner_other_id
                // left null, and Trace7 relies on that null to stop.
                res.Add(conel);
            }
            return res;
        }

        /// <summary>
        /// Returns the first non-template orthographic 3D view in collector order, or null if the
        /// document has none.
        /// </summary>
        static public View3D Get3DView(Document doc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(View3D));
            foreach (View3D v3 in collector)
                if (v3 != null && !v3.IsTemplate && !v3.IsPerspective)
                    return v3;
            return null;
        }

        // получить проекцию точки на прямую, а также растояние от точки до прямой
        static public double GetProjection(Line line1, XYZ pp, out XYZ pproj, bool can_be_outside = true, bool getDist = false)
        {
            // Line (0,0,0)-(10,0,0) with pp=(12,3,0): dist2 = 12. With can_be_outside the
            // projection is (12,0,0), at distance 3; without it dist4 = 2 > 0, so the end (10,0,0)
            // is used, at distance about 3.606.
            pproj = null;
            double dist = 0;
            XYZ p1 = line1.GetEndPoint(0);
            // Direction is a unit vector, so dist2 is the signed distance along the line from its
            // start point.
            var a = line1.Direction;
            double dist2 = (pp - p1).DotProduct(a);  // проверка на внутренее попадание в line1
                                                     // если can_be_outside == false && dist2 за пределами отрезка, берем конец ближайший к pp
            if (can_be_outside)
            {
                pproj = p1 + a * dist2;
            }
            else
            {
                if (dist2 < 0)
                    pproj = p1;
                else
                {
                    XYZ p2 = line1.GetEndPoint(1);
                    double dist4 = (pp - p2).DotProduct(a);
                    if (dist4 > 0)
                        pproj = p2;
                    else
                        pproj = p1 + a * dist2;
                }
            }
            if (getDist)
                dist = pp.DistanceTo(pproj);

            // The return value is 0 unless getDist is set; the projected point comes back through
            // pproj either way.
            return dist;
        }
        /// <summary>
        /// Drops p1 along the plane normal onto the plane; norm_plane must be a unit vector. With
        /// p1=(1,2,5), p_plane=(0,0,1) and normal (0,0,1), dist = 4 and the result is (1,2,1).
        /// </summary>
        static public XYZ GetProjection2Plane(XYZ p1, XYZ p_plane, XYZ norm_plane)
        {
            double dist = (p1 - p_plane).DotProduct(norm_plane); // проекция отрезка на норму плоскости norm = расстояние до плоскости
            return p1 - norm_plane * dist;
        }

        // p1 - точка на на прямой line1
        // а также растояние от точки p1 до прямой
        static public double GetDistFromPointToLine(Line line1, XYZ pp, bool proj_inside = true)
        {
            // Same projection as GetProjection, but proj_inside works the other way round: true
            // clamps to the segment ends, false measures to the infinite line. The distance is
            // always returned.
            double dist = 0;
            XYZ pproj;
            XYZ p1 = line1.GetEndPoint(0);
            var a = line1.Direction;
            double dist2 = (pp - p1).DotProduct(a);  // проверка на внутренее попадание в line1
            if (!proj_inside)
            {
                pproj = p1 + a * dist2;
            }
            else
            {
                if (dist2 < 0)
                    pproj = p1;
                else
                {
                    XYZ p2 = line1.GetEndPoint(1);
                    double dist4 = (pp - p2).DotProduct(a);
                    if (dist4 > 0)
                        pproj = p2;
                    else
                        pproj = p1 + a * dist2;
                }
            }
            dist = pp.DistanceTo(pproj);

            return dist;
        }

        /// <summary>
        /// Returns the two points ordered nearest-first relative to p0; on equal distances p2 comes
        /// first.
        /// </summary>
        static public (XYZ, XYZ) NearPoint(XYZ p0, XYZ p1, XYZ p2)
        {
            double dist1 = p0.DistanceTo(p1);
            double dist2 = p0.DistanceTo(p2);
            if (dist1 < dist2)
                return (p1, p2);
            else
                return (p2, p1);
        }

        /// <summary>
        /// Orders collinear points along the line through the first two; lists with fewer than
        /// three points are returned unchanged as the same instance.
        /// </summary>
        static public List<XYZ> SortPoints(List<XYZ> ppp)
        {
            if (ppp.Count < 3)
                return ppp;
            // The key is the projection onto ppp[0]-ppp[1], so ppp[0] gets 0 and ppp[1] a negative
            // key. For (0,0,0), (1,0,0), (5,0,0) the keys are 0, -1 and -5, and the result is
            // (5,0,0), (1,0,0), (0,0,0).
            XYZ p0 = ppp[0] - ppp[1];
            var ppp_ = new List<(XYZ, double)>();
            for (int i = 0; i < ppp.Count; i++)
                ppp_.Add((ppp[i], (ppp[i] - ppp[0]).DotProduct(p0)));
            // Keys within 0.0001 of each other compare as equal, and List.Sort is not stable, so
            // such points may come out in either order.
            ppp_.Sort((x, y) => Eqq(x.Item2, y.Item2) ? 0 : (x.Item2 > y.Item2 ? 1 : -1));
            var ppp2 = new List<XYZ>();
            ppp_.ForEach(x => ppp2.Add(x.Item1));
            return ppp2;
        }


        /// <summary>
        /// Breadth-first walk over joined MEP elements, starting at elem. It returns each element
        /// reached, layer by layer, with elem first.
        /// </summary>
        static public List<Element> Trace7(Element elem)
        {
            var used = new List<ElementId>();
            var res = new List<Element>();
            List<Element> eecur = new List<Element>() { elem };
            while (eecur.Count > 0)
            {
                res.AddRange(eecur);
                // The next layer is the partners of the current layer that have not been expanded
                // yet; unjoined connectors have a null owner_other_id and are dropped, which is
                // how the walk ends.
                var el_pot = eecur.SelectMany(x => Helper.FindConElems(x)).Where(y => y.owner_other_id != null && !used.Contains(y.owner_other_id)).Select(z => z.owner_other_elem).ToList();
                used.AddRange(eecur.Select(x => x.Id));
                eecur = el_pot;
            }
            return res;
        }

        /// <summary>
        /// Single-id wrapper: a null id does nothing, and a weight of 0 leaves the line weight
        /// unchanged.
        /// </summary>
        static public void SetColor(Document doc, ElementId idd, Color color, View vid = null, int weight = 0)
        {
            if (idd != null)
                SetColor(doc, new List<ElementId>() { idd }, color, vid, weight);
        }
        /// <summary>
        /// Sets a projection-line colour override, and optionally a line weight and a solid surface
        /// colour, for each listed element in one view, inside its own transaction named "color".
        /// </summary>
        static public void SetColor(Document doc,
            List<ElementId> ids, Color color, View vid_ = null, int weight = -1, Color colorsurf = null, bool setForegr = false)
        {
            if (ids == null) return;
            OverrideGraphicSettings override_graphic = new OverrideGraphicSettings();
            override_graphic.SetProjectionLineColor(color);
            if (weight > 0)
                override_graphic.SetProjectionLineWeight(weight);

            if (colorsurf != null)
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                collector.OfClass(typeof(FillPatternElement));
                // Uses the first solid fill pattern found; First throws if the document has no
                // solid fill pattern.
                FillPatternElement solidFill = collector.OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().Where(a => a.GetFillPattern().IsSolidFill).First();
                override_graphic.SetSurfaceForegroundPatternId(solidFill.Id);
                override_graphic.SetSurfaceForegroundPatternColor(colorsurf);
            }
            else if (setForegr)
            {
                override_graphic.SetSurfaceForegroundPatternVisible(false);
            }
            View vid = null;
            // With no view given, the active view is coloured.
            if (vid_ == null)
                vid = doc.ActiveView;
            else
            {
                vid = vid_;
            }
            // Starting a transaction throws if another transaction is already open on the
            // document; use SetColorNoTran inside an open one.
            using (Transaction tr = new Transaction(doc, "color"))
            {
                tr.Start();

                foreach (ElementId iddi in ids)
                {
                    // Null ids and ids of deleted elements are skipped rather than passed to
                    // SetElementOverrides.
                    if (iddi != null && doc.GetElement(iddi) != null)
                        vid.SetElementOverrides(iddi, override_graphic);
                }

                tr.Commit();
            }
        }
        static public void SetColor(Document doc, List<FamilyInstance> fis, Color color, View vid_ = null, int weight = 0)
        {
            SetColor(doc, fis.Select(x => x.Id).ToList(), color, vid_, weight);
        }

        /// <summary>
        /// Same override as SetColor with lines only, but without its own transaction: the caller
        /// must have one started on doc.
        /// </summary>
        static public void SetColorNoTran(Document doc,
          List<ElementId> edds, Color color, View vid_ = null, int weight = 0)
        {
            if (edds == null) return;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(FillPatternElement));
            FillPatternElement solidFill = collector.OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().Where(a => a.GetFillPattern().IsSolidFill).First();
            OverrideGraphicSettings override_graphic = new OverrideGraphicSettings();
            override_graphic.SetProjectionLineColor(color);
            if (weight > 0)
                override_graphic.SetProjectionLineWeight(weight);

            View vid = null;
            if (vid_ == null)
                vid = doc.ActiveView;
            else
            {
                vid = vid_;
            }
            foreach (ElementId iddi in edds)
            {
                if (iddi != null && doc.GetElement(iddi) != null)
                    vid.SetElementOverrides(iddi, override_graphic);
            }
        }

        /// <summary>
        /// Straight-line interpolation between integer positions: n1=0, n2=10, nn=5, f1=2, f2=4
        /// gives 3. With n1 equal to n2 the double division yields infinity or NaN rather than
        /// throwing.
        /// </summary>
        static public double LinInterpol(int n1, int n2, int nn, double f1, double f2)
        {
            return f1 + (f2 - f1) / (n2 - n1) * (nn - n1);
        }

        /// <summary>
        /// Parses text with either decimal separator; null, empty or unparsable text gives 0.
        /// </summary>
        static public double My_St2D(string ss)
        {
            if (ss == "" || ss == null)
                return 0;
            double res = 0;
            try
            {
                // Commas become dots before the invariant parse, so "1,5" reads as 1.5, but
                // "1,234.5" becomes "1.234.5" and falls back to 0.
                res = double.Parse(ss.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch { }
            return res;
        }
        static public int My_St2Int(string ss)
        {
            if (ss == "" || ss == null)
                return 0;
            int res = 0;
            try
            {
                // The same comma-to-dot replacement means "3,0" becomes "3.0", which int.Parse
                // rejects, so the result is 0.
                res = int.Parse(ss.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch { }
            return res;
        }

        /// <summary>
        /// Math.Round without a MidpointRounding argument rounds midpoints to the even digit.
        /// </summary>
        static public double RR2(double xx)
        {
            return Math.Round(xx, 2);
        }
        static public double RR3(double xx)
        {
            return Math.Round(xx, 3);
        }
        public class CExcel
        {
            /// <summary>
            /// Asks for a save path and deletes any existing file at that path as soon as the
            /// dialog is confirmed, before anything is written. It returns "" on cancel.
            /// </summary>
            public static string ExcelSaveFile(string dlgFilter)
            {
                var sfd = new SaveFileDialog();
                sfd.Filter = dlgFilter;
                sfd.RestoreDirectory = true;
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (System.IO.File.Exists(sfd.FileName))
                        System.IO.File.Delete(sfd.FileName);
                    return sfd.FileName;
                }
                return "";
            }
            /// <summary>
            /// Writes the grid into a new hidden Excel workbook: the headers go on sheet row 1 and
            /// grid row i goes on sheet row i+2. The grid is treated as side-by-side blocks of ten
            /// columns, and the user is then asked where to save.
            /// </summary>
            public static void Grid2Excel(System.Windows.Forms.DataGridView dataGridView, int nRPqty)
            {
                // Any failure here is shown to the user, including one after Excel has started; Close
                // and Quit are then skipped, so the Excel process can stay open in the background.
                try
                { 
                // Creating Excel Application
                Excel.Application excel = new Excel.Application();

                // Creating new WorkBook within Excel application
                Excel.Workbook workbook = excel.Workbooks.Add(Type.Missing);

                // Creating new Excelsheet in workbook
                Excel.Worksheet worksheet = (Excel.Worksheet)workbook.Worksheets[1];

                worksheet.Activate();

                // see the excel sheet behind the program
                excel.Visible = false;

                // storing header part in Excel
                for (int i = 1; i <= dataGridView.Columns.Count; i++)
                {
                    // Sheet cells are 1-based, so grid column i-1 goes to sheet column i.
                    worksheet.Cells[1, i] = dataGridView.Columns[i - 1].HeaderText;
                    var clr1 = worksheet.Cells[1, i];
                    var cl1 = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(192, 255, 255));
                    clr1.Interior.Color = cl1;
                }

                // Column blocks start at 0, 10, 20 and so on; in each block, the row scan starts
                // at grid row 1.
                for (int dci = 0; dci < dataGridView.Columns.Count; dci+=10)
                {
                    int rii = 1;
                    while (true)
                    {
                        // Skips rows whose second column in the block is filled; rii stops at the
                        // first empty one or at the row count.
                        while (rii < dataGridView.Rows.Count && Helper.GetGridValues.GetStringFromGrid(dataGridView, rii, dci + 1) != "")
                        {
                            rii++;
                        }
                        {
                            // Sheet row rii+2 is grid row rii, and sheet columns dci+6..dci+8 are
                            // grid columns dci+5..dci+7. If rows 1-3 are filled and row 4 is
                            // empty, sheet row 6, columns 6-8, is filled with colour in block 0.
                            var clr1 = worksheet.Cells[rii + 2, dci + 6];
                            var cl1 = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(255, 127, 80));
                            clr1.Interior.Color = cl1;
                            var clr2 = worksheet.Cells[rii + 2, dci + 7];
                            clr2.Interior.Color= cl1;
                            var clr3 = worksheet.Cells[rii + 2, dci + 8];
                            clr3.Interior.Color = cl1;
                        }
                        rii++;
                        // After a block ends, an empty cell in the block's first column on the
                        // next grid row ends this column block; otherwise the scan continues into
                        // the next block of rows. Past the last grid row the block ends too.
                        string sss = rii < dataGridView.Rows.Count ? Helper.GetGridValues.GetStringFromGrid(dataGridView, rii, dci) : "";
                        if( sss == "")
                        {
                            break;
                        }
                        rii++;
                    }
                }


                // storing Each row and column value to excel sheet
                foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        // Every value is written as text, so numbers arrive in Excel as strings.
                        for (int j = 0; j < dataGridView.ColumnCount; j++)
                        {
                            var clr1 = worksheet.Cells[row.Index + 2, j + 1];
                            string qqq = Helper.GetGridValues.GetStringFromGridRow(row, j);
                            worksheet.Cells[row.Index + 2, j + 1] = qqq;
                            // The first column of each ten-column block gets a fill wherever it is
                            // not empty.
                            if ((j % 10 == 0) && (qqq != ""))
                            {
                                {
                                    var cl1 = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(217, 226, 243));
                                    clr1.Interior.Color = cl1;
                                }
                            }
                        }
                    }


                    // save the application
                    var sfd = new SaveFileDialog();
                    sfd.Filter = "Excel files (*.xlsx)|*.xlsx";
                    sfd.RestoreDirectory = true;
                    // Cancelling the dialog still closes the workbook and quits Excel, discarding
                    // the data.
                    if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        if (System.IO.File.Exists(sfd.FileName))
                            System.IO.File.Delete(sfd.FileName);
                        workbook.SaveAs(sfd.FileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    }

                    workbook.Close(0, Type.Missing, Type.Missing);
                    excel.Quit();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

        }
        /// <summary>
        /// Installs the HideWarnings failure preprocessor on the transaction's failure options; it
        /// only affects failures handled after this call, so call it before Commit.
        /// </summary>
        public static void DisWarn(Transaction tr)
        {
            var op = tr.GetFailureHandlingOptions();
            op.SetFailuresPreprocessor(new HideWarnings());
            tr.SetFailureHandlingOptions(op);
        }
        /// <summary>
        /// Returns the name of the level whose elevation is closest to the element's insertion
        /// point. The element must have a point location and the document at least one level, or
        /// this throws.
        /// </summary>
        public static string GetNearestLevel(Document doc, Element ee)
        {
            var pt1 = ee.Location as LocationPoint;
            double hh = pt1.Point.Z;

            // Levels at elevations 0 and 3.5 with Z = 2 give differences 2 and 1.5, so the second
            // is chosen; OrderBy is stable, so on ties the level that comes first in collector
            // order wins.
            var iim1 = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().Select(x => (x.Name, Math.Abs(x.Elevation - hh))).ToList();
            var iim2 = iim1.OrderBy(x => x.Item2);
            return iim2.First().Item1;
        }
        public static string GetLevelName(Document doc, Element ee)
        {
            var name = "";
            var levid = ee.LevelId;
            
            // Elements with no level of their own fall back to the "Уровень" parameter. If that
            // parameter is missing too, the nearest level by height is taken.
            if(levid == ElementId.InvalidElementId)
            {
                var pr0 = ee.LookupParameter("Уровень");
                levid = pr0?.AsElementId();
            }

            if (levid == null || levid == ElementId.InvalidElementId) name = GetNearestLevel(doc, ee);
            else
                name = doc.GetElement(levid).Name;
            return name;
        }

        public class CSetGetParams
        {
            /// <summary>
            /// Writes a string value to the named parameter and reports whether that parameter was
            /// found and writable, whether or not Set accepted the value.
            /// </summary>
            public static bool SetParam(Element ee, string parname_, string value)
            {
                string parname = parname_;
                if (ee is FamilyInstance) // ЭТО СЕМЕЙСТВО
                {
                    // For family instances a parameter mapped under another name in CParamsMap is
                    // written first, and its result is ignored.
                    var aaa = CParamsMap.parmap.IsParamInOtherMap(parname);
                    if (aaa != "")  // есть у соседей по семейству --- АККУРАТН!!!!!
                    {
                        if (Helper.CSetGetParams.GetParam(ee, aaa, out Helper.parr))
                            Helper.parr.Set(value);
                    }
                }
                // The main parameter is written after the mapped one, so when both names lead to
                // the same parameter, this value is the one that remains.
                if (GetParam(ee, parname, out Parameter par))
                {
                    par.Set(value);
                    return true;    // записали
                }
                return false;   // не записали
            }
            /// <summary>
            /// Integer variant of the string SetParam, with the same mapped-sibling write before
            /// the main one.
            /// </summary>
            public static bool SetParam(Element ee, string parname_, int value)
            {
                string parname = parname_;
                if (ee is FamilyInstance) // ЭТО СЕМЕЙСТВО
                {
                    var aaa = CParamsMap.parmap.IsParamInOtherMap(parname);
                    if (aaa != "")  // есть у соседей по семейству --- АККУРАТН!!!!!
                    {
                        if (Helper.CSetGetParams.GetParam(ee, aaa, out Helper.parr))
                            Helper.parr.Set(value);
                    }
                }
                if (GetParam(ee, parname, out Parameter par))
                {
                    par.Set(value);
                    return true;    // записали
                }
                return false;   // не записали
            }
            /// <summary>
            /// Double variant; the value must already be in Revit internal units, since Set stores
            /// it unconverted.
            /// </summary>
            public static bool SetParam(Element ee, string parname_, double value)
            {
                string parname = parname_;
                if (ee is FamilyInstance) // ЭТО СЕМЕЙСТВО
                {
                    var aaa = CParamsMap.parmap.IsParamInOtherMap(parname);
                    if (aaa != "")  // есть у соседей по семейству --- АККУРАТН!!!!!
                    {
                        if (Helper.CSetGetParams.GetParam(ee, aaa, out Helper.parr))
                            Helper.parr.Set(value);
                    }
                }
                if (GetParam(ee, parname, out Parameter par))
                {
                    par.Set(value);
                    return true;    // записали
                }
                return false;   // не записали
            }

            /// <summary>
            /// Looks up a parameter by GUID text (shared parameters) or by name, and returns true
            /// only when it exists and is not read-only. A read-only match is still returned
            /// through par.
            /// </summary>
            public static bool GetParam(Element ee, string parname_, out Parameter par)
            {
                par = null;
                if (ee == null)
                    return false;
                string parname = parname_;
                // Text that parses as a GUID is never looked up by name, so a parameter literally
                // named with a GUID string cannot be reached here.
                if (Guid.TryParse(parname, out var gg))
                {
                    par = ee.get_Parameter(gg);
                }
                else
                {
                    par = ee.LookupParameter(parname);
                }
                if (par == null)
                    return false;
                return !par.IsReadOnly; // true - можно записать
            }
            /// <summary>
            /// Same lookup as GetParam, but true for any parameter found, read-only or not.
            /// </summary>
            public static bool GetParamReadOnlyToo(Element ee, string parname_, out Parameter par)
            {
                par = null;
                if (ee == null)
                    return false;
                string parname = parname_;
                if (Guid.TryParse(parname, out var gg))
                {
                    par = ee.get_Parameter(gg);
                }
                else
                {
                    par = ee.LookupParameter(parname);
                }
                return par != null; // true - параметр найден
            }

            /// <summary>
            /// Reads a parameter's raw double through the same GUID-or-name lookup; the value stays
            /// in internal units and adsk2gs has no effect on it.
            /// </summary>
            public static bool GetParamValue(Element ee, string parname_, out double value, bool adsk2gs = true)
            {
                Parameter par = null;
                value = 0;
                string parname = parname_;
                if (Guid.TryParse(parname, out var gg))
                {
                    par = ee.get_Parameter(gg);
                }
                else
                {
                    par = ee.LookupParameter(parname);
                }
                if (par == null)
                    return false;
                // This overload does not check ee for null, unlike the int and string ones.
                value = par.AsDouble();
                return true;
            }
            public static bool GetParamValue(Element ee, string parname_, out int value)
            {
                Parameter par = null;
                value = 0;
                string parname = parname_;
                if (ee == null) return false;
                if (Guid.TryParse(parname, out var gg))
                {
                    par = ee.get_Parameter(gg);
                }
                else
                {
                    par = ee.LookupParameter(parname);
                }
                if (par == null)
                    return false;
                value = par.AsInteger();
                return true;
            }
            /// <summary>
            /// Reads a string value; a missing parameter gives false, while a parameter that exists
            /// but holds no string gives true with "".
            /// </summary>
            public static bool GetParamValue(Element ee, string parname_, out string value)
            {
                Parameter par = null;
                value = "";
                if (ee == null) return false;
                string parname = parname_;
                if (Guid.TryParse(parname, out var gg))
                {
                    par = ee.get_Parameter(gg);
                }
                else
                {
                    par = ee.LookupParameter(parname);
                }
                if (par == null)
                    return false;
                value = par.AsString();
                if (value == null) value = "";
                return true;
            }
            /// <summary>
            /// Variants that also return the Parameter; here a failed Guid constructor falls back
            /// to a lookup by name, which matches the TryParse logic above.
            /// </summary>
            public static bool GetParamValue(Element ee, string parname_, out Parameter pp, out double value)
            {
                pp = null;
                value = 0;
                string parname = parname_;
                try
                {
                    var ggg = new Guid(parname);
                    pp = ee.get_Parameter(ggg);
                }
                catch
                {
                    pp = ee.LookupParameter(parname);
                }
                if (pp == null)
                    return false;
                value = pp.AsDouble();
                return true;
            }
            public static bool GetParamValue(Element ee, string parname_, out Parameter pp, out int value)
            {
                pp = null;
                value = 0;
                string parname = parname_;
                try
                {
                    var ggg = new Guid(parname);
                    pp = ee.get_Parameter(ggg);
                }
                catch
                {
                    pp = ee.LookupParameter(parname);
                }
                if (pp == null)
                    return false;
                value = pp.AsInteger();
                return true;
            }

            /// <summary>
            /// Among all parameters with this name, takes the first whose definition is of the load
            /// classification type, or null if none is.
            /// </summary>
            private static Parameter GetClassifNagrParam(Element ee, string clnParName)										   
            {
                var ccc = ee.GetParameters(clnParName);
                return ccc.FirstOrDefault(x => x.Definition.ParameterType == ParameterType.LoadClassification);
            }
            /// <summary>
            /// Returns the classification's display text, or "" when no such parameter exists.
            /// </summary>
            public static string GetClassifNagrValue(Element ee, string clnParName)
            {
                var p = GetClassifNagrParam(ee, clnParName);
                return p == null ? "" : p.AsValueString();
            }
            /// <summary>
            /// Same lookup using the default name in LookupParams.gsClassifNagr.
            /// </summary>
            public static string GetClassifNagrValue(Element ee)
            {
                var p = GetClassifNagrParam(ee, LookupParams.gsClassifNagr);
                return p == null ? "" : p.AsValueString();
            }
            /// <summary>
            /// Like GetClassifNagrValue, but also reports whether the parameter exists, so an empty
            /// display text can be told apart from a missing parameter.
            /// </summary>
            public static bool GetClassifNagrIsParam(Element ee, string clnParName, out string res)
            {
                res = "";
                var p = GetClassifNagrParam(ee, clnParName);
                bool pres = p != null;
                if(pres) 
                    res = p.AsValueString();
                return pres;
            }
        }
        /// <summary>
        /// Line through (xx1,yy1) and (xx2,yy2), evaluated at xx: for (2,10), (3,20) and xx=2.5 it
        /// gives 15; values of xx outside the range extrapolate.
        /// </summary>
        public static double My_Interpol(double xx, double xx1, double xx2, double yy1, double yy2)
        {
            return yy1 + (xx - xx1) * (yy2 - yy1) / (xx2 - xx1);
        }

        // доступ к значениям ячеек GridView
        public class GetGridValues
        {
            /// <summary>
            /// Readers for DataGridView cells by row or column index or name; a null cell value
            /// gives "" or the supplied default.
            /// </summary>
            public static string GetStringFromRow(System.Windows.Forms.DataGridViewRow row, string column_name)
            {
                return row.Cells[column_name].Value == null ? "" : row.Cells[column_name].Value.ToString();
            }
            public static string GetStringFromGrid(System.Windows.Forms.DataGridView dgv, int nr, int nc) //индексы строки и столбца
            {
                return dgv.Rows[nr].Cells[nc].Value == null ? "" : dgv.Rows[nr].Cells[nc].Value.ToString();
            }

            public static string GetStringFromGridRow(System.Windows.Forms.DataGridViewRow dgvr, int nc) //индексы строки и столбца
            {
                return dgvr.Cells[nc].Value == null ? "" : dgvr.Cells[nc].Value.ToString();
            }

            public static string GetStringFromGridRow_sC(System.Windows.Forms.DataGridViewRow dgvr, string cc) //индексы строки и столбца
            {
                return dgvr.Cells[cc].Value == null ? "" : dgvr.Cells[cc].Value.ToString();
            }
            /// <summary>
            /// A call with three arguments binds to the overload without defVal, so this one runs
            /// only when a default is passed.
            /// </summary>
            public static string GetStringFromGrid(System.Windows.Forms.DataGridView dgv, int nr, int nc, string defVal = "") //индексы строки и столбца
            {
                return dgv.Rows[nr].Cells[nc].Value == null ? defVal : dgv.Rows[nr].Cells[nc].Value.ToString();
            }
            public static string GetStringFromGrid_nR_sC(System.Windows.Forms.DataGridView dgv, int nr, string nc, string defVal = "") //индексы строки и столбца
            {
                return dgv.Rows[nr].Cells[nc].Value == null ? defVal : dgv.Rows[nr].Cells[nc].Value.ToString();
            }
            public static string GetStringFromGrid(System.Windows.Forms.DataGridViewRow dgvr, string sc) //индексы строки и столбца
            {
                return dgvr.Cells[sc].Value == null ? "" : dgvr.Cells[sc].Value.ToString();
            }

            /// <summary>
            /// Integer readers parse the text with the current culture and throw on non-integer
            /// text; only a null cell falls back to defVal.
            /// </summary>
            public static int GetIntFromGrid(System.Windows.Forms.DataGridView dgv, int nr, int nc, string defVal = "0") //индексы строки и столбца
            {
                var cv = dgv.Rows[nr].Cells[nc].Value == null ? defVal : dgv.Rows[nr].Cells[nc].Value.ToString();
                return int.Parse(cv);
            }

            public static int GetIntFromGrid(System.Windows.Forms.DataGridView dgv, int nr, string nc, string defVal = "0") //индексы строки и столбца
            {
                var cv = dgv.Rows[nr].Cells[nc].Value == null ? defVal : dgv.Rows[nr].Cells[nc].Value.ToString();
                return int.Parse(cv);
            }
            public static int GetIntFromGrid(System.Windows.Forms.DataGridViewRow dgvr, int nc, string defVal = "0")
            {
                var cv = dgvr.Cells[nc].Value == null ? defVal : dgvr.Cells[nc].Value.ToString();
                return int.Parse(cv);
            }
            public static int GetIntFromGrid(System.Windows.Forms.DataGridViewRow dgvr, string sc, string defVal = "0")
            {
                var cv = dgvr.Cells[sc].Value == null ? defVal : dgvr.Cells[sc].Value.ToString();
                return int.Parse(cv);
            }
            public static int GetIntFromGrid(System.Windows.Forms.DataGridView dgv, string sc, int nr, string defVal = "0") //индексы строки и столбца
            {
                var dgvr = dgv.Rows[nr];
                var cv = dgvr.Cells[sc].Value == null ? defVal : dgvr.Cells[sc].Value.ToString();
                return int.Parse(cv);
            }

            public static double GetDoubleFromCell(System.Windows.Forms.DataGridViewCell cc)
            {
                // A null cell value gives 0, as empty text does.
                return My_St2D(cc.Value?.ToString());
            }
        }
        public class tttemplates
        {
            public static void NewFamilyInstance_(Document doc, Element ee)
            {
            }
            /// <summary>
            /// Builds an outline from the element's box in the active view, or its model box when
            /// it is not shown there, widened by 1 foot on every side, and queries family instances
            /// whose boxes meet it.
            /// </summary>
            public static void BoundingBox(Document doc, Element ee)
            {
                // bounding box
                BoundingBoxXYZ bb = ee.get_BoundingBox(doc.ActiveView) ?? ee.get_BoundingBox(null); // скрытый на виде - габарит модели
                // Create an Outline
                double off1 = 1.0;
                var off = new XYZ(off1, off1, off1);
                // A box from (0,0,0) to (2,2,2) becomes the outline (-1,-1,-1) to (3,3,3);
                // get_BoundingBox can return null for both views, and then this line throws.
                Outline outline1 = new Outline(bb.Min-off, bb.Max+off);
                // Create a filter
                BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(outline1);
                // промерить intersection
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    var els = collector.OfClass(typeof(FamilyInstance))
                        .WherePasses(filter).Cast<FamilyInstance>().
                        FirstOrDefault(x => x.Id == null);
                }
            }

            public static void CCollect_template(Document doc)
            {
                // faminst
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                var ss = collector.OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                    .First(x => x.Symbol.FamilyName == "GS_Register");

            }
            public static void Trans_template(Document doc)
            {
                // The transaction name is a random GUID's hash code, so each call gets a different
                // name.
                using (Transaction tr = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    tr.Start();

                    tr.Commit();
                }
            }
            public static void EEnumerator_template(ParameterSet ps)
            {
                IEnumerator o = ps.GetEnumerator();
                while (o.MoveNext())
                {
                    var item = o.Current;
                }
            }
        }

        /// <summary>
        /// One connector pairing found by FindConElems: the element and connector on this side, and
        /// the joined connector and its owner on the other.
        /// </summary>
        public class C2CElemId
        {
            public ElementId elem_my_id;         // элемент исходный
            public Element elem_my;
            public Connector con_my;
            public Connector con_other;          // коннектор другого элемента
            /// <summary>
            /// Stays null when the connector has no partner from another element, and Trace7
            /// filters on that null.
            /// </summary>
            public ElementId owner_other_id;
            public Element owner_other_elem;      // элемент другой, независимо есть ли там коннектор
        }
    }
}
