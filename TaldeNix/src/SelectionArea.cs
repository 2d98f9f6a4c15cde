/*
 * Provides Revit add-in helpers that work from cable tray location curves and their width and
 * height parameters. From these they derive side and top or bottom edge lines, extreme points, a
 * midpoint between two trays and the side on which one curve or face lies relative to another.
 * Most geometry methods are static and keep no shared state. They chain through GetCurve, the
 * half-width offsets and ChangeLineLength, which stretches a line so that projections onto it
 * reach far past its ends. The outer class adds wall filtering, element and face picking that can
 * descend into loaded link documents, and lookup of link documents by path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace TaldeNix
{
    public class SelectionArea
    {
        public class Geometry
        {
            /// <summary>
            /// Returns the 2×2 matrix {{0, -s}, {s, 0}} with s = Math.Sign(location): for location
            /// 3 it is {{0, -1}, {1, 0}}, a quarter-turn counterclockwise on column vectors; for -3
            /// it is the clockwise turn; for 0 both entries become zero.
            /// </summary>
            public double[,] ortoMatrix(double location)
            {

                var matrix = new double[,]
                        {
                        { 0.0 , 1.0 },
                        { 1.0 , 0.0 }
                        };
                matrix[0, 1] *= -Math.Sign(location);
                matrix[1, 0] *= Math.Sign(location);
                return matrix;
            }
            public static Autodesk.Revit.DB.XYZ MovePointInVector(
                XYZ p1, XYZ p2, double lengthP1P2, double lengthP2P3)
            {

                // The result is the point at distance lengthP2P3 from p1 toward p2 when lengthP1P2
                // is |p2 - p1|; lengthP1P2 must be nonzero. Example: p1 (0,0,0), p2 (10,0,0),
                // lengths 10 and 4 give (4,0,0).
                double k = lengthP2P3 / lengthP1P2;
                return p1 + (p2 - p1) * k;
            }

            public static Curve MoveLineByZ(Curve curve, double Z)
            {
                var p1 = curve.GetEndPoint(0);
                var p2 = curve.GetEndPoint(1);
                // Both endpoints move by the same dZ, so the start lands exactly on Z and the
                // slope is kept; the result is always the straight line between the moved
                // endpoints, even for a curved input.
                var dZ = Z - p1.Z;
                p1 += XYZ.BasisZ * dZ;
                p2 += XYZ.BasisZ * dZ;
                return Line.CreateBound(p1, p2);
            }

            public static XYZ getVectorCoordinates(XYZ p1, XYZ p2)
            {
                return new XYZ(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z);
            }
            private static double GetOffsetValue(
                IntersectionResult project, XYZ p2, Line line)
            {

                var p1 = line.GetEndPoint(0);
                var p3 = line.GetEndPoint(1);
                var v1 = p3 - p1;
                var v2 = p2 - p1;
                // Z is the negated sign of the XY cross product of the line direction and the
                // vector to p2. For line (0,0)->(1,0) and p2 (0,1) the cross is 1, so the distance
                // comes back negative; points on the other side give a positive value.
                var Z = -Math.Sign(v1.X * v2.Y - v2.X * v1.Y);
                return project.Distance * Z;
            }
            public static XYZ GetCenterBetweenTrays(
                Element mainTray, Element leftTray, Element rightTray)
            {

                var curve = GetCurve(mainTray);
                var curveL = GetCurve(leftTray);
                var curveR = GetCurve(rightTray);

                // Each side curve is reversed when its XY direction opposes the main tray. This
                // keeps the negative and positive half-width offsets below on consistent sides of
                // the main tray.
                if (!IsColinear(curve, curveL))
                    curveL = curveL.CreateReversed();

                if (!IsColinear(curve, curveR))
                    curveR = curveR.CreateReversed();

                curveL = GetExtremeLeftLine(leftTray, curveL);
                curveR = GetExtremeRightLine(rightTray, curveR);

                // The right curve's midpoint, or failing that one of its endpoints, is projected
                // onto the extended left curve. If no projection is found, the roles are swapped
                // before giving up with null.
                var (center, project) = GetProjectBetweenTwoCurves(curveL, curveR);

                if (center == null || project == null)
                {
                    (center, project) = GetProjectBetweenTwoCurves(curveR, curveL);

                    if (center == null || project == null)
                        return null;
                }

                // The midpoint of the chosen point and its projection lies halfway across the gap,
                // at the Z of whichever curve was projected onto.
                return (center + project.XYZPoint) / 2;
            }

            private static (XYZ, IntersectionResult) GetProjectBetweenTwoCurves(
                Curve curve1, Curve curve2)
            {

                // Stretching curve1 to 99999999 about its start point lets projections land on the
                // infinite line rather than clamping at the original endpoints.
                curve1 = ChangeLineLength(curve1, 99999999);

                var p1 = curve1.GetEndPoint(0);
                var p2 = curve1.GetEndPoint(1);

                var p3 = curve2.GetEndPoint(0);
                // The curve2 endpoints are flattened to curve1's start height so that the
                // projection measures only the horizontal separation.
                p3 = new XYZ(p3.X, p3.Y, p1.Z);

                var p4 = curve2.GetEndPoint(1);
                p4 = new XYZ(p4.X, p4.Y, p1.Z);

                var center = (p3 + p4) / 2;
                XYZ point = null;

                var project = curve1.Project(center);

                if (project == null)
                {

                    project = curve1.Project(p3);

                    if (project == null)
                    {
                        project = curve1.Project(p4);

                        if (project == null)
                            return (null, null);

                        point = p4;
                    }
                    else point = p3;

                }
                else point = center;

                // Returns the point that was actually projected (midpoint, else start, else end)
                // together with its projection, or (null, null) when all three fail.
                return (point, project);
            }

            public static Position GetPosition(PlanarFace face, Curve curve)
            {
                var p1 = curve.GetEndPoint(0);
                var p2 = curve.GetEndPoint(1);
                var p3 = p2 - p1;

                var center = (p1 + p2) / 2;
                XYZ p4 = null;

                // The face is tried with the curve midpoint first, then the end point, then the
                // start point; the first projection that succeeds gives p4.
                var project = face.Project(center);

                if (project == null)
                {
                    project = face.Project(p2);

                    if (project == null)
                    {
                        project = face.Project(p1);

                        if (project == null)
                        {
                            // When no point projects onto the face, the user is told the route
                            // cannot be shifted to the wall, and RIGHT is returned as the
                            // fallback.
                            TaskDialog.Show("Revit", "Не удается сместить трассу к стене.\n");
                            return Position.RIGHT;
                        }
                        p4 = project.XYZPoint;
                    }
                    else p4 = project.XYZPoint;
                }
                else p4 = project.XYZPoint;

                var p5 = p4 - p1;
                var p6 = Line.CreateBound(p1, p4);
                // Only X and Y enter the cross product, so height differences between the curve
                // and the face never affect the side chosen.
                var Z = Math.Sign(p3.X * p5.Y - p5.X * p3.Y);

                // The sign of the 2D cross product of the curve direction (p3) and the vector from
                // p1 to the face point (p5) decides the side: positive means the face point lies
                // to the left of the curve direction, and it is reported here as RIGHT. Zero (the
                // face point on the curve's line) goes on to the BEHIND, BEYOND and BETWEEN checks.
                if (Z > 0) return Position.RIGHT;
                else if (Z < 0) return Position.LEFT;
                else if (p3.X * p5.X < 0 || p3.Y * p5.Y < 0) return Position.BEHIND;
                else if (curve.Length < p6.Length) return Position.BEYOND;
                else if (p1 == p4) return Position.ORIGIN;
                else if (p2 == p4) return Position.DESTINATION;
                else return Position.BETWEEN;
            }
            /// <summary>
            /// Uses BasisX as the plane normal when both endpoints share X and BasisY when they
            /// share Y. A line of constant X or Y through p1 then lies in that plane; every other
            /// line gets a horizontal plane.
            /// </summary>
            private static SketchPlane NewSketchPlanePassLine(Document doc, Line line)
            {
                var p1 = line.GetEndPoint(0);
                var p2 = line.GetEndPoint(1);
                XYZ line_dir;

                if (p1.X == p2.X)
                    line_dir = XYZ.BasisX;
                else if (p1.Y == p2.Y)
                    line_dir = XYZ.BasisY;
                else
                    line_dir = XYZ.BasisZ;

                Plane plane = Plane.CreateByNormalAndOrigin(line_dir, p1);
                return SketchPlane.Create(doc, plane);
            }

            public static ModelLine CreateModelLine(Document doc, XYZ p, XYZ q)
            {
                // Endpoints closer than 0.0001 give null with no transaction started.
                if (p.DistanceTo(q) < 0.0001)
                    return null;

                var diff = q - p;
                var cross_X_Y = Math.Abs(diff.X) + Math.Abs(diff.Y);

                // Any horizontal extent above 0.001 uses BasisZ, otherwise BasisY, so that the
                // cross product below is never zero for a vertical line. Example: diff (0,0,h)
                // crossed with BasisY gives (-h,0,0), an X-facing plane; diff (1,0,0) crossed with
                // BasisZ gives (0,-1,0), a vertical plane containing the line.
                var dir = cross_X_Y > 0.001
                    ? XYZ.BasisZ
                    : XYZ.BasisY;

                var norm = diff.CrossProduct(dir).Normalize();

                var plane = Plane.CreateByNormalAndOrigin(norm, p);

                // The method starts and commits its own transaction, so the caller must not
                // already have one open on doc.
                Transaction trans = new Transaction(doc);
                trans.Start("Create Plane");

                var sketchPlane = SketchPlane.Create(doc, plane);
                Line l = Line.CreateBound(p, q);

                // Family documents need FamilyCreate, while project documents use Create.
                var modelLine = doc.IsFamilyDocument
                    ? doc.FamilyCreate.NewModelCurve(l, sketchPlane)
                    : doc.Create.NewModelCurve(l, sketchPlane);

                trans.Commit();

                return modelLine as ModelLine;
            }

            public List<Line> GetAllSystem(Element SelectedElement)
            {

                List<Line> retList = new List<Line>();
                return retList;
            }
            private static Curve GetExtremeRightLine(Element element, Curve NormalCurve)
            {
                var parameter = element.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM);
                // Half the tray width offsets the centreline to one side edge; GetExtremeLeftLine
                // uses the negated value, so the two methods give opposite edges for the same
                // curve.
                double offSet = parameter.AsDouble() / 2;
                return NormalCurve.CreateOffset(offSet, XYZ.BasisZ);
            }

            private static Curve GetExtremeLeftLine(Element element, Curve NormalCurve)
            {
                var parameter = element.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM);
                double offSet = parameter.AsDouble() / 2;
                return NormalCurve.CreateOffset(-offSet, XYZ.BasisZ);
            }
            public static Position GetPosition(Curve rightCurve, Curve nextCurve)
            {
                var p1 = new XYZ(rightCurve.GetEndPoint(0).X, rightCurve.GetEndPoint(0).Y, 0);
                var p2 = new XYZ(rightCurve.GetEndPoint(1).X, rightCurve.GetEndPoint(1).Y, 0);
                var p3 = new XYZ(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z);
                var p6 = Line.CreateBound(p1, p2);
                var p4 = (nextCurve.GetEndPoint(0) + nextCurve.GetEndPoint(1)) / 2;
                var p5 = new XYZ(p4.X, p4.Y, 0);
                var p7 = new XYZ(p5.X - p1.X, p5.Y - p1.Y, p5.Z - p1.Z);
                var p8 = Line.CreateBound(p1, p5);
                // Rounding the cross product to a whole number treats small sideways offsets as
                // collinear. Example: direction (10,0) and p7 (5,0.04) give 0.4, which rounds to 0
                // and falls through to the BEHIND, BEYOND and BETWEEN tests. Positive maps to LEFT
                // here, the opposite of the face overload.
                double Z = Math.Round(p3.X * p7.Y - p7.X * p3.Y);

                if (Z > 0)
                    return Position.LEFT;
                else if (Z < 0)
                    return Position.RIGHT;
                else if (p3.X * p7.X < 0 || p3.Y * p7.Y < 0)
                    return Position.BEHIND;
                else if (p6.Length < p8.Length)
                    return Position.BEYOND;
                else if (p1 == p5)
                    return Position.ORIGIN;
                else if (p2 == p5)
                    return Position.DESTINATION;
                else
                    return Position.BETWEEN;
            }

            public static Element GetTopTray(List<Element> elements)
            {
                // Ranks trays by the top at their start point (start Z plus half the height);
                // First throws on an empty list.
                return elements.OrderByDescending(x =>
                {
                    var offset = x.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble() / 2;
                    var location = (x.Location as LocationCurve).Curve.GetEndPoint(0).Z;
                    var value = location + offset;
                    return value;
                })
                    .First();
            }

            public static List<Element> GetSortTraysByDescendingZ(List<Element> elements)
            {
                // Uses the same top-at-start key as GetTopTray but keeps the whole list, highest
                // first; OrderByDescending keeps the input order for ties.
                return elements.OrderByDescending(x =>
                {
                    var location = (x.Location as LocationCurve).Curve.GetEndPoint(0);
                    return location.Z + x.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble() / 2;
                })
                    .ToList();
            }

            public static List<Element> GetSortTraysByZ(List<Element> elements)
            {
                // Sorts ascending by the bottom at the start point (start Z minus half the
                // height), lowest first, with ties left in input order.
                return elements.OrderBy(x =>
                {
                    var location = (x.Location as LocationCurve).Curve.GetEndPoint(0);
                    return location.Z - x.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble() / 2;
                })
                    .ToList();
            }

            public static Element GetBottomTray(List<Element> elements)
            {
                // Picks the tray whose bottom at its start point is lowest; an empty list throws.
                return elements.OrderBy(x =>
                {
                    var offset = x.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble() / 2;
                    var location = (x.Location as LocationCurve).Curve.GetEndPoint(0).Z;
                    var value = location - offset;
                    return value;
                })
                    .First();
            }
            private static bool IsColinear(Curve curve1, Curve curve2)
            {
                var p1 = new XYZ(curve1.GetEndPoint(0).X, curve1.GetEndPoint(0).Y, 0);
                var p2 = new XYZ(curve1.GetEndPoint(1).X, curve1.GetEndPoint(1).Y, 0);
                var p3 = new XYZ(curve2.GetEndPoint(0).X, curve2.GetEndPoint(0).Y, 0);
                var p4 = new XYZ(curve2.GetEndPoint(1).X, curve2.GetEndPoint(1).Y, 0);
                var vector1 = p2 - p1;
                var vector2 = p4 - p3;

                // Tests same XY heading, not collinearity: a dot product of zero still counts, so
                // perpendicular curves return true. Example: (1,0) and (0,1) give 0, which returns
                // true, while (1,0) and (-1,0) give -1, which returns false.
                return vector1.DotProduct(vector2) >= 0;
            }

            public static XYZ GetMaxPoint(Element top, Element right)
            {
                var maxLine = GetRightTopEdge(top);
                var rightLine = GetExtremeRightLine(right, (right.Location as LocationCurve).Curve);
                // The right tray's right side line is lifted to the height of the top tray's
                // top-right edge, so the projection below stays in that horizontal plane.
                var highZ = maxLine.GetEndPoint(0).Z;
                var p1 = rightLine.GetEndPoint(0);
                var p2 = rightLine.GetEndPoint(1);
                p1 = new XYZ(p1.X, p1.Y, highZ);
                p2 = new XYZ(p2.X, p2.Y, highZ);
                rightLine = Line.CreateBound(p1, p2);
                var center = GetVectorCenter(maxLine);
                var p4 = maxLine.GetEndPoint(0);
                var p5 = maxLine.GetEndPoint(1);
                XYZ proj = null;

                // The top edge midpoint is tried first, then its start and end points; null is
                // returned only if all three projections fail.
                var project = rightLine.Project(center);

                if (project == null)
                {
                    project = rightLine.Project(p4);

                    if (project == null)
                    {
                        project = rightLine.Project(p5);

                        if (project == null)
                            return null;

                        proj = project.XYZPoint;
                    }
                    else proj = project.XYZPoint;
                }
                else
                    proj = project.XYZPoint;

                return proj;
            }

            public static Curve ChangeLineLength(Curve curve, double nl)
            {
                var p1 = curve.GetEndPoint(0);
                var p2 = curve.GetEndPoint(1);

                p2 = MovePointInVector(p1, p2, curve.Length, nl / 2);
                // p2 is first set nl/2 from the original start; p1 is then placed twice that
                // distance back from p2. Example: (0,0,0)-(10,0,0) with nl 4 gives
                // (-2,0,0)-(2,0,0), a line of length nl centred on the original start point with
                // the same direction.
                p1 = MovePointInVector(p2, p1, nl / 2, nl);

                return Line.CreateBound(p1, p2);
            }

            public static XYZ GetMinPoint(XYZ max, Element bottom, Element left)
            {
                // The left tray's top-left edge is extended to 999999 so that max can be projected
                // onto it beyond the tray's own ends.
                var minLine = GetLeftTopEdge(left);
                minLine = ChangeLineLength(minLine, 999999);
                var point = minLine.Project(max).XYZPoint;
                var bottomLine = GetBottomEdge(bottom);
                var p0 = bottomLine.GetEndPoint(0);
                // Keeps the plan position of the projection but takes its height from the bottom
                // tray's bottom edge at that edge's start.
                point = new XYZ(point.X, point.Y, p0.Z);
                return point;
            }

            private static XYZ GetVectorCenter(Curve curve)
            {
                return (curve.GetEndPoint(0) + curve.GetEndPoint(1)) / 2;
            }

            public static Curve GetCurve(Element element)
            {
                return (element.Location as LocationCurve).Curve;
            }

            /// <summary>
            /// Raises both centreline endpoints by half the tray height, giving the top centre edge
            /// as a straight line.
            /// </summary>
            public static Curve GetTopEdge(Element element)
            {
                var curve = GetCurve(element);
                var offset = element.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble() / 2;
                var p0 = curve.GetEndPoint(0) + XYZ.BasisZ * offset;
                var p1 = curve.GetEndPoint(1) + XYZ.BasisZ * offset;
                return Line.CreateBound(p0, p1);
            }

            public static Curve GetBottomEdge(Element element)
            {
                var curve = GetCurve(element);
                // Half the height is rounded to six decimals here, unlike in the other edge
                // methods.
                var offset = Math.Round(element.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble() / 2, 6);
                var p0 = curve.GetEndPoint(0) - XYZ.BasisZ * offset;
                var p1 = curve.GetEndPoint(1) - XYZ.BasisZ * offset;
                return Line.CreateBound(p0, p1);
            }

            public static Curve GetLeftBottomEdge(Element element, Curve MainCurve = null)
            {
                var curve = GetCurve(element);

                // When MainCurve is given, the tray curve is first turned to the main tray's XY
                // heading, so the side picked matches the one the main tray uses.
                if (MainCurve != null)
                    if (!IsColinear(MainCurve, curve))
                        curve = curve.CreateReversed();

                curve = GetExtremeLeftLine(element, curve);
                var offset = element.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble() / 2;
                var p0 = curve.GetEndPoint(0) - XYZ.BasisZ * offset;
                var p1 = curve.GetEndPoint(1) - XYZ.BasisZ * offset;
                return Line.CreateBound(p0, p1);
            }

            public static ModelLine CreateLine(
                Document doc, XYZ ductPointStart, XYZ ductPointEnd)
            {

                // The line is placed on a sketch plane chosen by the (Line, Document) overload,
                // inside a transaction of its own that the caller must not already have open.
                Line line = Line.CreateBound(ductPointStart, ductPointEnd);

                Transaction trans = new Transaction(doc);
                trans.Start("Create Line");

                SketchPlane sketchPlane = NewSketchPlanePassLine(line, doc);
                ModelLine modelLine = doc.Create.NewModelCurve(line, sketchPlane) as ModelLine;

                trans.Commit();

                return modelLine;
            }
            /// <summary>
            /// Follows the same plane rule as the (Document, Line) overload, with the parameters in
            /// the opposite order.
            /// </summary>
            private static SketchPlane NewSketchPlanePassLine(Line line, Document doc)
            {
                XYZ p1 = line.GetEndPoint(0);
                XYZ p2 = line.GetEndPoint(1);
                XYZ line_dir;

                if (p1.X == p2.X)
                    line_dir = XYZ.BasisX;
                else if (p1.Y == p2.Y)
                    line_dir = XYZ.BasisY;
                else
                    line_dir = XYZ.BasisZ;

                Plane plane = Plane.CreateByNormalAndOrigin(line_dir, p1);
                return SketchPlane.Create(doc, plane);
            }

            /// <summary>
            /// Aligns the curve with MainCurve when given, then takes the right side edge lowered
            /// by half the height: the bottom-right corner line.
            /// </summary>
            public static Curve GetRightBottomEdge(Element element, Curve MainCurve = null)
            {
                var curve = GetCurve(element);

                if (MainCurve != null)
                    if (!IsColinear(MainCurve, curve))
                        curve = curve.CreateReversed();

                curve = GetExtremeRightLine(element, curve);
                var offset = element.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble() / 2;
                var p0 = curve.GetEndPoint(0) - XYZ.BasisZ * offset;
                var p1 = curve.GetEndPoint(1) - XYZ.BasisZ * offset;
                return Line.CreateBound(p0, p1);
            }

            /// <summary>
            /// Aligns the curve with MainCurve when given, then takes the left side edge raised by
            /// half the height: the top-left corner line.
            /// </summary>
            public static Curve GetLeftTopEdge(Element element, Curve MainCurve = null)
            {
                var curve = GetCurve(element);

                if (MainCurve != null)
                    if (!IsColinear(MainCurve, curve))
                        curve = curve.CreateReversed();

                curve = GetExtremeLeftLine(element, curve);
                var offset = element.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble() / 2;
                var p0 = curve.GetEndPoint(0) + XYZ.BasisZ * offset;
                var p1 = curve.GetEndPoint(1) + XYZ.BasisZ * offset;
                return Line.CreateBound(p0, p1);
            }

            /// <summary>
            /// Takes the tray's right side edge raised by half its height, with no direction
            /// alignment, so its side follows the tray's own drawing direction.
            /// </summary>
            public static Curve GetRightTopEdge(Element element)
            {
                var curve = GetCurve(element);
                curve = GetExtremeRightLine(element, curve);
                var offset = element.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble() / 2;
                var p0 = curve.GetEndPoint(0) + XYZ.BasisZ * offset;
                var p1 = curve.GetEndPoint(1) + XYZ.BasisZ * offset;
                return Line.CreateBound(p0, p1);
            }
            /// <summary>
            /// The sides and placements reported by the two GetPosition overloads.
            /// </summary>
            public enum Position
            {
                LEFT,
                RIGHT,
                BEYOND,
                BEHIND,
                BETWEEN,
                ORIGIN,
                DESTINATION
            }
        }

        /// <summary>
        /// Lets a pick accept only elements whose category id matches one of the two ids in
        /// CheckCategory.
        /// </summary>
        public class WallFilter : ISelectionFilter
        {

            private Document doc = null;
            public WallFilter(Document document)
            {
                doc = document;
            }

            public bool AllowElement(Element element)
            {

                if (element == null) return false;

                // An element with no category maps to -1, which matches neither accepted id, so it
                // is rejected.
                BuiltInCategory cate = (BuiltInCategory)(element.Category == null ? -1 : element.Category.Id.IntegerValue);

                return CheckCategory(cate);
            }

            private bool CheckCategory(BuiltInCategory cat)
            {
                return cat == BuiltInCategory.OST_Walls
                    || (int)cat == -2001352;
            }

            /// <summary>
            /// Every reference passes, so filtering relies on AllowElement alone.
            /// </summary>
            public bool AllowReference(Reference refer, XYZ point)
            {
                return true;
            }
        }
        private static bool CheckLinkFile(Element element)
        {
            Type eType = element.GetType();

            // Compares exact runtime types, so a subclass matches only when it is itself one of
            // the three types listed.
            return typeof(RevitLinkType) == eType
                || typeof(RevitLinkInstance) == eType
                || (eType == typeof(Instance));
        }

        public static PlanarFace SelectFace(UIApplication uiapp, string promt)
        {

            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            Selection selection = uidoc.Selection;
            var linkDocuments = GetLinkDocuments(doc);
            Reference pSelection = null;

            try
            {
                // PickObject throws when the user cancels, which returns null here.
                pSelection = selection.PickObject(ObjectType.Element, promt);
            }
            catch (Exception)
            {
                return null;
            }

            var elem = doc.GetElement(pSelection.ElementId);

            var pickedElem = elem;

            if (CheckLinkFile(elem))
            {
                // The link document is the loaded one whose Title appears within the picked
                // element's name; First throws if none matches.
                Document linkdoc = linkDocuments.Where(x => elem.Name.Contains(x.Title)).First();

                UIApplication uiapplication = new UIApplication(linkdoc.Application);

                UIDocument uidocument = uiapp.ActiveUIDocument;
                Reference pref = null;

                try
                {
                    // A second pick, of a linked element, is made in the active view. A cancel
                    // leaves pref null, and the element is then resolved in the link document by
                    // its linked id.
                    pref = uidocument.Selection.PickObject(ObjectType.LinkedElement, promt);
                }
                catch { }

                if (pref == null)
                    return null;

                pickedElem = linkdoc.GetElement(pref.LinkedElementId);
            }

            if (pickedElem == null)
                return null;

            return null;
        }



        private static double? GetDistanceBetweenFaceAndTray(Curve curve, Face face)
        {
            var face1 = face as PlanarFace;
            var p1 = face1.Origin;
            // The face origin is moved to the curve's start height before projecting, so the
            // distance is measured from the tray curve to that lifted origin; null comes back when
            // no projection is found.
            var p2 = new XYZ(p1.X, p1.Y, curve.GetEndPoint(0).Z);
            var project = curve.Project(p2);
            return project?.Distance;
        }

        private static PlanarFace GetBottomFace(Element elem)
        {
            // Only floors have a bottom face here; any other element, or a first bottom face that
            // is not planar, gives null.
            if (!(elem is Floor floor))
                return null;

            var bottomFaces = HostObjectUtils.GetBottomFaces(floor);
            var reference = bottomFaces.First();
            var bottomFace = floor.GetGeometryObjectFromReference(reference) as Face;

            return bottomFace as PlanarFace;
        }
        private static PlanarFace GetTopFace(Element elem)
        {
            // Returns the first top face of a floor as a PlanarFace, or null for non-floors and
            // non-planar faces.
            if (!(elem is Floor floor))
                return null;

            var topFaces = HostObjectUtils.GetTopFaces(floor);
            var reference = topFaces.First();
            var topFace = floor.GetGeometryObjectFromReference(reference) as Face;

            return topFace as PlanarFace;
        }
        public static bool EpsMore(double a, double b)
        {
            // True only when a exceeds b by more than 0.01. Example: (1.005, 1.0) gives false and
            // (1.02, 1.0) gives true.
            return (a > b) && Math.Abs(a - b) > 0.01;
        }

        private static List<Document> GetLinkDocuments(Document _doc)
        {
            var fileReferences = GetLinkedFileReferences(_doc);
            // Link paths are turned into user-visible strings so they can be compared with each
            // open document's PathName by exact, case-sensitive equality; links that are not open
            // in the application are left out.
            var linkedFileNames = fileReferences.Select(x => ModelPathUtils.ConvertModelPathToUserVisiblePath(x.GetAbsolutePath())).ToList<string>();
            var linkDocuments = _doc.Application.Documents.Cast<Document>().Where(x => linkedFileNames.Any(fileName => x.PathName.Equals(fileName))).ToList<Document>();
            return linkDocuments;
        }

        public static IEnumerable<ExternalFileReference> GetLinkedFileReferences(Document _doc)
        {
            FilteredElementCollector linkedFilecollector = new FilteredElementCollector(_doc);
            // Reads the external file reference of every link type in the document and
            // materializes them into a list.
            var fileReferences = linkedFilecollector.OfClass(typeof(RevitLinkType)).Select(x => x.GetExternalFileReference()).ToList();
            return fileReferences;
        }
    }
}
