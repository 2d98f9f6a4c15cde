using System;
using System.Windows.Forms;

namespace TaldeNix.Forms.SmallForms
{
    /// <summary>
    /// Порядок щитов и число резервных линий: строка - щит (обозначение, резерв). Порядок строк
    /// меняется кнопками Вверх/Вниз; OK передает таблицу в CRPorderAndReserv.Dlg_OK.
    /// </summary>
    public partial class RPorder : Form
    {
        public RPorder()
        {
            InitializeComponent();
        }

        private void MoveRow(int step)
        {
            DataGridViewRow row = dataGridView1.CurrentRow;
            if (row == null) return;
            int newIndex = row.Index + step;
            if (newIndex < 0 || newIndex >= dataGridView1.Rows.Count) return;
            dataGridView1.Rows.Remove(row);
            dataGridView1.Rows.Insert(newIndex, row);
            dataGridView1.CurrentCell = row.Cells[0];
        }

        private void buttonUp_Click(object sender, EventArgs e)
        {
            MoveRow(-1);
        }

        private void buttonDown_Click(object sender, EventArgs e)
        {
            MoveRow(1);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            dataGridView1.EndEdit();
            CPSForma.CRPorderAndReserv.Dlg_OK(dataGridView1);
            DialogResult = DialogResult.OK;
        }
    }
}
