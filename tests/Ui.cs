using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DraroRio.Tests
{
    /// <summary>
    /// Runs a test on a UI thread with the main window shown and active, as the program runs it
    /// (a display with a window manager is needed), and answers the dialogs that it opens.
    /// </summary>
    static class Ui
    {
        public static void WithForm(Action<Form1> body)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                Form1 form = null;
                try
                {
                    form = new Form1();
                    form.Show();
                    WaitFor(() => Form.ActiveForm == form);
                    body(form);
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    if (form != null && !form.IsDisposed)
                    {
                        form.m_AskUser = s => DialogResult.Yes;
                        form.Close();
                    }
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(120000), "the test did not end");
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 15000, "timed out waiting");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T)
                {
                    yield return (T)child;
                }
                foreach (T inner in All<T>(child))
                {
                    yield return inner;
                }
            }
        }

        public static T Setting<T>(Form1 form, string strField) where T : Control
        {
            return (T)form.Controls.Find(strField, true).Single();
        }

        /// <summary>
        /// Once a modal window that matches is shown, act runs on it (from a timer of this thread).
        /// </summary>
        public static void WhenShown(Func<Form, bool> match, Action<Form> act)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                Form found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (found != null)
                {
                    timer.Stop();
                    act(found);
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Types a file name into the open or save dialog that comes up next and accepts it.
        /// </summary>
        public static void AnswerFileDialog(string strPath)
        {
            Func<Form, ComboBox> nameBox = f => All<ComboBox>(f).FirstOrDefault(
                c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
            WhenShown(f => !(f is Form1) && nameBox(f) != null, f =>
            {
                nameBox(f).Text = strPath;
                All<Button>(f).First(b => b.Text.Contains("Open") || b.Text.Contains("Save")).PerformClick();
            });
        }

        public static string TempFolder()
        {
            string strPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(strPath);
            return strPath;
        }

        /// <summary>
        /// Writes a config file as the program saves one, with the given camera description.
        /// </summary>
        public static void WriteConfig(string strPath, string strDescrip, int iCameraID = 0)
        {
            ConfigFile cf = new ConfigFile();
            cf.m_CameraDescrip = strDescrip;
            cf.m_iCameraID = iCameraID;
            Directory.CreateDirectory(Path.GetDirectoryName(strPath));
            cf.SaveConfigFile(strPath);
        }

        public static ConfigFile ReadConfig(string strPath)
        {
            ConfigFile cf = new ConfigFile();
            cf.ReadConfigFile(new StreamReader(strPath));
            return cf;
        }
    }
}
