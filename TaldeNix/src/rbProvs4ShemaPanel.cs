/*
 * Runs as a Revit external command on an apartment-panel schematic view and colors that view's
 * calculation-section symbols. After the license and plugin checks, CProvs4ShemaPanel first picks
 * the view and then runs its drawing step, and the result codes of both decide whether the command
 * stops. Panel symbols in the view are linked to model panels by matching GS_Обозначение to GS_ID.
 * ModelProvod.GetGS_IDsOfElemsWithProvoda turns those panels into a list of GS_ID strings. Every
 * calculation section is painted black, then each section whose offset point lines up with a
 * listed panel's symbol is painted green.
 */
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using static TaldeNix.Helper;

namespace TaldeNix
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class rbProvs4ShemaPanel : Autodesk.Revit.UI.IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            // Stops before reading the document whenever CAuthKeycloak.NoLic() returns true.
            if (CAuthKeycloak.NoLic()) return Result.Cancelled;

            UIDocument uidoc =  commandData.Application.ActiveUIDocument;
            Document document = uidoc.Document;

            // Only a return value of 2 cancels the command, and any other value lets it continue.
            if (SettingProject.CheckPluginReady(document) == 2) return Result.Cancelled;

            CProvs4ShemaPanel p = new CProvs4ShemaPanel();

            // The dialog puts the chosen view into psview, noPrincShema and Otmena end the
            // command, and any other result falls through to the null check below.
            switch (p.dlgSelectPrincShema(document, out Autodesk.Revit.DB.View psview))
            {
                case CProvs4ShemaPanel.SchemaResult.noPrincShema:
                    MessageBox.Show("Принципиальные схемы не найдены");
                    return Result.Failed;

                case CProvs4ShemaPanel.SchemaResult.Otmena:
                    return Result.Cancelled;
            }

            if (psview == null) 
            { 
                MessageBox.Show("Чертежный вид с принципиальной схемой не найден"); 
                return Result.Failed; 
            }

            // The drawing step runs before any coloring, ProvodaOK ends the command as Cancelled
            // and Fail ends it as Failed, so the coloring below runs only for other results.
            switch (p.DrawWires4ShemaRoomPanel(uidoc, psview, 1))
            {
                case CProvs4ShemaPanel.DrawProvodaResult.ProvodaOK:
                    return Result.Cancelled;

                case CProvs4ShemaPanel.DrawProvodaResult.Fail:
                    return Result.Failed;
            }

            // Collects the apartment-panel symbols owned by the chosen view and pairs each Id with
            // its GS_Обозначение, the key that links a symbol to a model panel.
            FilteredElementCollector coll_fampanel = new FilteredElementCollector(document);
            List<FamilyInstance> monitoring_panel = coll_fampanel
                .OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>()
                .Where(x => x.OwnerViewId == psview.Id && x.Name == "Щит квартирный")
                .ToList();
            List<(ElementId Id, string GS_ID)> list__id_gsid = monitoring_panel
                .Select(x =>
                {
                    CSetGetParams.GetParamValue(x, "GS_Обозначение", out string GS_Oboz);
                    return (x.Id, GS_Oboz);
                })
                .ToList();

            FilteredElementCollector coll_fampanel1 = new FilteredElementCollector(document);
            // A model panel qualifies when its load classification is "GS_Щит квартирный" and its
            // GS_ID equals the GS_Обозначение of some symbol in the view, and a panel whose GS_ID
            // can't be read is dropped.
            List<FamilyInstance> panels = coll_fampanel1
                .OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>()
                .Where(x => CSetGetParams.GetClassifNagrValue(x, FSKParams.LookupParams.gsClassifNagr) == "GS_Щит квартирный"
                            && CSetGetParams.GetParamValue(x, "GS_ID", out string iddmod)
                            && list__id_gsid.FindIndex(y=>y.GS_ID == iddmod) != -1
                )
                .ToList();
            List<ElementId> elemsIDs = panels.Select(x => x.Id).ToList(); //id эл-ов ПУ
            // The returned GS_ID strings drive the green highlighting loop at the end.
            List<string> lines_GSIDs = ModelProvod.GetGS_IDsOfElemsWithProvoda(document, elemsIDs); //список идентификаторов эл-ов

            FilteredElementCollector coll_I_raschet1 = new FilteredElementCollector(document, psview.Id);
            List<FamilyInstance> I_raschet_list1 = coll_I_raschet1
                .OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>()
                .Where(x => x.Symbol.FamilyName == "GS_Расчетный участок"
                ).ToList();
            // All calculation sections in the view are reset to black first, so a section shows
            // green only if it is matched in this run.
            Helper.SetColor(document, I_raschet_list1, new Autodesk.Revit.DB.Color(0, 0, 0), null);


            //Смещение полки
            //ТАБЛИЦА Смещения полки (GS_Щит управления защиты и автоматизации)

            //№	Количество аппаратов защиты	Расчетный участок	Смещение
            //n	1	ГР. СЧ.         По х=-13, По у=+12.5
            //n	2	                По х=-13, По у=+2.5
            //n	3	                По х=-13, По у=-7.5
            //n	4	2	            По х=-13 - 12(полки), По у=+12.5
            //n	5	                По х=-13 - 12(полки), По у=+2.5
            //n	6	                По х=-13 - 12(полки), По у=-7.5
            //n	7	3	            По х=-13 - 12(полки) - 12(пути), По у=+12.5
            //n	8	                По х=-13 - 12(полки) - 12(пути), По у=+2.5
            //n	9	                По х=-13 - 12(полки) - 12(пути), По у=-7.5
            //n + 9	            По х=-10, По у=-3
            var I_raschet = new List<(ElementId, XYZ)>();
            // Each section's Name picks an offset from its own origin, following the table above,
            // and names other than "1" to "9" and "9+n" get no entry and stay black. For example,
            // name "5" gives origin + (-(13+12), 2.5), which is 25 mm left and 2.5 mm up.
            foreach (var line in I_raschet_list1)
            {
                var originalg = line.GetTransform().Origin;
                string desc = line.Name;
                XYZ origin = null;
                switch (desc)
                {
                    case "1": origin = originalg + new XYZ(-mm2f(13), mm2f(12.5), 0); I_raschet.Add((line.Id, origin)); break;
                    case "2": origin = originalg + new XYZ(-mm2f(13), mm2f(2.5), 0); I_raschet.Add((line.Id, origin)); break;
                    case "3": origin = originalg + new XYZ(-mm2f(13), mm2f(-7.5), 0); I_raschet.Add((line.Id, origin)); break;
                    case "4": origin = originalg + new XYZ(-mm2f(13 + 12), mm2f(12.5), 0); I_raschet.Add((line.Id, origin)); break;
                    case "5": origin = originalg + new XYZ(-mm2f(13 + 12), mm2f(2.5), 0); I_raschet.Add((line.Id, origin)); break;
                    case "6": origin = originalg + new XYZ(-mm2f(13 + 12), mm2f(-7.5), 0); I_raschet.Add((line.Id, origin)); break;
                    case "7": origin = originalg + new XYZ(-mm2f(13 + 24), mm2f(12.5), 0); I_raschet.Add((line.Id, origin)); break;
                    case "8": origin = originalg + new XYZ(-mm2f(13 + 24), mm2f(2.5), 0); I_raschet.Add((line.Id, origin)); break;
                    case "9": origin = originalg + new XYZ(-mm2f(13 + 24), mm2f(-7.5), 0); I_raschet.Add((line.Id, origin)); break;
                    case "9+n": origin = originalg + new XYZ(-mm2f(10), mm2f(-3), 0); I_raschet.Add((line.Id, origin)); break;
                }
            }
            foreach (var line in lines_GSIDs)
            {
                // Finds the view symbol whose GS_Обозначение equals the returned GS_ID.
                var el_GS_id = list__id_gsid.Find(x => x.GS_ID == line);
                ElementId el_Id = el_GS_id.Id;
                var symbol = document.GetElement(el_Id) as AnnotationSymbol;
                var originalg = symbol.GetTransform().Origin;
                // The symbol origin is raised 2.5 mm and compared with each section's offset point
                // within a tolerance of 0.001. For section "5" at (x, y) this matches a symbol at
                // (x − 25 mm, y), and for section "1" a symbol at (x − 13 mm, y + 10 mm).
                XYZ origin = new XYZ(originalg.X, originalg.Y + mm2f(2.5), originalg.Z);
                var idx = I_raschet.FindIndex(y => Helper.Eqq(y.Item2, origin, 0.001));
                // When no section sits at the expected point, the symbol is skipped and the
                // sections keep their black color.
                if (idx == -1) continue;
                Helper.SetColor(document, I_raschet[idx].Item1, new Autodesk.Revit.DB.Color(0, 255, 0), null);
            }
            return Result.Succeeded;
        }
    }
}
