using System.Windows.Forms;

namespace AdnRme
{
    /// <summary>
    /// Ход автоматического построения трасс. nLen4ElemElem - доля шкалы на одну пару элементов,
    /// nMin4ElemElem - начало этой доли.
    /// </summary>
    public partial class ProgressForm : Form
    {
        public static int nLen4ElemElem;
        public static int nMin4ElemElem;

        public ProgressForm()
        {
            InitializeComponent();
        }
    }
}
