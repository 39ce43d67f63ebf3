using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace MAT.Tests
{
    /// <summary>
    /// The program's main window, started once as Main starts it, on a UI thread of its own. Tests
    /// run their steps on that thread with Run. Modal dialogs that a step opens are answered by
    /// Answer (by default: cancelled) and recorded in Dialogs.
    /// </summary>
    static class Ui
    {
        public static App.MainWindow Window;
        public static Func<Form, bool> Answer;
        public static readonly List<string> Dialogs = new List<string>();
        static readonly object mLock = new object();

        static Ui()
        {
            App.Properties.Settings.Current.DocumentMru = null;
            App.Properties.Settings.Current.FirmwareRepository = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mat-tests-empty-repository");
            ManualResetEvent shown = new ManualResetEvent(false);
            Exception failure = null;
            App.MainWindow window = null;
            // The thread must not touch Ui's fields before this constructor ends.
            Thread thread = new Thread(delegate()
            {
                try
                {
                    window = App.Program.CreateMainWindow();
                    window.Shown += delegate { shown.Set(); };
                    System.Windows.Forms.Application.Run(window);
                }
                catch (Exception ex)
                {
                    failure = ex;
                    shown.Set();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            new Thread(AnswerDialogs) { IsBackground = true }.Start();
            shown.WaitOne(60000);
            if (failure != null)
                throw new Exception("The main window failed: " + failure, failure);
            Window = window;
            Run(delegate { });
        }

        public static void Run(Action action)
        {
            Run<object>(delegate { action(); return null; });
        }

        public static T Run<T>(Func<T> function)
        {
            T result = default(T);
            Exception exception = null;
            Window.Invoke((MethodInvoker)delegate
            {
                try { result = function(); }
                catch (Exception ex) { exception = ex; }
            });
            if (exception != null)
                throw new Exception(exception.Message, exception);
            // Lets posted work (such as dialogs the program posts) run before the next step.
            Window.Invoke((MethodInvoker)delegate { System.Windows.Forms.Application.DoEvents(); });
            return result;
        }

        /// <summary>
        /// Closes every modal dialog: through Answer when it takes it, else with Cancel
        /// </summary>
        static void AnswerDialogs()
        {
            while (true)
            {
                Thread.Sleep(100);
                Form[] forms;
                try { forms = System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray(); }
                catch (InvalidOperationException) { continue; }
                foreach (Form form in forms.Where(f => f.Modal && f.Visible))
                {
                    try
                    {
                        form.Invoke((MethodInvoker)delegate
                        {
                            if (!form.Visible)
                                return;
                            lock (mLock)
                                Dialogs.Add(form.GetType().Name + ": " + form.Text);
                            if (Answer == null || !Answer(form))
                                form.DialogResult = DialogResult.Cancel;
                        });
                    }
                    catch (ObjectDisposedException) { }
                    catch (InvalidOperationException) { }
                }
            }
        }
    }
}
