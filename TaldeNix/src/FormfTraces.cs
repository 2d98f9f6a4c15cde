/*
 * Shows cable traces from the static CListTraces.trs list in a grid. The user can check rows,
 * filter columns, change cable type, section and line name, and build wires, and each edit is
 * written into Revit element parameters inside transactions. Redraw rebuilds the rows from
 * CListTraces.trs using the level checkboxes and the static per-column filters in
 * ColFiltr.ColumnFilters2, and SetData4CellSech binds each section combo to the KeySpecif table
 * named after the row's cable type. The canreact flag must be false while rows are filled in code,
 * so that CellValueChanged and SelectionChanged ignore those changes; Redraw clears it first and
 * sets it again at the end. Checked rows (column 0) feed coloring, hide/unhide filtering, the
 * cable journals and the two wire-building buttons.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace TaldeNix
{
    public partial class FormfTraces : System.Windows.Forms.Form
    {
        /// <summary>
        /// Document passed to the constructor. It is used for the TraceName wire transaction,
        /// SetTipSechVes, HideUnhide and coloring, while most other calls go through the static
        /// RevitModel.doc, which the constructor sets to the same document.
        /// </summary>
        Autodesk.Revit.DB.Document docForm;
        
        #region Attributes
        /// <summary>
        /// Gate for CellValueChanged and SelectionChanged. While it is false, grid changes made in
        /// code do not reach the model; Redraw, the Column4 branch and btnSetParams_Click each
        /// clear it and then set it again.
        /// </summary>
        public bool canreact = false;
        List<Autodesk.Revit.DB.ElementId> elemIdsColl = new List<Autodesk.Revit.DB.ElementId>();
        /// <summary>
        /// Start-element ids colored by the last butShowInModel click. The next click paints them
        /// black before a new set is collected, so only the latest checked rows stay highlighted.
        /// </summary>
        List<Autodesk.Revit.DB.ElementId> mmids = new List<Autodesk.Revit.DB.ElementId>();
        /// <summary>
        /// End-element ids from the last butShowInModel click, handled the same way as mmids:
        /// painted black, then replaced by the current checked rows.
        /// </summary>
        List<Autodesk.Revit.DB.ElementId> ffids = new List<Autodesk.Revit.DB.ElementId>();
        List<Autodesk.Revit.DB.ElementId> ppids = new List<Autodesk.Revit.DB.ElementId>();
        // сюда сохраняются данные которые выбраны к загрузке из списка данных, загруженных с семейства Описания провода
        List<FSKParams.TWiresData> curWiresData = new List<FSKParams.TWiresData>();

        // начальный список задаваемых параметров - id их групп - основная группа + родственные основной
        List<Autodesk.Revit.DB.BuiltInParameterGroup> categsForParam = new List<Autodesk.Revit.DB.BuiltInParameterGroup>()
        {
            Autodesk.Revit.DB.BuiltInParameterGroup.PG_TITLE,
            Autodesk.Revit.DB.BuiltInParameterGroup.PG_ADSK_MODEL_PROPERTIES,
            Autodesk.Revit.DB.BuiltInParameterGroup.PG_GENERAL,
            Autodesk.Revit.DB.BuiltInParameterGroup.PG_IDENTITY_DATA };
        #endregion
        // выбранные к загрузке основные семейства
        public List<(Autodesk.Revit.DB.ElementId, List<Autodesk.Revit.DB.ElementId>)> Checked_MainFinishs = new List<(Autodesk.Revit.DB.ElementId, List<Autodesk.Revit.DB.ElementId>)>();
        // список всех основных семейств и связанных с ними связанных
        public List<(Autodesk.Revit.DB.ElementId, List<Autodesk.Revit.DB.ElementId>)> allMainFinishs = new List<(Autodesk.Revit.DB.ElementId, List<Autodesk.Revit.DB.ElementId>)>();

        #region attributes_and_constructor
        // Список отфильтрованных элементов
        public List<ColFiltr> ColumnFilters = new List<ColFiltr>();

        // привязка окна к виду и документу при запуске из стадии
        Autodesk.Revit.UI.UIDocument uiDoc_ = null;
        /// <summary>
        /// MainListOfTraces_Shown acts only when both uiDoc_ and vid_ are non-null. Nothing in this
        /// class assigns them, so by default showing the form leaves the active view as it is.
        /// </summary>
        Autodesk.Revit.DB.View vid_ = null;

        /// <summary>
        /// Wire instances in the model, each with three ints. Item2 and Item3 are compared with
        /// element integer ids when wires are matched to line ends. buttonWiresAuto_Click reloads
        /// this list after it creates wires.
        /// </summary>
        List<(Autodesk.Revit.DB.FamilyInstance, int, int, int)> provsInModel = null;
        public PSHelper.ExitCod exitCod = PSHelper.ExitCod.none;
        /// <summary>
        /// Needs a document and the current wire list. InitializeComponent must run first because
        /// the filter setup below enumerates the grid columns it creates.
        /// </summary>
        public FormfTraces(Autodesk.Revit.DB.Document doc, List<(Autodesk.Revit.DB.FamilyInstance, int, int, int)> provsInModel_)
        {
            InitializeComponent();
            RevitModel.doc = doc;
            docForm = doc;

            provsInModel = provsInModel_;
            // ColumnFilters2 is static and shared by every instance, so it is reset here. It gets
            // one empty string per grid column, in column order: the 15 columns give 15 entries,
            // and F_OK and the header handler index it by column index.
            ColFiltr.ColumnFilters2 = new List<string>();
            foreach (DataGridViewColumn dgcol in dataGridView1.Columns)
            {
                // An empty filter string means "no filter" for that column, so a newly opened form
                // shows every row that the level checkboxes allow.
                ColumnFilters.Add(new ColFiltr(dgcol.Name, "", ""));
                ColFiltr.ColumnFilters2.Add("");
            }
        }

        /// <summary>
        /// Rebuilds the grid from wires data rather than from CListTraces.trs. It also gathers
        /// parameter names from one instance of each distinct family, keeping those whose group
        /// appears in paramGroups.
        /// </summary>
        private void Ini3___(Autodesk.Revit.DB.Document doc, string parName, List<FSKParams.TWiresData> wiresData, List<Autodesk.Revit.DB.ElementId> finishIds, List<Autodesk.Revit.DB.BuiltInParameterGroup> paramGroups)
        {
            canreact = false;
            dataGridView1.Rows.Clear();
            // An empty parName falls back to "_Типоразмер". The name is stored in
            // FSKParams.curDefParamName and read below to fetch the start and end display values.
            FSKParams.curDefParamName = parName != "" ? parName : "_Типоразмер"; // задается пользователем

            // A null or empty finishIds list turns filtering off, so every wires-data row is
            // added; otherwise a row is kept only when its MainId or FinishId appears in the list.
            bool filterByFinish = finishIds != null && finishIds.Count > 0;
            List<string> colDescriptions0 = new List<string>();
            List<string> colDescriptions = new List<string>();
            // Family ids already seen. Only the first instance of each family goes into
            // aMain_Finish_FamInsts, so parameter names are read once per family, not once per
            // wire.
            List<Autodesk.Revit.DB.ElementId> categs = new List<Autodesk.Revit.DB.ElementId>();
            List<Autodesk.Revit.DB.FamilyInstance> aMain_Finish_FamInsts = new List<Autodesk.Revit.DB.FamilyInstance>();
            foreach (FSKParams.TWiresData wiresData_row in wiresData)
            {
                // параметр для заголовка столбца
                Helper.CSetGetParams.GetParamValue(wiresData_row.MainFamInst, FSKParams.curDefParamName, out string main_ParNameValue);
                Helper.CSetGetParams.GetParamValue(wiresData_row.FinishFamInst, FSKParams.curDefParamName, out string finish_ParNameValue);

                // описания параметров - беру свойства из любого экземпляра в списке
                if (wiresData_row.MainFamInst != null && !categs.Contains(wiresData_row.MainFamInst.Symbol.Family.Id))
                {
                    categs.Add(wiresData_row.MainFamInst.Symbol.Family.Id);
                    aMain_Finish_FamInsts.Add(wiresData_row.MainFamInst);
                }
                if (wiresData_row.FinishFamInst != null && !categs.Contains(wiresData_row.FinishFamInst.Symbol.Family.Id))
                {
                    categs.Add(wiresData_row.FinishFamInst.Symbol.Family.Id);
                    aMain_Finish_FamInsts.Add(wiresData_row.FinishFamInst);
                }

                // элементы должны принадлежать к выбранным в фильтре из списка 
                bool flag = (filterByFinish ? finishIds.Contains(wiresData_row.MainId) || finishIds.Contains(wiresData_row.FinishId) : true);
                // The family bookkeeping above runs for every row, filtered out or not, so
                // parameter names may also come from families whose rows are not displayed.
                if (flag)
                {
                    int nMain = wiresData_row.nMainId; // родственный слева
                    int nFinish = wiresData_row.nFinishId; // родственный справа
                    string groupName = wiresData_row.groupName;
                    string traceName = wiresData_row.TraceName;
                    string cabType = wiresData_row.CableType;
                    // With an empty SechTypeZazem the stored SechType is used as it is; otherwise
                    // the text is built as "4(" + SechTypeReal + ")+" + SechTypeZazem, so a real
                    // part "A" and an earth part "B" give "4(A)+B". The "+" matters later because
                    // SetData4CellSech handles values with "+" separately.
                    string curSechType = wiresData_row.SechTypeZazem == ""
                        ?wiresData_row.SechType
                        : "4(" + wiresData_row.SechTypeReal + ")+" + wiresData_row.SechTypeZazem;

                    Autodesk.Revit.DB.FamilyInstance fi1 = wiresData_row.MainFamInst;
                    Autodesk.Revit.DB.FamilyInstance fi2 = wiresData_row.FinishFamInst;

                    // A missing instance on either end gives an empty category and level name
                    // instead of an exception, so one-sided rows can still be listed.
                    string categName1 = fi1 == null? "": fi1.Category.Name;
                    string categName2 = fi2 == null ? "" : fi2.Category.Name;

                    string etageName1 = "";
                    if (fi1 != null)
                    {
                        Autodesk.Revit.DB.Element levElem = doc.GetElement(fi1.LevelId);
                        if (levElem != null) etageName1 = levElem.Name;
                    }
                    string etageName2 = "";
                    if (fi2 != null)
                    {
                        Autodesk.Revit.DB.Element levElem = doc.GetElement(fi2.LevelId);
                        if (levElem != null) etageName2 = levElem.Name;
                    }

                    if (true)
                    {
                        // Values are positional and fill the grid columns left to right starting
                        // with the checkbox column, so any change to column order in the designer
                        // must be mirrored here.
                        int rowId = dataGridView1.Rows.Add(new object[] {
                            false,
                            main_ParNameValue,
                            categName1,
                            etageName1,
                            "",
                            finish_ParNameValue, categName2, etageName2,
                            groupName,
                            traceName,
                            cabType,
                            curSechType,
                            nMain,
                            nFinish
                        });

                        //Column5 -тип сечения
                        DataGridViewRow row = dataGridView1.Rows[rowId];
                        DataGridViewCellCollection cells = row.Cells;
                        // The section combo has to be bound after the row exists, because its
                        // DataSource depends on this row's cable type.
                        DataGridViewComboBoxCell cellSech = (System.Windows.Forms.DataGridViewComboBoxCell)cells["Column5"];
                        SetData4CellSech(cellSech, cabType, curSechType);
                    }
                }
            }
            // описания параметров - беру свойства из любого экземпляра в списке
            colDescriptions = new List<string>() { "_Типоразмер" };
            // Parameter names start with "_Типоразмер". The first instance contributes all names
            // in paramGroups without a duplicate check; every later instance adds only names not
            // yet present.
            if (aMain_Finish_FamInsts.Count > 0)
            {
                foreach (Autodesk.Revit.DB.Parameter param in aMain_Finish_FamInsts[0].Parameters)
                    if (paramGroups.Contains(param.Definition.ParameterGroup))
                        colDescriptions.Add(param.Definition.Name);

                // The first instance has been handled above, so it is removed before the loop over
                // the remaining representatives.
                aMain_Finish_FamInsts.RemoveAt(0);
                foreach (Autodesk.Revit.DB.FamilyInstance famInst in aMain_Finish_FamInsts)
                {
                    List<string> colDescriptions_l = new List<string>();
                    foreach (Autodesk.Revit.DB.Parameter param in famInst.Parameters)
                        if (paramGroups.Contains(param.Definition.ParameterGroup))
                        {
                            string name_l = param.Definition.Name;
                            if (!colDescriptions.Contains(name_l)) colDescriptions.Add(name_l);
                        }
                }
            }
        }

        /// <summary>
        /// Same row building as Ini3___, with the same finishIds filter and section text rule, but
        /// no parameter-name collection.
        /// </summary>
        private void Ini33(Autodesk.Revit.DB.Document doc, string parName, List<FSKParams.TWiresData> wiresData, List<Autodesk.Revit.DB.ElementId> finishIds, List<Autodesk.Revit.DB.BuiltInParameterGroup> paramGroups)
        {
            canreact = false;
            dataGridView1.Rows.Clear();
            FSKParams.curDefParamName = parName != "" ? parName : "_Типоразмер";

            // Null or empty finishIds keeps every row, as in Ini3___.
            bool filterByFinish = finishIds != null && finishIds.Count > 0;
            List<Autodesk.Revit.DB.ElementId> categs = new List<Autodesk.Revit.DB.ElementId>();
            List<Autodesk.Revit.DB.FamilyInstance> aMain_Finish_FamInsts = new List<Autodesk.Revit.DB.FamilyInstance>();
            foreach (FSKParams.TWiresData wiresData_row in wiresData)
            {
                Helper.CSetGetParams.GetParamValue(wiresData_row.MainFamInst, FSKParams.curDefParamName, out string sSectName);
                Helper.CSetGetParams.GetParamValue(wiresData_row.FinishFamInst, FSKParams.curDefParamName, out string sSectName2);

                // описания параметров - беру свойства из любого экземпляра в списке
                if (wiresData_row.MainFamInst != null && !categs.Contains(wiresData_row.MainFamInst.Symbol.Family.Id))
                {
                    categs.Add(wiresData_row.MainFamInst.Symbol.Family.Id);
                    aMain_Finish_FamInsts.Add(wiresData_row.MainFamInst);
                }
                if (wiresData_row.FinishFamInst != null && !categs.Contains(wiresData_row.FinishFamInst.Symbol.Family.Id))
                {
                    categs.Add(wiresData_row.FinishFamInst.Symbol.Family.Id);
                    aMain_Finish_FamInsts.Add(wiresData_row.FinishFamInst);
                }

                // элементы должны принадлежать к выбранным в фильтре из списка 
                bool flag = (filterByFinish ? finishIds.Contains(wiresData_row.MainId) || finishIds.Contains(wiresData_row.FinishId) : true);
                if (flag)
                {
                    int nMain = wiresData_row.nMainId; // родственный слева
                    int nFinish = wiresData_row.nFinishId; // родственный справа
                    string groupName = wiresData_row.groupName;
                    string traceName = wiresData_row.TraceName;
                    string cabType = wiresData_row.CableType;
                    // Same section text rule as in Ini3___: an empty SechTypeZazem keeps SechType,
                    // otherwise "4(real)+earth" is built.
                    string curSechType = wiresData_row.SechTypeZazem == ""
                        ? wiresData_row.SechType
                        : "4(" + wiresData_row.SechTypeReal + ")+" + wiresData_row.SechTypeZazem;

                    Autodesk.Revit.DB.FamilyInstance fi1 = wiresData_row.MainFamInst;
                    Autodesk.Revit.DB.FamilyInstance fi2 = wiresData_row.FinishFamInst;

                    string categName1 = fi1 == null ? "" : fi1.Category.Name;
                    string categName2 = fi2 == null ? "" : fi2.Category.Name;

                    string etageName1 = "";
                    if (fi1 != null)
                    {
                        Autodesk.Revit.DB.Element levElem = doc.GetElement(fi1.LevelId);
                        if (levElem != null) etageName1 = levElem.Name;
                    }
                    string etageName2 = "";
                    if (fi2 != null)
                    {
                        Autodesk.Revit.DB.Element levElem = doc.GetElement(fi2.LevelId);
                        if (levElem != null) etageName2 = levElem.Name;
                    }

                    {
                        // Positional values for the grid columns, matching the order used by
                        // Ini3___.
                        int rowId = dataGridView1.Rows.Add(new object[] { 
                            false, 
                            sSectName, 
                            categName1, etageName1, "",
                            sSectName2, categName2, etageName2, 
                            groupName, traceName, cabType, curSechType,  
                            nMain, nFinish});
                        //Column5 -тип сечения
                        DataGridViewRow row = dataGridView1.Rows[rowId];
                        DataGridViewCellCollection cells = row.Cells;
                        DataGridViewComboBoxCell cellSech = (DataGridViewComboBoxCell)cells["Column5"];
                        SetData4CellSech(cellSech, cabType, curSechType);
                    }
                }

            }
        }

        /// <summary>
        /// Binds one section combo cell to the KeySpecif table named after cable type sCabTip and,
        /// when sCurSech is given, selects the matching entry. ValueMember "Code" and DisplayMember
        /// "Tip" are set at the end for both the typed table and the fallback table.
        /// </summary>
        public void SetData4CellSech(DataGridViewComboBoxCell cellSech, string sCabTip, string sCurSech = "")
        {
            bool hasCurSech = false;
            // A null, empty or "не задано" type uses the generic KeySpecif.dataTable0, and no
            // current section is selected in that case.
            if (sCabTip != null && sCabTip != "" && sCabTip != "не задано")
            {
                // Tables are found by TableName equal to the cable type. If none matches, the cell
                // keeps its previous DataSource and no value is set.
                DataTable tableOfCabTip = KeySpecif.dataTables.Find(x => x.TableName == sCabTip);
                if (tableOfCabTip != null)
                {
                    // The DataTable object is shared, not copied, so a row added to it below is
                    // seen by every cell bound to the same cable type.
                    cellSech.DataSource = tableOfCabTip;
                    if (sCurSech != "")
                    {
                        // iRow is the 1-based position of the match, and it becomes the cell
                        // value. For a match in the third row the value is "3", which assumes the
                        // table's Code equals the row position.
                        int iRow = 0;
                        foreach (DataRow row in tableOfCabTip.Rows)
                        {
                            iRow++;
                            string tip = row.Field<string>("Tip");
                            // The comparison is done with and without the х-to-x replacement, so a
                            // section stored with either character still matches the table entry.
                            string tip_x = tip.Replace("х", "x");
                            hasCurSech = tip == sCurSech || tip_x == sCurSech;
                            if (hasCurSech)
                            {
                                break;
                            }
                        }
                        // A found value that contains "+" is set as the cell value directly; any
                        // other found value is selected by its row position.
                        if (hasCurSech)
                        {
                            if (sCurSech.Contains("+")) cellSech.Value = sCurSech;
                            else cellSech.Value = iRow.ToString();
                        }
                        else
                        {
                            // A composite "+" value missing from the table is appended as a row
                            // with both fields equal to the text, but the cell value is not set
                            // here. A plain missing value falls back to code "1".
                            if (sCurSech.Contains("+")) tableOfCabTip.Rows.Add(new object[] { sCurSech, sCurSech });
                            else cellSech.Value = "1";  // загрузка параметра "по умолчанию" он может отсутствовать в справочнике!
                        }
                    }
                }
            }
            else
            {
                // Fallback for rows with no cable type, so the combo still has a data source with
                // Code and Tip members.
                cellSech.DataSource = KeySpecif.dataTable0;
            }
            // Members are set after DataSource in every path, including when the type table was
            // not found and the old source was kept.
            cellSech.ValueMember     = "Code";
            cellSech.DisplayMember   = "Tip";
        }
        #endregion

        #region DataGridView
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        { }

        /// <summary>
        /// Pushes user edits of cable type, section or line name back into CListTraces.trs and into
        /// Revit parameters. It does nothing while canreact is false, so programmatic fills do not
        /// write to the model.
        /// </summary>
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!canreact) return;

            // Row index -1 is the header row, which carries no trace ids.
            if (e.RowIndex == -1) return;
            int iCol = e.ColumnIndex;
            string sColName = dataGridView1.Columns[iCol].Name;
            DataGridViewRow row = dataGridView1.Rows[e.RowIndex];

            // Both combos lead to the same write-back: the trace record gets the displayed type
            // and section, and matching wires get them through SetTipSechVes.
            if (sColName == "Column4" || sColName == "Column5")
            {
                string newType = "";
                string sSech = "";
                if (sColName == "Column4")
                {
                    // canreact is dropped because rebinding and setting the Column5 value below
                    // would otherwise re-enter this handler for Column5 with the old type still in
                    // place.
                    canreact = false;
                    DataGridViewComboBoxCell cellTip = (DataGridViewComboBoxCell)row.Cells["Column4"];
                    DataGridViewComboBoxCell cellSech = (DataGridViewComboBoxCell)row.Cells["Column5"];
                    // Column4 holds the type name itself; the same string is used to look up the
                    // KeySpecif table and is compared with "не задано".
                    newType = cellTip.Value.ToString();
                    if (newType == "не задано")
                    {
                        cellSech.DataSource = KeySpecif.dataTable0;
                    }
                    else
                    {
                        DataTable tableOfCabTip = KeySpecif.dataTables.Find(x => x.TableName == newType);
                        if (tableOfCabTip != null)
                        {
                            cellSech.DataSource = tableOfCabTip;
                        }
                    }
                    cellSech.ValueMember = "Code";
                    cellSech.DisplayMember = "Tip";
                    // A type change resets the section to code "1", the first table entry, because
                    // the previous section may not exist for the new type.
                    cellSech.Value = "1";  // загрузка параметра "по умолчанию" он может отсутствовать в справочнике!
                    canreact = true;
                }

                // Type and section are read through FormattedValue, so the trace gets the
                // displayed Tip text, not the bound Code.
                DataGridViewComboBoxCell cellTip2 = (DataGridViewComboBoxCell)dataGridView1.Rows[e.RowIndex].Cells["Column4"];
                newType = cellTip2.FormattedValue.ToString();
                cellTip2 = (DataGridViewComboBoxCell)dataGridView1.Rows[e.RowIndex].Cells["Column5"];
                sSech = cellTip2.FormattedValue.ToString();

                // Redraw stores id1 and id2 as int in these hidden columns, which is what the
                // unboxing casts need.
                int idd1 = (int)row.Cells["razv_id1"].Value;
                int idd2 = (int)row.Cells["razv_id2"].Value;

                // The trace is matched on both ids, so two traces sharing a start element are kept
                // apart by their end element.
                CListTraces.TraceRow trace = CListTraces.trs.Find(x => x.id1 == idd1 && x.id2 == idd2);

                trace.tipCab  = newType;
                trace.sechCab = sSech;

                // The element with id2 decides the path: a box end (MyELSE.isKorobka) updates
                // every wire along the box chain of this line; any other end updates only the
                // wires between id1 and id2.
                FamilyInstance privod_FamInst = RevitModel.doc.GetElement(new ElementId(idd2)) as FamilyInstance;
                if (MyELSE.isKorobka(privod_FamInst))
                {
                    // The box record is chosen by start id and by the trace's current line name,
                    // so a line renamed without updating allKorobLines will not match.
                    var rec = CListTraces.allKorobLines.Find(x => x.Item1 == idd1 && x.Item2 == trace.lineName); ;
                    int idMain = rec.Item1;
                    string linName = rec.Item2;
                    List<FamilyInstance> allKorobs = rec.Item3;
                    // The id set holds every box of the line plus the main element. A wire is
                    // taken when both of its end ids are in the set: with boxes 101 and 102 and
                    // main 100, a wire 100–101 qualifies and 101–200 does not.
                    List<int> intIds = allKorobs.Select(x => x.Id.IntegerValue).ToList();
                    intIds.Add(idMain);
                    List<FamilyInstance> allProvs = provsInModel
                            .FindAll(y => intIds.Contains(y.Item2) && intIds.Contains(y.Item3))
                            .Select(y => y.Item1).ToList();

                    if (allProvs.Count > 0) PSHelper.SetTipSechVes(docForm, allProvs, newType, sSech, CListTraces.cableData);
                }
                else
                {
                    // trace может быть уже построенной линией
                    // на этаже

                    List<FamilyInstance> allProvs = ModelProvod.GetProvsWithBegEndIds(provsInModel, idd1, idd2, true);
                    // A null result means no wires were found between the two ends; type and
                    // section are then written only to the trace record and panel parameters.
                    if (allProvs != null) PSHelper.SetTipSechVes(docForm, allProvs, newType, sSech, CListTraces.cableData);

                    // For trace type "0f" the cable type is written to every floor panel of the
                    // trace. For other types it goes to the start and end elements, each only if
                    // it has the fskElemTipCab parameter.
                    if (trace.tip == "0f") //  этажная панель
                    {
                        #region TransactionBlock
                        if (trace.floorPanels != null)
                        {
                            // Revit requires parameter writes to happen in an open transaction;
                            // the name is a string made from a new Guid's hash code.
                            using (Transaction transaction = new Transaction(RevitModel.doc, Guid.NewGuid().GetHashCode().ToString()))
                            {
                                transaction.Start();
                                foreach (MyELSE myelse_ in trace.floorPanels)
                                {
                                    if (Helper.CSetGetParams.GetParam(myelse_.ModelFamInst, FSKParams.LookupParams.fskElemTipCab, out Helper.parr)) Helper.parr.Set(newType);
                                }
                                transaction.Commit();
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        #region TransactionBlock
                        // Both end elements are written in one transaction, so they change
                        // together and are undone together.
                        using (Transaction transaction = new Transaction(RevitModel.doc, Guid.NewGuid().GetHashCode().ToString()))
                        {
                            transaction.Start();
                            if (Helper.CSetGetParams.GetParam(RevitModel.doc.GetElement(new ElementId(idd1)), FSKParams.LookupParams.fskElemTipCab, out Helper.parr)) Helper.parr.Set(newType);
                            if (Helper.CSetGetParams.GetParam(RevitModel.doc.GetElement(new ElementId(idd2)), FSKParams.LookupParams.fskElemTipCab, out Helper.parr)) Helper.parr.Set(newType);
                            transaction.Commit();
                        }

                        #endregion
                    }
                }

            }

            else if (sColName == "TraceName")
            {
                // Line-name edits are mirrored into the trace record, then into the floor panels
                // and the wires already built, each group in its own transaction.
                DataGridViewTextBoxCell cellName = (DataGridViewTextBoxCell)dataGridView1.Rows[e.RowIndex].Cells[sColName];
                // A cleared cell holds null, which becomes an empty name so the parameters are
                // blanked rather than left unchanged.
                string newName = cellName.Value == null ? "" : cellName.Value.ToString();

                DataGridViewRow row3 = dataGridView1.Rows[e.RowIndex];

                int idd1 = (int)row3.Cells["razv_id1"].Value;
                int idd2 = (int)row3.Cells["razv_id2"].Value;

                // The trace's lineName changes here, so allKorobLines lookups keyed by the line
                // name in the Column4 branch will use the new name.
                CListTraces.TraceRow trace = CListTraces.trs.Find(x => x.id1 == idd1 && x.id2 == idd2);
                trace.lineName = newName;

                // Traces without floor panels skip this transaction; their name reaches the model
                // only through the wires below.
                if (trace.floorPanels != null)
                {
                    #region TransactionBlock
                    using (Transaction transaction = new Transaction(RevitModel.doc, Guid.NewGuid().GetHashCode().ToString()))
                    {
                        transaction.Start();
                        foreach (MyELSE myelse_ in trace.floorPanels)
                        {
                            if (Helper.CSetGetParams.GetParam(myelse_.ModelFamInst, FSKParams.LookupParams.fskLineName, out Helper.parr)) Helper.parr.Set(newName);
                        }
                        transaction.Commit();
                    }
                    #endregion
                }

                // trace может быть уже построенной линией
                List<FamilyInstance> allProvs = ModelProvod.GetProvsWithBegEndIds(provsInModel, idd1, idd2, true);
                // Wires are looked up in provsInModel, so wires created after the last refresh of
                // that list are not renamed.
                if (allProvs != null)
                {
                    #region TransactionBlock
                    // Each wire is renamed only if it has the fskLineName parameter; wires without
                    // it are skipped silently.
                    using (Transaction transaction = new Transaction(docForm, Guid.NewGuid().GetHashCode().ToString()))
                    {
                        transaction.Start();
                        foreach (FamilyInstance fi in allProvs)
                        {
                            if (Helper.CSetGetParams.GetParam(fi, FSKParams.LookupParams.fskLineName, out Autodesk.Revit.DB.Parameter par)) par.Set(newName);
                        }
                        transaction.Commit();
                    }
                    #endregion
                }
            }
        }
        #endregion

        #region controls
        private void button2_Click(object sender, EventArgs e) //выбрать все
        {
            foreach (DataGridViewRow row in dataGridView1.Rows)
                row.Cells[0].Value = true;
        }

        private void button3_Click(object sender, EventArgs e) // снять все выделения
        {
            foreach (DataGridViewRow row in dataGridView1.Rows)
                row.Cells[0].Value = false;
        }

        /// <summary>
        /// The button's DialogResult is Cancel, which closes the form when it is shown with
        /// ShowDialog, so this handler does not need a body.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
        }

        private List<(DataGridViewRow, int, int)> GetChecked()
        {
            List<(DataGridViewRow, int, int)> rows = new List<(DataGridViewRow, int, int)>();
            // сокращать число идентификаторов в списке можно выбором основного элемента
            foreach (DataGridViewRow dgRow in dataGridView1.Rows)
            {
                int n_IdMain = -1;
                int n = -1;
                try
                {
                    n_IdMain = (int)dgRow.Cells["Column6"].Value;
                }
                catch
                {
                    n_IdMain  = int.Parse((dgRow.Cells["Column6"].Value as string));
                }
                try
                {
                    n = (int)dgRow.Cells["Column7"].Value;
                }
                catch
                {
                    n = int.Parse((dgRow.Cells["Column7"].Value as string));
                }
                if (Convert.ToBoolean(dgRow.Cells["Column8"].Value))
                {
                    rows.Add((dgRow, n_IdMain, n));
                }
            }
            return rows;
        }
        /// <summary>
        /// Groups end ids under their main id for every row in allMainFinishs, and for checked rows
        /// also in Checked_MainFinishs. Rows (10,20), (10,21) and (11,22) give [(10,[20,21]),
        /// (11,[22])]. Neither list is cleared here, so each call appends to what earlier calls
        /// stored.
        /// </summary>
        private int ListOfTraceSaveData()
        {
            List<FSKParams.TWiresData> wiresData = new List<FSKParams.TWiresData>();

            int iTotal = 0;
            int iChecked = 0;
            foreach (DataGridViewRow dgRow in dataGridView1.Rows)
            {
                iTotal++;
                int n_IdMain = -1;
                int n = -1;
                try
                {
                    n_IdMain = (int)dgRow.Cells["Column6"].Value;
                }
                catch
                {
                    n_IdMain = int.Parse((dgRow.Cells["Column6"].Value as string));
                }
                try
                {
                    n = (int)dgRow.Cells["Column7"].Value;
                }
                catch
                {
                    n = int.Parse((dgRow.Cells["Column7"].Value as string));
                }

                // заполняем все главные и для каждого к нему список связанных
                int i1 = allMainFinishs.FindIndex(x => x.Item1.IntegerValue == n_IdMain);
                // -1 means this main id has no entry yet, so a new pair is started; otherwise the
                // end id is appended to the existing list.
                if (i1 == -1)
                {
                    ElementId elementId_1 = new ElementId(n_IdMain);
                    ElementId elementId_2 = new ElementId(n);
                    List<ElementId> Finish_Ids = new List<ElementId>() { elementId_2 };
                    allMainFinishs.Add((elementId_1, Finish_Ids));
                }
                else
                {
                    ElementId elementId_2 = new ElementId(n);
                    allMainFinishs[i1].Item2.Add(elementId_2);
                }

                // отмеченные строки сохраняем
                if (Convert.ToBoolean(dgRow.Cells["Column8"].Value))
                {
                    // Checked rows are counted separately so that the return value can tell
                    // whether any selection was made.
                    iChecked++;
                    int i2 = Checked_MainFinishs.FindIndex(x => x.Item1.IntegerValue == n_IdMain);
                    if (i2 == -1)
                    {
                        ElementId elementId_1 = new ElementId(n_IdMain);
                        ElementId elementId_2 = new ElementId(n);
                        List<ElementId> Finish_Ids = new List<ElementId>() { elementId_2 };

                        Checked_MainFinishs.Add((elementId_1, Finish_Ids));
                    }
                    else
                    {
                        ElementId elementId_2 = new ElementId(n);
                        Checked_MainFinishs[i2].Item2.Add(elementId_2);
                    }
                }
            }
            // Returns the checked count, or the total row count when nothing is checked: 0 of 12
            // checked returns 12, 3 of 12 returns 3.
            return iChecked > 0 ? iChecked : iTotal;
        }
        #endregion

        #region Report
        /// <summary>
        /// Colors the checked rows' start elements magenta and end elements green, after repainting
        /// the previous highlight (black for start and end, red for ppids) so highlights do not
        /// pile up across clicks.
        /// </summary>
        private void butShowInModel_Click(object sender, EventArgs e)
        {
            if (mmids.Count > 0) Helper.SetColor(RevitModel.doc, mmids, new Autodesk.Revit.DB.Color(0, 0, 0), null, -1, null, false);
            if (ffids.Count > 0) Helper.SetColor(RevitModel.doc, ffids, new Autodesk.Revit.DB.Color(0, 0, 0), null, -1, null, false);
            if (ppids.Count > 0) Helper.SetColor(RevitModel.doc, ppids, new Autodesk.Revit.DB.Color(255, 0, 0), null, -1, null, false);

            // New lists are made instead of cleared ones, so mmids and ffids hold only the ids of
            // this click.
            mmids = new List<Autodesk.Revit.DB.ElementId>();
            ffids = new List<Autodesk.Revit.DB.ElementId>();
            ppids = new List<Autodesk.Revit.DB.ElementId>();
            foreach (DataGridViewRow row in dataGridView1.Rows)
                if (Convert.ToBoolean(row.Cells[0].Value))
                {
                    mmids.Add(new Autodesk.Revit.DB.ElementId((int)row.Cells["razv_id1"].Value));
                    ffids.Add(new Autodesk.Revit.DB.ElementId((int)row.Cells["razv_id2"].Value));
                }

            // SetColor is called even when no rows are checked; then the lists are empty and only
            // the reset above has any effect.
            Helper.SetColor(RevitModel.doc, mmids, new Autodesk.Revit.DB.Color(255, 0, 255), null, -1, null, false);
            Helper.SetColor(RevitModel.doc, ffids, new Autodesk.Revit.DB.Color(0, 255, 0), null, -1, null, false);
        }
        #endregion

        #region ParamsForCheckedLines
        /// <summary>
        /// Opens SetTraceParams on the grid and the shared trace list.
        /// </summary>
        private void btnSetParams_Click(object sender, EventArgs e)
        {
            // canreact is off while the modal dialog runs, so any grid edits it makes do not start
            // CellValueChanged model writes; the flag is restored when it closes.
            canreact = false;
            SetTraceParams exemplar = new SetTraceParams(dataGridView1, CListTraces.trs);
            exemplar.ShowDialog();
            canreact = true;
        }
        #endregion
        #region Filter
        /// <summary>
        /// Checks the row of every selected cell. Several selected cells in one row just set the
        /// same checkbox again.
        /// </summary>
        private void btnCheckSelected_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewCell cell in dataGridView1.SelectedCells)
            {
                dataGridView1.Rows[cell.RowIndex].Cells[0].Value = true;
            }
        }
        /// <summary>
        /// Hides everything except the checked rows' start and end elements, plus the wire ids
        /// recorded in curWiresData for each end id. The hide state is kept in
        /// RevitModel.hide_unhide so btnCancelFilter_Click can undo it.
        /// </summary>
        private void btnFilter_Click(object sender, EventArgs e)
        {
            List<Autodesk.Revit.DB.ElementId> dgList = new List<Autodesk.Revit.DB.ElementId>();
            Autodesk.Revit.DB.ElementId elementId = null;
            Autodesk.Revit.DB.ElementId elementId_2 = null;
            foreach (DataGridViewRow dgRow in dataGridView1.Rows)
                if (Convert.ToBoolean(dgRow.Cells[0].Value))
                {
                    // The end id is used both as an element to keep visible and as the key into
                    // curWiresData.nFinishId for that trace's wires.
                    int nId_mainFa = (int)dgRow.Cells["razv_id2"].Value;
                    elementId = new Autodesk.Revit.DB.ElementId((int)dgRow.Cells["razv_id1"].Value);
                    elementId_2 = new Autodesk.Revit.DB.ElementId(nId_mainFa);
                    dgList.Add(elementId);
                    dgList.Add(elementId_2);


                    // провода
                    FSKParams.TWiresData fo = curWiresData.Find(x => x.nFinishId == nId_mainFa);
                    // Ends with no wires-data entry add only their two element ids.
                    if (fo != null) dgList.AddRange(fo.ProvodaIds);

                }

            // elementId is non-null only if at least one row was checked; with none checked the
            // view is not changed.
            if (elementId != null)
            {
                RevitModel.hide_unhide = Trace.HideUnhide(docForm, null, null, dgList, true, 0);
                // elementId and elementId_2 are from the last checked row in grid order, so only
                // that pair gets the magenta and green colors here.
                Helper.SetColor(docForm, elementId, new Autodesk.Revit.DB.Color(255, 0, 255),null, 0);
                Helper.SetColor(docForm,  elementId_2, new Autodesk.Revit.DB.Color(0, 255, 0),null, 0);
            }
        }

        /// <summary>
        /// Restores what btnFilter_Click hid, using the two saved collections.
        /// </summary>
        private void btnCancelFilter_Click(object sender, EventArgs e)
        {
            if (RevitModel.hide_unhide.Item1 != null) 
            {
                Trace.HideUnhide(docForm, RevitModel.hide_unhide.Item1, RevitModel.hide_unhide.Item2, null, false, 0);
                // Item1 is cleared after restoring, so a second click does nothing until the
                // filter is applied again.
                RevitModel.hide_unhide.Item1 = null;
            }
        }

        private void ListOfTraces_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// Sets whether the whole Column4 or Column5 column is read-only, based on the first
        /// selected cell. The setting applies to the column, not the cell, so it is recomputed each
        /// time the selection moves.
        /// </summary>
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            // Skipped during programmatic fills, when selection changes come from rows being
            // added.
            if (!canreact) return;

            DataGridViewSelectedCellCollection cells = dataGridView1.SelectedCells;
            if (cells.Count == 0) return;

            DataGridViewCell cell = cells[0];
            int iCol = cell.ColumnIndex;
            string sColName = dataGridView1.Columns[iCol].Name;
            if (sColName != "Column4" && sColName != "Column5") return;

            string brval = cell.Value.ToString();
            DataGridViewColumn dgvCol = dataGridView1.Columns[sColName];
            // An empty cable-type value locks the type column.
            if (sColName == "Column4") dgvCol.ReadOnly = brval == "";
            else if (sColName == "Column5")
            {
                int iRow = cell.RowIndex;
                // iCol - 1 is the cable-type cell of the same row, which requires Column5 to stay
                // immediately after Column4. The section column is locked when the type is "не
                // задано" or empty.
                DataGridViewCell cell1 = dataGridView1[iCol - 1, iRow];
                brval = cell1.Value.ToString();
                dgvCol.ReadOnly = brval == "не задано" || brval == "";
            }
        }
        #endregion



        #region CabSchedule
        /// <summary>
        /// The grid itself is passed, so the journal code works from whatever rows Redraw last
        /// placed in it.
        /// </summary>
        private void btnCabSched_Click(object sender, EventArgs e)
        {
            CCabJournal.CreateCabJ_witoutTrays(RevitModel.doc, dataGridView1);
        }
        #endregion

        #region windowOper
        /// <summary>
        /// Same as btnCabSched_Click, but calls the journal builder for the version with trays.
        /// </summary>
        private void btnCabSchedExt_Click(object sender, EventArgs e)
        {
            CCabJournal.CreateCabJournal_withTrays(RevitModel.doc, dataGridView1);
        }
        #endregion

        /// <summary>
        /// A right click on a column header asks for filter text. The uppercased text is stored in
        /// ColumnFilters2 at that column's index, the text is shown in the header, and the grid is
        /// rebuilt.
        /// </summary>
        private void dataGridView1_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Column 0 is the checkbox column, which cannot be filtered.
                if (e.ColumnIndex == 0) return;

                int iCol = e.ColumnIndex;
                bool needToFilter = false;
                Forms.GetText f = new Forms.GetText();
                
                if (f.ShowDialog() == DialogResult.OK)
                {
                    // The filter is stored in uppercase, and F_OK uppercases the cell text too, so
                    // matching ignores case.
                    ColFiltr.ColumnFilters2[iCol] = f.textBox1.Text.ToUpper();
                    string headerText = dataGridView1.Columns[iCol].HeaderText;

                    // The header keeps its base text before the first ':'. "Тип кабеля" with "ВВГ"
                    // becomes "Тип кабеля: ВВГ"; entering "" later restores "Тип кабеля".
                    string[] arr = headerText.Split(':');
                    if (arr.Count() == 1)
                    {
                        dataGridView1.Columns[iCol].HeaderText = headerText + (f.textBox1.Text == "" ? "" : ": " + f.textBox1.Text);
                    }
                    else
                    {
                        dataGridView1.Columns[iCol].HeaderText = arr[0] + (f.textBox1.Text == "" ? "" : ": " + f.textBox1.Text);
                    }
                    needToFilter = true;
                }
                // Redraw is called with both levels on, so a filter change shows both levels even
                // if a level checkbox is unchecked.
                if (needToFilter) Redraw(true, true);
            }
        }
        /// <summary>
        /// Holds per-column filter data. Row filtering itself uses only the static ColumnFilters2
        /// list.
        /// </summary>
        public class ColFiltr
        {
            public string colName;
            public string filter;
            public string colValue;
            public ColFiltr(string s1, string s2, string s3)
            {
                colName = s1;
                filter = s2;
                colValue = s3;
            }
            /// <summary>
            /// Uppercases the stored filter and stores "" for null; an unknown column name is
            /// ignored.
            /// </summary>
            public static void SetFiltr(List<ColFiltr> cf, string colName, string sVal)
            {
                ColFiltr filt1 = cf.Find(x => x.colName == colName);
                if (filt1 != null) filt1.filter = sVal != null ? sVal.ToUpper() : "";
            }
            /// <summary>
            /// One filter string per grid column, indexed by column index; "" means the column is
            /// not filtered.
            /// </summary>
            public static List<string> ColumnFilters2 = new List<string>();
            /// <summary>
            /// A record passes when each non-empty filter is a substring of the uppercased value at
            /// the same index. rec must have at least as many entries as ColumnFilters2. With "ЩР"
            /// at index 7 and rec[7] "щр-1", "ЩР-1" contains "ЩР" and the record passes.
            /// </summary>
            public static bool F_OK(List<string> rec) // проверяет запись по фильтру
            {
                bool filtOK = true;
                int j = 0;
                foreach (string val in ColumnFilters2)
                {
                    // The loop stops at the first column that fails, since one mismatch is enough
                    // to reject the record.
                    if (val != "" && !rec[j].ToUpper().Contains(val))
                    {
                        filtOK = false;
                        break;
                    }
                    j++;
                }
                return filtOK;
            }
        }
        /// <summary>
        /// Rebuilds the grid from CListTraces.trs, skipping traces of a turned-off level and traces
        /// rejected by the column filters, and binds each row's section combo.
        /// </summary>
        private void Redraw(bool connectLev1 = true, bool connectLev2 = true, bool rp_and_nexts = false)
        {
            // Rows.Clear and Rows.Add fire grid events, so canreact stays off until the end of the
            // method.
            canreact = false;
            dataGridView1.Rows.Clear();
            foreach (CListTraces.TraceRow dgRow in CListTraces.trs)
            {
                // fromRP marks a level-1 trace; any other trace counts as level 2.
                if (dgRow.fromRP && !connectLev1) // соединения 1уровня - пускаем/не пускаем
                {
                    continue;
                }
                else if (!dgRow.fromRP && !connectLev2)
                {
                    continue;
                }
                // String copy of the row in grid column order, used only for the filter check,
                // since F_OK compares text by column index.
                List<string> rec_ = new List<string>()
                {          "",
                    dgRow.begElemObozn,
                    "",
                    "",
                    dgRow.endElemObozn,
                    "",
                    "",
                    dgRow.lineName,
                    dgRow.nCabLinQty.ToString(),
                    dgRow.sJilnost,
                    dgRow.tipCab,
                    dgRow.sechCab,
                    dgRow.status,
                    dgRow.id1.ToString(),
                    dgRow.id2.ToString()
                };
                // rowIndex stays -1 for traces that are filtered out, so a trace's grid position
                // is known only if it is shown.
                dgRow.rowIndex = -1;
                if (ColFiltr.F_OK(rec_))
                {
                    // Ids and cable count are added as ints, not strings, which the (int) casts in
                    // the handlers depend on.
                    int rowId = dataGridView1.Rows.Add(new object[] {
                                false,
                                dgRow.begElemObozn,
                                "",
                                "",
                                dgRow.endElemObozn,
                                "", "",
                                dgRow.lineName,
                                dgRow.nCabLinQty,
                                dgRow.sJilnost,
                                dgRow.tipCab,
                                dgRow.sechCab,
                                dgRow.status,
                                dgRow.id1,
                                dgRow.id2});
                    dgRow.rowIndex = rowId;

                    //Column5 -тип сечения
                    DataGridViewComboBoxCell cellSech = (DataGridViewComboBoxCell)dataGridView1.Rows[rowId].Cells["Column5"];
                    // The section combo is bound after the row is added; see SetData4CellSech for
                    // how the stored section is matched.
                    SetData4CellSech(cellSech, dgRow.tipCab, dgRow.sechCab);
                }
            }
            // Turns the handlers on again once all rows are in place.
            canreact = true;
        }

        /// <summary>
        /// Commits pending edits at once, so picking a combo item fires CellValueChanged right away
        /// instead of when the cell is left.
        /// </summary>
        private void dataGridView1_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            DataGridViewSelectedCellCollection cells = dataGridView1.SelectedCells;
            if (cells.Count == 0) return;

            DataGridViewCell cell = cells[0];
            int iCol = cell.ColumnIndex;
            
            // The checkbox column is read-only and toggled by dataGridView1_CellMouseUp, so it has
            // no edit to commit.
            if (iCol == 0) return; // первый столбец - checkbox

            if (dataGridView1.IsCurrentCellDirty)
            {
                // Commit is requested only for a dirty cell, so moving between cells without
                // editing commits nothing.
                dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }
        /// <summary>
        /// When the form is tied to a view, that view is activated on first show, and any open view
        /// named "GS_Справочник кабеля" is closed.
        /// </summary>
        private void MainListOfTraces_Shown(object sender, EventArgs e)
        {
            if (uiDoc_ != null && vid_ != null)
            {
                // The project browser cannot be activated as a model view, so the first
                // non-template 3D view is used instead; if none exists, vid_ becomes null.
                if (vid_.ViewType == Autodesk.Revit.DB.ViewType.ProjectBrowser)
                {
                    Autodesk.Revit.DB.FilteredElementCollector collector_ini = new Autodesk.Revit.DB.FilteredElementCollector(uiDoc_.Document);
                    vid_ = (from x in collector_ini.OfClass(typeof(Autodesk.Revit.DB.View3D)).Cast<Autodesk.Revit.DB.View3D>()
                            where x.IsTemplate == false
                            select x).FirstOrDefault();
                }
                uiDoc_.ActiveView = vid_;


                // отключаем вид линий трасс 
                List<Autodesk.Revit.UI.UIView> views = uiDoc_.GetOpenUIViews().ToList();
                // Each open UI view is matched by the name of its view element.
                Autodesk.Revit.UI.UIView view_Linii_Tras = views.Find(x => {
                    Autodesk.Revit.DB.Element elem_ = uiDoc_.Document.GetElement(x.ViewId);
                    return (elem_.Name == "GS_Справочник кабеля");
                });
                if (view_Linii_Tras != null) view_Linii_Tras.Close();
            }
        }
        #region выбор проводов в girdview1 - поле1
        /// <summary>
        /// Header select-all toggle that sits over the checkbox column header. Its Tag records the
        /// state: "c" means everything was checked, so the next click unchecks.
        /// </summary>
        private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
        {
            // Tag starts as "u", so the first click checks the rows.
            if ((string)pictureBox1.Tag == "c")
            {
                pictureBox1.Image = TaldeNix.Properties.Resources._unchecked;
                pictureBox1.Tag = "u";
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    // Hidden rows keep their checkbox state, so only rows the user can see are
                    // changed.
                    if (!row.Visible) continue;


                    if (row.Cells[0].IsInEditMode)
                    {
                        // переносим current cell на 'не checkbox'
                        this.dataGridView1[1, row.Index].Selected = true;
                    }
                    row.Cells[0].Value = false;
                }

            }
            else
            {
                pictureBox1.Image = TaldeNix.Properties.Resources._checked;
                pictureBox1.Tag = "c";
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    if (!row.Visible) continue;

                    if (row.Cells[0].IsInEditMode)
                    {
                        // переносим current cell на 'не checkbox'
                        this.dataGridView1[1, row.Index].Selected = true;
                    }

                    row.Cells[0].Value = true;
                }
            }
        }

        /// <summary>
        /// Column 8 is read-only, so clicks do not toggle it; this handler flips the value instead.
        /// </summary>
        private void dataGridView1_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex == -1) return;
            if (e.ColumnIndex == 0)
            {
                DataGridViewCheckBoxCell chbox = (DataGridViewCheckBoxCell)dataGridView1[0, e.RowIndex];
                // The cast needs a bool in the cell; Redraw and the Ini methods add false, so grid
                // rows start with one.
                chbox.Value = !((bool)chbox.Value);
            }
        }

        /// <summary>
        /// Hands the checked lines to the caller for manual building: they go into
        /// rbListTraces.SelectedTraces, the Revit selection is cleared, and DialogResult OK closes
        /// the modal form.
        /// </summary>
        private void buttonWiresUser_Click(object sender, EventArgs e)
        {
            // The static list is overwritten even when empty, and in that case the form stays open
            // after the message.
            rbListTraces.SelectedTraces = FillcabLinParamsFromGrid(this.dataGridView1);
            if (rbListTraces.SelectedTraces.Count == 0)
            {
                MessageBox.Show("Отметьте нужные трассы");
                return;
            }
            Tools.ClearSelection(RevitModel.uidoc);
            this.DialogResult = DialogResult.OK;
        }
        /// <summary>
        /// Builds one TraceParams per checked row from the grid cells and the Revit elements for
        /// the start and end ids.
        /// </summary>
        public List<TraceParams> FillcabLinParamsFromGrid(DataGridView dataGridView1)
        {
            List<TraceParams> lst = new List<TraceParams>();

            foreach (DataGridViewRow row in dataGridView1.Rows)
                if (Convert.ToBoolean(row.Cells[0].Value))
                {
                    TraceParams hldr_ = new TraceParams();

                    // Id начала линии
                    hldr_.id1 = (int)row.Cells["razv_id1"].Value;
                    // Id конца линии
                    hldr_.id2 = (int)row.Cells["razv_id2"].Value;

                    hldr_.fi1 = RevitModel.doc.GetElement(new ElementId(hldr_.id1)) as FamilyInstance;
                    hldr_.fi2 = RevitModel.doc.GetElement(new ElementId(hldr_.id2)) as FamilyInstance;

                    // Column4's value is the type name; Column5's value is the bound Code, not the
                    // displayed Tip that CellValueChanged reads through FormattedValue.
                    hldr_.tipCab = row.Cells["Column4"].Value.ToString(); // тип кабеля
                    hldr_.sechCab = row.Cells["Column5"].Value.ToString(); // сечение провода или спецификация

                    // создаем в модели н кабельных линий по 5 или одному проводу
                    string tip_gil = row.Cells["razv_giln"].Value == null ? ""
                        : row.Cells["razv_giln"].Value.ToString();

                    // A core type containing "однож" gives 5 wires per cable; any other value,
                    // including an empty cell, gives 1.
                    hldr_.nProvsInCabLin = tip_gil.Contains("однож") ? 5 : 1;

                    hldr_.nCabLinsInLin = (int)row.Cells["razv_cabQty"].Value; // количество кабелей в линии
                    // Total wires per line = wires per cable × cable count: 3 cables with "однож"
                    // in the core type give 15, otherwise 3.
                    hldr_.nProvs = hldr_.nProvsInCabLin * hldr_.nCabLinsInLin;

                    hldr_.linName = row.Cells["TraceName"].Value.ToString();

                    lst.Add(hldr_);

                }

            return lst;
        }
        #endregion

        /// <summary>
        /// Both level checkboxes lead to the same call with the current state of both, so either
        /// one rebuilds the grid.
        /// </summary>
        private void checkBoxFromRP_CheckStateChanged(object sender, EventArgs e)
        {
            SetVisibleElements2(checkBoxFromRP.Checked, checkBoxFromFloorPanels.Checked, false);
        }

        private void checkBoxFromFloorPanels_CheckStateChanged(object sender, EventArgs e)
        {
            SetVisibleElements2(checkBoxFromRP.Checked, checkBoxFromFloorPanels.Checked, false);
        }
        private void checkBoxShowRPnexts_CheckStateChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Both checkbox handlers pass oneFloor false, so they reach only Redraw with the two level
        /// flags.
        /// </summary>
        public void SetVisibleElements2(bool rps_show, bool floorP_show, bool oneFloor)
        {
            if (!oneFloor)
            {
                // Column filters stay in effect because Redraw applies ColumnFilters2 every time.
                Redraw(rps_show, floorP_show);
            }
            else
            {
                #region Списки семейств РП и этажных панелей
                List<int> ids_ram = CPSForma.formData.rps.Select(x => x.myELSE.ModelId_int).ToList();
                #endregion

                string sId1 = CListTraces.formListTraces.dataGridView1.CurrentRow.Cells["razv_id1"].Value.ToString();
                int id1 = int.Parse(sId1);
                if (!ids_ram.Contains(id1))
                {
                    CListTraces.formListTraces.dataGridView1.CurrentCell = CListTraces.formListTraces.dataGridView1[0, 0];
                }

                List<DataGridViewRow> rowsForDel = new List<DataGridViewRow>();
                // удаляем lines, начало которых - не этого РП
                foreach (DataGridViewRow dgRow in dataGridView1.Rows)
                {
                    string sId1_ = dgRow.Cells["razv_id1"].Value.ToString();
                    int id1_ = int.Parse(sId1_);
                    if (!ids_ram.Contains(id1_)) rowsForDel.Add(dgRow);
                }
                rowsForDel.ForEach(x => dataGridView1.Rows.Remove(x));

                #region обработка соедиения - перенос выбранного в 3D окне кабеля

                string clickedLinName = dataGridView1.CurrentRow.Cells["razv_line_name"].Value.ToString();
                string sId2 = dataGridView1.CurrentRow.Cells["razv_id2"].Value.ToString();
                int idFP = int.Parse(sId2);
                List<MyELSE> allMyELSEinForm = rbPSForma.formData.allMyELSEinForm;
                MyELSE clickedMyELSE = allMyELSEinForm.Find(x => x.ModelId_int == idFP);
                FormData.RP.PSStoyak stoyakForClicked = null;

                foreach (CPSForma.FormCurRP curRP in CPSForma.formData.rps)
                {
                    foreach (FormData.RP.PSStoyak curStoyak in curRP.sts)
                    {
                        foreach (MyELSE curMyELSE in curStoyak.myELSEs)
                        {
                            if (curMyELSE.ModelFamInstId == clickedMyELSE.ModelFamInstId)
                            {
                                stoyakForClicked = curStoyak;
                                goto exitFor;
                            }
                        }
                    }
                }
            exitFor:
                { }
                #endregion
            }
        }

        /// <summary>
        /// Builds wires automatically. For each result entry (start id, end id, wires) from
        /// ProvodaAuto2, the wires get the end element's line name. Then clamps are placed on long
        /// riser wires, the built traces are marked, the grid is redrawn and the wire list is
        /// reloaded.
        /// </summary>
        private void buttonWiresAuto_Click(object sender, EventArgs e)
        {
            // провода однолинейки
            // --------------------------------------------------------
            // во всей загружаемой модели родственные одиночных проводов по главному и конца
            List<(int, int, List<FamilyInstance>)> Fun_Result = CListTraces.ProvodaAuto2( dataGridView1);
            if (Fun_Result != null)
            {
                foreach ((int, int, List<FamilyInstance>) zz in Fun_Result)
                {
                    // The line name is read from the element with id Item2 and copied to every
                    // wire of that entry, each entry in its own transaction.
                    Element myELSE_end = RevitModel.doc.GetElement(new ElementId(zz.Item2));
                    Helper.CSetGetParams.GetParamValue(myELSE_end, FSKParams.LookupParams.fskLineName, out string lineName);

                    #region Transaction
                    using (Transaction transaction = new Transaction(RevitModel.doc, Guid.NewGuid().GetHashCode().ToString()))
                    {
                        transaction.Start();
                        foreach (FamilyInstance fi in zz.Item3)
                        {
                            Helper.CSetGetParams.SetParam(fi, FSKParams.LookupParams.fskLineName, lineName);
                        }
                        transaction.Commit();
                    }
                    #endregion
                }
            }

            // провода однолинейки - отметили все однолинейки
            provsInModel = ModelProvod.GetAllProvodaInModelIds(RevitModel.doc);

            // кабели для отмеченных линий
            CListTraces.allCabLinsParams = FillcabLinParamsFromGrid(this.dataGridView1);

            // ik pairs each checked line in allCabLinsParams with the result entry at the same
            // position, so both lists must list the lines in the same order and count.
            int ik = 0;
            bool draw_verticalWire = false;
            CListTraces.TraceRow curRow = null;
            foreach (TraceParams row in CListTraces.allCabLinsParams)
            {
                // The element with id Item2 decides whether clamps are placed: box elements never
                // get them, and other elements get them only when their classification passes
                // isClassifEtagPanel.
                FamilyInstance fiBeg_ = (RevitModel.doc.GetElement(new ElementId(Fun_Result[ik].Item2))) as FamilyInstance;
                if (!MyELSE.isKorobka(fiBeg_))
                {
                    string categ_BegProv = "";
                    categ_BegProv = Helper.CSetGetParams.GetClassifNagrValue(fiBeg_, FSKParams.LookupParams.gsClassifNagr);
                    draw_verticalWire = PSHelper.Iss.isClassifEtagPanel(categ_BegProv);
                }
                else draw_verticalWire = false; // линия через коробки - без сжимов

                // сжимы на вертикальном проводе стояка и провода от них к щитам
                if (draw_verticalWire)
                {
                    // The trace is matched on both ids of the paired result entry; a null match
                    // gives no clamps, because PutSjimy then skips placement.
                    curRow = CListTraces.trs.Find(x => x.id1 == Fun_Result[ik].Item1 && x.id2 == Fun_Result[ik].Item2);
                    PutSjimy(curRow, row, Fun_Result[ik].Item3, row.linName);
                }

                ik++;
            }

            if (Fun_Result != null)
            {
                foreach ((int, int, List<FamilyInstance>) zz in Fun_Result)
                {
                    List<CListTraces.TraceRow> builtRows = CListTraces.trs.FindAll(x => x.id1 == zz.Item1 && x.id2 == zz.Item2);
                    // A trace is marked built only when its wire list is non-empty; its type is
                    // reset to "не задано" and its section to "".
                    if (builtRows.Count > 0 && zz.Item3.Count > 0) // трасса не построена - провода пусты
                    {
                        builtRows[0].status = "построена";
                        builtRows[0].tipCab = "не задано";
                        builtRows[0].sechCab = "";
                    }
                }
            }
            // Rebuilds the grid so the new status and cleared type and section are shown.
            Redraw(true, true); // перерисовать элементы грида для параметра "линия" 

            // Reloaded a second time because PutSjimy has added clamp wires since the first
            // reload.
            provsInModel = ModelProvod.GetAllProvodaInModelIds(RevitModel.doc);  // полный набор всех проводов кабелей пилонов
        }

        /// <summary>
        /// Сжимы "GS_Сжим" на вертикальном проводе стояка curRow (длиннее 5 м) на высоте его щитов, кроме
        /// конечного, и провода от сжимов к щитам с именем линии lineName
        /// </summary>
        public static void PutSjimy(CListTraces.TraceRow curRow, TraceParams row, List<FamilyInstance> cbProvFIs, string lineName)
        {
            // Vertical line through the chosen riser wire's origin; each panel's position is
            // projected onto it to get the clamp point. It stays null when no riser wire
            // qualifies, and then no clamps are placed.
            Autodesk.Revit.DB.Line wire_isPnt = null;
            FamilySymbol wire_FamSymb = null;
            // проверка длины. Фильтрация

            FamilyInstance firstWireNoRod = cbProvFIs.Find(x => { if (x.Name == "GS_Вертикальный провод")
                {
                    // Only the first "GS_Вертикальный провод" instance longer than 5000 mm after
                    // conversion with ft2mm is used; the length is read unrounded so values near
                    // the limit are judged exactly.
                    Helper.CSetGetParams.GetParamValue(x, FSKParams.FamilyParams.famRazmerDlina, out double lenBeg, true); // без округления!!!
                    if (lenBeg * GSmartConsts.ft2mm > 5000) return true;
                }
                return false;
            });

            // Without a qualifying wire or a trace row, the line and symbol stay null; the
            // transaction below then commits empty and no wires are created.
            if (firstWireNoRod != null && curRow != null)
            {
                // The line runs from the origin one unit along Z, which is enough to define the
                // vertical axis used for projection.
                XYZ selPointWire = firstWireNoRod.GetTransform().Origin;
                wire_isPnt = Autodesk.Revit.DB.Line.CreateBound(
                    selPointWire,
                    selPointWire + Autodesk.Revit.DB.XYZ.BasisZ);
                // Clamp family "GS_Сжим" with type "Y-734 M".
                wire_FamSymb = Helper.GetFamilySymbol(RevitModel.doc, "GS_Сжим", "Y-734 M", "");
            }

            // настраиваем и прорисовываем новые пилоны с кабелем
            List<(FamilyInstance, FamilyInstance)> nsosPlace_Splits = new List<(FamilyInstance, FamilyInstance)>();
            using (Transaction transaction = new Transaction(RevitModel.doc, Guid.NewGuid().GetHashCode().ToString()))
            {
                transaction.Start();
                // DisWarn is applied to this transaction before placement starts.
                Helper.DisWarn(transaction);
                // создаем семейство внутри новой трансакции
                if (wire_isPnt != null)
                {
                    // Revit requires a family symbol to be active before instances are placed, and
                    // activation itself must happen inside a transaction.
                    if (!wire_FamSymb.IsActive) wire_FamSymb.Activate();

                    // для главных панелей - подчиненные щитки
                    IEnumerable<MyELSE> nextsQ = from myelse in curRow.roomPanels4FloorPanel.Select(x => x.Item1)
                                                 where myelse.ModelId_int != curRow.id2
                                                 select myelse;
                    // Every room panel of the trace except the end element (id2) gets clamps.
                    foreach (MyELSE mm_ in nextsQ)
                    {
                        // j multiplies the clamp count per panel. It is 1 by default. For a
                        // "GS_Щит этажный распределительный_тип 2" panel it becomes the total
                        // of nexts counts over its nexts_c entries. With nProvs 5 and two
                        // entries holding 3 and 2 nexts, j is 5 and 25 clamps are placed. A j
                        // of 0 places none.
                        int j = 1;
                        string cType = "";
                        if (Helper.CSetGetParams.GetClassifNagrIsParam(mm_.ModelFamInst, FSKParams.LookupParams.gsClassifNagr, out cType)) // щит второго уровня
                        {
                            if (cType == "GS_Щит этажный распределительный_тип 2")
                            {
                                j = 0;
                                foreach (MyELSE mm2_ in mm_.nexts_c) j += mm2_.nexts.Count; // ОЩ
                            }
                        }


                        XYZ eltPoint = mm_.ModelFamInst.GetTransform().Origin;
                        // Projecting the panel origin onto the vertical line puts the clamp on the
                        // riser at the panel's height.
                        Helper.GetProjection(wire_isPnt, eltPoint, out XYZ eltPoint3, true, false);


                        FamilyInstance newWire = null;
                        // nProvs × j clamps are placed at the same point, one for each wire to be
                        // run to the panel: nProvs 5 and j 1 give 5.
                        for (int i = 0; i < row.nProvs * j; i++)
                        {
                            newWire = RevitModel.doc.Create.NewFamilyInstance(eltPoint3, wire_FamSymb, StructuralType.NonStructural);

                            // клонируем параметры типоразмера
                            if (Helper.CSetGetParams.GetParamValue(
                                wire_FamSymb,
                                "IdPlant",
                                out string sval))
                            {
                                // The clamp symbol's IdPlant, IdCode, IdMark and IdName type
                                // values are copied into instance parameters, each only if the
                                // type has the value.
                                Helper.CSetGetParams.SetParam(
                                   newWire,
                                   "GS_Завод изготовитель",
                                   sval);
                            }
                            if (Helper.CSetGetParams.GetParamValue(
                                wire_FamSymb,
                                "IdCode",
                                out sval))
                            {
                                Helper.CSetGetParams.SetParam(
                                   newWire,
                                   "GS_Код изделия",
                                   sval);
                            }
                            if (Helper.CSetGetParams.GetParamValue(
                                wire_FamSymb,
                                "IdMark",
                                out sval))
                            {
                                Helper.CSetGetParams.SetParam(
                                   newWire,
                                   "GS_Марка",
                                   sval);
                            }
                            if (Helper.CSetGetParams.GetParamValue(
                                wire_FamSymb,
                                "IdName",
                                out sval))
                            {
                                Helper.CSetGetParams.SetParam(
                                   newWire,
                                   "GS_Наименование",
                                   sval);
                            }


                            // Two rotations about the placement point: 90° about Y, then 180°
                            // about Z.
                            Helper.Rotate(RevitModel.doc, newWire, eltPoint3, XYZ.BasisY, Math.PI / 2);
                            Helper.Rotate(RevitModel.doc, newWire, eltPoint3, XYZ.BasisZ, Math.PI);
                            // Each clamp is paired with its panel so a wire can be created between
                            // the two after this transaction commits.
                            nsosPlace_Splits.Add((newWire, mm_.ModelFamInst));

                            if (Helper.CSetGetParams.GetParam(
                                newWire,
                                FSKParams.LookupParams.fskLineName,
                                out Autodesk.Revit.DB.Parameter par)) par.Set(row.linName);
                        }
                    }
                }
                // The clamps are committed before wires are created, so the wire creation below
                // works on placed instances.
                transaction.Commit();
            }

            List<FamilyInstance> newProvFIs = new List<FamilyInstance>();
            foreach ((FamilyInstance, FamilyInstance) zz in nsosPlace_Splits)
            {
                // One wire per clamp-panel pair, with 1 as the final argument of CreateProvod3.
                List<ModelProvod> mp_ = ModelProvod.CreateProvod3(RevitModel.doc, zz.Item1, zz.Item2, 1);
                newProvFIs.AddRange(mp_.Select(x => { return x.provFamInst; }));
            }

            using (Transaction transaction = new Transaction(RevitModel.doc, Guid.NewGuid().GetHashCode().ToString()))
            {
                transaction.Start();
                foreach (FamilyInstance fi in newProvFIs)
                {
                    // The line name comes from the lineName argument, not from row.linName;
                    // buttonWiresAuto_Click passes row.linName, so in that call they are the same.
                    if (Helper.CSetGetParams.GetParam(fi, FSKParams.LookupParams.fskLineName, out Helper.parr)) Helper.parr.Set(lineName);
                }
                transaction.Commit();
            }
            // New wires are colored red so they stand out in the view.
            Helper.SetColor(RevitModel.doc, newProvFIs, new Autodesk.Revit.DB.Color(255, 0, 0), null, 0);
        }
    
        private void button1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handling DataError, even with an empty body, stops the grid from showing its default
        /// error dialog, for example when a combo value is not in its data source.
        /// </summary>
        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {

        }

        private void dataGridView1_Sorted(object sender, EventArgs e)
        {
        }
    }
}
