using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TaldeNix.Forms
{
    /// <summary>
    /// Выбор пространств для расстановки оборудования. Отбор строк dataGridSpaces - по
    /// отмеченным именам (chListName), уровням (chListLevel) и диапазону площади; кнопки задают,
    /// что расставлять: светильники или розетки (svetORroz).
    /// </summary>
    public partial class Oborud : Form
    {
        public enum svet_roz { svet, roz }
        public svet_roz svetORroz;
        /// <summary>
        /// false, пока rbOborud заполняет форму: отбор строк тогда не выполняется.
        /// </summary>
        public bool canreact = false;
        public List<string> checkedNames = new List<string>();
        public List<string> checkedLevels = new List<string>();

        public Oborud()
        {
            InitializeComponent();
        }

        private void Filter()
        {
            if (!canreact) return;
            double areaFrom = Helper.My_St2D(textBoxAreaFrom.Text);
            double areaTo = Helper.My_St2D(textBoxAreaTo.Text);
            foreach (DataGridViewRow row in dataGridSpaces.Rows)
            {
                double area = (double)row.Cells["SpaceArea"].Value;
                row.Visible = checkedNames.Contains(row.Cells["SpaceName"].Value as string)
                    && checkedLevels.Contains(row.Cells["SpaceLevel"].Value as string)
                    && area >= areaFrom && area <= areaTo;
            }
        }

        /// <summary>
        /// ItemCheck приходит до смены отметки, поэтому берется новое состояние e.NewValue.
        /// </summary>
        private static void ChangeChecked(CheckedListBox list, List<string> checkedItems, ItemCheckEventArgs e)
        {
            string item = list.Items[e.Index] as string;
            if (e.NewValue == CheckState.Checked) checkedItems.Add(item);
            else checkedItems.Remove(item);
        }

        private void chListName_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (!canreact) return;
            ChangeChecked(chListName, checkedNames, e);
            Filter();
        }

        private void chListLevel_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (!canreact) return;
            ChangeChecked(chListLevel, checkedLevels, e);
            Filter();
        }

        private void textBoxArea_TextChanged(object sender, EventArgs e)
        {
            Filter();
        }

        private void buttonSvet_Click(object sender, EventArgs e)
        {
            svetORroz = svet_roz.svet;
            DialogResult = DialogResult.OK;
        }

        private void buttonRoz_Click(object sender, EventArgs e)
        {
            svetORroz = svet_roz.roz;
            DialogResult = DialogResult.OK;
        }
    }
}
