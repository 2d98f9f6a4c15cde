/*
 * Reads a cable reference key schedule from a Revit document into lookup structures held in static
 * fields. GetCableDataFromKeySpec copies the schedule from the template file when the document
 * lacks it. It skips the two header rows, groups the remaining rows by column 2 into
 * Dict_MarkaProv_SechDiamMassa and one DataTable per group, and adds the one-row dataTable0. These
 * fields are filled only there, so readers need a prior call that returned 0.
 * GetCableTypesFromKeySpec only lists the distinct column-2 values and never copies the schedule.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Forms;


namespace TaldeNix {
    public class KeySpecif {
        public static DataTable dataTable0;
        public static List<DataTable> dataTables;
        public static Dictionary<string, List<(string, double, double)>> Dict_MarkaProv_SechDiamMassa;

        /// <summary>
        /// Returns 0 on success, 1 when no schedule could be found or copied, and 2 when its body
        /// has no rows; scheduleData receives each body row after the header as cell texts.
        /// </summary>
        public static int GetCableDataFromKeySpec(Document doc, out List<List<string>> scheduleData, string keySpecName = "GS_Справочник кабеля") {
            ViewSchedule rSched = null;
            scheduleData = new List<List<string>>();
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // Exactly one match is expected: with two or more, neither branch sets rSched and
            // GetTableData throws.
            List<ViewSchedule> rSchedL = collector.OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>().ToList().FindAll(x => x.Name == keySpecName);

            if (rSchedL.Count == 0) {
                ICollection<ElementId> viewSchedules = CopyScheduleFromTemplate(doc, keySpecName);
                // A null result from the template, or a first copied element that is not a
                // ViewSchedule, leads to return 1.
                if (viewSchedules != null) rSched = doc.GetElement(viewSchedules.First()) as ViewSchedule;
                if (rSched == null) return 1;
            } else if (rSchedL.Count == 1) { rSched = rSchedL[0]; }
            TableData tableData = rSched.GetTableData();
            TableSectionData sectionData = tableData.GetSectionData(SectionType.Body);
            int numRows = sectionData.NumberOfRows;
            int numColumns = sectionData.NumberOfColumns;
            if (numRows == 0) { return 2; } //empty template !!

            // E.g. with 5 body rows, rows 2, 3 and 4 give three entries; with 1 or 2 rows nothing
            // is kept, yet the method still returns 0.
            for (int row = 0; row < numRows; row++) {
                if (row < 2) { continue; } //skip шапка
                List<string> cellDatas = new List<string>();
                for (int column = 0; column < numColumns; column++) { cellDatas.Add(rSched.GetCellText(SectionType.Body, row, column)); }
                scheduleData.Add(cellDatas);
            }

            //строим словарь<Система_ПроводникМарка> List<(ТипСвой, ДиаметрВнеш, ММсмПм) для progTabSechFormPlan
            //Data: List список строк-ячеек таблицы; string=(Код, Марка, ТипСвой, ДиаметрВнеш, ДликнаММ, Масса кг/км, Contain=доп.инфо) 

            List<(string sMark, List<(string sType, double dDwxText, double dMassa)>)> LMarMass = new List<(string sMark, List<(string sType, double dDwxText, double dMassa)>)>();
            foreach (List<string> Data in scheduleData) {
                // Each row needs at least 7 cells: column 3 gives the first tuple value, column 6
                // the second and column 5 the third, both numbers converted by Helper.My_St2D.
                int fM = LMarMass.FindIndex(x => x.sMark == Data[2]);
                if (fM == -1) {
                    List<(string sType, double dDwxText, double dMassa)> L = new List<(string sType, double dDwxText, double dMassa)>() {
                        new (Data[3], Helper.My_St2D(Data[6]), Helper.My_St2D(Data[5]))};
                    LMarMass.Add((Data[2], L));
                } else { LMarMass[fM].Item2.Add(new(Data[3], Helper.My_St2D(Data[6]), Helper.My_St2D(Data[5]))); }
            }

            Dict_MarkaProv_SechDiamMassa = new Dictionary<string, List<(string, double, double)>>();
            // Add meets no duplicate key, because the grouping keeps each column-2 value once.
            foreach ((string, List<(string, double, double)>) tup in LMarMass) { Dict_MarkaProv_SechDiamMassa.Add(tup.Item1, tup.Item2); }

            dataTables = new List<DataTable>();
            // Each table is named after its group and numbers rows from 1, so three rows get codes
            // "1", "2", "3"; the numeric values are not copied.
            foreach ((string sMark, List<(string sType, double dDwxText, double dMassa)> LTypes) in LMarMass) {
                DataTable dataTable = new DataTable(sMark);
                dataTable.Columns.Add("Code", typeof(string));
                dataTable.Columns.Add("Tip", typeof(string));
                int ch = 0;
                foreach ((string sType, double dDwxText, double dMassa) in LTypes) {
                    ch++;
                    dataTable.Rows.Add(ch.ToString(), sType);
                }
                dataTables.Add(dataTable);
            }
            dataTable0 = new DataTable("EMPTY");
            dataTable0.Columns.Add("Code", typeof(string));
            dataTable0.Columns.Add("Tip", typeof(string));
            dataTable0.Rows.Add("1", "не задано");
            return 0;
        }
        /// <summary>
        /// Returns distinct column-2 values in first-seen order; with no schedule or an empty body
        /// it returns an empty list, and with several matches it uses the first.
        /// </summary>
        public static List<string> GetCableTypesFromKeySpec(Document doc, string keySpecName = "GS_Справочник кабеля") {

            List<string> L = new List<string>();
            ViewSchedule rSched = null;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            List<ViewSchedule> rSchedL = collector.OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>().ToList().FindAll(x => x.Name == keySpecName);

            if (rSchedL.Count == 0) {
                return L;
            } else { rSched = rSchedL[0]; }
            TableData tableData = rSched.GetTableData();
            TableSectionData sectionData = tableData.GetSectionData(SectionType.Body);
            int numRows = sectionData.NumberOfRows;
            int numColumns = sectionData.NumberOfColumns;
            if (numRows == 0) { return L; } //empty template !!

            for (int row = 0; row < numRows; row++) {
                if (row < 2) { continue; } //skip шапка
                List<string> cellDatas = new List<string>();
                for (int column = 0; column < numColumns; column++) { cellDatas.Add(rSched.GetCellText(SectionType.Body, row, column)); }
                if (L.Contains(cellDatas[2])) continue; else { L.Add(cellDatas[2]); }
            }
            return L;
        }

        /// <summary>
        /// Opens the template on every call and closes it again. Returns null when the template has
        /// no schedule named sKey; otherwise returns the ids of the copies in docc.
        /// </summary>
        internal static ICollection<ElementId>? CopyScheduleFromTemplate(Document docc, string sKey) {
            ICollection<ElementId> ICollectionElementId = null;
            Document doctemp = docc.Application.OpenDocumentFile(FSKPaths.path_FSK_Template);
            FilteredElementCollector collector = new FilteredElementCollector(doctemp);
            IList<ElementId> viewSchedules = collector.OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>().Where(x => x.Name == sKey).Select(s => s.Id).ToList();
            if (viewSchedules.Count > 0) {
                // Starts its own Transaction on docc, so the caller must be able to modify docc
                // and have no other transaction open.
                Transaction trans = new Transaction(docc, Guid.NewGuid().GetHashCode().ToString());
                try {
                    trans.Start();
                    Helper.DisWarn(trans);
                    CopyPasteOptions copypasteoptions = new CopyPasteOptions();
                    copypasteoptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                    // Transform.Identity copies without moving; the returned ids belong to docc.
                    ICollectionElementId = ElementTransformUtils.CopyElements(doctemp, viewSchedules, docc, Transform.Identity, copypasteoptions);
                    trans.Commit();
                } finally { trans?.Dispose(); }
            }
            // False closes the template without saving.
            doctemp.Close(false);
            return ICollectionElementId;
        }
    }
}
