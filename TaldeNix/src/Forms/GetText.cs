using System.Windows.Forms;

namespace TaldeNix.Forms
{
    /// <summary>
    /// Ввод одной строки: подпись label1, текст textBox1, OK или Отмена.
    /// </summary>
    public partial class GetText : Form
    {
        public GetText()
        {
            InitializeComponent();
        }
    }
}
