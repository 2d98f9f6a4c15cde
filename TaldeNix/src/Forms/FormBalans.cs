using System;
using System.Windows.Forms;

namespace TaldeNix.Forms
{
    /// <summary>
    /// Баланс фаз: CBalans.PrepFormBalance заполняет dataGridView1 блоками по десять колонок на
    /// щит. Фаза приемника меняется переносом тока в другую колонку L1/L2/L3; OK записывает фазы
    /// в модель (CBalans.SaveBalansSettings).
    /// </summary>
    public partial class FormBalans : Form
    {
        public FormBalans()
        {
            InitializeComponent();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            dataGridView1.EndEdit();
            CBalans.SaveBalansSettings(RevitModel.doc);
            DialogResult = DialogResult.OK;
        }
    }
}
