/*
 * Defines the Revit external commands behind the plugin's ribbon buttons, each entered through
 * Execute with the active UI document. The wiring and tray commands return Cancelled when
 * CAuthKeycloak.NoLic() is true or SettingProject.CheckPluginReady returns 2, and touch the model
 * only after that. The tray command has the user pick a cable tray or conduit and boxes the area
 * around it. It keeps the wire family instances in that box that run parallel to the element, adds
 * diameter and unit weight from the cable reference table, and hands them to the Lotok dialog. The
 * other commands open the user guide, an About window or a feedback page, or call login and logout
 * on CAuthKeycloak.
 */
using System;
using KeycloakCsharpAuthLib;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

#region  Revit namespaces
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using TaldeNix.Forms;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;

#endregion

namespace TaldeNix
{
    //РАЗВОДКА ОТ КАБЕЛЬНЫХ ЛОТКОВ
    [Transaction(TransactionMode.Manual)]
    public class rbRazvodkaEtag : IExternalCommand
    {
        public static List<FamilyInstance> udlins = new List<FamilyInstance>();
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            // The licence check comes first, so an unlicensed run returns before any document data
            // is read or changed.
            if (CAuthKeycloak.NoLic()) return Result.Cancelled;

            if (SettingProject.CheckPluginReady(doc) == 2) return Result.Cancelled;

            // Data loading runs only after both checks pass and before DrawWiresManualFromElement,
            // which is the one call here that works on the model.
            FSKRegister.LoadDataAll_FromRegister(doc);

            NewTrace.DrawWiresManualFromElement(uidoc);

