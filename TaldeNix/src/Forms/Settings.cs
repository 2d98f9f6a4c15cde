using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Form = System.Windows.Forms.Form;

namespace TaldeNix
{
    /// <summary>
    /// Настройки проекта. Показывает сохраненные значения (ParamsForCalc, FSKParams, запасы
    /// CProvUdlin, таблица "GS_BaseID"); после OK их сохраняет CSettings.SaveSettings.
    /// </summary>
    public partial class Settings : Form
    {
        public Settings(Document doc, UIDocument uidoc)
        {
            InitializeComponent();

            tbFloors.Text = ParamsForCalc.floorsQty.ToString();
            textBoxLiftsQty.Text = ParamsForCalc.liftsQty.ToString();
            textBoxMaxPadUMagistr.Text = ParamsForCalc.padenNaprStojakProc.ToString();
            textBoxMaxPadUPotreb.Text = ParamsForCalc.padenNaprKvartirProc.ToString();
            textBoxZapasKorobka.Text = ModelProvod.CProvUdlin.ZapasKorobka.ToString();
            textBoxZapasPanel.Text = ModelProvod.CProvUdlin.ZapasPanel.ToString();
            textBoxZapasOkonech.Text = ModelProvod.CProvUdlin.ZapasOkonech.ToString();
            textBoxZapasTotalLength.Text = ModelProvod.CProvUdlin.ZapasTotalLength.ToString();

            // Марки [2] и сечения [3] - из справочника кабеля, производители [0] - из справочника
            // защитных устройств.
            KeySpecif.GetCableDataFromKeySpec(doc, out List<List<string>> cableData, FSKParams.keySpecifCable);
            object[] marks = cableData.Select(x => x[2]).Distinct().ToArray();
            object[] sechs = cableData.Select(x => x[3]).Distinct().ToArray();
            object[] proizv = CScheduleUtils.GetDataFromAnySpecif(doc, FSKParams.SpravSpecif.spravZaschUstr, 2).Select(x => x[0]).Distinct().ToArray();

            Fill(comboBoxMarkCabKvart, marks, ParamsForCalc.cabTipKvart);
            Fill(comboBoxTipCabMOPs, marks, ParamsForCalc.cabTipMOPs);
            Fill(cbOsvet, sechs, ParamsForCalc.sechLight);
            Fill(cbRozet, sechs, ParamsForCalc.sechRozet);
            Fill(cbPlita, sechs, ParamsForCalc.sechPlita);
            Fill(comboBoxSechCabMOPs, sechs, ParamsForCalc.cabSechMOPs);
            Fill(comboBoxProizvZU, proizv, FSKParams.proizvZaschUstrRP_AB);
            Fill(comboBoxProizvZU2, proizv, FSKParams.proizvZaschUstrRP_BH);
            Fill(comboBoxProizvZU3, proizv, FSKParams.proizvZaschUstrRP_DIF);
            Fill(comboBoxProizvZU_UZO_RP, proizv, FSKParams.proizvZaschUstrRP_UZO);
            Fill(comboBoxProizvZU_AB, proizv, FSKParams.proizvZaschUstr_AB);
            Fill(comboBoxProizvZU_BH, proizv, FSKParams.proizvZaschUstr_BH);
            Fill(comboBoxProizvZU_DIF, proizv, FSKParams.proizvZaschUstr_DIF);
            Fill(comboBoxProizvZU_UZO, proizv, FSKParams.proizvZaschUstr_UZO);
            comboBoxTipZUvvod.Text = FSKParams.TipZUvvod;
            comboBoxDocs4Sech.Text = FSKParams.PUE_Gost;

            foreach ((string classif, string baseId) in CScheduleUtils.GetBaseIDFromSpec(doc))
                dataGridView1.Rows.Add(classif, baseId);
        }

        /// <summary>
        /// CSettings.SaveSettings читает этажи и лифты как целые числа: иначе окно не закрывается.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            if (int.TryParse(tbFloors.Text, out _) && int.TryParse(textBoxLiftsQty.Text, out _))
                DialogResult = DialogResult.OK;
            else
                MessageBox.Show("Количество этажей и лифтов - целые числа");
        }

        private static void Fill(ComboBox comboBox, object[] items, string value)
        {
            comboBox.Items.AddRange(items);
            comboBox.Text = value;
        }
    }
}
