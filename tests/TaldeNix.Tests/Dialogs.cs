using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace TaldeNix.Tests
{
    /// <summary>Answers a dialog that a job opens: a timer on the job's thread finds the form, fills it and clicks.</summary>
    public static class Dialogs
    {
        public static void Answer<T>(Action<T> act) where T : Form => Answer(x => true, act);

        /// <summary>Answers the first visible form of type T that matches (a form of Mono's own, e.g. by its type name).</summary>
        public static void Answer<T>(Func<T, bool> match, Action<T> act) where T : Form
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible && match(x));
                if (f == null) return;
                timer.Stop(); timer.Dispose();
                act(f);
            };
            timer.Start();
        }

        /// <summary>Answers every message box (Mono's MessageBoxForm) until disposed: keeps its text and clicks the button of that text.</summary>
        public static IDisposable Messages(List<string> texts, string button = "OK")
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.GetType().Name == "MessageBoxForm");
                if (f == null) return;
                texts.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                f.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
            };
            timer.Start();
            return timer;
        }

        public static void Click(Form f, string button) => ((Button)f.Controls.Find(button, true).Single()).PerformClick();
    }
}
