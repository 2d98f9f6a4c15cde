using System;
using System.Windows.Forms;

namespace TaldeNix.Forms
{
    /// <summary>
    /// Поиск трассы идет слишком долго. Форма показывается сразу при создании;
    /// result: 0 - продолжить поиск, 1 - прервать.
    /// </summary>
    public partial class Stop : Form
    {
        public int result = 0;

        public Stop()
        {
            InitializeComponent();
            ShowDialog();
        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            result = 1;
            Close();
        }

        private void buttonContinue_Click(object sender, EventArgs e)
        {
            result = 0;
            Close();
        }
    }
}
