using System.Windows.Forms;

namespace TaldeNix.Forms.SmallForms
{
    /// <summary>
    /// Выбор плана для построения трассы: listBoxPlanViews - планы, label2 - уровень начала трассы.
    /// </summary>
    public partial class PlanViews : Form
    {
        public PlanViews()
        {
            InitializeComponent();
        }
    }
}
