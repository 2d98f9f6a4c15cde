using System;
using System.Linq;
using System.Windows.Forms;

namespace TaldeNix.Tests
{
    /// <summary>Answers a dialog that a job opens: a timer on the job's thread finds the form, fills it and clicks.</summary>
    public static class Dialogs
    {
        public static void Answer<T>(Action<T> act) where T : Form
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible);
                if (f == null) return;
                timer.Stop(); timer.Dispose();
                act(f);
            };
            timer.Start();
        }

        public static void Click(Form f, string button) => ((Button)f.Controls.Find(button, true).Single()).PerformClick();
    }
}
