using System.Windows.Forms;

namespace TaldeNix.Forms.SmallForms
{
    /// <summary>
    /// Ручная трасса прервана: OK - удалить построенное, Cancel - закончить трассу,
    /// Retry - продолжить указание элементов.
    /// </summary>
    public partial class ThreeButtons : Form
    {
        public ThreeButtons()
        {
            InitializeComponent();
        }
    }
}
