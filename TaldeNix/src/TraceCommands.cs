/*
 * Ribbon commands that draw, highlight, recolor and delete wire traces in a Revit model, with
 * traces found by matching the "IdBegin"/"IdEnd" parameters of wire family instances. Highlight
 * commands store what they colored in static fields, and the paired cancel commands read those
 * fields to restore colors. Deletion takes two steps: rbDelTrace collects ids into
 * rbDelTrace.ids4Delete, colors them and shows a confirmation ribbon panel. Then rbDelTrOK deletes
 * those ids in one transaction, or rbDelTrCancel recolors them, and either one restores the ribbon
 * panels.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using TaldeNix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace TaldeNix
{

    /// <summary>
    /// Симуляция трассировки провода через контур
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class rbSimpleTrace : IExternalCommand
    {
        /// <summary>
        /// Draws a wire between two picked elements and recolors it when
        /// Trace.UseOldOrNewIfTraceExists reports the route as found.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            // A non-null result from the family check ends the command as Succeeded before
            // anything is picked or drawn.
            if (null != SettingProject.CheckLoad_Families(doc, false))
            {
                return Result.Succeeded;
            }

            //выбрать начальный элемент
            Element beginelem = null;
            try
            {
                beginelem = Helper.Prompt4SelectReturnElem(uidoc, "Укажите начальный элемент");
            }
            catch
            {
                // An exception from the prompt ends the command as Failed, while a null pick ends
                // it as Succeeded.
                return Result.Failed;
            }
            if (beginelem == null) return Result.Succeeded;
            // The start element is colored magenta before its type is checked, so a start that is
            // not a family instance stays magenta and nothing else happens.
            Helper.SetColor(doc, new List<ElementId>() { beginelem.Id }, new Color(255, 0, 255), null, -1);

            if (beginelem is FamilyInstance startFamInstance) // Is keyword also performs a null check, so no need to compare the result to null.
            {
                Element endelem = Helper.Prompt4SelectReturnElem(uidoc, "Укажите конечный элемент");
                if (endelem == null) return Result.Succeeded;
                //создать массив ибропроводов
                List<Conduit> conduits = new List<Conduit>();
                // The "as" cast gives null when the picked end element is not a FamilyInstance,
                // and that null is passed on to CreateProvod3.
                var provs = ModelProvod.CreateProvod3(doc, startFamInstance, endelem as FamilyInstance, 1);
                List<ElementId> lineids = provs.Select(x => x.provFamInst.Id).ToList();
                // The start and end ids are passed as their IntegerValue together with the ids of
                // the newly created wire instances, and the returned flag decides whether they are
                // recolored.
                bool checkSimpleFound = Trace.UseOldOrNewIfTraceExists(doc, beginelem.Id.IntegerValue, endelem.Id.IntegerValue, lineids, false);
                if (checkSimpleFound)// если трасса есть пересветить
                {
                    // The new wires turn red only when the call above returns true.
                    Helper.SetColor(doc, lineids, new Color(255, 0, 0), null, -1);
                }
            }

            return Result.Succeeded;
        }
    }

    /// <summary>
    /// Интерактивная трассировка провода через контур
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class rbManualTrace : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;

            return Result.Succeeded;
        }
    }
    /// <summary>
    /// сброс красных линий и синих/зеленых разметок в модели
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class rbColorReset : IExternalCommand
    {
        /// <summary>
        /// Stops with Failed when there is no license or the plugin status is 2, and otherwise
        /// resets colors for the active view.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            if (CAuthKeycloak.NoLic()) return Result.Failed;
            if (2 == SettingProject.CheckPluginReady(doc)) return Result.Failed;

            colorReset(doc);

            return Result.Succeeded;
        }

        /// <summary>
        /// Picks what to reset by the active view type: model elements in model views, and
        /// calculation-section tags in drafting views.
        /// </summary>
        public static void colorReset(Document doc)
        {
            if (doc.ActiveView.ViewType != ViewType.DraftingView)
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                ElementCategoryFilter equipmentFilter = new ElementCategoryFilter(BuiltInCategory.OST_ElectricalEquipment);
                ElementCategoryFilter cableTrayFilter = new ElementCategoryFilter(BuiltInCategory.OST_CableTray);
                ElementCategoryFilter cableTrayFittingFilter = new ElementCategoryFilter(BuiltInCategory.OST_CableTrayFitting);
                ElementCategoryFilter conduitFilter = new ElementCategoryFilter(BuiltInCategory.OST_Conduit);

                ElementCategoryFilter conduitFittingFilter = new ElementCategoryFilter(BuiltInCategory.OST_ConduitFitting);
                ElementCategoryFilter lightingDevicesFilter = new ElementCategoryFilter(BuiltInCategory.OST_LightingDevices);
                ElementCategoryFilter lightingFixturesFilter = new ElementCategoryFilter(BuiltInCategory.OST_LightingFixtures);
                ElementCategoryFilter electricalFixturesFilter = new ElementCategoryFilter(BuiltInCategory.OST_ElectricalFixtures);

                LogicalOrFilter lineCatFilter = new LogicalOrFilter(new List<ElementFilter>()
                { equipmentFilter, cableTrayFilter, lightingFixturesFilter, electricalFixturesFilter,
                  lightingDevicesFilter, conduitFittingFilter, conduitFilter, cableTrayFittingFilter
                });
                // Every non-type element in the eight categories turns black unless its Name
                // contains "й провод".
                var ids = collector.WherePasses(lineCatFilter).WhereElementIsNotElementType().Where(x => !x.Name.Contains("й провод"))
                         .Select(x => x.Id).ToList();
                Helper.SetColor(doc, ids, new Color(000, 000, 000));
                // The second pass turns red only the conduit fittings whose names contain "й
                // провод", which the first pass skipped.
                lineCatFilter = new LogicalOrFilter(new List<ElementFilter>()
                {
                  conduitFittingFilter
                });
                // A new collector is needed because WherePasses narrows the collector it is called
                // on, so reusing the old one would stack both category filters.
                collector = new FilteredElementCollector(doc);
                ids = collector.WherePasses(lineCatFilter).WhereElementIsNotElementType().Where(x => x.Name.Contains("й провод"))
                         .Select(x => x.Id).ToList();
                Helper.SetColor(doc, ids, new Color(255, 000, 000));
            }
            else //перебор всех ТЕГОВ оборудования на чертежных видах
            {
                ElementCategoryFilter ButtonSymbTag = new ElementCategoryFilter(BuiltInCategory.OST_GenericAnnotation);

                LogicalOrFilter CatFilter = new LogicalOrFilter(new List<ElementFilter>() { ButtonSymbTag });
                FilteredElementCollector elementCollector1 = new FilteredElementCollector(doc);
                // Generic annotation instances are cast to AnnotationSymbol so that FamilyName can
                // be reached through the FamilyInstance symbol.
                IEnumerable<AnnotationSymbol> col = elementCollector1.WherePasses(CatFilter).WhereElementIsNotElementType().Cast<AnnotationSymbol>();
                // Only tags of the family "GS_Расчетный участок" are selected, and they are
                // painted black.
                var annotTags = col
                    .Where(x => ((FamilyInstance)x).Symbol.FamilyName == "GS_Расчетный участок").Select(x => x.Id)
                    .ToList();
                Helper.SetColor(doc, annotTags, new Color(000, 000, 000));//красим теги в черный 
            }
        }
    }
    /// <summary>
    /// подсветка трассы выбранного элемента или провода
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class rbShowTrace : IExternalCommand
    {
        /// <summary>
        /// Ids of the wire instances highlighted by the last run, which rbShowTraceCancel reads to
        /// paint them red again.
        /// </summary>
        public static List<ElementId> idds = null;
        /// <summary>
        /// Second distinct endpoint id found by the last run, which is reset to black on cancel.
        /// </summary>
        public static ElementId fidd = null;
        /// <summary>
        /// First distinct endpoint id found by the last run, which is reset to black on cancel.
        /// </summary>
        public static ElementId midd = null;
        /// <summary>
        /// Highlights every wire attached to a picked element, or every wire sharing the picked
        /// wire's endpoint pair, and marks the endpoints green.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            if (CAuthKeycloak.NoLic()) return Result.Failed;
            if (2 == SettingProject.CheckPluginReady(doc)) return Result.Failed;

            ElementId LastId = Helper.Prompt4Select(uidoc, "Укажите конечный элемент трассы или провод");
            if (LastId == null) return Result.Failed;
            List<(int line, int end)> provs = new List<(int, int)>();
            Element element = doc.GetElement(LastId);
            // A picked element with an "IdBegin" parameter is treated as a wire, and the search
            // then uses its exact (begin, end) pair.
            if (Helper.CSetGetParams.GetParamValue(element, "IdBegin", out int id))
            {
                Helper.CSetGetParams.GetParamValue(element, "IdEnd", out int id2);
                provs.Add((id, id2));
            }
            else
            {
                // For any other element two patterns are used, with -1 as a wildcard, so they
                // match wires that start at it or end at it.
                provs.Add((LastId.IntegerValue, -1));
                provs.Add((-1, LastId.IntegerValue));
            }
            //ищем в модели элементы трассы
            FilteredElementCollector col = new FilteredElementCollector(doc);
            var provodsinfamilties0 = col.OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(a => a.Symbol.FamilyName.Contains("провод")).ToList();

            var panels = new List<int>();
            // The Where lambda also fills panels as a side effect, and ToList forces it to run
            // over every candidate before panels is read below.
            idds = provodsinfamilties0.Where(x =>
                  {
                      Helper.CSetGetParams.GetParamValue(x, "IdBegin", out int startId0);
                      Helper.CSetGetParams.GetParamValue(x, "IdEnd", out int endId0);
                      bool founded = false;
                      foreach ((int, int) n in provs)
                      {
                          int a = n.Item1;
                          int b = n.Item2;
                          // Example: picking element 500 gives patterns (500,-1) and (-1,500), so
                          // a wire 500→720 matches the first one and a wire 300→500 matches the
                          // second.
                          founded = (startId0 == a || a == -1) && (endId0 == b || b == -1); //если начало или конец трассы
                          if (founded) break;
                      }
                      if (founded)
                      {
                          // panels keeps distinct endpoint ids in the order they are found, so the
                          // example gives [500, 720, 300].
                          if (!panels.Contains(startId0)) panels.Add(startId0); // начало трассы
                          if (!panels.Contains(endId0)) panels.Add(endId0); // конец трассы
                      }
                      return founded;

                  }).Select(x => x.Id).ToList();

            // With no match, idds has already been set to the empty list and the command ends as
            // Succeeded after the message.
            if (idds.Count == 0) { System.Windows.Forms.MessageBox.Show("Трасса не найдена"); return Result.Succeeded; }


            // Only the first two entries of panels are colored green as endpoints.
            midd = new ElementId(panels[0]);
            fidd = new ElementId(panels[1]);
            Helper.SetColor(doc, idds, new Color(255, 000, 255), null, -1);
            Helper.SetColor(doc, midd, new Color(000, 255, 000));
            Helper.SetColor(doc, fidd, new Color(000, 255, 000));
            return Result.Succeeded;
        }
    }
    /// <summary>
    /// сброс линий трасс проверки
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class rbShowTraceCancel : IExternalCommand
    {
        /// <summary>
        /// Undoes rbShowTrace coloring, painting the wires red and the two endpoints black, and
        /// each field is null-checked so the command does nothing before any trace is shown.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            if (rbShowTrace.idds != null) Helper.SetColor(doc, rbShowTrace.idds, new Color(255, 000, 000));
            if (rbShowTrace.fidd != null) Helper.SetColor(doc, new List<ElementId>() { rbShowTrace.fidd }, new Color(000, 000, 000));
            if (rbShowTrace.midd != null) Helper.SetColor(doc, new List<ElementId>() { rbShowTrace.midd }, new Color(000, 000, 000));
            return Result.Succeeded;
        }
    }
    /// <summary>
    /// выделение и удаление трассы
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class rbDelTrace : IExternalCommand
    {
        /// <summary>
        /// Ids collected for deletion: the matched wires, clamps with the same line names, and
        /// conductors tied to those clamps, which rbDelTrOK and rbDelTrCancel read.
        /// </summary>
        public static List<ElementId> ids4Delete = null;
        public static ElementId fidd = null;
        public static ElementId midd = null;
        /// <summary>
        /// Collects a trace for deletion, highlights it cyan and shows the confirmation ribbon
        /// panel.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            if (CAuthKeycloak.NoLic()) return Result.Failed;
            if (2 == SettingProject.CheckPluginReady(doc)) return Result.Failed;
            bool backMode = false;
            List<ElementId> provIds = null;
            // An empty pick repeats the prompt while backMode is true and returns Failed
            // otherwise, and any non-empty pick leaves the loop.
            while (true)
            {
                provIds = Helper.Prompt4Select_Many(uidoc, "Укажите провода", out backMode);
                if (provIds == null || provIds.Count == 0)
                {
                    if (!backMode) return Result.Failed;
                }
                else { break; }
            }
            List<(int line, int end)> provs = new List<(int, int)>();
            // Only picked elements that have "IdBegin" add a pair, and other picks are ignored.
            foreach (var e in provIds)
            {
                Element element = doc.GetElement(e);
                if (Helper.CSetGetParams.GetParamValue(element, "IdBegin", out int id))
                {
                    Helper.CSetGetParams.GetParamValue(element, "IdEnd", out int id2);
                    provs.Add((id, id2));
                }
            }

            FilteredElementCollector col = new FilteredElementCollector(doc);
            // Candidates are families whose name contains "провод", plus instances named "GS_Запас
            // кабельной продукции".
            var provodsinfamilties0 = col.OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(a => a.Symbol.FamilyName.Contains("провод") || a.Name == "GS_Запас кабельной продукции").ToList();
            //ищем все проводники в модели
            var rng = ModelProvod.GetAllProvodaInModelIds(doc);

            //далее ищем элементы трассы - это будут линии
            var provodsinfamilties = provodsinfamilties0.Where(x =>
            {
                Helper.CSetGetParams.GetParamValue(x, "IdBegin", out int startId0);
                Helper.CSetGetParams.GetParamValue(x, "IdEnd", out int endId0);
                bool founded = false;
                foreach ((int, int) n in provs)
                {
                    int a = n.Item1;
                    int b = n.Item2;
                    // Pairs match in either direction, so the pair (500,720) selects both 500→720
                    // and 720→500.
                    founded = ((startId0 == a && endId0 == b) || (startId0 == b && endId0 == a));
                    if (founded) break;
                }
                return founded;
            }).ToList();
            ids4Delete = provodsinfamilties.Select(x => x.Id).ToList();
            if (ids4Delete.Count == 0) { System.Windows.Forms.MessageBox.Show("Трассы не найдены"); return Result.Succeeded; }
            // Line names are read from the matched elements so that clamps on the same lines can
            // be found.
            var linnames = provodsinfamilties.Select(x => { Helper.CSetGetParams.GetParamValue(x, FSKParams.LookupParams.fskLineName, out string name); return name; }).ToList();
            //вытягиваем сжимы с таким же номером
            FilteredElementCollector elementCollector1 = new FilteredElementCollector(doc);
            var sj = elementCollector1.OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(x => x.Symbol.FamilyName == "GS_Сжим")
                .ToList();
            // Clamps of family "GS_Сжим" are kept only when their fskLineName is one of the
            // matched line names.
            var sjids = sj.FindAll(x =>
            {
                Helper.CSetGetParams.GetParamValue(x, FSKParams.LookupParams.fskLineName, out string name);
                return linnames.Contains(name);
            }).Select(x => x.Id).ToList();
            ids4Delete.AddRange(sjids);
            // Any conductor whose Item2 or Item3 equals a kept clamp id is added through its Item1
            // element id.
            var s = rng.FindAll(x => sjids.Any(y => y.IntegerValue == x.Item2 || y.IntegerValue == x.Item3));
            ids4Delete.AddRange(s.Select(x => x.Item1.Id));
            Helper.SetColor(doc, ids4Delete, new Color(000, 255, 255), null, 4);
            // Panel state 0 together with the visible deltr panel leaves the user to choose
            // between rbDelTrOK and rbDelTrCancel.
            App.SwitchRibbonPanelsVisible(0);
            App.deltrRibbonPanel.Visible = true;
            return Result.Succeeded;
        }
    }
    /// <summary>
    /// подтверждение удаления трас
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class rbDelTrOK : IExternalCommand
    {
        /// <summary>
        /// Deletes the elements collected by rbDelTrace inside one transaction, then restores the
        /// normal ribbon panels.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            // The transaction name is the hash of a fresh Guid turned into a string.
            using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
            {
                t.Start();
                foreach (var id in rbDelTrace.ids4Delete)
                {
                    // An earlier deletion in this loop can remove elements that depend on it, so
                    // ids that no longer resolve or are no longer valid are skipped instead of
                    // passed to Delete.
                    Element elem = doc.GetElement(id);//проверка на удаленные провода
                    if (elem == null)
                    {
                        continue;
                    }
                    else
                    {
                        if (elem.IsValidObject)
                        {
                            doc.Delete(id);
                        }
                    }
                }
                t.Commit();
            }
            // Panel state 1 and the hidden deltr panel return the ribbon to the state it had
            // before rbDelTrace.
            App.SwitchRibbonPanelsVisible(1);
            App.deltrRibbonPanel.Visible = false;
            return Result.Succeeded;
        }
    }
    /// <summary>
    /// отмена выделения в интерфейсе при подтверждении удалении трасс
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class rbDelTrCancel : IExternalCommand
    {
        /// <summary>
        /// Cancels a pending deletion by painting the collected ids red, resetting any stored
        /// endpoints to black and restoring the ribbon panels, without deleting anything.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;

            if (rbDelTrace.ids4Delete != null) Helper.SetColor(doc, rbDelTrace.ids4Delete, new Color(255, 000, 000));
            if (rbDelTrace.fidd != null) Helper.SetColor(doc, new List<ElementId>() { rbDelTrace.fidd }, new Color(000, 000, 000));
            if (rbDelTrace.midd != null) Helper.SetColor(doc, new List<ElementId>() { rbDelTrace.midd }, new Color(000, 000, 000));
            App.SwitchRibbonPanelsVisible(1);
            App.deltrRibbonPanel.Visible = false;
            return Result.Succeeded;
        }
    }
}
