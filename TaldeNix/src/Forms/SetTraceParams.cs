using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace TaldeNix
{
    /// <summary>
    /// Параметры для отмеченных строк списка трасс: марка и сечение кабеля, жильность, число
    /// кабелей в линии. OK пишет их в строки таблицы FormfTraces и в записи трасс.
    /// </summary>
    public partial class SetTraceParams : Form
    {
        private readonly DataGridView grid;
        private readonly List<CListTraces.TraceRow> traces;

        public SetTraceParams(DataGridView grid_, List<CListTraces.TraceRow> traces_)
        {
            InitializeComponent();
            grid = grid_;
            traces = traces_;
            comboBoxTipCab.Items.Add("не задано");
            comboBoxTipCab.Items.AddRange(KeySpecif.dataTables.Select(x => x.TableName).ToArray());
            comboBoxTipCab.SelectedIndex = 0;
            comboBoxGiln.SelectedIndex = 0;
        }

        /// <summary>
        /// Сечения - из таблицы выбранной марки; для "не задано" - единственная строка dataTable0.
        /// </summary>
        private void comboBoxTipCab_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataTable dt = KeySpecif.dataTables.Find(x => x.TableName == comboBoxTipCab.Text) ?? KeySpecif.dataTable0;
            comboBoxSech.Items.Clear();
            comboBoxSech.Items.AddRange(dt.Rows.Cast<DataRow>().Select(x => x.Field<string>("Tip")).ToArray());
            comboBoxSech.SelectedIndex = 0;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            FormfTraces formTraces = grid.FindForm() as FormfTraces;
            string tip = comboBoxTipCab.Text;
            string sech = comboBoxSech.Text;
            string giln = comboBoxGiln.Text;
            int qty = Helper.My_St2Int(textBoxCabQty.Text);
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (!Convert.ToBoolean(row.Cells[0].Value)) continue;
                int id1 = (int)row.Cells["razv_id1"].Value;
                int id2 = (int)row.Cells["razv_id2"].Value;
                CListTraces.TraceRow trace = traces.Find(x => x.id1 == id1 && x.id2 == id2);
                trace.tipCab = tip;
                trace.sechCab = sech;
                trace.sJilnost = giln;
                trace.nCabLinQty = qty;
                row.Cells["razv_cabQty"].Value = qty;
                row.Cells["razv_giln"].Value = giln;
                row.Cells["Column4"].Value = tip;
                formTraces.SetData4CellSech((DataGridViewComboBoxCell)row.Cells["Column5"], tip, sech);
            }
            DialogResult = DialogResult.OK;
        }
    }
}
