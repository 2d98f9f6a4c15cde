/*
 * Shows one-line diagram rows in a grid and writes cell edits back into the Revit model. Each row
 * is matched to a base panel or a circuit component in COneLineShema.basePanels by rowIndex. Edits
 * to conductor type, conductor size, marking, reserve or protective device type each open a Revit
 * transaction and set parameters on the matching model elements. The canreact flag blocks the
 * selection and value-change handlers while the code fills or redraws cells itself, so those
 * changes are not written back. Column 0 shows a check image, and hidden column 1 holds the
 * matching "0"/"1" state; the header picture box toggles every visible row at once.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using TaldeNix.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using View = Autodesk.Revit.DB.View;

namespace TaldeNix.Forms
{
    public partial class FormOLS : System.Windows.Forms.Form
    {

        /// <summary>
        /// Starts as none. button2_Click sets it from rbOneLineShema.AfterExitFromForm, so the code
        /// that opened the form can read it after the form closes.
        /// </summary>
        public PSHelper.ExitCod exitCod = PSHelper.ExitCod.none;
        /// <summary>
        /// Stays false while InitializeComponent builds the grid, so grid events raised during
        /// construction do nothing. Later it is cleared around code-driven cell changes.
        /// </summary>
        public bool canreact = false;
        /// <summary>
        /// Holds one filter entry per grid column, added in column order by the constructor.
        /// </summary>
        public List<FormfTraces.ColFiltr> ColumnFilters = new List<FormfTraces.ColFiltr>();
        /// <summary>
        /// Gives ColumnFilters one entry per grid column and replaces the static ColumnFilters2
        /// with one empty string per column. A list index therefore equals a column index, which
        /// ColumnHeaderMouseClick relies on when it writes index 2. Because ColumnFilters2 is
        /// static, building a new form resets the filter text for every user of that list.
        /// </summary>
        public FormOLS()
        {
            InitializeComponent();

            canreact = true;

            FormfTraces.ColFiltr.ColumnFilters2 = new List<string>();
            foreach (var item in dataGridView1.Columns)
            {
                ColumnFilters.Add(new FormfTraces.ColFiltr((item as DataGridViewColumn).Name, "", ""));
                FormfTraces.ColFiltr.ColumnFilters2.Add("");
            }

        }

        /// <summary>
        /// Toggles one row's check mark when its image cell in column 0 is clicked. The visible
        /// image and the "0"/"1" text in column 1 change together.
        /// </summary>
        private void dataGridView1_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Row index -1 is the header row, which has no check cell.
            if (e.RowIndex == -1) return;
            if (e.ColumnIndex == 0)
            {
                var checkImage = dataGridView1[0, e.RowIndex].Value as Bitmap;

                // Only a check image at most 13 pixels wide is toggled; a row showing a wider
                // image keeps its state.
                if (checkImage.Width > 13) return;


                // "0" becomes checked. Any other value is treated as checked and becomes "0".
                if (dataGridView1[1, e.RowIndex].Value.ToString() == "0")
                {
                    dataGridView1[0, e.RowIndex].Value = Resources._checked;
                    dataGridView1[1, e.RowIndex].Value = "1";
                }
                else
                {
                    dataGridView1[0, e.RowIndex].Value = Resources._unchecked;
                    dataGridView1[1, e.RowIndex].Value = "0";

                }
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Hands the form to the one-line diagram code. The form closes only when that code returns
        /// OLForm_DrawShems; any other code leaves it open.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            exitCod = rbOneLineShema.AfterExitFromForm(this);
            if (exitCod == PSHelper.ExitCod.OLForm_DrawShems) this.Close();

        }


        /// <summary>
        /// Applies the lock rules to a pair of columns whose names are passed in. Which cell is
        /// checked depends on the first selected cell. The type column becomes read-only when the
        /// main column's value is null or "0". The size column becomes read-only when the cell just
        /// left of it is "не задано" or empty, so the size column must sit right after the type
        /// column.
        /// </summary>
        void TipSechMain___(DataGridView dataGridView1, string tip, string sech, string main)
        {
            var selectedCells = dataGridView1.SelectedCells;
            if (selectedCells.Count == 0)
                return;

            var cell = selectedCells[0];
            var columnIndex = cell.ColumnIndex;
            var rowIndex = cell.RowIndex;
            var columnName = dataGridView1.Columns[columnIndex].Name;


            if (columnName != tip && columnName != sech)
                return;

            var col = dataGridView1.Columns[columnName];

            var eodlen = dataGridView1[main, rowIndex].Value == null ? "0" : dataGridView1[main, rowIndex].Value.ToString();

            if (columnName == tip)
                col.ReadOnly = eodlen == "0";
            else if (columnName == sech)
            {
                var cell2 = dataGridView1[columnIndex - 1, rowIndex];
                var val = cell2.Value.ToString();

                col.ReadOnly = val == "не задано" || val == "";
            }
        }

        /// <summary>
        /// Recomputes ReadOnly on the whole column of the first selected cell. Column ReadOnly
        /// covers every row, so it must be reset whenever the selection moves. Example: selecting
        /// tipprov in a row whose len is "0" locks it; moving to a row with len "12" unlocks it.
        /// </summary>
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            if (!canreact) return;
            var selectedCells = dataGridView1.SelectedCells;
            if (selectedCells.Count == 0)
                return;

            var cell = selectedCells[0];
            var columnIndex = cell.ColumnIndex;
            var rowIndex = cell.RowIndex;
            var columnName = dataGridView1.Columns[columnIndex].Name;


            var col = dataGridView1.Columns[columnName];


            if (
                columnName == "tipprov"
                || columnName == "sechprov"
                || columnName == "status"
                || columnName == "tipzu"
                )
            {
                var eodlen = dataGridView1["len", rowIndex].Value == null ? "0" : dataGridView1["len", rowIndex].Value.ToString();

                if (columnName == "tipprov")
                    col.ReadOnly = eodlen == "0";
                else if (columnName == "sechprov")
                {
                    // The column left of sechprov is tipprov, matching the designer's column
                    // order. The size stays locked until a real conductor type is chosen.
                    var cell2 = dataGridView1[columnIndex - 1, rowIndex];
                    var val = cell2.Value == null ? "" : cell2.Value.ToString();

                    col.ReadOnly = val == "не задано" || val == "";
                }
                else if (columnName == "tipzu")
                    col.ReadOnly = eodlen == "0";

            }

            else if (columnName == "markir")
            {
                // Marking is editable only in rows whose panel cell is empty.
                var cellValue = Helper.GetGridValues.GetStringFromGrid_nR_sC(dataGridView1, rowIndex, "panel", "");
                col.ReadOnly = cellValue != "";
            }
            else if (columnName == "reserv")
            {
                // Reserve is editable only in rows with an id1 value. CellValueChanged then finds
                // the base panel for that row.
                var cellValue = Helper.GetGridValues.GetStringFromGrid_nR_sC(dataGridView1, rowIndex, "id1", "");
                col.ReadOnly = cellValue == "";
            }


        }

        /// <summary>
        /// Commits a pending edit right away, so CellValueChanged fires as soon as a combo choice
        /// changes, not only when the cell is left.
        /// </summary>
        private void dataGridView1_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {

            // Column 4 is markir. Its typed text is committed only on leaving the cell, so the
            // marking is not written to the model on every keystroke.
            if (dataGridView1.CurrentCell.ColumnIndex == 4)
                return;

            if (dataGridView1.IsCurrentCellDirty)
            {
                dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Maps the edited column to the model change it causes. Each branch first finds the row's
        /// component or base panel; if none matches, nothing is written.
        /// </summary>
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!canreact) return;

            if (e.RowIndex == -1) return;

            var columnIndex = e.ColumnIndex;
            var rowIndex = e.RowIndex;
            var columnName = dataGridView1.Columns[columnIndex].Name;

            var rw = dataGridView1.Rows[e.RowIndex];


            if (columnName == "tipprov" || columnName == "sechprov")
            {
                string newTip = "";

                COneLineShema.BasePanel.Comp comp = null;
                COneLineShema.BasePanel comp_basepanel = null;

                // Stops at the first base panel that has a component for this row.
                foreach (var basePanel in COneLineShema.basePanels)
                {
                    comp = basePanel.comps.Find(x => x.rowIndex == e.RowIndex);

                    if (comp != null)
                    {
                        comp_basepanel = basePanel;
                        break;
                    }
                }

                if (comp == null) return;

                // Starts the walk from the model ids of the component's own elements.
                var idEnds = comp.compElements.Select(x => x.ModelId_int).ToList();
                var allProvAll = ModelProvod.GetAllProvodaInModelIds(RevitModel.doc);

                var allProv1 = new List<FamilyInstance>();
                var allProv2 = new List<ElementId>();

                bool ss = true;

                // Repeats until a pass adds no new conductor. Each pass takes every conductor with
                // either end in idEnds and adds both of its ends to idEnds, except the base
                // panel's own id, so the walk does not spread through the panel into other
                // circuits. Example: element A; pass 1 finds conductor A–B and adds B; pass 2
                // finds B–C and adds C; pass 3 adds nothing and the loop ends.
                while (ss)
                {
                    var allprovsWithId = allProvAll.FindAll(x => idEnds.Contains(x.idBegin) || idEnds.Contains(x.idEnd));

                    ss = false;

                    foreach (var allProvWithId in allprovsWithId)
                    {
                        if (!allProv2.Contains(allProvWithId.provod.Id))
                        {
                            allProv1.Add(allProvWithId.provod);
                            allProv2.Add(allProvWithId.provod.Id);

                            ss = true;
                        }

                        if (!idEnds.Contains(allProvWithId.idBegin) && allProvWithId.idBegin != comp_basepanel.basePanelRevitId) idEnds.Add(allProvWithId.idBegin);
                        if (!idEnds.Contains(allProvWithId.idEnd) && allProvWithId.idEnd != comp_basepanel.basePanelRevitId) idEnds.Add(allProvWithId.idEnd);
                    }
                }

                // Both the type branch and the size branch write to this stored list.
                comp.allProvSegmentsInComp2 = allProv1;


                var tipCell = rw.Cells["tipprov"] as DataGridViewComboBoxCell;
                var sechCell = rw.Cells["sechprov"] as DataGridViewComboBoxCell;


                if (columnName == "tipprov")
                {
                    // Filling the size combo below changes sechprov. Clearing canreact keeps that
                    // change from re-entering this handler as a size edit; the flag is restored
                    // after the transaction.
                    canreact = false;
                    newTip = tipCell.Value.ToString();

                    // "не задано" fills the size list from dataTable0's Tip column, selects its
                    // first entry, and clears the component's type and size. Empty values are then
                    // written to the conductors.
                    if (newTip == "не задано")
                    {
                        var ss2 = new List<string>();
                        foreach (DataRow row in KeySpecif.dataTable0.Rows)
                        {
                            ss2.Add(row.Field<string>("Tip"));
                        }

                        sechCell.DataSource = ss2;
                        sechCell.Value = ss2[0];

                        comp.provtip = "";
                        comp.provsech = "";
                    }
                    else
                    {
                        // Looks up the size table whose TableName equals the chosen type. If none
                        // matches, the size list and the component stay as they were, but the
                        // transaction below still writes the component's current values.
                        var dt = KeySpecif.dataTables.Find(x => x.TableName == newTip);
                        if (dt != null)
                        {
                            var ss2 = new List<string>();
                            foreach (DataRow row in dt.Rows)
                            {
                                ss2.Add(row.Field<string>("Tip"));
                            }

                            // A missing or unreadable phase count gives the default "0", which
                            // keeps the unfiltered list.
                            int qtyfaz = Helper.GetGridValues.GetIntFromGrid(
dataGridView1,
"fazqty",
rowIndex,
"0"
);

                            // A single-phase line only offers sizes containing "3х", and a
                            // three-phase line only sizes containing "5х". Any other phase count
                            // keeps the full list. A type with no such size leaves the size empty.
                            if (qtyfaz == 1)
                                ss2 = ss2.Where(x => x.Contains("3х")).ToList();
                            else if (qtyfaz == 3)
                                ss2 = ss2.Where(x => x.Contains("5х")).ToList();

                            sechCell.DataSource = ss2;
                            // An empty filtered list gives a null Value, stored as an empty size.
                            sechCell.Value = ss2.FirstOrDefault();

                            comp.provtip = newTip;
                            comp.provsech = sechCell.Value?.ToString() ?? "";
                        }
                    }

                    // Opens one transaction for all segments. The type goes through SetObozn and
                    // the size through SetNaim on each conductor segment found by the walk.
                    using (Transaction tr = new Transaction(RevitModel.doc, Guid.NewGuid().GetHashCode().ToString()))
                    {
                        tr.Start();
                        foreach (var item in comp.allProvSegmentsInComp2)
                        {
                            Tools.SetObozn(item, comp.provtip);
                            Tools.SetNaim(item, comp.provsech);
                        }
                        tr.Commit();
                    }

                    canreact = true;
                }
                else if (columnName == "sechprov")
                {
                    // Writes the size into the gsSechCab parameter only on segments that have it.
                    // The type branch writes the size through SetNaim instead.
                    comp.provsech = sechCell.Value.ToString();
                    using (Transaction tr = new Transaction(RevitModel.doc, Guid.NewGuid().GetHashCode().ToString()))
                    {
                        tr.Start();
                        foreach (var item in comp.allProvSegmentsInComp2)
                        {
                            if (Helper.CSetGetParams.GetParam(item, FSKParams.LookupParams.gsSechCab, out Helper.parr))
                                Helper.parr.Set(comp.provsech);
                        }
                        tr.Commit();
                    }
                }

            }
            else if (columnName == "reserv")
            {
                // Reserve rows map to a base panel by rowIndex, not to a component.
                var basePanel = COneLineShema.basePanels.Find(x => x.rowIndex == rowIndex);
                if (basePanel != null)
                {


                    using (Transaction tr = new Transaction(RevitModel.doc, Guid.NewGuid().GetHashCode().ToString()))
                    {
                        tr.Start();

                        // An empty cell is stored as 0. tb_KeyPress3 limits typing in this column
                        // to digits.
                        var reserv = Helper.GetGridValues.GetStringFromGridRow_sC(rw, "reserv");
                        if (reserv == "") reserv = "0";

                        // GS_Резерв is set as an integer or as text, depending on the parameter's
                        // StorageType.
                        if (Helper.CSetGetParams.GetParam(basePanel.baseME.ModelFamInst, "GS_Резерв", out Helper.parr))
                            if (Helper.parr.StorageType == StorageType.Integer) Helper.parr.Set(int.Parse(reserv)); else Helper.parr.Set(reserv);

                        // The panel's nReserv is kept equal to the value written to the model.
                        basePanel.nReserv = int.Parse(reserv);

                        tr.Commit();
                    }
                }
            }
            else if (columnName == "markir")
            {
                COneLineShema.BasePanel.Comp comp = null;

                foreach (var basePanel in COneLineShema.basePanels)
                {
                    comp = basePanel.comps.Find(x => x.rowIndex == e.RowIndex);

                    if (comp != null)
                    {
                        break;
                    }
                }

                if (comp == null) return;

                using (Transaction tr = new Transaction(RevitModel.doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    tr.Start();
                    // The marking is written to fskLineName first on each element of the component
                    // itself.
                    var markirovka = Helper.GetGridValues.GetStringFromGridRow_sC(rw, "markir");
                    foreach (var compElement in comp.compElements)
                        if (Helper.CSetGetParams.GetParam(compElement.ModelFamInst, FSKParams.LookupParams.fskLineName, out Helper.parr))
                            Helper.parr.Set(markirovka);

                    comp.markirovka = markirovka;


                    // The marking is also written to every element GetProvs4Circuit returns for an
                    // entry whose id matches a component element. These elements are gathered from
                    // each match's fisTotal, with duplicates by Id skipped, so each is set once.
                    List<FamilyInstance> allelements = new List<FamilyInstance>();
                    var allElements2 = COneLineShema.CalcOLShema.GetProvs4Circuit(RevitModel.doc, comp.basePanel.ModelId_int, comp.basePanel.electricalSystem.BaseEquipment.Id.IntegerValue);

                    var comp_ElementsIds = comp.compElements.Select(x => x.ModelId_int).ToList();

                    foreach (var allElements_Element in comp_ElementsIds)
                    {
                        var ff = allElements2.Find(x => x.id == allElements_Element);
                        if (ff != null)
                        {
                            foreach (var fis in ff.fisTotal)
                            {
                                if (allelements.FindIndex(x => x.Id == fis.Id) == -1)
                                    allelements.Add(fis);
                            }
                        }
                    }

                    foreach (var item in allelements)
                        if (Helper.CSetGetParams.GetParam(item, FSKParams.LookupParams.fskLineName, out Helper.parr))
                            Helper.parr.Set(markirovka);

                    tr.Commit();
                }

            }
            else if (columnName == "tipzu")
            {

                // Takes the chosen combo item as typed, including the single-space entry from the
                // designer list, and writes it to GS_Тип устройства on the circuit's electrical
                // system.
                var newTip = rw.Cells["tipzu"].Value.ToString();

                COneLineShema.BasePanel.Comp comp = null;

                foreach (var basePanel in COneLineShema.basePanels)
                {
                    comp = basePanel.comps.Find(x => x.rowIndex == e.RowIndex);

                    if (comp != null)
                    {
                        break;
                    }
                }

                if (comp == null) return;

                using (Transaction tr = new Transaction(RevitModel.doc, Guid.NewGuid().GetHashCode().ToString()))
                {
                    tr.Start();

                    Helper.CSetGetParams.SetParam(comp.me_circuit.electricalSystem, "GS_Тип устройства", newTip);

                    tr.Commit();
                }

            }

        }

        private void buttonRaschet_Click(object sender, EventArgs e)
        {
            // Runs the calculation over the current grid contents.
            CFormOLS.Raschet(dataGridView1);
        }

        /// <summary>
        /// Pole count and characteristic columns are read-only in the designer. A double-click
        /// hands their cell to the EditForma helpers, which do the editing.
        /// </summary>
        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == -1) return;

            var columnIndex = e.ColumnIndex;
            var rowIndex = e.RowIndex;
            var columnName = dataGridView1.Columns[columnIndex].Name;

            if (columnName == "polusqty")
            {
                rbOneLineShema.EditForma.Polusn_Change(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex]);
            }
            else if (columnName == "haractavtom")
            {
                rbOneLineShema.EditForma.Charact_Change(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex]);
            }

        }

        /// <summary>
        /// Tag holds the header state, "c" for checked and "u" for unchecked. A click flips it and
        /// sets every visible row to match. Rows whose column-1 value is empty have no check state
        /// and are skipped. Rows hidden by the filter keep their state.
        /// </summary>
        private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
        {
            if (pictureBox1.Tag as string == "c")
            {
                pictureBox1.Image = Resources._unchecked;
                pictureBox1.Tag = "u";
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    if (!row.Visible) { continue; }
                    if (row.Cells[1].Value.ToString() == "")
                    {
                        continue;
                    }
                    dataGridView1[1, row.Index].Value = "0";
                    dataGridView1[0, row.Index].Value = Resources._unchecked;

                    if (row.Cells[0].IsInEditMode)
                        dataGridView1[1, row.Index].Selected = true;
                }
            }
            else
            {
                pictureBox1.Image = Resources._checked;
                pictureBox1.Tag = "c";
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    if (!row.Visible) { continue; }
                    if (row.Cells[1].Value.ToString() == "")
                    {
                        continue;
                    }
                    dataGridView1[1, row.Index].Value = "1";
                    dataGridView1[0, row.Index].Value = Resources._checked;

                    if (row.Cells[0].IsInEditMode)
                        dataGridView1[1, row.Index].Selected = true;
                }
            }
        }

        #region ФИЛЬТР ПРОВОДОВ
        private void dataGridView1_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only a right-click on column 2, the panel column, sets a filter.
            if (e.Button == MouseButtons.Right && e.ColumnIndex == 2)
            {
                int ColInd = 2;
                bool refresh = false;

                GetText getText = new GetText();
                if (getText.ShowDialog() == DialogResult.OK)
                {
                    // The filter is stored in upper case, while the header shows the text as
                    // typed.
                    FormfTraces.ColFiltr.ColumnFilters2[ColInd] = getText.textBox1.Text.ToUpper();
                    string HeadText = dataGridView1.Columns[ColInd].HeaderText;
                    // The header is rebuilt from the text before the first colon, so an older
                    // filter suffix is replaced, not added to. Example: "Щит" with "ab" becomes
                    // "Щит: ab"; filtering it again with empty text gives "Щит".
                    string[] HeadText1 = HeadText.Split(':');
                    if (HeadText1.Count() == 1)
                    {
                        dataGridView1.Columns[ColInd].HeaderText = HeadText + (getText.textBox1.Text == "" ? "" : ": " + getText.textBox1.Text);
                    }
                    else
                    {
                        dataGridView1.Columns[ColInd].HeaderText = HeadText1[0] + (getText.textBox1.Text == "" ? "" : ": " + getText.textBox1.Text);
                    }
                    refresh = true;
                }

                // Redraws with canreact cleared so that refilling cells does not fire the
                // write-back handlers.
                if (refresh)
                { canreact = false; COneLineShema.FormRedraw(dataGridView1); canreact = true; }
            }
        }

        private void dataGridView1_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
        }

        /// <summary>
        /// The grid can reuse one editing text box for different cells. The key filter is first
        /// removed, then added only for the reserve column, so it never attaches twice and does not
        /// stay on other columns.
        /// </summary>
        private void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            var editTb = e.Control as TextBox;
            if (editTb != null)
                editTb.KeyPress -= new KeyPressEventHandler(tb_KeyPress3);

            int ColIndex = (this.dataGridView1.CurrentCell.ColumnIndex);
            if (dataGridView1.Columns[ColIndex].Name == "reserv")
            {
                // The reserve column is a text box column, so its editing control is a TextBox.
                TextBox tb = (TextBox)e.Control;
                tb.KeyPress += new KeyPressEventHandler(tb_KeyPress3);
            }
        }

        #region ВАлидация текстбокса "Целое число"

        /// <summary>
        /// Lets through only the digits '0' to '9' (codes 48 to 57) and backspace (8); any other
        /// key is swallowed. Example: '-' (45) and '.' (46) are rejected, so the reserve cell
        /// cannot receive a sign or a fraction by typing.
        /// </summary>
        private void tb_KeyPress3(object sender, KeyPressEventArgs e)
        {
            var kk = e.KeyChar;
            if ((e.KeyChar <= 47 || e.KeyChar >= 58) && kk != 8)
                e.Handled = true;
        }

        #endregion

        #endregion

        private void buttonDelTrace_Click(object sender, EventArgs e)
        {
            // Builds the deleter from the model and the grid, then runs it.
            var traceDeleter = new COneLineShema.DelTrace(RevitModel.doc, dataGridView1);
            traceDeleter.Process();
        }
    }
}
