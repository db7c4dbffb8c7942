/*
 * Builds a tabbed editor for one ConfigFile in which every setting control is made by reflection
 * from a ConfigFile field name and registers a filler delegate that copies the field into the
 * control. ShowConfig runs all fillers with m_bFilling set, so Store ignores the change events
 * they raise; at all other times each user edit is written straight into the field. Every load
 * goes through LoadWith, which asks before dropping unsaved changes and refreshes all controls
 * afterwards. A load can come from a file, from a removable drive at start-up or when one is
 * inserted, or from a COTA server download. The COTA page lists a server's camera folders and
 * moves the config to and from the selected one through a temp file.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Dolinay;

namespace DraroRio
{
    /// <summary>
    /// The main window. It edits one ConfigFile: each setting has a control named after its
    /// ConfigFile field, filled by ShowConfig after every load and written back on every edit.
    /// </summary>
    class Form1 : Form
    {
        /// <summary>
        /// Place moves to a new column once a column holds this many rows; at ROW_HEIGHT 28 the
        /// last row, index 12, has its top at 10 + 12 * 28 = 346.
        /// </summary>
        private const int ROWS_PER_COLUMN = 13;
        private const int ROW_HEIGHT = 28;
        /// <summary>
        /// A column is a 160-wide label and a 180-wide control starting 165 in, so it ends at 345
        /// and columns sit 20 pixels apart; the second column starts at x = 10 + 365 = 375.
        /// </summary>
        private const int COLUMN_WIDTH = 365;

        /// <summary>
        /// Fillers and Store read this field each time they run rather than capturing the object,
        /// so they follow whatever ConfigFile it holds.
        /// </summary>
        public ConfigFile m_Config;
        /// <summary>
        /// Asks the user a yes/no question; MessageBox.Show unless a test puts its own answer here.
        /// </summary>
        internal Func<string, DialogResult> m_AskUser;
        /// <summary>
        /// Replaced by every CotaConnect; CotaDownload and CotaUpload reach it only through a
        /// selected list row, and rows are added only after this is set.
        /// </summary>
        internal CotaInterface m_Cota;

        /// <summary>
        /// One Action per control, in the order the controls were built; each copies its ConfigFile
        /// field into its control, and ShowConfig runs them all.
        /// </summary>
        private ArrayList m_Fillers = new ArrayList();
        /// <summary>
        /// Starts true so no change event raised while the controls are built reaches Store; the
        /// constructor's ShowConfig is the first to clear it.
        /// </summary>
        private bool m_bFilling = true;
        private TabControl m_Tabs;
        /// <summary>
        /// m_Page, m_iRow and m_iColumn are the layout cursor for the page being built: NewPage
        /// sets both counters to zero, Place advances the row and NextColumn the column.
        /// </summary>
        private TabPage m_Page;
        private int m_iRow;
        private int m_iColumn;
        private DriveDetector m_DriveDetector;

        internal GraphicGrid.GraphicGrid m_ScheduleGrid;
        internal CheckBox m_chkUseM2MCloud;
        internal ListBox m_lstRcpt;
        internal TextBox m_txtRcpt;
        internal TextBox m_txtCotaTrace;
        internal ListView m_lvCameras;
        internal ToolStripMenuItem m_miOpen;
        internal ToolStripMenuItem m_miSaveAs;
        internal ToolStripMenuItem m_miSaveFlash;

        public Form1()
        {
            m_Config = new ConfigFile();
            // Only ConfirmDiscard calls this, and only Yes counts as consent; any other result
            // keeps the changes.
            m_AskUser = delegate(string strQuestion)
            {
                return MessageBox.Show(strQuestion, "Config", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            };
            Text = "Camera Config";
            ClientSize = new Size(760, 500);
            StartPosition = FormStartPosition.CenterScreen;

            m_Tabs = new TabControl();
            m_Tabs.Dock = DockStyle.Fill;
            // The Fill-docked tabs are added before the menu because WinForms docks from the
            // last-added control back, so the menu takes its top strip first and the tabs get the
            // rest instead of sliding under it.
            Controls.Add(m_Tabs);
            Controls.Add(BuildMenu());
            // The builders run in tab order, and each starts with NewPage, which resets the layout
            // cursor.
            BuildSchedulePage();
            BuildSettingPages();
            BuildCotaPage();

            // From here on, an inserted drive triggers a load of its config and a removed one a
            // refresh of the drive list.
            m_DriveDetector = new DriveDetector();
            m_DriveDetector.DeviceArrived += new DriveDetectorEventHandler(OnDriveArrived);
            m_DriveDetector.DeviceRemoved += new DriveDetectorEventHandler(OnDriveRemoved);
            // Shows the fresh ConfigFile's values and clears m_bFilling, which lets edits reach
            // the config from then on.
            ShowConfig();
        }

        #region Menu and loading

        /// <summary>
        /// Open and the drive load go through LoadWith, so unsaved edits are confirmed first and
        /// the controls are refreshed after; the save items call ConfigFile directly and leave the
        /// controls as they are.
        /// </summary>
        private MenuStrip BuildMenu()
        {
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            // The method group is passed uncalled as a Func<bool>; LoadWith calls it only after
            // the discard question is answered.
            m_miOpen = new ToolStripMenuItem("&Open...", null, delegate { LoadWith(m_Config.ReadConfigFileCopy); });
            m_miSaveAs = new ToolStripMenuItem("Save &As...", null, delegate { m_Config.SaveConfigFileCopy(); });
            ToolStripMenuItem miLoadFlash = new ToolStripMenuItem("&Load from removable drive", null, delegate { LoadFromDrive(null); });
            m_miSaveFlash = new ToolStripMenuItem("Save to &removable drive", null, delegate { m_Config.SaveConfigFileToFlash(); });
            file.DropDownItems.AddRange(new ToolStripItem[] { m_miOpen, m_miSaveAs, new ToolStripSeparator(),
                miLoadFlash, m_miSaveFlash, new ToolStripSeparator(),
                new ToolStripMenuItem("E&xit", null, delegate { Close(); }) });
            menu.Items.Add(file);
            MainMenuStrip = menu;
            return menu;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            m_Config.DumpDriveInfo();
            // The drive load runs here rather than in the constructor, so any question it asks
            // appears over a window that is already shown.
            LoadFromDrive(null);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Cancelling keeps the window open with its edits; with no unsaved changes no question
            // is asked and the close goes on.
            if (!ConfirmDiscard())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// True when nothing would be lost: the config is unchanged, or the user lets the changes go.
        /// </summary>
        internal bool ConfirmDiscard()
        {
            // The || short-circuits, so m_AskUser is called only when IsDirty is true.
            return !m_Config.IsDirty()
                || m_AskUser("The config has unsaved changes. Discard them?") == DialogResult.Yes;
        }

        /// <summary>
        /// Runs the given load only after ConfirmDiscard and then refreshes every control; the
        /// load's bool is ignored, so ShowConfig also runs after a failed load and shows whatever
        /// the ConfigFile then holds.
        /// </summary>
        private void LoadWith(Func<bool> load)
        {
            if (ConfirmDiscard())
            {
                load();
                ShowConfig();
            }
        }

        /// <summary>
        /// Loads the config of a removable drive: the given root, or with null the drive that the
        /// user picks from those found.
        /// </summary>
        internal void LoadFromDrive(string strDrive)
        {
            // The delegate captures strDrive, so this drive is the one read once the discard
            // question is passed.
            LoadWith(delegate { return m_Config.ReadConfigFileFromFlashDrive(strDrive); });
        }

        private void OnDriveArrived(object sender, DriveDetectorEventArgs e)
        {
            Console.WriteLine("Drive {0} arrived", e.Drive);
            // A newly inserted drive is loaded at once, still behind the discard question.
            LoadFromDrive(e.Drive);
        }

        private void OnDriveRemoved(object sender, DriveDetectorEventArgs e)
        {
            Console.WriteLine("Drive {0} removed", e.Drive);
            // Only ConfigFile's drive list is refreshed; the values being edited stay as they are.
            m_Config.FindRemovableDrives();
        }

        /// <summary>
        /// Shows the ConfigFile's values in every control.
        /// </summary>
        internal void ShowConfig()
        {
            // Set for the whole loop because each filler raises its control's change event, which
            // Store must ignore; clearing it after the loop turns write-back on again.
            m_bFilling = true;
            foreach (Action fill in m_Fillers)
            {
                fill();
            }
            m_bFilling = false;
        }

        public void SetUseCloudCheckbox(bool bChecked)
        {
            // Setting Checked raises CheckedChanged, so outside ShowConfig this also stores
            // TriBool.True or TriBool.False in m_UseM2MCloud.
            m_chkUseM2MCloud.Checked = bChecked;
        }

        #endregion

        #region Setting controls

        private void NewPage(string strTitle)
        {
            m_Page = new TabPage(strTitle);
            // Lets a page whose columns run past the window's width scroll.
            m_Page.AutoScroll = true;
            m_Tabs.TabPages.Add(m_Page);
            m_iRow = 0;
            m_iColumn = 0;
        }

        private void NextColumn()
        {
            m_iRow = 0;
            m_iColumn++;
        }

        /// <summary>
        /// Puts a labelled control on the next row of the page being built.
        /// </summary>
        private void Place(string strLabel, Control ctl)
        {
            // Example: the fourteenth setting on a page finds m_iRow at 13, so it opens column 1
            // at row 0, x = 10 + 1 * 365 = 375.
            if (m_iRow == ROWS_PER_COLUMN)
            {
                NextColumn();
            }
            int x = 10 + m_iColumn * COLUMN_WIDTH;
            // Example: the third setting of column 0 has m_iRow 2, so x = 10 and y = 10 + 2 * 28 =
            // 66, with the control at x 175.
            int y = 10 + m_iRow * ROW_HEIGHT;
            Label lbl = new Label();
            lbl.Text = strLabel;
            // Set 3 pixels lower so the label's text lines up with the 24-high control beside it.
            lbl.SetBounds(x, y + 3, 160, 20);
            ctl.SetBounds(x + 165, y, 180, 24);
            m_Page.Controls.Add(lbl);
            m_Page.Controls.Add(ctl);
            m_iRow++;
        }

        private void Store(FieldInfo field, object value)
        {
            // Skipped while ShowConfig runs, so copying a field into its control never writes that
            // value, or a clamped one, back. SetValue needs a value of the field's own type, which
            // is why the callers convert to TriBool, int or the enum value.
            if (!m_bFilling)
            {
                field.SetValue(m_Config, value);
            }
        }

        /// <summary>
        /// Adds the control for one ConfigFile field, chosen by the field's type: a check box for
        /// a TriBool, a drop-down list for another enum (its SelectedIndex is the enum's value), a
        /// number box from iMin to iMax for an int, a text box for a string (masked for a
        /// password or key).
        /// </summary>
        private Control AddSetting(string strLabel, string strField, int iMin = 0, int iMax = 0)
        {
            // GetField finds public fields only, and an unknown name gives null, so the next line
            // throws; every strField must name a public ConfigFile field.
            FieldInfo field = typeof(ConfigFile).GetField(strField);
            Type type = field.FieldType;
            Control ctl;
            if (type == typeof(TriBool))
            {
                CheckBox chk = new CheckBox();
                chk.CheckedChanged += delegate { Store(field, chk.Checked ? TriBool.True : TriBool.False); };
                // Any TriBool other than True shows unchecked, and the box can store only True or
                // False.
                m_Fillers.Add((Action)delegate { chk.Checked = (TriBool)field.GetValue(m_Config) == TriBool.True; });
                ctl = chk;
            }
            else if (type.IsEnum)
            {
                ArrayList values = new ArrayList();
                foreach (object value in Enum.GetValues(type))
                {
                    // Unboxing to int works only for enums whose underlying type is int. Values
                    // below zero get no list entry, so a field holding one gets SelectedIndex -1
                    // from AddChoice's filler and shows an empty box.
                    if ((int)value >= 0)
                    {
                        values.Add(value);
                    }
                }
                ctl = AddChoice(field, values);
            }
            else if (type == typeof(int))
            {
                NumericUpDown num = new NumericUpDown();
                // Minimum is set before Maximum; with the NumericUpDown default Maximum of 100,
                // the battery range's Minimum of 100 still fits and Maximum 119 follows. An int
                // field added without a range gets 0 to 0.
                num.Minimum = iMin;
                num.Maximum = iMax;
                num.ValueChanged += delegate { Store(field, (int)num.Value); };
                // Assigning a Value outside Minimum..Maximum throws, so the stored value is
                // clamped first. A stored battery value of 90 shows as 100, and because m_bFilling
                // is set the field keeps 90 until the user edits the box.
                m_Fillers.Add((Action)delegate { num.Value = Math.Max(iMin, Math.Min(iMax, (int)field.GetValue(m_Config))); });
                ctl = num;
            }
            else
            {
                TextBox txt = new TextBox();
                // Masking is chosen by the field name's suffix alone, for any field ending in Pw
                // or Key that reaches this branch.
                if (strField.EndsWith("Pw") || strField.EndsWith("Key"))
                {
                    txt.UseSystemPasswordChar = true;
                }
                txt.TextChanged += delegate { Store(field, txt.Text); };
                m_Fillers.Add((Action)delegate { txt.Text = (string)field.GetValue(m_Config); });
                ctl = txt;
            }
            // Named after its field so the control can be looked up by that name, as AddChoice
            // does for its own box.
            ctl.Name = strField;
            Place(strLabel, ctl);
            return ctl;
        }

        /// <summary>
        /// A drop-down list of the field's allowed values; the chosen one is stored in the field.
        /// </summary>
        private ComboBox AddChoice(FieldInfo field, ArrayList values)
        {
            ComboBox cbo = new ComboBox();
            cbo.Name = field.Name;
            cbo.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (object value in values)
            {
                cbo.Items.Add(value.ToString());
            }
            cbo.SelectedIndexChanged += delegate
            {
                // SelectedIndex is -1 after a filler finds no match, and nothing is stored then.
                if (cbo.SelectedIndex >= 0)
                {
                    Store(field, values[cbo.SelectedIndex]);
                }
            };
            // IndexOf compares with Equals, so the values must be boxed in the field's exact type:
            // the ints 10, 20 and 30 match an int field, but a stored 15 gives -1 and an empty
            // box.
            m_Fillers.Add((Action)delegate { cbo.SelectedIndex = values.IndexOf(field.GetValue(m_Config)); });
            return cbo;
        }

        private void BuildSchedulePage()
        {
            // The active-schedule chooser takes row 0, and the 50-pixel top padding keeps the
            // Fill-docked grid below it; AutoScroll is turned off so the grid resizes with the
            // page instead of scrolling.
            NewPage("Schedule");
            AddSetting("Active schedule", "m_ActiveSchedule");
            m_Page.AutoScroll = false;
            m_Page.Padding = new Padding(10, 50, 10, 10);
            m_ScheduleGrid = new GraphicGrid.GraphicGrid();
            // Seven rows, Sunday first, one for each day row of m_bScheduleTable.
            m_ScheduleGrid.m_strRowLabels = new string[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };
            m_ScheduleGrid.Dock = DockStyle.Fill;
            m_Page.Controls.Add(m_ScheduleGrid);
            // Re-read on every ShowConfig, so the grid shows the array the config holds at that
            // time.
            m_Fillers.Add((Action)delegate { m_ScheduleGrid.Table = m_Config.m_bScheduleTable; });
        }

        private void BuildSettingPages()
        {
            // Each field name below must match a public ConfigFile field, and the ranges given are
            // the only bounds the number boxes put on typed values.
            NewPage("Trigger / Time-lapse");
            AddSetting("Trigger mode", "m_TriggerMode");
            AddSetting("Trigger delay hours", "m_iDelayHr", 0, 23);
            AddSetting("Trigger delay minutes", "m_iDelayMin", 0, 59);
            AddSetting("Wireless sensor", "m_SensorID");
            AddSetting("Time-lapse mode", "m_TLMode");
            AddSetting("Interval hours", "m_iTLIntervalHr", 1, 12);
            // This int field is offered as a fixed choice of 10, 20 or 30 instead of a number box;
            // because it bypasses AddSetting, Place is called here directly.
            Place("Interval minutes", AddChoice(typeof(ConfigFile).GetField("m_iTLIntervalMin"), new ArrayList(new int[] { 10, 20, 30 })));
            AddSetting("Start at a set time", "m_TLStartSpec");
            AddSetting("Start day (0-6)", "m_iTLStartDay", 0, 6);
            AddSetting("Start hour", "m_iTLStartHour", 0, 23);
            AddSetting("Start minute", "m_iTLStartMin", 0, 59);

            NewPage("E-mail / SMTP");
            AddSetting("Trigger e-mail", "m_TriggerEmailType");
            AddSetting("E-mail format", "m_EmailFormat");
            AddSetting("Status e-mail", "m_StatEmail");
            AddSetting("Status hour", "m_iStatHour", 0, 23);
            AddSetting("Status day (0-6)", "m_iStatDay", 0, 6);
            AddSetting("Startup e-mail", "m_StartupEmail");
            AddSetting("Subject", "m_Subject");
            AddSetting("Mail from", "m_MailFrom");
            // The recipient block is laid out by hand under the eighth row at y = 10 + 8 * 28 =
            // 234, and its list ends at 234 + 108 = 342, inside the column. It doesn't advance
            // m_iRow, so NextColumn is what moves the SMTP settings to the second column.
            BuildRecipients(10, 10 + m_iRow * ROW_HEIGHT);
            NextColumn();
            AddSetting("SMTP server", "m_SmtpAddr");
            // The upper bound is 65535, the largest TCP port.
            AddSetting("SMTP port", "m_iSmtpPort", 0, ushort.MaxValue);
            AddSetting("SMTP authentication", "m_SmtpAuth");
            AddSetting("SMTP SSL", "m_SmtpSsl");
            AddSetting("SMTP user", "m_SmtpUser");
            AddSetting("SMTP password", "m_SmtpPw");

            NewPage("Camera / Power");
            AddSetting("Device type", "m_DeviceType");
            AddSetting("Camera ID", "m_iCameraID", 0, 99);
            AddSetting("Camera description", "m_CameraDescrip");
            AddSetting("Camera address", "m_CamAddress");
            AddSetting("Gateway address", "m_GatewayAddress");
            AddSetting("Image resolution", "m_ImageRes");
            AddSetting("Trigger / camera disable", "m_TrigCamDisable");
            AddSetting("LED indicator", "m_LedIndicator");
            AddSetting("Peripheral power at startup", "m_PeriphPowerOnStartup");
            AddSetting("AGC time (ms)", "m_iAgcTimeMs", 0, 6000);
            // In tenths of a volt, so 100 to 119 is 10.0 to 11.9 V.
            AddSetting("Minimum battery (0.1 V)", "m_iMinTenthVolts", 100, 119);
            AddSetting("Qualtron channel", "m_iQualtronChannelNum", 1, 1920);
            AddSetting("Bridge timeout", "m_iBridgeTimeout", 0, 600);

            NewPage("DVR Video");
            AddSetting("Duration mode", "m_DvrVidDurationMode");
            AddSetting("Duration minutes", "m_iDvrVidDurationMin", 0, 10);
            AddSetting("Duration seconds", "m_iDvrVidDurationSec", 0, 59);
            AddSetting("Frames per second", "m_iDvrVidFps", 5, 30);
            AddSetting("Video format", "m_DvrVidFormat");

            NewPage("Cellular / Wi-Fi");
            AddSetting("APN address", "m_ApnAddr");
            AddSetting("APN user", "m_ApnUser");
            AddSetting("APN password", "m_ApnPw");
            // Forced column break so the Wi-Fi settings start a column of their own.
            NextColumn();
            AddSetting("Wi-Fi SSID", "m_WifiSSID");
            AddSetting("Wi-Fi security", "m_WifiSecurity");
            AddSetting("Wi-Fi key", "m_WifiKey");
            AddSetting("Time server 1", "m_WifiTimeServer1");
            AddSetting("Time server 2", "m_WifiTimeServer2");
            AddSetting("Time zone (hours)", "m_iWifiTZ", -12, 12);
            AddSetting("Daylight saving time", "m_WifiDST");

            NewPage("FTP / UDP");
            AddSetting("Send by FTP", "m_TxProtocolFtp");
            AddSetting("FTP server", "m_FtpAddr");
            AddSetting("FTP user", "m_FtpUser");
            AddSetting("FTP password", "m_FtpPw");
            AddSetting("FTP path", "m_FtpPath");
            AddSetting("Use a single file name", "m_FtpUseSingleFilename");
            AddSetting("Single file name", "m_FtpSingleFilename");
            NextColumn();
            AddSetting("UDP address", "m_UdpAddr");
            AddSetting("UDP port", "m_UdpPort");
            AddSetting("UDP key", "m_UdpKey");
        }

        private static Button NewButton(string strText, int x, int y, int iWidth, EventHandler onClick)
        {
            Button btn = new Button();
            btn.Text = strText;
            btn.SetBounds(x, y, iWidth, 26);
            btn.Click += onClick;
            return btn;
        }

        /// <summary>
        /// Recipients aren't a single field, so the buttons edit m_Config.m_RcptList directly
        /// rather than through Store, and ShowRecipients is registered as this block's filler.
        /// </summary>
        private void BuildRecipients(int x, int y)
        {
            Label lbl = new Label();
            lbl.Text = "E-mail recipients";
            lbl.SetBounds(x, y + 3, 160, 20);
            m_txtRcpt = new TextBox();
            m_txtRcpt.SetBounds(x + 165, y, 180, 24);
            m_lstRcpt = new ListBox();
            m_lstRcpt.SetBounds(x + 165, y + 28, 180, 80);
            Button btnAdd = NewButton("Add", x, y + 28, 75, delegate
            {
                // Empty text is ignored; duplicates are not checked and are added again.
                if (m_txtRcpt.Text.Length > 0)
                {
                    m_Config.m_RcptList.Add(m_txtRcpt.Text);
                    m_txtRcpt.Text = "";
                    ShowRecipients();
                }
            });
            Button btnRemove = NewButton("Remove", x, y + 58, 75, delegate
            {
                if (m_lstRcpt.SelectedIndex >= 0)
                {
                    // The list box index is the m_RcptList index because ShowRecipients adds every
                    // entry in list order.
                    m_Config.m_RcptList.RemoveAt(m_lstRcpt.SelectedIndex);
                    ShowRecipients();
                }
            });
            m_Page.Controls.AddRange(new Control[] { lbl, m_txtRcpt, m_lstRcpt, btnAdd, btnRemove });
            m_Fillers.Add((Action)ShowRecipients);
        }

        private void ShowRecipients()
        {
            m_lstRcpt.Items.Clear();
            // Rebuilt from scratch each time; every entry of m_RcptList must be a string, or the
            // foreach cast throws.
            foreach (string strRcpt in m_Config.m_RcptList)
            {
                m_lstRcpt.Items.Add(strRcpt);
            }
        }

        #endregion

        #region COTA

        private void BuildCotaPage()
        {
            NewPage("COTA / Cloud");
            AddSetting("COTA update cycle", "m_CotaCycle");
            AddSetting("COTA server", "m_CotaAddr");
            AddSetting("COTA user", "m_CotaUser");
            AddSetting("COTA password", "m_CotaPw");
            AddSetting("COTA serial number", "m_CotaSN");
            // The cast relies on m_UseM2MCloud being a TriBool, for which AddSetting makes a
            // CheckBox; SetUseCloudCheckbox needs this reference.
            m_chkUseM2MCloud = (CheckBox)AddSetting("Use M2M cloud", "m_UseM2MCloud");
            AddSetting("Cloud address", "m_CloudAddress");

            m_txtCotaTrace = new TextBox();
            m_txtCotaTrace.Multiline = true;
            m_txtCotaTrace.ReadOnly = true;
            m_txtCotaTrace.ScrollBars = ScrollBars.Vertical;
            // Placed under the seven settings: m_iRow is 7, so y = 10 + 7 * 28 = 206, and the box
            // is 345 wide, like a label and control together.
            m_txtCotaTrace.SetBounds(10, 10 + m_iRow * ROW_HEIGHT, 345, 220);

            // Start of the second column, 375.
            int x = 10 + COLUMN_WIDTH;

            m_lvCameras = new ListView();
            m_lvCameras.View = View.Details;
            m_lvCameras.FullRowSelect = true;
            m_lvCameras.MultiSelect = false;
            m_lvCameras.HideSelection = false;
            m_lvCameras.Columns.Add("Folder", 120);
            m_lvCameras.Columns.Add("Camera", 215);
            // Starts at y 44, below the 26-high buttons at y 10; the three 110-wide buttons at
            // 117-pixel steps end at 375 + 234 + 110 = 719, next to the list's right edge at 720.
            m_lvCameras.SetBounds(x, 44, 345, 380);
            m_Page.Controls.AddRange(new Control[] { m_txtCotaTrace, m_lvCameras,
                NewButton("Connect", x, 10, 110, delegate { CotaConnect(); }),
                NewButton("Download", x + 117, 10, 110, delegate { CotaDownload(); }),
                NewButton("Upload", x + 234, 10, 110, delegate { CotaUpload(); }) });
        }

        public void ShowCotaTrace(string strText)
        {
            m_txtCotaTrace.AppendText(strText);
            // Update repaints at once, so trace lines show while a long COTA call still holds the
            // UI thread.
            m_txtCotaTrace.Update();
        }

        public void ShowCotaTraceLine(string strText)
        {
            ShowCotaTrace(strText + Environment.NewLine);
        }

        /// <summary>
        /// Connects to the COTA server of the settings and lists the camera folders that it holds.
        /// </summary>
        internal void CotaConnect()
        {
            // Cleared first, so a failed connect leaves no rows from an earlier server; a new
            // CotaInterface replaces the old one every time.
            m_lvCameras.Items.Clear();
            m_Cota = new CotaInterface();
            // Address, user and password come from the current config fields, so edits in the COTA
            // boxes count without saving; a rejected address leaves the list empty.
            if (!m_Cota.SetServerInfo(m_Config.m_CotaAddr, m_Config.m_CotaUser, m_Config.m_CotaPw))
            {
                ShowCotaTraceLine(m_Cota.m_strErr);
                return;
            }
            // Set before InitialConnection; the folders listed next are read from
            // m_ValidRaptorSubDirList once it returns.
            m_Cota.DoDirectoryScan = true;
            m_Cota.InitialConnection();
            foreach (RemoteRaptorDirectory dir in m_Cota.m_ValidRaptorSubDirList)
            {
                ListViewItem item = new ListViewItem(new string[] { dir.m_SubdirName, dir.m_CamDescrip });
                // The row keeps its directory so SelectedCamera can hand it back.
                item.Tag = dir;
                m_lvCameras.Items.Add(item);
            }
        }

        private RemoteRaptorDirectory SelectedCamera()
        {
            // MultiSelect is off, so there is at most one selection; with none, a trace message is
            // shown and null is returned, which both callers treat as a stop.
            if (m_lvCameras.SelectedItems.Count == 0)
            {
                ShowCotaTraceLine("Select a camera in the list first");
                return null;
            }
            return (RemoteRaptorDirectory)m_lvCameras.SelectedItems[0].Tag;
        }

        /// <summary>
        /// Loads the selected camera's config from the server into the editor.
        /// </summary>
        internal void CotaDownload()
        {
            RemoteRaptorDirectory dir = SelectedCamera();
            if (dir == null)
            {
                return;
            }
            // Runs inside LoadWith, so the download starts only after unsaved edits are confirmed,
            // and the controls are refreshed after it.
            LoadWith(delegate
            {
                // GetTempPath ends with a directory separator, so plain concatenation with the
                // file name gives a full path.
                string strTemp = Path.GetTempPath();
                if (!m_Cota.DownloadTempFileFromRemote(dir.m_SubdirName, dir.m_LiteralRaptorCfgName, strTemp))
                {
                    ShowCotaTraceLine(string.Format("DOWNLOAD FAILED: {0}", m_Cota.m_strErr));
                    return false;
                }
                // Reached only after a successful download, so a failed one leaves the config as
                // it was.
                m_Config.ResetObject();
                ShowCotaTraceLine(string.Format("Config of {0} downloaded: {1}", dir.m_SubdirName, m_Cota.m_strErr));
                return m_Config.ReadConfigFile(new StreamReader(strTemp + dir.m_LiteralRaptorCfgName));
            });
        }

        /// <summary>
        /// Writes the edited config to the selected camera's folder on the server.
        /// </summary>
        internal void CotaUpload()
        {
            RemoteRaptorDirectory dir = SelectedCamera();
            if (dir == null)
            {
                return;
            }
            // The config is saved under the camera's own config file name in the temp folder, and
            // that file is then uploaded; the byte count is only reported.
            string strTemp = Path.GetTempPath();
            m_Config.SaveConfigFile(strTemp + dir.m_LiteralRaptorCfgName);
            int nBytes = m_Cota.UploadTempFileToRemote(dir.m_SubdirName, dir.m_LiteralRaptorCfgName, strTemp);
            ShowCotaTraceLine(string.Format("{0} byte(s) uploaded to {1}: {2}", nBytes, dir.m_SubdirName, m_Cota.m_strErr));
        }

        #endregion
    }
}
