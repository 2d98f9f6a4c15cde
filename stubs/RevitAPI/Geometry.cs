// Stand-in for the host's API (RevitAPI.dll): geometry as plain vector math; faces and solids of an element come from its box.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public double X { get; } public double Y { get; } public double Z { get; }
        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);
        /// <summary>
        /// Any index other than 0 or 1 gives Z in this stub, whereas Revit's XYZ indexer throws
        /// ArgumentOutOfRangeException for an index outside 0 to 2.
        /// </summary>
        public double this[int i] => i == 0 ? X : i == 1 ? Y : Z;
        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator -(XYZ a) => new XYZ(-a.X, -a.Y, -a.Z);
        public static XYZ operator *(XYZ a, double d) => new XYZ(a.X * d, a.Y * d, a.Z * d);
        public static XYZ operator *(double d, XYZ a) => a * d;
        public static XYZ operator /(XYZ a, double d) => new XYZ(a.X / d, a.Y / d, a.Z / d);
        public XYZ Add(XYZ o) => this + o;
        public XYZ Negate() => -this;
        public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public double GetLength() => Math.Sqrt(DotProduct(this));
        public XYZ Normalize() { double l = GetLength(); return l < 1e-12 ? Zero : this / l; }
        public double DistanceTo(XYZ o) => (this - o).GetLength();
        public bool IsZeroLength() => GetLength() < 1e-9;
        public bool IsAlmostEqualTo(XYZ o) => DistanceTo(o) < 1e-9;
        public bool IsAlmostEqualTo(XYZ o, double tol) => DistanceTo(o) < tol;
        public double AngleTo(XYZ o) { double c = DotProduct(o) / (GetLength() * o.GetLength()); return Math.Acos(Math.Max(-1, Math.Min(1, c))); }
        public override string ToString() => $"({X:0.000000000}, {Y:0.000000000}, {Z:0.000000000})";
    }

    public class UV
    {
        public double U { get; } public double V { get; }
        public UV() { }
        public UV(double u, double v) { U = u; V = v; }
        public static UV Zero => new UV(0, 0);
    }

    public abstract class GeometryObject { }

    public class IntersectionResult
    {
        public XYZ XYZPoint { get; internal set; }
        public double Distance { get; internal set; } public double Parameter { get; internal set; }
    }
    public class IntersectionResultArray : IEnumerable
    {
        internal List<IntersectionResult> items = new List<IntersectionResult>();
        public int Size => items.Count;
        public IntersectionResult get_Item(int i) => items[i];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
    public enum SetComparisonResult { Disjoint = 4, Overlap = 8, Subset = 16, Superset = 32, Equal = 64 }

    public abstract class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int i);
        public abstract double Length { get; }
        public bool IsBound { get; protected set; } = true;
        public Reference Reference { get; internal set; }
        public abstract XYZ Evaluate(double parameter, bool normalized);
        public abstract IntersectionResult Project(XYZ p);
        public double Distance(XYZ p) => Project(p).Distance;
        public abstract Curve CreateTransformed(Transform t);
        public abstract Curve CreateReversed();
        public abstract Curve CreateOffset(double d, XYZ normal);
        public abstract IList<XYZ> Tessellate();
        public abstract SetComparisonResult Intersect(Curve other, out IntersectionResultArray result);
    }

    public class Line : Curve
    {
        XYZ p0, p1;
        public XYZ Origin => p0;
        public XYZ Direction => IsBound ? (p1 - p0).Normalize() : p1;
        internal const double ShortCurveTolerance = 0.00256026455729167;
        Line(XYZ a, XYZ b, bool bound) { p0 = a; p1 = b; IsBound = bound; }
        public static Line CreateBound(XYZ a, XYZ b)
        {
            if (a.DistanceTo(b) < ShortCurveTolerance) throw new Exceptions.ArgumentsInconsistentException("Curve length is too small for Revit's tolerance.");
            return new Line(a, b, true);
        }
        public static Line CreateUnbound(XYZ origin, XYZ dir) => new Line(origin, dir.Normalize(), false);
        public override XYZ GetEndPoint(int i) { if (!IsBound) throw new Exceptions.InvalidOperationException("Line is unbound."); return i == 0 ? p0 : p1; }
        public override double Length => IsBound ? p0.DistanceTo(p1) : double.PositiveInfinity;
        public override XYZ Evaluate(double t, bool normalized) => IsBound ? p0 + (p1 - p0) * (normalized ? t : t / Length) : p0 + p1 * t;
        public override IntersectionResult Project(XYZ p)
        {
            double t = (p - p0).DotProduct(Direction);
            if (IsBound) t = Math.Max(0, Math.Min(Length, t));
            XYZ q = p0 + Direction * t;
            return new IntersectionResult { XYZPoint = q, Distance = q.DistanceTo(p), Parameter = t };
        }
        public override Curve CreateTransformed(Transform t) => IsBound ? new Line(t.OfPoint(p0), t.OfPoint(p1), true) : new Line(t.OfPoint(p0), t.OfVector(p1), false);
        public override Curve CreateReversed() => new Line(p1, p0, true);
        public override IList<XYZ> Tessellate() => new List<XYZ> { p0, p1 };
        public override Curve CreateOffset(double d, XYZ normal) { XYZ o = Direction.CrossProduct(normal).Normalize() * d; return new Line(p0 + o, IsBound ? p1 + o : p1, IsBound); }
        // пересечение двух отрезков/прямых в пространстве
        public override SetComparisonResult Intersect(Curve other, out IntersectionResultArray result)
        {
            result = null;
            // Only a Line can be passed here, and any other curve throws InvalidCastException,
            // whereas Revit's Curve.Intersect accepts curves of any kind.
            var l = (Line)other;
            XYZ d1 = Direction, d2 = l.Direction, r = l.p0 - p0, n = d1.CrossProduct(d2);
            double nn = n.DotProduct(n);
            if (nn < 1e-18)
            {
                // Parallel lines on one carrier give Equal here whatever their extents, with the
                // result left null; Revit compares the bounded extents and can give Disjoint,
                // Subset, Superset or Overlap for such lines.
                if (r.CrossProduct(d1).GetLength() > 1e-9) return SetComparisonResult.Disjoint;
                return SetComparisonResult.Equal;
            }
            double t1 = r.CrossProduct(d2).DotProduct(n) / nn, t2 = r.CrossProduct(d1).DotProduct(n) / nn;
            XYZ q1 = p0 + d1 * t1, q2 = l.p0 + d2 * t2;
            if (q1.DistanceTo(q2) > 1e-9) return SetComparisonResult.Disjoint;
            if ((IsBound && (t1 < -1e-9 || t1 > Length + 1e-9)) || (l.IsBound && (t2 < -1e-9 || t2 > l.Length + 1e-9))) return SetComparisonResult.Disjoint;
            result = new IntersectionResultArray();
            result.items.Add(new IntersectionResult { XYZPoint = q1, Parameter = t1 });
            return SetComparisonResult.Overlap;
        }
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        internal List<Curve> curves = new List<Curve>();
        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => curves.GetEnumerator();
    }

    public class Transform
    {
        public XYZ Origin { get; set; } = XYZ.Zero;
        public XYZ BasisX { get; set; } = XYZ.BasisX; public XYZ BasisY { get; set; } = XYZ.BasisY; public XYZ BasisZ { get; set; } = XYZ.BasisZ;
        public static Transform Identity => new Transform();
        public static Transform CreateTranslation(XYZ v) => new Transform { Origin = v };
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            XYZ k = axis.Normalize();
            XYZ Rot(XYZ v) => v * Math.Cos(angle) + k.CrossProduct(v) * Math.Sin(angle) + k * (k.DotProduct(v) * (1 - Math.Cos(angle)));
            var t = new Transform { BasisX = Rot(XYZ.BasisX), BasisY = Rot(XYZ.BasisY), BasisZ = Rot(XYZ.BasisZ) };
            t.Origin = origin - t.OfVector(origin);
            return t;
        }
        public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        public XYZ OfPoint(XYZ p) => Origin + OfVector(p);
        public Transform Inverse
        {
            get
            {   // базис ортонормированный
                // The transpose serves as the inverse, so only a rotation plus translation comes
                // back exact; Revit's Transform.Inverse also inverts scaled or skewed bases.
                var t = new Transform { BasisX = new XYZ(BasisX.X, BasisY.X, BasisZ.X), BasisY = new XYZ(BasisX.Y, BasisY.Y, BasisZ.Y), BasisZ = new XYZ(BasisX.Z, BasisY.Z, BasisZ.Z) };
                t.Origin = -t.OfVector(Origin);
                return t;
            }
        }
    }

    public class Plane
    {
        public XYZ Origin { get; private set; } public XYZ Normal { get; private set; }
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane { Origin = origin, Normal = normal.Normalize() };
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } public XYZ Max { get; set; }
        public Transform Transform { get; set; } = Transform.Identity;
        internal BoundingBoxXYZ Moved(Transform t)
        {
            var pts = new List<XYZ>();
            foreach (double x in new[] { Min.X, Max.X }) foreach (double y in new[] { Min.Y, Max.Y }) foreach (double z in new[] { Min.Z, Max.Z }) pts.Add(t.OfPoint(new XYZ(x, y, z)));
            return new BoundingBoxXYZ { Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)), Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)) };
        }
    }

    public class Outline
    {
        public XYZ MinimumPoint { get; set; } public XYZ MaximumPoint { get; set; }
        public Outline(XYZ min, XYZ max) { MinimumPoint = min; MaximumPoint = max; }
        internal bool Intersects(BoundingBoxXYZ b, double tol) =>
            b.Min.X <= MaximumPoint.X + tol && b.Max.X >= MinimumPoint.X - tol && b.Min.Y <= MaximumPoint.Y + tol && b.Max.Y >= MinimumPoint.Y - tol && b.Min.Z <= MaximumPoint.Z + tol && b.Max.Z >= MinimumPoint.Z - tol;
    }

    // Грань тела элемента: прямоугольник origin + u*XVector + v*YVector, u в [0,w], v в [0,h]
    public abstract class Face : GeometryObject
    {
        public Reference Reference { get; internal set; }
        public abstract double Area { get; }
        public abstract IntersectionResult Project(XYZ p);
        public abstract XYZ ComputeNormal(UV uv);
        public abstract XYZ Evaluate(UV uv);
        public abstract IList<CurveLoop> GetEdgesAsCurveLoops();
    }
    public class PlanarFace : Face
    {
        internal double w, h;
        public XYZ Origin { get; internal set; } public XYZ XVector { get; internal set; } public XYZ YVector { get; internal set; }
        public XYZ FaceNormal => XVector.CrossProduct(YVector);
        /// <summary>
        /// Area is the full w by h rectangle even where GetEdgesAsCurveLoops cuts openings for
        /// hosted instances, whereas a Revit face's area leaves its openings out.
        /// </summary>
        public override double Area => w * h;
        public override XYZ ComputeNormal(UV uv) => FaceNormal;
        public override XYZ Evaluate(UV uv) => Origin + XVector * uv.U + YVector * uv.V;
        public override IntersectionResult Project(XYZ p)
        {
            XYZ d = p - Origin; double u = d.DotProduct(XVector), v = d.DotProduct(YVector);
            if (u < -1e-9 || u > w + 1e-9 || v < -1e-9 || v > h + 1e-9) return null;
            return new IntersectionResult { XYZPoint = Evaluate(new UV(u, v)), Distance = Math.Abs(d.DotProduct(FaceNormal)) };
        }
        // контур грани от левого нижнего угла; проёмы - боксы экземпляров, размещённых на стене: проём от низа грани - вырез
        // в нижней кромке, остальные - внутренние контуры (s - вдоль грани, t - вверх)
        public override IList<CurveLoop> GetEdgesAsCurveLoops()
        {
            bool up = Math.Abs(XVector.Z) > 0.5; double W = up ? h : w, H = up ? w : h;
            XYZ P(double s, double t) => up ? Evaluate(new UV(t, s)) : Evaluate(new UV(s, t));
            (double s, double t) ST(XYZ p) { double u = (p - Origin).DotProduct(XVector), v = (p - Origin).DotProduct(YVector); return up ? (v, u) : (u, v); }
            var cuts = (Reference?.elem is Wall wall ? wall.doc.elements.Values.OfType<FamilyInstance>().Where(i => i.Host == wall && i.box != null) : Enumerable.Empty<FamilyInstance>())
                .Select(i => { var (a, b) = (ST(i.box.Min), ST(i.box.Max)); return (s1: Math.Max(0, Math.Min(a.s, b.s)), s2: Math.Min(W, Math.Max(a.s, b.s)), t1: Math.Max(0, Math.Min(a.t, b.t)), t2: Math.Min(H, Math.Max(a.t, b.t))); })
                .OrderBy(c => c.s1).ToList();
            var outer = new List<XYZ> { P(0, 0) };
            foreach (var c in cuts.Where(c => c.t1 < 1e-9)) outer.AddRange(new[] { P(c.s1, 0), P(c.s1, c.t2), P(c.s2, c.t2), P(c.s2, 0) });
            outer.AddRange(new[] { P(W, 0), P(W, H), P(0, H) });
            var loops = new List<List<XYZ>> { outer };
            loops.AddRange(cuts.Where(c => c.t1 >= 1e-9).Select(c => new List<XYZ> { P(c.s1, c.t1), P(c.s2, c.t1), P(c.s2, c.t2), P(c.s1, c.t2) }));
            return loops.Select(l => { var loop = new CurveLoop(); loop.curves.AddRange(l.Select((p, i) => (Curve)Line.CreateBound(p, l[(i + 1) % l.Count]))); return loop; }).ToList();
        }
        // луч origin+t*dir; t или -1
        internal double Hit(XYZ o, XYZ dir)
        {
            double dn = dir.DotProduct(FaceNormal); if (Math.Abs(dn) < 1e-12) return -1;
            double t = (Origin - o).DotProduct(FaceNormal) / dn;
            return t >= 0 && Project(o + dir * t) != null ? t : -1;
        }
    }

    public class FaceArray : IEnumerable<Face>
    {
        internal List<Face> items = new List<Face>();
        public int Size => items.Count;
        public IEnumerator<Face> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class Solid : GeometryObject
    {
        public FaceArray Faces { get; } = new FaceArray();
        // шесть граней бокса: 0 низ, 1 верх, 2 -X, 3 +X, 4 -Y, 5 +Y; нормали наружу
        internal static Solid OfBox(BoundingBoxXYZ b, Element owner)
        {
            var s = new Solid(); XYZ mn = b.Min, mx = b.Max; double dx = mx.X - mn.X, dy = mx.Y - mn.Y, dz = mx.Z - mn.Z;
            void F(XYZ o, XYZ xv, double w, XYZ yv, double h) =>
                s.Faces.items.Add(new PlanarFace { Origin = o, XVector = xv, YVector = yv, w = w, h = h, Reference = new Reference(owner, s.Faces.items.Count) });
            F(mn, XYZ.BasisY, dy, XYZ.BasisX, dx);
            F(new XYZ(mn.X, mn.Y, mx.Z), XYZ.BasisX, dx, XYZ.BasisY, dy);
            F(mn, XYZ.BasisZ, dz, XYZ.BasisY, dy);
            F(new XYZ(mx.X, mn.Y, mn.Z), XYZ.BasisY, dy, XYZ.BasisZ, dz);
            F(mn, XYZ.BasisX, dx, XYZ.BasisZ, dz);
            F(new XYZ(mn.X, mx.Y, mn.Z), XYZ.BasisZ, dz, XYZ.BasisX, dx);
            return s;
        }
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        internal List<GeometryObject> items = new List<GeometryObject>();
        public IEnumerator<GeometryObject> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class GeometryInstance : GeometryObject { internal GeometryElement geom; public GeometryElement GetInstanceGeometry() => geom; }

    public class Options
    {
        public bool ComputeReferences { get; set; } // ссылки на грани есть всегда
    }

    // Ссылка на элемент (face >= 0 - на грань его бокса); для связанного файла ElementId - экземпляр связи
    public class Reference
    {
        internal Element elem; internal int face = -1;
        public ElementId ElementId { get; internal set; }
        public ElementId LinkedElementId { get; internal set; } = ElementId.InvalidElementId;
        public XYZ GlobalPoint { get; internal set; }
        public Reference(Element e) { elem = e; ElementId = e.Id; }
        internal Reference(Element e, int face) : this(e) { this.face = face; }
        public Reference CreateLinkReference(RevitLinkInstance link) =>
            new Reference(elem, face) { ElementId = link.Id, LinkedElementId = elem.Id, GlobalPoint = GlobalPoint };
    }

    public enum ShellLayerType { Interior = 0, Exterior = 1 }
    public static class HostObjectUtils
    {
        static IList<Reference> Faces(Element e, params int[] idx) { var s = e.Solid(); return idx.Select(i => s.Faces.items[i].Reference).ToList(); }
        public static IList<Reference> GetTopFaces(HostObject h) => Faces(h, 1);
        public static IList<Reference> GetBottomFaces(HostObject h) => Faces(h, 0);
        // боковые грани стены - две большие вертикальные; наружная - по Wall.Orientation
        public static IList<Reference> GetSideFaces(HostObject h, ShellLayerType side)
        {
            var s = h.Solid(); XYZ orient = (h as Wall)?.Orientation ?? XYZ.BasisY;
            var f = s.Faces.items.Skip(2).Cast<PlanarFace>().OrderByDescending(x => x.Area).Take(2).OrderByDescending(x => x.FaceNormal.DotProduct(orient)).ToList();
            return new List<Reference> { (side == ShellLayerType.Exterior ? f[0] : f[1]).Reference };
        }
    }
}

namespace Autodesk.Revit.DB
{
    // Луч по боксам элементов (и элементов связей, в координатах связи)
    public enum FindReferenceTarget { Element, Mesh, Edge, Curve, Face, All }
    public class ReferenceWithContext
    {
        internal Reference r;
        public double Proximity { get; internal set; }
        public Reference GetReference() => r;
    }
    public class ReferenceIntersector
    {
        readonly ElementFilter f; readonly View3D v;
        public bool FindReferencesInRevitLinks { get; set; }
        /// <summary>
        /// The target argument is dropped, so any box face of an element that passes the filter can
        /// be hit; Revit limits hits to the requested FindReferenceTarget kind, such as faces only
        /// or whole elements.
        /// </summary>
        public ReferenceIntersector(ElementFilter f, FindReferenceTarget t, View3D v) { this.f = f; this.v = v; }
        static IEnumerable<(Element e, PlanarFace face, double t)> Hits(Document d, ElementFilter f, XYZ o, XYZ dir) =>
            d.elements.Values.Where(e => e.box != null && f.Passes(e)).SelectMany(e => e.Solid().Faces.Cast<PlanarFace>().Select(x => (e, x, x.Hit(o, dir)))).Where(h => h.Item3 >= 0);
        public ReferenceWithContext FindNearest(XYZ o, XYZ d)
        {
            XYZ dir = d.Normalize(); var doc = v.Document;
            var all = Hits(doc, f, o, dir).Where(h => !v.hidden.Contains(h.e.Id)).Select(h => (r: h.face.Reference, h.t)).ToList();
            if (FindReferencesInRevitLinks)
                foreach (var li in doc.elements.Values.OfType<RevitLinkInstance>())
                {
                    var inv = li.GetTotalTransform().Inverse;
                    all.AddRange(Hits(li.GetLinkDocument(), f, inv.OfPoint(o), inv.OfVector(dir)).Select(h => (h.face.Reference.CreateLinkReference(li), h.t)));
                }
            if (all.Count == 0) return null;
            var best = all.OrderBy(h => h.t).First();
            best.r.GlobalPoint = o + dir * best.t;
            return new ReferenceWithContext { r = best.r, Proximity = best.t };
        }
    }

    // Геометрия пространства: тело - его бокс; боковая грань ограничена стенами (модели и связей), касающимися её снаружи
    public enum SubfaceType { Top, Bottom, Side }
    public class LinkElementId
    {
        public ElementId HostElementId { get; internal set; } = ElementId.InvalidElementId;
        public ElementId LinkInstanceId { get; internal set; } = ElementId.InvalidElementId;
        public ElementId LinkedElementId { get; internal set; } = ElementId.InvalidElementId;
    }
    public class SpatialElementBoundarySubface
    {
        public SubfaceType SubfaceType { get; internal set; }
        public LinkElementId SpatialBoundaryElement { get; internal set; } = new LinkElementId();
    }
    public class SpatialElementGeometryCalculator
    {
        readonly Document doc;
        /// <summary>
        /// The boundary options are ignored, and the geometry is always the element's box; in Revit
        /// these options choose the boundary location (finish, center, core) that shapes the
        /// computed solid.
        /// </summary>
        public SpatialElementGeometryCalculator(Document d, SpatialElementBoundaryOptions o) { doc = d; }
        public SpatialElementGeometryResults CalculateSpatialElementGeometry(SpatialElement s) => new SpatialElementGeometryResults { doc = doc, solid = s.Solid() };
    }
    public class SpatialElementGeometryResults
    {
        internal Document doc; internal Solid solid;
        public Solid GetGeometry() => solid;
        public IList<SpatialElementBoundarySubface> GetBoundaryFaceInfo(Face f)
        {
            XYZ n = ((PlanarFace)f).FaceNormal;
            if (Math.Abs(n.Z) > 0.9) return new List<SpatialElementBoundarySubface> { new SpatialElementBoundarySubface { SubfaceType = n.Z > 0 ? SubfaceType.Top : SubfaceType.Bottom } };
            var pf = (PlanarFace)f; XYZ a = pf.Origin, b = pf.Evaluate(new UV(pf.w, pf.h)) + n;
            var zone = new Outline(new XYZ(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z)), new XYZ(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z)));
            // стены модели и её элементы с параметром "Граница помещения" = 1 (колонны)
            var res = doc.elements.Values.Where(w => (w is Wall || w.LookupParameter("Граница помещения")?.AsInteger() == 1) && w.box != null && zone.Intersects(w.box, -1e-6))
                .Select(w => new SpatialElementBoundarySubface { SubfaceType = SubfaceType.Side, SpatialBoundaryElement = new LinkElementId { HostElementId = w.Id } }).ToList();
            foreach (var li in doc.elements.Values.OfType<RevitLinkInstance>())
                res.AddRange(li.GetLinkDocument().elements.Values.OfType<Wall>().Where(w => w.box != null && zone.Intersects(w.box.Moved(li.GetTotalTransform()), -1e-6))
                    .Select(w => new SpatialElementBoundarySubface { SubfaceType = SubfaceType.Side, SpatialBoundaryElement = new LinkElementId { LinkInstanceId = li.Id, LinkedElementId = w.Id } }));
            return res;
        }
    }
}
