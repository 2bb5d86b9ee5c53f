using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("Tests.StartLast", "Tests")]

namespace Tests
{
    /// <summary>
    /// Runs the collection named StartLast.Name after all others: a program started in the test
    /// process keeps its single-instance lock until the process ends.
    /// </summary>
    public class StartLast : ITestCollectionOrderer
    {
        public const string Name = "Program start";

        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName == Name ? 1 : 0);
        }
    }

    /// <summary>
    /// Answers the windows a test's action opens (message boxes, dialogs, a program's main window),
    /// which would otherwise wait for a user: a WinForms timer finds each new window and posts its
    /// answer to it. Progress windows close themselves and are left alone.
    /// </summary>
    internal static class Windows
    {
        /// <summary>
        /// Runs action; the n-th window it opens gets answers[n]: a DialogResult closes it with that
        /// result, an Action&lt;Form&gt; works it (fill fields, click buttons). Windows beyond the
        /// answers are cancelled, so a test fails rather than hangs. Returns each window's text
        /// (a message box's message, else the title), in order.
        /// </summary>
        public static List<string> Answer(Action action, params object[] answers)
        {
            List<string> texts = new List<string>();
            Exception failure = null;
            HashSet<Form> seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !seen.Contains(f) && !(f is FenvaRen.ProgressBarForm));
                    if (form == null)
                        return;
                    seen.Add(form);
                    FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    texts.Add(message != null ? (string)message.GetValue(form) : form.Text);
                    object answer = texts.Count <= answers.Length ? answers[texts.Count - 1] : DialogResult.Cancel;
                    form.BeginInvoke(new Action(() =>
                    {
                        if (answer is DialogResult)
                        {
                            form.DialogResult = (DialogResult)answer;
                            form.Close();
                        }
                        else
                        {
                            // A failing answer closes its window and fails the test once the action ends.
                            try
                            {
                                ((Action<Form>)answer)(form);
                            }
                            catch (Exception e)
                            {
                                failure = failure ?? e;
                                form.Close();
                            }
                        }
                    }));
                };
                timer.Start();
                action();
            }
            if (failure != null)
                throw new InvalidOperationException("Answering \"" + texts.Last() + "\" failed", failure);
            return texts;
        }

        /// <summary>The control of that name on the form or page, however deep.</summary>
        public static T Find<T>(this Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>Every control of type T on the form or page, however deep.</summary>
        public static IEnumerable<T> All<T>(this Control parent) where T : Control
        {
            return parent.Controls.Cast<Control>().SelectMany(c => (c is T ? new[] { (T)c } : new T[0]).Concat(c.All<T>()));
        }

        /// <summary>Clicks the named button as a user does.</summary>
        public static void Press(this Control parent, string button)
        {
            parent.Find<Button>(button).PerformClick();
        }
    }
}
