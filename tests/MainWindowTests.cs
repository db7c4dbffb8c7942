/*
 * These xUnit tests drive the main configuration window through the Ui helpers, with each test
 * running inside Ui.WithForm. Each test changes controls fetched with Ui.Setting or found by
 * caption, then checks that form.m_Config follows the change, reports itself dirty, and saves or
 * loads files. Saved files are checked after the form callback returns, either by reading raw
 * lines or by parsing them back with Ui.ReadConfig. Dialogs are answered in advance:
 * Ui.AnswerFileDialog supplies a path, Ui.WhenShown acts on a form when it appears, and m_AskUser
 * is swapped for a lambda that records or counts prompts.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DraroRio.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void StartShowsANewConfig()
        {
            Ui.WithForm(form =>
            {
                Assert.Equal("Camera 1", Ui.Setting<TextBox>(form, "m_CameraDescrip").Text);
                Assert.Equal((int)ImageResolution.Res640, Ui.Setting<ComboBox>(form, "m_ImageRes").SelectedIndex);
                Assert.Equal(25, Ui.Setting<NumericUpDown>(form, "m_iSmtpPort").Value);
                // A freshly started form holds the default config and has nothing unsaved.
                Assert.False(form.m_Config.IsDirty());
            });
        }

        [Fact]
        public void EditedControlsWriteTheirFieldsAndSave()
        {
            string strPath = Ui.TempFolder() + "edit.cfg";
            Ui.WithForm(form =>
            {
                Ui.Setting<NumericUpDown>(form, "m_iSmtpPort").Value = 2525;
                // One edit is enough to mark the config dirty; there is no separate commit step.
                Assert.True(form.m_Config.IsDirty());
                Ui.Setting<TextBox>(form, "m_Subject").Text = "Motion";
                Ui.Setting<ComboBox>(form, "m_ImageRes").SelectedIndex = (int)ImageResolution.Res1280;
                Ui.Setting<CheckBox>(form, "m_SmtpSsl").Checked = true;
                // Index 2 of the interval combo is stored as 30 minutes, as the read-back check at
                // the end shows.
                Ui.Setting<ComboBox>(form, "m_iTLIntervalMin").SelectedIndex = 2;
                // The hour and minute boxes are combined on save into minutes: 2 hours and 5
                // minutes gives TriggerDelay=125.
                Ui.Setting<NumericUpDown>(form, "m_iDelayHr").Value = 2;
                Ui.Setting<NumericUpDown>(form, "m_iDelayMin").Value = 5;
                Assert.Equal(2525, form.m_Config.m_iSmtpPort);
                Assert.Equal(ImageResolution.Res1280, form.m_Config.m_ImageRes);

                form.m_Config.SaveConfigFile(strPath);
                // Saving clears the dirty state.
                Assert.False(form.m_Config.IsDirty());
            });
            // The file is checked after WithForm returns, so this covers what actually reached
            // disk.
            Assert.Contains("TriggerDelay=125", File.ReadAllLines(strPath));
            ConfigFile back = Ui.ReadConfig(strPath);
            Assert.Equal(2525, back.m_iSmtpPort);
            Assert.Equal("Motion", back.m_Subject);
            Assert.Equal(ImageResolution.Res1280, back.m_ImageRes);
            Assert.Equal(TriBool.True, back.m_SmtpSsl);
            Assert.Equal(30, back.m_iTLIntervalMin);
        }

        [Fact]
        public void RecipientsAreAddedAndRemoved()
        {
            Ui.WithForm(form =>
            {
                // Buttons are found by caption, and Single fails if more than one button has the
                // same caption.
                Button add = Ui.All<Button>(form).Single(b => b.Text == "Add");
                Button remove = Ui.All<Button>(form).Single(b => b.Text == "Remove");
                // PerformClick only raises Click when the button can be selected, which requires
                // its tab page to be showing.
                Ui.All<TabControl>(form).Single().SelectedTab = (TabPage)add.Parent;
                form.m_txtRcpt.Text = "ranger@example.org";
                add.PerformClick();
                form.m_txtRcpt.Text = "office@example.org";
                add.PerformClick();
                // Recipients keep the order they were added in, both in the config list and in the
                // list box.
                Assert.Equal(new object[] { "ranger@example.org", "office@example.org" }, form.m_Config.m_RcptList.ToArray());
                Assert.Equal(2, form.m_lstRcpt.Items.Count);
                Assert.True(form.m_Config.IsDirty());

                form.m_lstRcpt.SelectedIndex = 0;
                // Remove acts on the selected list entry, so index 0 drops the first address and
                // the rest move up.
                remove.PerformClick();
                Assert.Equal(new object[] { "office@example.org" }, form.m_Config.m_RcptList.ToArray());
                Assert.Equal("office@example.org", form.m_lstRcpt.Items[0]);
            });
        }

        [Fact]
        public void CloudCheckBoxSetsTheCloudAndBlanksTheServers()
        {
            string strPath = Ui.TempFolder() + "cloud.cfg";
            Ui.WithForm(form =>
            {
                // A server address is set first so the saved file can show it blanked to
                // "CotaAddr=".
                form.m_Config.m_CotaAddr = "cota.example";
                form.SetUseCloudCheckbox(true);
                Assert.True(form.m_chkUseM2MCloud.Checked);
                Assert.Equal(TriBool.True, form.m_Config.m_UseM2MCloud);
                form.m_Config.SaveConfigFile(strPath);
            });
            string[] lines = File.ReadAllLines(strPath);
            Assert.Contains("UseM2MCloud=1", lines);
            Assert.Contains("CotaAddr=", lines);
            Assert.Contains("FTPAddr=", lines);
        }

        [Fact]
        public void ScheduleGridClickTogglesTheTable()
        {
            Ui.WithForm(form =>
            {
                GraphicGrid.GraphicGrid grid = form.m_ScheduleGrid;
                // The grid edits the very array the config holds, so clicks change the config with
                // no copying.
                Assert.Same(form.m_Config.m_bScheduleTable, grid.Table);
                // OnMouseDown is protected, so it is called through reflection to simulate a click
                // without a real mouse.
                MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
                // The point sits half a cell into column 10 of ConfigFile.SCHED_PERIODS columns,
                // past the offset 40, so it lands inside the cell and not on a border.
                int x = 40 + (int)((grid.Width - 41) * 10.5 / ConfigFile.SCHED_PERIODS);
                // In the same way, 2.5 of 7 rows past the offset 18 targets the middle of row 2,
                // which gives the cell [2,10] checked below.
                int y = 18 + (int)((grid.Height - 19) * 2.5 / 7);
                MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);

                mouseDown.Invoke(grid, new object[] { click });
                Assert.True(form.m_Config.m_bScheduleTable[2, 10]);
                Assert.Equal(1, form.m_Config.m_bScheduleTable.Cast<bool>().Count(b => b));
                Assert.True(form.m_Config.IsDirty());
                mouseDown.Invoke(grid, new object[] { click });
                Assert.False(form.m_Config.m_bScheduleTable[2, 10]);
                // Clicking again restores the table, and IsDirty returns to false, so dirtiness
                // follows the content and not just the fact of an edit.
                Assert.False(form.m_Config.IsDirty());

                Ui.Setting<ComboBox>(form, "m_ActiveSchedule").SelectedIndex = (int)ActiveSchedule.Scheduler;
                Assert.Equal(ActiveSchedule.Scheduler, form.m_Config.m_ActiveSchedule);
            });
        }

        [Fact]
        public void SaveAsThenOpenBringsTheValueBack()
        {
            string strPath = Ui.TempFolder() + "saved.cfg";
            Ui.WithForm(form =>
            {
                TextBox descrip = Ui.Setting<TextBox>(form, "m_CameraDescrip");
                descrip.Text = "Feeder";
                // The dialog answer is queued before the click because the menu item opens the
                // dialog while PerformClick runs.
                Ui.AnswerFileDialog(strPath);
                form.m_miSaveAs.PerformClick();
                Assert.True(File.Exists(strPath));
                Assert.False(form.m_Config.IsDirty());

                descrip.Text = "Changed";
                List<string> asked = new List<string>();
                // The prompt is replaced so the test can record it and answer Yes without any UI.
                form.m_AskUser = s => { asked.Add(s); return DialogResult.Yes; };
                Ui.AnswerFileDialog(strPath);
                form.m_miOpen.PerformClick();
                // Exactly one prompt is raised, because the unsaved "Changed" edit has to be
                // confirmed before Open discards it.
                Assert.Single(asked);
                Assert.Equal("Feeder", descrip.Text);
                Assert.False(form.m_Config.IsDirty());
            });
        }

        [Fact]
        public void DriveConfigIsLoadedFromTheDriveRoot()
        {
            string strRoot = Ui.TempFolder();
            // Writes a config with a description and camera ID at PIX/SYSTEM/Raptor.cfg under the
            // fake drive root.
            Ui.WriteConfig(Path.Combine(strRoot, "PIX", "SYSTEM", "Raptor.cfg"), "Trail 7", 7);
            Ui.WithForm(form =>
            {
                form.LoadFromDrive(strRoot);
                Assert.Equal("Trail 7", Ui.Setting<TextBox>(form, "m_CameraDescrip").Text);
                Assert.Equal(7, Ui.Setting<NumericUpDown>(form, "m_iCameraID").Value);
                // A config loaded from a drive is marked as linked to it.
                Assert.True(form.m_Config.m_bConfigLinkedToFlashDrive);
                Assert.False(form.m_Config.IsDirty());
            });
        }

        [Fact]
        public void SaveToDriveAsksWhichDriveAndWritesThere()
        {
            string strFirst = Ui.TempFolder();
            string strSecond = Ui.TempFolder();
            Ui.WithForm(form =>
            {
                form.m_Config.m_strRemovableDriveList.AddRange(new[] { strFirst, strSecond });
                Ui.Setting<TextBox>(form, "m_CameraDescrip").Text = "Pond";
                // The handler is registered before the click because SelectDrive is shown during
                // PerformClick; it picks the second drive.
                Ui.WhenShown(f => f is SelectDrive, f =>
                {
                    Ui.All<ComboBox>(f).Single().SelectedIndex = 1;
                    Ui.All<Button>(f).Single(b => b.Text == "OK").PerformClick();
                });
                form.m_miSaveFlash.PerformClick();
                Assert.False(form.m_Config.IsDirty());
            });
            Assert.False(Directory.Exists(Path.Combine(strFirst, "PIX")));
            // Only the chosen drive gets the PIX tree, including an IMAGES folder next to SYSTEM.
            Assert.True(Directory.Exists(Path.Combine(strSecond, "PIX", "IMAGES")));
            Assert.Equal("Pond", Ui.ReadConfig(Path.Combine(strSecond, "PIX", "SYSTEM", "Raptor.cfg")).m_CameraDescrip);
        }

        [Fact]
        public void UnsavedChangesAreKeptUnlessTheUserLetsThemGo()
        {
            string strRoot = Ui.TempFolder();
            Ui.WriteConfig(Path.Combine(strRoot, "PIX", "SYSTEM", "Raptor.cfg"), "Other");
            Ui.WithForm(form =>
            {
                Ui.Setting<TextBox>(form, "m_CameraDescrip").Text = "Edited";
                int iAsked = 0;
                // Answering No refuses to discard, and the counter records each prompt.
                form.m_AskUser = s => { iAsked++; return DialogResult.No; };
                form.LoadFromDrive(strRoot);
                form.Close();
                // One prompt comes from the load and one from Close; both are refused, so the edit
                // survives and the form stays open.
                Assert.Equal(2, iAsked);
                Assert.False(form.IsDisposed);
                Assert.Equal("Edited", form.m_Config.m_CameraDescrip);

                form.m_AskUser = s => DialogResult.Yes;
                form.LoadFromDrive(strRoot);
                // Once the answer is Yes, the drive config replaces the edit.
                Assert.Equal("Other", Ui.Setting<TextBox>(form, "m_CameraDescrip").Text);
            });
        }
    }
}
