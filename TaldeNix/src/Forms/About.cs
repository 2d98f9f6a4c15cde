using System.Windows.Forms;

namespace TaldeNix.Forms
{
    /// <summary>
    /// Окно "О программе". Показывается сразу при создании: rbAbout только создает его.
    /// </summary>
    public partial class About : Form
    {
        public About(string version)
        {
            InitializeComponent();
            labelVersion.Text = version;
            ShowDialog();
        }
    }
}
