/*
 * Lays out the stojaks of a principal schematic as columns across twelve stacked grids, one row
 * per parameter, so that column N means the same stojak in every grid. RedrawForm sorts the stojak
 * list, rebuilds CPSForma.formData and fills every grid. Edits and double clicks are then passed
 * to CPSForma handlers, which change the stojaks and may write values back into cells. The
 * canreact flag keeps programmatic cell writes from being handled as user edits. The buttons open
 * the order, calculation and balance dialogs, or close the form with a result and its output field
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;

namespace TaldeNix.Forms
{
    /// <summary>
    /// Форма принципиальной схемы. Колонка N каждой таблицы - стояк allInputStojaks[N - 1],
    /// колонка 0 - названия строк. Правка ячеек и двойной щелчок запускают обработчики
    /// CPSForma; OK - построить схему (имя спрашивает ShemaName), Abort - указать коробки для
    /// выделенной линии (selColumns).
    /// </summary>
    public partial class FormPS : Form
    {
        /// <summary>
        /// Set only in buttonShema_Click, from either the new-name text box or the chosen old name;
        /// it stays empty if the form closes any other way.
        /// </summary>
        public string out_shemaName = "";
        /// <summary>
        /// Индексы стояков в allInputStojaks для колонок, выделенных в dataGridView1.
        /// </summary>
        public List<int> selColumns = new List<int>();
        private readonly FormData formData;
        private readonly UIDocument uiDoc;
        /// <summary>
        /// false, пока таблицы заполняются и пока работает обработчик правки: значения, которые
        /// он сам пишет в ячейку, повторно не обрабатываются.
        /// </summary>
        private bool canreact = false;

        /// <summary>
        /// InitializeComponent must create column 0 in every grid before RedrawForm adds stojak
        /// columns; reservChanged false keeps the reserve stojaks already in the list.
        /// </summary>
        public FormPS(FormData formData_, UIDocument uiDoc_)
        {
            InitializeComponent();
            formData = formData_;
            uiDoc = uiDoc_;
            RedrawForm(formData, false);
        }

        /// <summary>
        /// A new array on each access; every grid listed here gets one column per stojak, and a
        /// grid left out would fall out of step with the column indices.
        /// </summary>
        private DataGridView[] Grids => new[] { dataGridViewRP, dataGridView1, dataGridViewKlasifN, dataGridViewShina, dataGridViewKolKabLin,
            dataGridViewGilnost, dataGridViewMarkProv, dataGridViewCosFi, dataGridViewKSpros, dataGridViewCorrect, dataGridViewC_tokUtech, dataGridViewRaschRes };

        /// <summary>
        /// Заполняет таблицы из fd; в таблицах должна остаться только колонка 0 без строк.
        /// Стояки идут в порядке щитов CRPorderAndReserv.curOrder; reservChanged - число
        /// резервных линий щитов изменено, резервные стояки собираются заново.
        /// </summary>
        public void RedrawForm(FormData fd, bool reservChanged)
        {
            // Switched off first so that filling cells below does not reach grid_CellValueChanged.
            canreact = false;
            var order = CPSForma.CRPorderAndReserv.curOrder;
            var oboznach = CPSForma.CRPorderAndReserv.orderInRevitStruct;
            if (reservChanged)
            {
                // Reserve stojaks are recognised only by classifNagr "Резерв"; all are dropped and
                // each rp gets nReserv new ones, e.g. nReserv 2 gives two reserve columns for that
                // rp.
                fd.allInputStojaks.RemoveAll(x => x.classifNagr == "Резерв");
                foreach (MyELSE rp in CPSForma.CRPorderAndReserv.rps)
                    for (int i = 0; i < rp.nReserv; i++)
                    {
                        // полюсность и характеристика - как у резерва в CPSForma.PrepFormPS
                        FormData.RP.PSStoyak st = rbPSForma.ReservStojak(rp);
                        st.polusnost = "3P";
                        st.characteristika = "C";
                        fd.allInputStojaks.Add(st);
                    }
            }
            // Sort key: the index of the rp designation in orderInRevitStruct, then that index's
            // position in curOrder. With oboznach [A, B] and order [1, 0], stojaks of B get key 0
            // and come before A. OrderBy is stable, so stojaks of one rp keep their relative
            // order.
            fd.allInputStojaks = fd.allInputStojaks.OrderBy(x => order.IndexOf(oboznach.IndexOf(x.rpMyELSE.FSK_ID_obozn))).ToList();
            // Rebuilt from the sorted list, so the elements follow the new stojak order.
            fd.allMyELSEinForm = fd.allInputStojaks.SelectMany(x => x.myELSEs).ToList();
            // Replaced on every redraw; grouping the sorted list yields rps in the curOrder
            // sequence, which buttonBalans_Click later uses.
            CPSForma.formData = new FormCurData
            {
                allCurStojaks = fd.allInputStojaks,
                rps = fd.allInputStojaks.GroupBy(x => x.rpMyELSE).Select(x => new CPSForma.FormCurRP { myELSE = x.Key, sts = x.ToList() }).ToList()
            };

            List<string> marks = KeySpecif.GetCableTypesFromKeySpec(uiDoc.Document);
            // Index 0 is the placeholder for a stojak with no conductor mark.
            marks.Insert(0, "не задано");
            // Жильность: 1 - одножильная, 2 - многожильная, 3 - одножильная с PE указанного сечения.
            List<string> jilnosts = new List<string> { "одножильная", "многожильная" };
            jilnosts.AddRange(CListTraces.cableData.Select(x => x[3]).Where(x => x.StartsWith("1х")).Distinct().Select(x => PSParams.prefixPE + x));

            AddRows(dataGridViewRP, "Щит");
            AddRows(dataGridView1, "Линия", "Классификация нагрузки");
            AddRows(dataGridViewKlasifN, fd.levelRows.Select((x, i) => x[0] ?? PSHelper.levelsHighToLow[i].LevName).ToArray());
            AddRows(dataGridViewShina, "Номер шины");
            AddRows(dataGridViewKolKabLin, "Количество кабельных линий");
            AddRows(dataGridViewGilnost, "Жильность");
            AddRows(dataGridViewMarkProv, "Марка проводника");
            AddRows(dataGridViewCosFi, "Коэффициент мощности");
            AddRows(dataGridViewKSpros, "Коэффициент спроса");
            AddRows(dataGridViewCorrect, "Тип защитного устройства", "Корректировка");
            AddRows(dataGridViewC_tokUtech, "Характеристика", "Количество полюсов", "Номинальный ток, А", "Отключающая способность, кА", "Ток утечки, мА", "Сечение");
            AddRows(dataGridViewRaschRes, "Pрасч, кВт", "Момент нагрузки, кВт·м", "Iрасч, А", "Iкз, А", "Падение напряжения");

            foreach (FormData.RP.PSStoyak st in fd.allInputStojaks)
            {
                foreach (DataGridView grid in Grids)
                    grid.Columns.Add(new DataGridViewTextBoxColumn { SortMode = DataGridViewColumnSortMode.NotSortable, Width = 90 });
                // Taken from dataGridView1, which is the same index in every grid only because all
                // grids start with just column 0.
                int col = dataGridView1.Columns.Count - 1;
                bool reserv = st.classifNagr == "Резерв";

                dataGridViewRP[col, 0].Value = st.rpMyELSE.FSK_ID_obozn;
                dataGridView1[col, 0].Value = st.lineName;
                dataGridView1[col, 1].Value = st.classifNagr;
                // Each level row lists the designations of the stojak's elements on that level;
                // elements with a null LevelId appear in no row.
                for (int row = 0; row < dataGridViewKlasifN.Rows.Count; row++)
                    dataGridViewKlasifN[col, row].Value = string.Join(", ", st.myELSEs
                        .Where(x => x.LevelId?.IntegerValue == PSHelper.levelsHighToLow[row].LevId.IntegerValue).Select(x => x.FSK_ID_obozn));
                dataGridViewShina[col, 0].Value = st.nomerShinj;
                dataGridViewKolKabLin[col, 0].Value = st.kolichKabLinij;
                // nJilnost 1 and 2 pick the plain types, 3 builds prefixPE + PE, and any other
                // value gives an empty string, which ComboCell adds as an item.
                dataGridViewGilnost.Rows[0].Cells[col] = ComboCell(jilnosts, st.nJilnost == 1 ? jilnosts[0] : st.nJilnost == 2 ? jilnosts[1] : st.nJilnost == 3 ? PSParams.prefixPE + st.PE : "");
                dataGridViewMarkProv.Rows[0].Cells[col] = ComboCell(marks, st.markProv);
                dataGridViewCosFi[col, 0].Value = st.cosFi;
                dataGridViewKSpros[col, 0].Value = st.coefSprosa;
                // Falls back to the tip of avtomatUstr; if both are null the cell shows an empty
                // string.
                dataGridViewCorrect.Rows[0].Cells[col] = ComboCell(CPSForma.CZaschUstr.TipyZaschUstr, st.tipZaschUstr ?? st.avtomatUstr?.tip);
                // ElementAtOrDefault returns null for an out-of-range n_correct, which ComboCell
                // turns into an empty value.
                dataGridViewCorrect.Rows[1].Cells[col] = ComboCell(CPSForma.correctItems, CPSForma.correctItems.ElementAtOrDefault(st.n_correct));
                // Корректировка пишется в элементы стояка, а у резерва их нет.
                dataGridViewCorrect[col, 1].ReadOnly = reserv;
                dataGridViewC_tokUtech[col, 0].Value = st.characteristika;
                dataGridViewC_tokUtech[col, 1].Value = st.polusnost;
                // A reserve takes its nominal current from avtomatUstr, other stojaks from
                // nominZaschUstr.
                dataGridViewC_tokUtech[col, 2].Value = reserv ? st.avtomatUstr.nominTok : st.nominZaschUstr;
                dataGridViewC_tokUtech[col, 3].Value = st.predOtkl;
                dataGridViewC_tokUtech[col, 4].Value = st.TokUtechki;
                dataGridViewC_tokUtech[col, 5].Value = st.provodSechInForm;
                dataGridViewRaschRes[col, 0].Value = Helper.RR2(st.PowerRasch_kW);
                dataGridViewRaschRes[col, 1].Value = Helper.RR2(st.momentNagr);
                dataGridViewRaschRes[col, 2].Value = Helper.RR2(st.TokRasch);
                dataGridViewRaschRes[col, 3].Value = Helper.RR2(st.TokKZ);
                // The voltage drop is shown with a percent sign appended.
                dataGridViewRaschRes[col, 4].Value = Helper.RR2(st.padenNapr_proc) + "%";
            }

            // Таблицы без своих полос прокрутки, во всю ширину и высоту: прокручивается вся панель,
            // и колонки стояков всех таблиц остаются друг под другом.
            foreach (DataGridView grid in Grids)
                grid.Size = new System.Drawing.Size(grid.Columns.Cast<DataGridViewColumn>().Where(x => x.Visible).Sum(x => x.Width) + 3,
                    grid.Rows.GetRowsHeight(DataGridViewElementStates.Visible) + 3);
            // Full column selection lets buttonKorobki_Click read whole selected stojak columns.
            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullColumnSelect;
            canreact = true;
        }

        private static void AddRows(DataGridView grid, params string[] captions)
        {
            // Each caption becomes one row with its text in column 0, the only column at this
            // point.
            foreach (string caption in captions) grid.Rows.Add(caption);
        }

        /// <summary>
        /// Ячейка-список; значение, которого нет в списке, добавляется в него.
        /// </summary>
        private static DataGridViewComboBoxCell ComboCell(List<string> items, string value)
        {
            DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();
            cell.Items.AddRange(items.ToArray());
            // A combo cell whose value is not among its items raises a DataError when shown, so
            // the missing value is added; null is treated as an empty string.
            if (!items.Contains(value ?? "")) cell.Items.Add(value ?? "");
            cell.Value = value ?? "";
            return cell;
        }

        /// <summary>
        /// Правка значения стояка: каждая таблица - свой обработчик CPSForma.
        /// </summary>
        private void grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Header cells, column 0 captions and changes made while filling or handling are
            // ignored.
            if (!canreact || e.RowIndex < 0 || e.ColumnIndex < 1) return;
            DataGridViewCell cell = ((DataGridView)sender)[e.ColumnIndex, e.RowIndex];
            // Kept false while a handler runs, so values it writes into other cells are not
            // handled again.
            canreact = false;
            if (sender == dataGridViewShina) CPSForma.CFormQuickDo.ShinaChange(cell);
            else if (sender == dataGridViewKolKabLin) CPSForma.CFormQuickDo.KolLinesChange(cell);
            else if (sender == dataGridViewGilnost) CPSForma.CFormQuickDo.JilnostChange(cell);
            else if (sender == dataGridViewMarkProv) CPSForma.CFormQuickDo.MarkaProvChange(cell);
            else if (sender == dataGridViewCosFi) CPSForma.CFormQuickDo.CosfiChange(cell);
            else if (sender == dataGridViewKSpros) CPSForma.CFormQuickDo.CoefsprosaChange(cell);
            else if (sender == dataGridViewCorrect && e.RowIndex == 0) CPSForma.CZaschUstr.TipZaschUstrChange(cell);
            else if (sender == dataGridViewCorrect) CPSForma.CFormQuickDo.CorrectChange(cell);
            canreact = true;
        }

        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only the line name row of a stojak column starts the rename.
            if (e.RowIndex == 0 && e.ColumnIndex > 0) CPSForma.CRenameLine.LineNameChange(dataGridView1[e.ColumnIndex, 0]);
        }

        private void dataGridViewC_tokUtech_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex < 1) return;
            // Row 0 is the characteristic and row 1 the pole count; double clicks on other rows do
            // nothing.
            if (e.RowIndex == 0) CPSForma.CFormQuickDo.BCD_Change(dataGridViewC_tokUtech[e.ColumnIndex, 0]);
            else if (e.RowIndex == 1) CPSForma.CFormQuickDo.PolusnChange(dataGridViewC_tokUtech[e.ColumnIndex, 1]);
        }

        private void buttonRPorder_Click(object sender, EventArgs e)
        {
            CPSForma.CRPorderAndReserv.Dlg_PrepAndShow(this);
        }

        private void buttonRaschet_Click(object sender, EventArgs e)
        {
            CCalculations calc = new CCalculations(this, formData);
            // A negative result means no calculation is run; 0, 1 or 2 is passed on as the section
            // setting.
            int calcSech_0_1_2 = calc.CalcSettingDialog();
            if (calcSech_0_1_2 >= 0) calc.CalcPowerAndSech(calcSech_0_1_2);
        }

        private void buttonBalans_Click(object sender, EventArgs e)
        {
            // Uses the rp groups built by the last RedrawForm.
            new CBalans().Run(CPSForma.formData.rps);
        }

        private void buttonKorobki_Click(object sender, EventArgs e)
        {
            // Column 0 is skipped and index - 1 gives the position in allInputStojaks; the list is
            // sorted ascending whatever the order of selection.
            selColumns = dataGridView1.SelectedColumns.Cast<DataGridViewColumn>().Where(x => x.Index > 0).Select(x => x.Index - 1).OrderBy(x => x).ToList();
            if (selColumns.Count == 0)
            {
                MessageBox.Show("Выделите колонку линии");
                return;
            }
            // Setting DialogResult closes the modal form, and the caller reads selColumns.
            DialogResult = DialogResult.Abort;
        }

        private void buttonShema_Click(object sender, EventArgs e)
        {
            ShemaName dlg = new ShemaName(uiDoc.Document, true);
            if (dlg.ShowDialog() != DialogResult.OK) return;
            // The new-name radio button picks the typed name; otherwise the name chosen in the
            // combo box is used.
            out_shemaName = dlg.radioButtonNew.Checked ? dlg.textBoxNewName.Text : dlg.comboBoxOldName.Text;
            CPrincShemaDraw.unite_levels = dlg.checkBoxUniteEtagi.Checked;
            DialogResult = DialogResult.OK;
        }
    }
}
