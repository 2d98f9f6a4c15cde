using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Form = System.Windows.Forms.Form;

namespace TaldeNix.Forms
{
    /// <summary>
    /// Расстановка светильников: строка - пространство. Правка ячейки сразу пишется в параметр
    /// пространства, из которого rbOborud ее прочел; классификация - ключ из спецификации
    /// нормируемой освещенности (allViews - ее строки-ключи), откуда берется нормативная
    /// освещенность. chBoxVertic / chBoxShahm - способ расстановки.
    /// </summary>
    public partial class LayoutSvet : Form
    {
        /// <summary>
        /// false, пока rbOborud заполняет таблицу: в модель тогда ничего не пишется.
        /// </summary>
        public bool canreact = false;
        private readonly Document doc;
        private readonly List<Element> allViews;
        private readonly List<rbOborud.SvetData> allSvetData;

        /// <summary>
        /// Колонка - (параметр пространства, множитель от значения в таблице к значению параметра):
        /// отражение в таблице в процентах, рабочая плоскость в мм, в модели - доли и футы.
        /// </summary>
        private static readonly Dictionary<string, (string, double)> colParams = new Dictionary<string, (string, double)>
        {
            { "pol_otrag", ("Отражательная способность пола", 0.01) },
            { "wall_otrag", ("Отражательная способность стены", 0.01) },
            { "potolok_otrag", ("Отражательная способность потолка", 0.01) },
            { "rabplane", ("Рабочая плоскость для расчета освещения", 1 / GSmartConsts.ft2mm) },
            { "koef_zapasa", ("TaldeNix.Коэффициент запаса", 1) },
        };

        public LayoutSvet(Document doc_, List<Element> allViews_, List<rbOborud.SvetData> allSvetData_)
        {
            InitializeComponent();
            doc = doc_;
            allViews = allViews_;
            allSvetData = allSvetData_;
        }

        private void dataGridMain_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!canreact || e.RowIndex < 0) return;
            DataGridViewRow row = dataGridMain.Rows[e.RowIndex];
            DataGridViewCell cell = row.Cells[e.ColumnIndex];
            string colName = dataGridMain.Columns[e.ColumnIndex].Name;
            if (colName == "classif")
                SetSpaceParam(doc, row, rbOborud.ParamClassifOsvesch, allViews.Find(x => x.Name == cell.Value as string)?.Id ?? ElementId.InvalidElementId, 0);
            else if (colName == "tip_svetka")
                SetSpaceParam(doc, row, "TaldeNix.Тип светильника", allSvetData.Find(x => x.famSymbName == cell.Value as string).fsSvet.Id, 0);
            else if (colParams.TryGetValue(colName, out (string name, double koef) par))
                SetSpaceParam(doc, row, par.name, null, Helper.GetGridValues.GetDoubleFromCell(cell) * par.koef);
        }

        /// <summary>
        /// Пишет в пространство строки (колонка "ids") ссылку id, а если она null - число value.
        /// </summary>
        internal static void SetSpaceParam(Document doc, DataGridViewRow row, string parName, ElementId id, double value)
        {
            Element space = doc.GetElement(new ElementId((int)row.Cells["ids"].Value));
            using (Transaction t = new Transaction(doc, Guid.NewGuid().GetHashCode().ToString()))
            {
                t.Start();
                if (Helper.CSetGetParams.GetParam(space, parName, out Parameter par))
                {
                    if (id != null) par.Set(id);
                    else par.Set(value);
                }
                t.Commit();
            }
        }
    }
}
