using System.Windows.Forms;

namespace TaldeNix.Forms
{
    /// <summary>
    /// Между двумя элементами уже есть провода: Да - заменить их новыми, Нет - оставить старые.
    /// </summary>
    public partial class TraceExists : Form
    {
        public TraceExists(int nBegId, int nEndId)
        {
            InitializeComponent();
            label1.Text = $"Между элементами {nBegId} и {nEndId} уже проложена трасса.\nЗаменить её новой?";
        }
    }
}
