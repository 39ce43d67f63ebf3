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
        static App.MainWindow mWindow;
        static readonly object mStartLock = new object();
        public static Func<Form, bool> Answer;
        public static readonly List<string> Dialogs = new List<string>();

        public static App.MainWindow Window
        {
            get
            {
                Start();
                return mWindow;
            }
        }

        static void Start()
        {
            lock (mStartLock)
            {
                if (mWindow != null)
                    return;
                App.Properties.Settings.Current.DocumentMru = null;
                ManualResetEvent shown = new ManualResetEvent(false);
                Exception failure = null;
                Thread thread = new Thread(delegate()
                {
                    try
                    {
                        App.MainWindow window = App.Program.CreateMainWindow();
                        window.Shown += delegate { mWindow = window; shown.Set(); };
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
                // The message loop ends before the test domain unloads; a UI thread left in it can hold the unload.
                AppDomain.CurrentDomain.DomainUnload += delegate { Stop(thread); };
            }
            // A new project posts the device class dialog; it is cancelled before any test runs.
            WaitFor(() => Dialogs.Count > 0);
        }

        /// <summary>
        /// Replaces the document with a new one, as File > New does, and returns its project.
        /// The device class dialog that a new project posts is cancelled.
        /// </summary>
        public static MAT.Document.Project NewDocument()
        {
            int dialogs = Dialogs.Count;
            Run(delegate
            {
                Window.Document = new MAT.Document.Document();
                Window.Document.CommandStack.ResetModified();
            });
            WaitFor(() => Dialogs.Count > dialogs && !System.Windows.Forms.Application.OpenForms.Cast<Form>().Any(f => f.Modal && f.Visible));
            return Run(() => (MAT.Document.Project)Window.Document.GetSection(typeof(MAT.Document.Project)));
        }

        static void Stop(Thread thread)
        {
            try
            {
                mWindow.BeginInvoke((MethodInvoker)delegate
                {
                    mWindow.Document.CommandStack.ResetModified();
                    System.Windows.Forms.Application.ExitThread();
                });
                thread.Join(10000);
            }
            catch (Exception)
            {
            }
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
        /// Runs the UI thread until the condition holds, at most the given time
        /// </summary>
        public static void WaitFor(Func<bool> condition, int milliseconds = 20000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!Run(condition))
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Condition not reached in time");
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Closes every modal dialog: through Answer when it takes it, else with Cancel
        /// </summary>
        static void AnswerDialogs()
        {
            HashSet<Form> answered = new HashSet<Form>();
            while (true)
            {
                Thread.Sleep(100);
                Form[] forms;
                try { forms = System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray(); }
                catch (InvalidOperationException) { continue; }
                answered.RemoveWhere(f => !forms.Contains(f));
                foreach (Form form in forms.Where(f => f.Modal && f.Visible && !answered.Contains(f)))
                {
                    answered.Add(form);
                    try
                    {
                        // Not waiting: answering may open another dialog, which is answered next.
                        form.BeginInvoke((MethodInvoker)delegate
                        {
                            lock (Dialogs)
                                Dialogs.Add(form.GetType().Name + ": " + form.Text);
                            Func<Form, bool> answer = Answer;
                            bool taken = false;
                            try { taken = answer != null && answer(form); }
                            catch (Exception ex) { lock (Dialogs) Dialogs.Add("answer failed: " + ex); }
                            if (!taken)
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
