using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Form = System.Windows.Forms.Form;

namespace TaldeNix.Forms
{
    /// <summary>
    /// Расстановка розеток: строка - пространство (высота установки "shift", интервал, тип).
    /// Интервал и тип розетки сразу пишутся в параметры пространства, из которых их читает rbOborud.
    /// </summary>
    public partial class LayoutRoz : Form
    {
        /// <summary>
        /// false, пока rbOborud заполняет таблицу: в модель тогда ничего не пишется.
        /// </summary>
        public bool canreact = false;
        private readonly Document doc;
        private readonly List<rbOborud.RozData> allRozData;

        public LayoutRoz(Document doc_, List<rbOborud.RozData> allRozData_)
        {
            InitializeComponent();
            doc = doc_;
            allRozData = allRozData_;
        }

        private void dataGridMain_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!canreact || e.RowIndex < 0) return;
            DataGridViewRow row = dataGridMain.Rows[e.RowIndex];
            string colName = dataGridMain.Columns[e.ColumnIndex].Name;
            if (colName == "interval")
                LayoutSvet.SetSpaceParam(doc, row, "TaldeNix.Интервал", null, Helper.My_St2D(row.Cells["interval"].Value as string) / GSmartConsts.ft2mm);
            else if (colName == "tip_roz")
                LayoutSvet.SetSpaceParam(doc, row, "TaldeNix.Тип розетки", allRozData.Find(x => x.famSymbName == row.Cells["tip_roz"].Value as string).fsRoz.Id, 0);
        }
    }
}
