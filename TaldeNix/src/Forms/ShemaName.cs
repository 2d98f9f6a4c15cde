using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Form = System.Windows.Forms.Form;

namespace TaldeNix.Forms
{
    /// <summary>
    /// Имя схемы: новое (textBoxNewName) или одна из имеющихся (comboBoxOldName), которая будет
    /// перерисована. Для принципиальной схемы (isPrincShema) форма сама находит чертежные виды
    /// раздела "Принципиальные схемы"; для однолинейной список заполняет вызывающий код.
    /// </summary>
    public partial class ShemaName : Form
    {
        public ShemaName(Document doc, bool isPrincShema)
        {
            InitializeComponent();
            if (!isPrincShema) return;

            textBoxNewName.Text = FSKParams.draftViewShemaName;
            foreach (ViewDrafting vd in new FilteredElementCollector(doc).OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>())
            {
                Helper.CSetGetParams.GetParamValue(vd, "ADSK_Штамп Раздел проекта", out string razdel);
                if (razdel == "Принципиальные схемы") comboBoxOldName.Items.Add(vd.Name);
            }
            if (comboBoxOldName.Items.Count > 0) comboBoxOldName.SelectedIndex = 0;
            else radioButtonOld.Enabled = false;
        }
    }
}