            return Result.Succeeded;
        }

    }

    [Transaction(TransactionMode.Manual)]
    public class rbLotok : IExternalCommand
    {//Расчет лотка
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            if (CAuthKeycloak.NoLic()) return Result.Cancelled;

            if (SettingProject.CheckPluginReady(doc) == 2) return Result.Cancelled;

            // The picked point refPnt becomes the centre of the tray search box, and a cancelled
            // or failed pick ends the command.
            if (!CGeometry.SetWorkPlaneAndPickObject(uidoc, out Element pickedElem, out XYZ refPnt)) return Result.Cancelled;

            // ищем провода на подложке кабельного лотка
            double height = 0.0;
            double width = 0.0;
            double height_mm = 0;
            double width_mm = 0;

            XYZ dirLot = null;
            XYZ initPointDir = null;
            XYZ crossSect = null;
            List<ModelProvod> wires = new List<ModelProvod>();

            Outline outline = null;
            // Both extents are in millimetres and are divided by ft2mm before use. For a conduit,
            // x_extent gives the half-size of a cube. For a tray, y_extent gives the half-length
            // along its axis, so 5 mm becomes about 0.0164 ft.
            double x_extent = 5;
            double y_extent = 5;

            // Revit stores lengths in feet, so each "* GSmartConsts.ft2mm" turns a parameter value into
            // millimetres; a 0.5 ft tray width becomes 152.4 mm for the dialog.
            if (pickedElem is CableTray cableTray)
            {
                Helper.CSetGetParams.GetParamValue(pickedElem, "Высота", out height, true);
                height_mm = height * GSmartConsts.ft2mm;
                Helper.CSetGetParams.GetParamValue(pickedElem, "Ширина", out width, true);
                width_mm = width * GSmartConsts.ft2mm;
                var locCurve = cableTray.Location as LocationCurve;
                var cline = locCurve.Curve as Line;
                dirLot = cline.Direction;


                List<Helper.C2CElemId> ce = Helper.FindConElems(cableTray);
                // The X basis of the first connector found supplies the across-the-tray direction,
                // so FindConElems must return at least one connector.
                initPointDir = ce[0].con_my.CoordinateSystem.BasisX;

                // The cross product is perpendicular to both the tray axis and its width
                // direction, and the tray height is measured along it.
                crossSect = dirLot.CrossProduct(initPointDir);

                // Half-diagonal of the search box: 5 mm along the tray, the full width across it
                // and the full height upward, all in feet. A 0.5 ft by 0.25 ft tray gives
                // dir*0.0164 + initPointDir*0.5 + crossSect*0.25.
                XYZ extent = dirLot * y_extent / GSmartConsts.ft2mm + initPointDir * width + crossSect * height;

                XYZ pBoundFilterMin = refPnt - extent;
                XYZ pBoundFilterMax = refPnt + extent;
                double minX = pBoundFilterMin.X;
                double minY = pBoundFilterMin.Y;
                double minZ = pBoundFilterMin.Z;
                double maxX = pBoundFilterMax.X;
                double maxY = pBoundFilterMax.Y;
                double maxZ = pBoundFilterMax.Z;

                // The direction vectors can have negative components, so refPnt - extent may
                // exceed refPnt + extent on an axis. Swapping per axis gives the Outline a true
                // minimum and maximum corner.
                if (minX > maxX)
                {
                    minX = pBoundFilterMax.X;
                    maxX = pBoundFilterMin.X;
                }
                if (minY > maxY)
                {
                    minY = pBoundFilterMax.Y;
                    maxY = pBoundFilterMin.Y;
                }
                if (minZ > maxZ)
                {
                    minZ = pBoundFilterMax.Z;
                    maxZ = pBoundFilterMin.Z;
                }

                outline = new Outline(new XYZ(minX, minY, minZ), new XYZ(maxX, maxY, maxZ));

            }
            else if (pickedElem is Conduit conduit)
            {
                // A conduit has one size parameter, so it is read into both height and width and
                // the dialog gets a square section of that size.
                Helper.CSetGetParams.GetParamValue(pickedElem, "Размер", out height, true);
                height_mm = height * GSmartConsts.ft2mm;
                Helper.CSetGetParams.GetParamValue(pickedElem, "Размер", out width, true);
                width_mm = width * GSmartConsts.ft2mm;
                var locCurve = conduit.Location as LocationCurve;
                var cline = locCurve.Curve as Line;
                dirLot = cline.Direction;


                XYZ p1 = cline.GetEndPoint(0);
                XYZ p2 = cline.GetEndPoint(1);
                // The conduit box is a cube of 5 mm half-size centred on the midpoint of the
                // conduit line, not on the picked point.
                double extentUni = x_extent / GSmartConsts.ft2mm;
                XYZ extentUniAll = new XYZ(extentUni, extentUni, extentUni);
                XYZ mid = (p1 + p2) / 2;
                outline = new Outline(mid - extentUniAll, mid + extentUniAll);

            }
            else
            {
                // Elements that are neither a cable tray nor a conduit end the command without
                // opening the dialog.
                return Result.Cancelled;
            }

            var filter = new BoundingBoxIntersectsFilter(outline);

            // Create a Filtered Element Collector on the Document
            FilteredElementCollector collector = new FilteredElementCollector(doc);

            // Any family instance whose bounding box meets the outline is collected, then kept
            // only if its family name contains the given substring. Contains is case-sensitive
            // here.
            List<FamilyInstance> wire_fittings = collector
                .OfClass(typeof(FamilyInstance))
                .WherePasses(filter)
                .Cast<FamilyInstance>()
                .Where(x => x.Symbol.FamilyName.Contains("провод"))
                .ToList();


            //таблица с марками и свойствами кабелей
            KeySpecif.GetCableDataFromKeySpec(doc, out List<List<string>> listMarkCab, "GS_Справочник кабеля");
            //Выводим провода, попавшие в контур
            foreach (FamilyInstance fi in wire_fittings)
            {
                List<Helper.C2CElemId> ce = Helper.FindConElems(fi);
                // The wire direction runs from the second connector to the first, so each wire
                // needs at least two connectors.
                XYZ dirWire = (ce[0].con_my.Origin - ce[1].con_my.Origin).Normalize();
                double cosVert = dirLot.DotProduct(dirWire);
                // Only wires parallel to the element are kept, in either direction. A wire tilted
                // by 1° has cos ≈ 0.99985, which is 0.00015 away from 1, so with the 0.0001
                // tolerance it is skipped.
                if (!Helper.Eqq(Math.Abs(cosVert), 1, 0.0001)) continue;

                Helper.CSetGetParams.GetParamValue(fi, FSKParams.LookupParams.fskLineName, out string traceName);
                Helper.CSetGetParams.GetParamValue(fi, FSKParams.LookupParams.gsTipCab, out string tipCab);
                Helper.CSetGetParams.GetParamValue(fi, FSKParams.LookupParams.gsSechCab, out string sech);

                ModelProvod pr = new ModelProvod();
                // Empty parameter values are shown as placeholder text. The lookup below still
                // uses the raw tipCab, so an empty type finds no entry.
                pr.traceName = traceName == "" ? "не задано" : traceName;
                pr.tipCab = tipCab == "" ? "не задано" : tipCab;
                pr.tipSech = sech == "" ? "не задано" : sech;

                if (KeySpecif.Dict_MarkaProv_SechDiamMassa.TryGetValue(tipCab, out List<(string, double, double)> sdm_CurMark))
                {
                    // The Latin x is swapped for the Cyrillic one, so a section such as 3x2.5
                    // matches table entries written with either letter.
                    string sech_rus = sech.Replace("x", "х");
                    int ind = sdm_CurMark.FindIndex(x => x.Item1 == sech || x.Item1 == sech_rus);
                    if (ind > -1)
                    {
                        pr.diam = sdm_CurMark[ind].Item2;
                        pr.ud_ves = sdm_CurMark[ind].Item3;
                    }
                    else pr.diam = 0;
                }
                wires.Add(pr);

            }

            // The dialog gets the sizes in millimetres and the collected wires, and ShowDialog
            // blocks until it is closed.
            Lotok l = new Lotok(doc, refPnt, width_mm, height_mm, wires);
            l.ShowDialog();

            return Result.Succeeded;
        }

    }

    [Transaction(TransactionMode.Manual)]
    public class rbHelp : IExternalCommand
    {
        public UIDocument uiDoc;
        public Document doc;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Both fields are overwritten on every run of the command.
            uiDoc = commandData.Application.ActiveUIDocument;
            doc = uiDoc.Document;

            // Открываем руководство пользователя, расположенное в папке данных плагина
            Process.Start(Path.Combine(FSKPaths.path_FSK_Data, "GS_Руководство пользователя.pdf"));

            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class rbAbout : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            //Определяем документ, приложение,интерфейс
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            // The window gets the version text from App.curVersion, and the command reports
            // success whatever the user does in it.
            About a = new About("Версия " + App.curVersion);
            return Result.Succeeded;
        }
    }


    [Transaction(TransactionMode.Manual)]
    public class rbFeedback : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            //Определяем документ, приложение,интерфейс
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            string url = "https://helpdesk.example/support/tickets/new";

            // If the system cannot open the page, the exception is logged and not rethrown, so the
            // command still returns Succeeded.
            try
            {
                Process.Start(url);
            }
            catch (Exception ex) { Logger.log("Обратная связь:\n" + ex.Message,""); }
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class rbAuth: IExternalCommand
    {
        public static int authRes = 0;
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            //Определяем документ, приложение,интерфейс
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            // Login has no check before it and its outcome is not read here, so the command always
            // returns Succeeded.
            CAuthKeycloak.Login();
            int ff = Thread.CurrentThread.ManagedThreadId;
            ff = 0;

            return Result.Succeeded;
        }

    }

    [Transaction(TransactionMode.Manual)]
    public class rbLogout : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            //Определяем документ, приложение,интерфейс
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            // Logout is likewise unconditional and returns Succeeded regardless of its outcome.
            CAuthKeycloak.Logout();

            return Result.Succeeded;
        }

    }
}
