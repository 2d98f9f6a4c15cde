/*
 * Defines CElemtrace, a tree node for tracing elements, and a Revit external command. The command
 * opens every file in a fixed folder, saves a copy of each under its own file name in a second
 * folder, and closes it. The other static and instance helpers are not called from Execute. They
 * show string-to-double checks in message boxes, list a space's boundary vertices as text, walk
 * boundary curves, and draw a square as detail lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace TaldeNix
{
    /// <summary>
    /// A node of an element tree. The constructor creates the four lists empty, but p1, p2,
    /// modprovs, elem and prev stay null until a caller sets them.
    /// </summary>
    public class CElemtrace
    {
        public bool isRoot = false;
        public XYZ p1;
        public XYZ p2;
        public List<ModelProvod> modprovs; // модель

        public Element elem;
        public int id;
        public List<FamilyInstance> fis;
        public List<FamilyInstance> fisTotal;

        /// <summary>
        /// Nothing in this class links nodes, so callers have to fill nexts and prev themselves. A
        /// new node starts with no links.
        /// </summary>
        public List<CElemtrace> nexts;
        public CElemtrace prev;

        /// <summary>
        /// Both lengths start at 0.0 until a caller assigns them.
        /// </summary>
        public double len2root;
        public double len2prev;
        public List<double> lens;

        public CElemtrace(int id_)
        {
            fis = new List<FamilyInstance>();
            fisTotal = new List<FamilyInstance>();
            nexts = new List<CElemtrace>();
            lens = new List<double>();
            id = id_;
        }
    }

    /// <summary>Отрезок границы помещения (GetBoundaries).</summary>
    public class Segment { }
}

namespace TaldeNix
{
    // With Manual mode Revit opens no transaction for the command, so any model change, such as
    // the detail curves in CreateDetailCurves, needs a Transaction that the code starts itself.
    [TransactionAttribute(TransactionMode.Manual)]

    #region rbTest___

    public class rbTest___ : IExternalCommand
    {
        private static void convert(Autodesk.Revit.ApplicationServices.Application app)
        {
            string folder = "S:\\Projects\\_BIM2_\\Setup\\RENSALOR\\Setup_RENSALOR\\Families2019\\1";
            Autodesk.Revit.DB.Document doc = null;
            try
            {
                // GetFiles returns only the top-level files, with any extension, so each of them
                // is handed to OpenDocumentFile. If any open or save throws, the exception leaves
                // the loop and the remaining files are skipped.
                foreach (var file in Directory.GetFiles(folder))
                {
                    doc = app.OpenDocumentFile(file);

                    string fileName = Path.GetFileName(file);
                    // The copy keeps the source file name, so every file maps to one fixed target
                    // path.
                    doc.SaveAs("S:\\zz\\" + fileName);
                    // Each family is closed once saved, so only one is open at a time.
                    doc.Close(false);
                    doc = null;
                }
            }
            finally
            {
                // doc is null here unless a family failed to save; that one is closed too.
                // Close(false) discards any unsaved changes.
                if (doc != null)
                    doc.Close(false);
            }
        }

        #region http post

        public static string resp = "";
        /// <summary>
        /// A single static HttpClient is shared by all instances of the command instead of being
        /// created per call.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        #endregion

        /// <summary>
        /// Only the application-level object is passed on to convert. Succeeded is returned once
        /// convert finishes, and an exception from convert propagates out of Execute.
        /// </summary>
        public Result Execute (ExternalCommandData commandData, ref string message, ElementSet elements) {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            UIApplication uiapp = commandData.Application;
            UIDocument uidoc2 = uiapp.ActiveUIDocument;
            convert(uiapp.Application);
            return Result.Succeeded;
        }
        public static List<(ElementId, double)> zzz = null;

        public static void test_str_double()
        {
            // Ten sample strings produce ten modal boxes, one after another in array order. Each
            // shows the input and the bool that Develop.CheckStringIsDouble returns for it.
            string[] tsts = new string[]
                {
                    "0.5",
                    ".7",
                    "0...7",
                    "..5",
                    "a.4",
                    "0.789",
                    "0.dd",
                    ".v",
                    "...",
                    "34.78"
                };
            foreach (string ss2 in tsts)
            {
                bool bd2 = Develop.CheckStringIsDouble(ss2);
                MessageBox.Show(string.Format("{0} = {1}", ss2, bd2));
            }
        }
        /// <summary>
        /// Возвращает список координат точек комнаты в формате "X Y".
        /// </summary>
        private List<string> getVertexPoints(Autodesk.Revit.DB.Mechanical.Space roomSpace)
        {
            // A factor of 1 leaves the coordinates in Revit internal units (feet).
            double ff = 1;
            List<string> secstrings = new List<string>();
            SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions();
            IList<IList<BoundarySegment>> mySegments = roomSpace.GetBoundarySegments(opt);
            // Only the first loop is read, taking each segment's start point, so a closed
            // rectangle of 4 segments gives 4 strings and does not repeat the first point.
            // ToString uses the current culture, so the decimal separator can be a comma. A space
            // with no boundary gives the single string "0 0".
            if (mySegments.Count > 0)
            {
                foreach (BoundarySegment mySegment in mySegments[0])
                {
                    double x1 = mySegment.GetCurve().GetEndPoint(0).X * ff;
                    double y1 = mySegment.GetCurve().GetEndPoint(0).Y * ff;
                    secstrings.Add(x1.ToString() + " " + y1.ToString());
                }
            }
            else secstrings.Add("0 0");
            return secstrings;
        }
        private void GetBoundaries(List<Segment> segments, Autodesk.Revit.DB.Mechanical.Space space)
        {
            SpatialElementBoundaryOptions boundaryOptions = new SpatialElementBoundaryOptions();

            // BoundarySegements
            IList<IList<BoundarySegment>> boundary = space.GetBoundarySegments(boundaryOptions);

            // Iterate
            foreach (IList<BoundarySegment> bSegments in boundary)
            {
                foreach (BoundarySegment bSegment in bSegments)
                {
                    // support for non-linear curves
                    Curve curve = bSegment.GetCurve();

                    // Tessellate approximates arcs and splines by a polyline; a straight line
                    // yields just its two endpoints.
                    IList<XYZ> tessPoints = curve.Tessellate();
                }
            }
        }
        /// <summary>
        /// Draws a square of side size with its lower-left corner at (x, y, 0), going up, right,
        /// down and left. For x=0, y=0, size=2 that is (0,0)→(0,2)→(2,2)→(2,0)→(0,0). It must run
        /// inside an open transaction. A size below Revit's short-curve tolerance makes CreateBound
        /// throw.
        /// </summary>
        private static void CreateDetailCurves(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ViewDrafting rr, double x, double y, double size)
        {
            Line geomLine = Line.CreateBound(new XYZ(x,
                y,
                0), new XYZ(x,
                y + size,
                0));
            Line geomLine2 = Line.CreateBound(new XYZ(x,
                y + size,
                0), new XYZ(x + size,
                y + size,
                0));
            Line geomLine3 = Line.CreateBound(new XYZ(x + size,
                y + size,
                0), new XYZ(x + size,
                y,
                0));
            Line geomLine4 = Line.CreateBound(new XYZ(x + size,
                y,
                0), new XYZ(x,
                y,
                0));
            DetailCurve dc = doc.Create.NewDetailCurve(rr,
                geomLine);
            DetailCurve dc2 = doc.Create.NewDetailCurve(rr,
                geomLine2);
            DetailCurve dc3 = doc.Create.NewDetailCurve(rr,
                geomLine3);
            DetailCurve dc4 = doc.Create.NewDetailCurve(rr,
                geomLine4);
        }
    }

    #endregion
}
