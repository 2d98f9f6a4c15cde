using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace TaldeNix
{
    /// <summary>
    /// Геометрия элементов модели; все длины во внутренних единицах (футах).
    /// </summary>
    public static class CGeometry
    {
        /// <summary>
        /// Выбор лотка (короба) и точки на нем: рабочей плоскостью вида становится плоскость через ось
        /// лотка, перпендикулярная направлению взгляда, чтобы точку можно было указать; точка
        /// проецируется на ось. false - выбор отменен или у элемента нет оси-отрезка.
        /// </summary>
        public static bool SetWorkPlaneAndPickObject(UIDocument uidoc, out Element pickedElem, out XYZ refPnt)
        {
            pickedElem = null;
            refPnt = null;
            Document doc = uidoc.Document;
            try
            {
                pickedElem = doc.GetElement(uidoc.Selection.PickObject(ObjectType.Element, "Укажите кабельный лоток или короб").ElementId);
                if (!(pickedElem.Location is LocationCurve lc && lc.Curve is Line line)) return false;
                using (Transaction tr = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    tr.Start();
                    doc.ActiveView.SketchPlane = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(doc.ActiveView.ViewDirection, line.GetEndPoint(0)));
                    tr.Commit();
                }
                Helper.GetProjection(line, uidoc.Selection.PickPoint("Укажите точку на лотке"), out refPnt, false);
                return true;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return false;
            }
        }

        /// <summary>
        /// Габариты типа по его рамке: высота по Z, ширина по X, глубина по Y.
        /// </summary>
        public static (double h, double w, double d) GetHWByBBox(FamilySymbol fs)
        {
            BoundingBoxXYZ bb = fs.get_BoundingBox(null);
            return (bb.Max.Z - bb.Min.Z, bb.Max.X - bb.Min.X, bb.Max.Y - bb.Min.Y);
        }

        /// <summary>
        /// Точка вставки экземпляра (начало его системы координат, если точки вставки нет);
        /// с преобразованием tr (например, связанного файла) - в координатах tr.
        /// </summary>
        public static XYZ GetOrigin(FamilyInstance fi, Transform tr = null)
        {
            XYZ p = fi.Location is LocationPoint lp ? lp.Point : fi.GetTransform().Origin;
            return tr == null ? p : tr.OfPoint(p);
        }

        /// <summary>
        /// Грани корпуса щита по его осям в порядке -X, +X, -Y, +Y, -Z, +Z (Y - вглубь щита, так что
        /// [2] - лицевая грань): для каждого направления наибольшая грань с такой нормалью (null, если
        /// ее нет) и сама нормаль.
        /// </summary>
        public static List<(Face, XYZ)> GetPanelFaces(Document doc, FamilyInstance panel)
        {
            Options opt = doc.Application.Create.NewGeometryOptions();
            opt.ComputeReferences = true;
            List<Face> faces = new List<Face>();
            foreach (GeometryObject go in panel.get_Geometry(opt))
            {
                IEnumerable<GeometryObject> gos = go is GeometryInstance gi ? gi.GetInstanceGeometry() : new[] { go };
                foreach (Solid solid in gos.OfType<Solid>())
                    foreach (Face f in solid.Faces) faces.Add(f);
            }
            Transform t = panel.GetTransform();
            XYZ[] dirs = { t.BasisX.Negate(), t.BasisX, t.BasisY.Negate(), t.BasisY, t.BasisZ.Negate(), t.BasisZ };
            return dirs.Select(d => (faces.Where(f => f.ComputeNormal(new UV(0, 0)).IsAlmostEqualTo(d)).OrderByDescending(f => f.Area).FirstOrDefault(), d)).ToList();
        }

        /// <summary>
        /// Пересечение прямой line (продолженной за концы) с плоскостью. false и iPoint == null, если
        /// прямая параллельна плоскости (|cos| меньше tol); dist - расстояние по направлению прямой от
        /// ее начала до точки пересечения (со знаком).
        /// </summary>
        public static bool Plane_Line_Intersect(Plane plane, Line line, double tol, out XYZ iPoint, out double dist)
        {
            iPoint = null;
            dist = 0;
            XYZ p0 = line.GetEndPoint(0);
            double cos = plane.Normal.DotProduct(line.Direction);
            if (Math.Abs(cos) < tol) return false;
            dist = plane.Normal.DotProduct(plane.Origin - p0) / cos;
            iPoint = p0 + line.Direction * dist;
            return true;
        }

        /// <summary>
        /// Концы оси кабельного лотка.
        /// </summary>
        public static void CableTrayLine(CableTray ct, out XYZ p1, out XYZ p2)
        {
            Curve c = (ct.Location as LocationCurve).Curve;
            p1 = c.GetEndPoint(0);
            p2 = c.GetEndPoint(1);
        }
    }
}
