using System.Windows.Forms;

namespace TaldeNix.Forms
{
    /// <summary>
    /// Что считать: мощность (chbPower), подбор сечений (chbSech) без учета (rbWithOutU) или с
    /// учетом падения напряжения с допустимым процентом на магистрали (textBoxMagistr).
    /// </summary>
    public partial class PowerAndSech : Form
    {
        public PowerAndSech()
        {
            InitializeComponent();
            textBoxMagistr.Text = ParamsForCalc.padenNaprStojakProc.ToString();
        }
    }
}
