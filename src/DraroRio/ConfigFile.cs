/*
 * Holds every device setting as a public field and reads or writes them as "key=value" lines in a
 * .cfg file, kept on a removable drive or at a path the user chooses. Each setting has an Orig
 * twin. Reading a file sets both at once, and a save ends in CleanFileState, which copies the
 * current values into the twins. IsDirty then compares the pairs. Loaders call DirtyFileState
 * first, so a key missing from the file leaves a sentinel twin and shows as changed. Every line
 * passes through Cipher, seeded by its position in the file, and lines whose keyword carries a
 * "****" marker are stored enciphered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace DraroRio
{
    /// <summary>
    /// Works as a shared, mutable model: other code reads and sets the current fields directly,
    /// while only the load, save, reset and clean/dirty methods touch the Orig twins, so that split
    /// must hold for IsDirty to stay meaningful.
    /// </summary>
    class ConfigFile
    {
        /// <summary>
        /// Each day has 48 periods, which are packed on disk as three 16-bit words (3 × 16 = 48).
        /// The read and write loops hard-code the 3 and the 16, so changing this value alone would
        /// misplace or drop schedule bits.
        /// </summary>
        public const int SCHED_PERIODS = 48;

        /// <summary>
        /// When true, Cipher passes plain lines through unchanged and only ciphers lines that start
        /// with "****". When false, every line goes through the cipher. Reads set it false and
        /// switch it to true on meeting the "CFGV=2" line. WriteConfigFileData always sets it true,
        /// so every file it writes is in this mixed form.
        /// </summary>
        public bool m_bUnenciphered = true;
        /// <summary>
        /// One generator, created once in the constructor, supplies the random padding characters
        /// Cipher wraps around each enciphered line and the random H63.ADO number written on every
        /// save.
        /// </summary>
        private Random m_RandomFcn;

        /// <summary>
        /// Indexed as [day 0..6, period 0..SCHED_PERIODS-1]. ReadConfigFile clears it before
        /// loading, so a day with no Schedule line in the file ends up with every period false.
        /// </summary>
        public bool[,] m_bScheduleTable;
        /// <summary>
        /// After a read this is 1 or 0, depending on whether the stored H63.ADO number exceeded
        /// 5000. On save, any value above 0 pushes the written number into the range that reads
        /// back as 1.
        /// </summary>
        public int m_iAllowDebugOutput;
        public FileSource m_FileSource;
        /// <summary>
        /// Overwritten on every save with the local time as six two-digit fields: year modulo 100,
        /// month, day, hour, minute and second. It is captured into its twin at the end of the
        /// save, so the new stamp never by itself makes the state dirty.
        /// </summary>
        public string m_Stamp = "";
        public ActiveSchedule m_ActiveSchedule;
        public TriggerMode m_TriggerMode;
        /// <summary>
        /// m_iDelayHr and m_iDelayMin travel on disk as one TriggerDelay minute count, hours × 60 +
        /// minutes. The reader splits it back with / 60 and % 60.
        /// </summary>
        public int m_iDelayHr;
        public int m_iDelayMin;
        public WirelessSensorIDs m_SensorID;
        public DeviceTypes m_DeviceType;
        public TLMode m_TLMode = TLMode.Daily;
        public int m_iTLIntervalHr = 1;
        public int m_iTLIntervalMin = 10;
        public TriBool m_TLStartSpec = TriBool.True;
        public int m_iTLStartDay = 1;
        public int m_iTLStartHour = 12;
        public int m_iTLStartMin;
        public TriggerEmailType m_TriggerEmailType = TriggerEmailType.AttachImage;
        public EmailFmt m_EmailFormat = EmailFmt.HTML;
        public StatEmail m_StatEmail;
        public int m_iStatHour = 7;
        public int m_iStatDay = 1;
        public TriBool m_LedIndicator;
        public int m_iQualtronChannelNum = 1;
        public int m_iBridgeTimeout;
        public TriBool m_StartupEmail;
        public TrigCamDisable m_TrigCamDisable;
        public TriBool m_PeriphPowerOnStartup;
        public int m_iAgcTimeMs = 3000;
        /// <summary>
        /// Written as MinBattery. ReadConfigFile only accepts 100 to 119 for it, so a value outside
        /// that range is saved but ignored on the next read, and the field then keeps whatever it
        /// held before.
        /// </summary>
        public int m_iMinTenthVolts = 110;
        public ImageResolution m_ImageRes = ImageResolution.Res640;
        public DvrVideoDurationMode m_DvrVidDurationMode;       
        /// <summary>
        /// m_iDvrVidDurationMin and m_iDvrVidDurationSec are stored as one DvrVidDuration second
        /// count. With the defaults 0 and 30 the file holds 30, which is the lowest value the
        /// reader accepts.
        /// </summary>
        public int m_iDvrVidDurationMin;
        public int m_iDvrVidDurationSec = 30;
        public int m_iDvrVidFps = 15;
        public DvrVideoFormat m_DvrVidFormat = DvrVideoFormat.D1;
        public int m_iCameraID;
        public string m_CameraDescrip = "Camera 1";
        public string m_CamAddress = "0.0.0.0:0";
        public string m_GatewayAddress = "0.0.0.0:0";
        public string m_CloudAddress = "";
        public TriBool m_TxProtocolFtp;
        public string m_ApnAddr = "WAP.CINGULAR";
        public string m_ApnUser = "";
        public string m_ApnPw = "";
        public string m_WifiSSID = "";
        public string m_WifiKey = "";
        public WifiSecurityMode m_WifiSecurity;
        public string m_WifiTimeServer1 = "nist1-la.ustiming.org";
        public string m_WifiTimeServer2 = "nist1-ny.ustiming.org";
        /// <summary>
        /// Hour offset, which the reader accepts from -12 to 12. Its twin's sentinel is -99 rather
        /// than -1 because -1 is a legal offset and would look like a real value read from a file.
        /// </summary>
        public int m_iWifiTZ;
        public TriBool m_WifiDST = TriBool.True;
        public string m_SmtpAddr = "smtp.camera-mail.example";
        public TriBool m_SmtpAuth;
        public TriBool m_SmtpSsl;
        public int m_iSmtpPort = 25;
        public string m_SmtpUser = "";
        public string m_SmtpPw = "";
        public string m_Subject = "Camera Trigger Notification";
        public string m_MailFrom = "Raptor@camera-mail.example";
        public string m_FtpAddr = "ftp.null.com";
        public string m_FtpUser = "username";
        public string m_FtpPw = "";
        public string m_UdpAddr = "";
        public string m_UdpPort = "";
        public string m_UdpKey = "";
        public TriBool m_FtpUseSingleFilename;
        public string m_FtpSingleFilename = "FtpImage";
        public string m_FtpPath = "";
        public CotaUpdateCycle m_CotaCycle = CotaUpdateCycle.Daily;
        public string m_CotaAddr = "";
        public string m_CotaUser = "";
        public string m_CotaPw = "";
        public string m_CotaSN = "";
        /// <summary>
        /// When True, WriteConfigFileData writes empty FTP and Cota address, user and password
        /// values. The in-memory fields keep their contents, and those contents, not the blanks,
        /// become the clean baseline.
        /// </summary>
        public TriBool m_UseM2MCloud;

        /// <summary>
        /// Recipient addresses in file order. Each RcptAddress line appends one entry. IsDirty
        /// casts every entry to string, so only strings may be stored here.
        /// </summary>
        public System.Collections.ArrayList m_RcptList;

        /// <summary>
        /// The Orig fields that follow are the shadow of the last file read or written. Their
        /// starting values are sentinels (-1, "-1", a Null or None member, or -99 for the time
        /// zone), chosen to differ from anything ReadConfigFile accepts, so a setting never loaded
        /// from a file compares as changed.
        /// </summary>
        public bool[,] m_bOrigScheduleTable;
        public int m_iOrigAllowDebugOutput = -1;
        public FileSource m_OrigFileSource = FileSource.Null;
        public string m_OrigStamp = "-1";
        private ActiveSchedule m_OrigActiveSchedule = ActiveSchedule.Null;
        public TriggerMode m_OrigTriggerMode = TriggerMode.Null;
        public int m_iOrigDelayHr = -1;
        public int m_iOrigDelayMin = -1;
        public WirelessSensorIDs m_OrigSensorID = WirelessSensorIDs.None;
        public DeviceTypes m_OrigDeviceType = DeviceTypes.None;
        public TLMode m_OrigTLMode = TLMode.Null;
        public int m_iOrigTLIntervalHr = -1;
        public int m_iOrigTLIntervalMin = -1;
        public TriBool m_OrigTLStartSpec = TriBool.Null;
        public int m_iOrigTLStartDay = -1;
        public int m_iOrigTLStartHour = -1;
        public int m_iOrigTLStartMin = -1;
        public TriggerEmailType m_OrigTriggerEmailType = TriggerEmailType.Null;
        public EmailFmt m_OrigEmailFormat = EmailFmt.Null;
        public StatEmail m_OrigStatEmail = StatEmail.Null;
        public int m_iOrigStatHour = -1;
        public int m_iOrigStatDay = -1;
        public TriBool m_OrigLedIndicator = TriBool.Null;
        public int m_iOrigQualtronChannelNum = -1;
        public int m_iOrigBridgeTimeout = -1;
        public TriBool m_OrigStartupEmail = TriBool.Null;
        public TrigCamDisable m_OrigTrigCamDisable = TrigCamDisable.Null;
        public TriBool m_OrigPeriphPowerOnStartup = TriBool.Null;
        public int m_iOrigAgcTimeMs = -1;
        public int m_iOrigMinTenthVolts = -1;
        public ImageResolution m_OrigImageRes = ImageResolution.Null;
        public DvrVideoDurationMode m_OrigDvrVidDurationMode = DvrVideoDurationMode.Null;
        public int m_iOrigDvrVidDurationMin = -1;
        public int m_iOrigDvrVidDurationSec = -1;
        public int m_iOrigDvrVidFps = -1;
        public DvrVideoFormat m_OrigDvrVidFormat = DvrVideoFormat.Null;
        public int m_iOrigCameraID = -1;
        public string m_OrigCameraDescrip = "-1";
        public string m_OrigCamAddress = "-1";
        public string m_OrigGatewayAddress = "-1";
        public string m_OrigCloudAddress = "-1";
        public TriBool m_OrigTxProtocolFtp = TriBool.Null;
        public string m_OrigApnAddr = "-1";
        public string m_OrigApnUser = "-1";
        public string m_OrigApnPw = "-1";
        public string m_OrigWifiSSID = "-1";
        public WifiSecurityMode m_OrigWifiSecurity = WifiSecurityMode.Null;
        public string m_OrigWifiKey = "-1";
        public string m_OrigWifiTimeServer1 = "-1";
        public string m_OrigWifiTimeServer2 = "-1";
        /// <summary>
        /// -99 is used here because -1 lies inside the -12..12 range the reader accepts for WifiTZ.
        /// </summary>
        public int m_iOrigWifiTZ = -99;
        public TriBool m_OrigWifiDST = TriBool.Null;
        public string m_OrigSmtpAddr = "-1";
        public TriBool m_OrigSmtpAuth = TriBool.Null;
        public TriBool m_OrigSmtpSsl = TriBool.Null;
        public int m_iOrigSmtpPort = -1;
        public string m_OrigSmtpUser = "-1";
        public string m_OrigSmtpPw = "-1";
        public string m_OrigSubject = "-1";
        public string m_OrigMailFrom = "-1";
        public string m_OrigFtpAddr = "-1";
        public string m_OrigFtpUser = "-1";
        public string m_OrigFtpPw = "-1";
        public string m_OrigUdpAddr = "-1";
        public string m_OrigUdpPort = "-1";
        public string m_OrigUdpKey = "-1";
        public TriBool m_OrigFtpUseSingleFilename = TriBool.Null;
        public string m_OrigFtpSingleFilename = "-1";
        public string m_OrigFtpPath = "-1";
        public CotaUpdateCycle m_OrigCotaCycle = CotaUpdateCycle.Null;
        public string m_OrigCotaAddr = "-1";
        public string m_OrigCotaUser = "-1";
        public string m_OrigCotaPw = "-1";
        public string m_OrigCotaSN = "-1";
        public TriBool m_OrigUseM2MCloud = TriBool.Null;

        /// <summary>
        /// CleanFileState builds this as a separate ArrayList holding the same entries. Later adds
        /// or removals on m_RcptList therefore leave it untouched, which is what lets IsDirty
        /// notice a change in the recipient list.
        /// </summary>
        public ArrayList m_OrigRcptList;

        /// <summary>
        /// These three paths are relative. Every use prefixes them directly with a drive name from
        /// DriveInfo.Name, which already ends in a separator, so a drive named "E:\" gives
        /// "E:\PIX\SYSTEM" for the system folder.
        /// </summary>
        private string m_strSystemFolder = Path.Combine("PIX", "SYSTEM");
        private string m_strImagesFolder = Path.Combine("PIX", "IMAGES");
        private string m_strConfigFileName = Path.Combine("PIX", "SYSTEM", "Raptor.cfg");
        /// <summary>
        /// Names of ready removable drives, rebuilt from scratch by FindRemovableDrives.
        /// SaveConfigFileToFlash refuses to save while this list is empty, so a drive scan has to
        /// run before a flash save can succeed.
        /// </summary>
        public ArrayList m_strRemovableDriveList;
        /// <summary>
        /// Set to the result of ReadConfigFileFromFlashDrive. While true, SaveConfigFileToFlash
        /// writes straight back to m_strCurrentRemovableFilePath without asking. It is cleared when
        /// that drive is no longer listed or when a file is opened through ReadConfigFileCopy.
        /// </summary>
        public bool m_bConfigLinkedToFlashDrive;
        public string m_strCurrentRemovableDrive;
        /// <summary>
        /// Full path of the config file on the current removable drive. It is set by a successful
        /// flash read, or when the user picks a drive during a flash save.
        /// </summary>
        public string m_strCurrentRemovableFilePath;

        /// <summary>
        /// The schedule arrays and recipient lists must exist before CleanFileState runs, because
        /// it copies into them. Calling it at the end makes the field initializers the clean
        /// baseline, so a fresh object reports IsDirty false until something changes.
        /// </summary>
        public ConfigFile()
        {
            m_RandomFcn = new Random();
            m_bScheduleTable = new bool[7, SCHED_PERIODS];
            m_bOrigScheduleTable = new bool[7, SCHED_PERIODS];
            m_RcptList = new ArrayList();
            m_OrigRcptList = new ArrayList();
            CleanFileState();
            m_strRemovableDriveList = new ArrayList();
         }

        /// <summary>
        /// Empties both recipient lists and then takes every other current value as the new clean
        /// baseline. The schedule and scalar settings are not reset, so right after this call
        /// IsDirty is false whatever those fields hold.
        /// </summary>
        public void ResetObject()
        {
            m_RcptList = new ArrayList();
            m_OrigRcptList = new ArrayList();
            CleanFileState();
        }
        
        /**
         * Returns true if the current state of ConfigFile does not 
         * match the instantiated values read from a file or written
         * to a file.
         */
        public bool IsDirty()
        {
            // Checks the schedule cells first, then each scalar or string pair in a fixed order,
            // and returns true at the first difference; false comes only when every pair and every
            // recipient matches.
            int day;
            int index;
            for (day = 0; day < 7; day++)
            {
                for (index = 0; index < SCHED_PERIODS; index++)
                {
                    if (this.m_bScheduleTable[day, index] != this.m_bOrigScheduleTable[day, index])
                    {
                        return true;
                    }
                }
            }
            // Because DirtyFileState leaves sentinels in the twins before a load, any key the
            // loaded file lacked leaves its current value facing a sentinel, and the first such
            // comparison returns true.
            if (m_iAllowDebugOutput != m_iOrigAllowDebugOutput) { return true; };
            if (m_FileSource != m_OrigFileSource) { return true; };
            // String pairs count as different whenever CompareTo is nonzero. CompareTo is called
            // on the current value, so the current string fields must never be null when IsDirty
            // runs.
            if (m_Stamp.CompareTo(m_OrigStamp) != 0) { return true; };
            if (m_ActiveSchedule != m_OrigActiveSchedule) { return true; };
            if (m_TriggerMode != m_OrigTriggerMode) { return true; };
            if (m_iDelayHr != m_iOrigDelayHr) { return true; };
            if (m_iDelayMin != m_iOrigDelayMin) { return true; };
            if (m_SensorID != m_OrigSensorID) { return true; };
            if (m_DeviceType != m_OrigDeviceType) { return true; };
            if (m_TLMode != m_OrigTLMode) { return true; };
            if (m_iTLIntervalHr != m_iOrigTLIntervalHr) { return true; };
            if (m_iTLIntervalMin != m_iOrigTLIntervalMin) { return true; };
            if (m_TLStartSpec != m_OrigTLStartSpec) { return true; };
            if (m_iTLStartDay != m_iOrigTLStartDay) { return true; };
            if (m_iTLStartHour != m_iOrigTLStartHour) { return true; };
            if (m_iTLStartMin != m_iOrigTLStartMin) { return true; };
            if (m_TriggerEmailType != m_OrigTriggerEmailType) { return true; };
            if (m_EmailFormat != m_OrigEmailFormat) { return true; };
            if (m_StatEmail != m_OrigStatEmail) { return true; };
            if (m_iStatHour != m_iOrigStatHour) { return true; };
            if (m_iStatDay != m_iOrigStatDay) { return true; };
            if (m_LedIndicator != m_OrigLedIndicator) { return true; };
            if (m_iQualtronChannelNum != m_iOrigQualtronChannelNum) { return true; };
            if (m_iBridgeTimeout != m_iOrigBridgeTimeout) { return true; };
            if (m_StartupEmail != m_OrigStartupEmail) { return true; };
            if (m_TrigCamDisable != m_OrigTrigCamDisable) { return true; };
            if (m_PeriphPowerOnStartup != m_OrigPeriphPowerOnStartup) { return true; };
            if (m_iAgcTimeMs != m_iOrigAgcTimeMs) { return true; };
            if (m_iMinTenthVolts != m_iOrigMinTenthVolts) { return true; };
            if (m_ImageRes != m_OrigImageRes) { return true; };
            if (m_DvrVidDurationMode != m_OrigDvrVidDurationMode) { return true; };
            if (m_iDvrVidDurationMin != m_iOrigDvrVidDurationMin) { return true; };
            if (m_iDvrVidDurationSec != m_iOrigDvrVidDurationSec) { return true; };
            if (m_iDvrVidFps != m_iOrigDvrVidFps) { return true; };
            if (m_DvrVidFormat != m_OrigDvrVidFormat) { return true; };
            if (m_iCameraID != m_iOrigCameraID) { return true; };
            if (m_CameraDescrip.CompareTo(m_OrigCameraDescrip) != 0) { return true; };
            if (m_CamAddress.CompareTo(m_OrigCamAddress) != 0) { return true; };
            if (m_GatewayAddress.CompareTo(m_OrigGatewayAddress) != 0) { return true; };
            if (m_CloudAddress.CompareTo(m_OrigCloudAddress) != 0) { return true; };
            if (m_TxProtocolFtp != m_OrigTxProtocolFtp) { return true; };
            if (m_ApnAddr.CompareTo(m_OrigApnAddr) != 0) { return true; };
            if (m_ApnUser.CompareTo(m_OrigApnUser) != 0) { return true; };
            if (m_ApnPw.CompareTo(m_OrigApnPw) != 0) { return true; };
            if (m_WifiSSID.CompareTo(m_OrigWifiSSID) != 0) { return true; };
            if (m_WifiSecurity != m_OrigWifiSecurity) { return true; };
            if (m_WifiKey.CompareTo(m_OrigWifiKey) != 0) { return true; };
            if (m_WifiTimeServer1.CompareTo(m_OrigWifiTimeServer1) != 0) { return true; };
            if (m_WifiTimeServer2.CompareTo(m_OrigWifiTimeServer2) != 0) { return true; };
            if (m_iWifiTZ != m_iOrigWifiTZ) { return true; };
            if (m_WifiDST != m_OrigWifiDST) { return true; };
            if (m_SmtpAddr.CompareTo(m_OrigSmtpAddr) != 0) { return true; };
            if (m_SmtpAuth != m_OrigSmtpAuth) { return true; };
            if (m_SmtpSsl != m_OrigSmtpSsl) { return true; };
            if (m_iSmtpPort != m_iOrigSmtpPort) { return true; };
            if (m_SmtpUser.CompareTo(m_OrigSmtpUser) != 0) { return true; };
            if (m_SmtpPw.CompareTo(m_OrigSmtpPw) != 0) { return true; };
            if (m_Subject.CompareTo(m_OrigSubject) != 0) { return true; };
            if (m_MailFrom.CompareTo(m_OrigMailFrom) != 0) { return true; };
            if (m_FtpAddr.CompareTo(m_OrigFtpAddr) != 0) { return true; };
            if (m_FtpUser.CompareTo(m_OrigFtpUser) != 0) { return true; };
            if (m_FtpPw.CompareTo(m_OrigFtpPw) != 0) { return true; };
            if (m_FtpUseSingleFilename != m_OrigFtpUseSingleFilename) { return true; };
            if (m_FtpSingleFilename.CompareTo(m_OrigFtpSingleFilename) != 0) { return true; };
            if (m_FtpPath.CompareTo(m_OrigFtpPath) != 0) { return true; };
            if (m_UdpAddr.CompareTo(m_OrigUdpAddr) != 0) { return true; };
            if (m_UdpPort.CompareTo(m_OrigUdpPort) != 0) { return true; };
            if (m_UdpKey.CompareTo(m_OrigUdpKey) != 0) { return true; };
            if (m_CotaCycle != m_OrigCotaCycle) { return true; };
            if (m_CotaAddr.CompareTo(m_OrigCotaAddr) != 0) { return true; };
            if (m_CotaUser.CompareTo(m_OrigCotaUser) != 0) { return true; };
            if (m_CotaPw.CompareTo(m_OrigCotaPw) != 0) { return true; };
            if (m_CotaSN.CompareTo(m_OrigCotaSN) != 0) { return true; };
            if (m_UseM2MCloud != m_OrigUseM2MCloud) { return true; };
            // Lists of different length count as changed at once. Equal lengths guarantee that the
            // Orig enumerator below has one entry for each current entry, so MoveNext never runs
            // past its end.
            if (m_RcptList.Count != m_OrigRcptList.Count) { return true; };
            IEnumerator OrigEnum = m_OrigRcptList.GetEnumerator();
            bool bMismatch = false;
            // Entries are compared position by position, so the same addresses in a different
            // order still count as a change.
            foreach (string rcpt in m_RcptList)
            {
                OrigEnum.MoveNext();
                string tmp = (string)OrigEnum.Current;
                if (tmp.CompareTo(rcpt) != 0)
                {
                    bMismatch = true;
                    break;
                }
            }
            if(bMismatch)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /**
         * Copy the currently rendered state to the Orig versions of the instantiated
         * values. This will make the rendered state "clean."
         */
        private void CleanFileState()
        {
            // Called after construction, by ResetObject, and at the end of every save.
            // ReadConfigFile does not call it; it sets each twin as it reads the matching key,
            // which leaves sentinels in place for keys the file omits.
            for (int day = 0; day < 7; day++)
            {
                for (int index = 0; index < SCHED_PERIODS; index++)
                {
                    m_bOrigScheduleTable[day, index] = m_bScheduleTable[day, index];
                }
            }
            m_iOrigAllowDebugOutput = m_iAllowDebugOutput;
            m_OrigFileSource = m_FileSource;
            // string.Copy gives the twin its own string instance. Strings are immutable, so
            // IsDirty's comparisons would come out the same with plain assignment.
            m_OrigStamp = string.Copy(m_Stamp);
            m_OrigActiveSchedule = m_ActiveSchedule;
            m_OrigTriggerMode = m_TriggerMode;
            m_iOrigDelayHr = m_iDelayHr;
            m_iOrigDelayMin = m_iDelayMin;
            m_OrigSensorID = m_SensorID;
            m_OrigDeviceType = m_DeviceType;
            m_OrigTLMode = m_TLMode;
            m_iOrigTLIntervalHr = m_iTLIntervalHr;
            m_iOrigTLIntervalMin = m_iTLIntervalMin;
            m_OrigTLStartSpec = m_TLStartSpec;
            m_iOrigTLStartDay = m_iTLStartDay;
            m_iOrigTLStartHour = m_iTLStartHour;
            m_iOrigTLStartMin = m_iTLStartMin;
            m_OrigTriggerEmailType = m_TriggerEmailType;
            m_OrigEmailFormat = m_EmailFormat;
            m_OrigStatEmail = m_StatEmail;
            m_iOrigStatHour = m_iStatHour;
            m_iOrigStatDay = m_iStatDay;
            m_OrigLedIndicator = m_LedIndicator;
            m_iOrigQualtronChannelNum = m_iQualtronChannelNum;
            m_iOrigBridgeTimeout = m_iBridgeTimeout;
            m_OrigStartupEmail = m_StartupEmail;
            m_OrigTrigCamDisable = m_TrigCamDisable;
            m_OrigPeriphPowerOnStartup = m_PeriphPowerOnStartup;
            m_iOrigAgcTimeMs = m_iAgcTimeMs;
            m_iOrigMinTenthVolts = m_iMinTenthVolts;
            m_OrigImageRes = m_ImageRes;
            m_OrigDvrVidDurationMode = m_DvrVidDurationMode;
            m_iOrigDvrVidDurationMin = m_iDvrVidDurationMin;
            m_iOrigDvrVidDurationSec = m_iDvrVidDurationSec;
            m_iOrigDvrVidFps = m_iDvrVidFps;
            m_OrigDvrVidFormat = m_DvrVidFormat;
            m_iOrigCameraID = m_iCameraID;
            m_OrigCameraDescrip = string.Copy(m_CameraDescrip);
            m_OrigCamAddress = string.Copy(m_CamAddress);
            m_OrigGatewayAddress = string.Copy(m_GatewayAddress);
            m_OrigCloudAddress = string.Copy(m_CloudAddress);
            m_OrigTxProtocolFtp = m_TxProtocolFtp;
            m_OrigApnAddr = string.Copy(m_ApnAddr);
            m_OrigApnUser = string.Copy(m_ApnUser);
            m_OrigApnPw = string.Copy(m_ApnPw);
            m_OrigWifiSSID = string.Copy(m_WifiSSID);
            m_OrigWifiSecurity = m_WifiSecurity;
            m_OrigWifiKey = string.Copy(m_WifiKey);
            m_OrigWifiTimeServer1 = string.Copy(m_WifiTimeServer1);
            m_OrigWifiTimeServer2 = string.Copy(m_WifiTimeServer2);
            m_iOrigWifiTZ = m_iWifiTZ;
            m_OrigWifiDST = m_WifiDST;
            m_OrigSmtpAddr = string.Copy(m_SmtpAddr);
            m_OrigSmtpAuth = m_SmtpAuth;
            m_OrigSmtpSsl = m_SmtpSsl;
            m_iOrigSmtpPort = m_iSmtpPort;
            m_OrigSmtpUser = string.Copy(m_SmtpUser);
            m_OrigSmtpPw = string.Copy(m_SmtpPw);
            m_OrigSubject = string.Copy(m_Subject);
            m_OrigMailFrom = string.Copy(m_MailFrom);
            m_OrigFtpAddr = string.Copy(m_FtpAddr);
            m_OrigFtpUser = string.Copy(m_FtpUser);
            m_OrigFtpPw = string.Copy(m_FtpPw);
            m_OrigFtpUseSingleFilename = m_FtpUseSingleFilename;
            m_OrigFtpSingleFilename = string.Copy(m_FtpSingleFilename);
            m_OrigFtpPath = string.Copy(m_FtpPath);
            m_OrigUdpAddr = string.Copy(m_UdpAddr);
            m_OrigUdpPort = string.Copy(m_UdpPort);
            m_OrigUdpKey = string.Copy(m_UdpKey);
            m_OrigCotaCycle = m_CotaCycle;
            m_OrigCotaAddr = string.Copy(m_CotaAddr);
            m_OrigCotaUser = string.Copy(m_CotaUser);
            m_OrigCotaPw = string.Copy(m_CotaPw);
            m_OrigCotaSN = string.Copy(m_CotaSN);
            // A new ArrayList holding the same string references, so later edits to m_RcptList's
            // membership do not reach the twin.
            m_OrigRcptList = new ArrayList(m_RcptList);
            m_OrigUseM2MCloud = m_UseM2MCloud;
        }

        /**
         * Clears the shadow copy of the file (so a read operation is forced).
         */
        private void DirtyFileState()
        {
            // Runs just before a whole file is read. It puts a sentinel in every twin and empties
            // both recipient lists, so the read rebuilds the recipients from the file alone.
            // Current scalar values are kept, so any key the file lacks leaves a mismatch that
            // IsDirty reports.
            for (int day = 0; day < 7; day++)
            {
                for (int index = 0; index < SCHED_PERIODS; index++)
                {
                    // The schedule twin becomes all false. ReadConfigFile then clears the current
                    // table too, so a day missing from the file compares false against false and
                    // does not by itself mark the state dirty.
                    m_bOrigScheduleTable[day, index] = false;
                }
            }
            m_iOrigAllowDebugOutput = -1;
            m_OrigFileSource = FileSource.Null;
            m_OrigStamp = "-1";
            m_OrigActiveSchedule = ActiveSchedule.Null;
            m_OrigTriggerMode = TriggerMode.Null;
            m_iOrigDelayHr = -1;
            m_iOrigDelayMin = -1;
            m_OrigSensorID = WirelessSensorIDs.None;
            m_OrigDeviceType = DeviceTypes.None;
            m_OrigTLMode = TLMode.Null;
            m_iOrigTLIntervalHr = -1;
            m_iOrigTLIntervalMin = -1;
            m_OrigTLStartSpec = TriBool.Null;
            m_iOrigTLStartDay = -1;
            m_iOrigTLStartHour = -1;
            m_iOrigTLStartMin = -1;
            m_OrigTriggerEmailType = TriggerEmailType.Null;
            m_OrigEmailFormat = EmailFmt.Null;
            m_OrigStatEmail = StatEmail.Null;
            m_iOrigStatHour = -1;
            m_iOrigStatDay = -1;
            m_OrigLedIndicator = TriBool.Null;
            m_iOrigQualtronChannelNum = -1;
            m_iOrigBridgeTimeout = -1;
            m_OrigStartupEmail = TriBool.Null;
            m_OrigTrigCamDisable = TrigCamDisable.Null;
            m_OrigPeriphPowerOnStartup = TriBool.Null;
            m_iOrigAgcTimeMs = -1;
            m_iOrigMinTenthVolts = -1;
            m_OrigImageRes = ImageResolution.Null;
            m_OrigDvrVidDurationMode = DvrVideoDurationMode.Null;
            m_iOrigDvrVidDurationMin = -1;
            m_iOrigDvrVidDurationSec = -1;
            m_iOrigDvrVidFps = -1;
            m_OrigDvrVidFormat = DvrVideoFormat.Null;
            m_iOrigCameraID = -1;
            m_OrigCameraDescrip = "-1";
            m_OrigCamAddress = "-1";
            m_OrigGatewayAddress = "-1";
            m_OrigCloudAddress = "-1";
            m_OrigTxProtocolFtp = TriBool.Null;
            m_OrigApnAddr = "-1";
            m_OrigApnUser = "-1";
            m_OrigApnPw = "-1";
            m_OrigWifiSSID = "-1";
            m_OrigWifiSecurity = WifiSecurityMode.Null;
            m_OrigWifiKey = "-1";
            m_OrigWifiTimeServer1 = "-1";
            m_OrigWifiTimeServer2 = "-1";
            // Matches the field initializer: -99 rather than -1, since -1 is a legal time-zone
            // offset.
            m_iOrigWifiTZ = -99;
            m_OrigWifiDST = TriBool.Null;
            m_OrigSmtpAddr = "-1";
            m_OrigSmtpAuth = TriBool.Null;
            m_OrigSmtpSsl = TriBool.Null;
            m_iOrigSmtpPort = -1;
            m_OrigSmtpUser = "-1";
            m_OrigSmtpPw = "-1";
            m_OrigSubject = "-1";
            m_OrigMailFrom = "-1";
            m_OrigFtpAddr = "-1";
            m_OrigFtpUser = "-1";
            m_OrigFtpPw = "-1";
            m_OrigUdpAddr = "-1";
            m_OrigUdpPort = "-1";
            m_OrigUdpKey = "-1";
            m_OrigFtpUseSingleFilename = TriBool.Null;
            m_OrigFtpSingleFilename = "-1";
            m_OrigFtpPath = "-1";
            m_OrigCotaCycle = CotaUpdateCycle.Null;
            m_OrigCotaAddr = "-1";
            m_OrigCotaUser = "-1";
            m_OrigCotaPw = "-1";
            m_OrigCotaSN = "-1";
            m_OrigUseM2MCloud = TriBool.Null;
            // The current list is cleared as well as the twin. Each RcptAddress line appends, so
            // without this a new file's recipients would be added after those of the previous one.
            m_RcptList.Clear();
            m_OrigRcptList.Clear();
        }

        /// <summary>
        /// Splits on commas and keeps only the tokens int.TryParse accepts. For example,
        /// "3,32768,0,1" gives [3, 32768, 0, 1], but "3,x,0,1" gives [3, 0, 1], so every later
        /// value moves left one place. Empty input gives an empty list. The entries are boxed ints,
        /// which the Schedule branch relies on when it calls ToArray(typeof(int)).
        /// </summary>
        private ArrayList ParseValuesInt(string InStr)
        {
            ArrayList ResultList = new System.Collections.ArrayList();
            int iPos;
            int iValue;

            string TmpStr = InStr;
            // Each pass removes the text up to and including the next comma. The loop ends when no
            // comma is left, and the remaining tail is parsed by itself after the loop.
            // int.TryParse with its default style accepts spaces around a number, so "3, 4" still
            // yields both values.
            while ( (iPos = TmpStr.IndexOf(',')) >= 0)
            {
                string workStr = TmpStr.Substring(0, iPos);
                if (int.TryParse(workStr, out iValue))
                {
                    ResultList.Add(iValue);
                }
                TmpStr = TmpStr.Remove(0, iPos + 1);
            }
            if (int.TryParse(TmpStr, out iValue))
            {
                ResultList.Add(iValue);
            }
            return (ResultList);
        }

        /// <summary>
        /// Decides only whether a value is shown as "****" in console logs: keys ending in "Pw",
        /// plus WifiKey and UDPKey. Which lines are enciphered on disk is decided separately, by
        /// the "****" marker on the keyword passed to CipherWrite.
        /// </summary>
        private static bool IsSecretKey(string Key)
        {
            return Key.EndsWith("Pw") || Key.CompareTo("WifiKey") == 0 || Key.CompareTo("UDPKey") == 0;
        }

        /// <summary>
        /// Enciphers or deciphers one line. iOffset is the line's position in the file, counted
        /// from 0, and must be the same when a line is written and read back. Deleting or
        /// reordering lines by hand therefore breaks every later enciphered line. Characters are
        /// treated as the 95 printable codes 32 to 126 and shifted modulo 95 by a key character.
        /// That character is chosen from the line index, a per-line offset and the character's
        /// position.
        /// </summary>
        private string Cipher(string InString, bool bEncipher, int iOffset)
        {
            // The key is indexed modulo its length, so the shift pattern repeats every CK.Length
            // characters. Changing its text or length makes every existing enciphered line
            // unreadable.
            char[] CK = "CIPHER_KEY_PLACEHOLDER__".ToCharArray();

            // In the mixed format, a line without the "****" marker is returned untouched in both
            // directions. A marked line loses its four marker characters here, is ciphered as
            // usual, and gets the marker back after enciphering.
            if (m_bUnenciphered)
            {
                if (InString.StartsWith("****"))
                {
                    InString = InString.Substring(4);
                }
                else
                {
                    return InString;
                }
            }
            // Enciphering wraps the text in four random characters on each side, so a 10-character
            // "key=value" becomes 18 characters. The leading four stay in clear because the reader
            // takes the per-line offset from them.
            if (bEncipher)
            {
                // now pad on either end with random data
                char[] rchars = new char[4];
                for (int i = 0; i < 4; i++)
                {
                    // Random.Next excludes its upper bound, so the padding codes run from 32 to
                    // 125. All of them lie inside the printable range the modulo-95 arithmetic
                    // expects.
                    rchars[i] = (char)m_RandomFcn.Next(32, 126);
                }
                string rstring = new string(rchars);
                rstring = rstring + InString;
                InString = rstring;
                for (int i = 0; i < 4; i++)
                {
                    rchars[i] = (char)m_RandomFcn.Next(32, 126);
                }
                rstring = new string(rchars);
                InString = InString + rstring;
            }
            int offset;
            if (bEncipher)
            {
                // offset into the startup data is dependent on a data byte
                offset = InString[iOffset % 4];
            }
            else
            {
                // read the offset off the start of the data
                offset = InString[iOffset % 4];
                // When deciphering, the offset is read before trimming, because it sits in the
                // leading pad. A marked line shorter than 9 characters has nothing between the two
                // pads, so null is returned; ReadConfigFile skips such a line and ReadConfigValue
                // treats it as having no key.
                int ctrim = InString.Length - 8;
                if (ctrim < 1)  // not enough data
                {
                    return null;
                }
                // Drops both four-character pads, so index 0 is now the first character of
                // "key=value". The key lookup below adds 4 to the index so it lands on the same
                // key character the writer used for that character, since the writer counted the
                // pad.
                InString = InString.Substring(4, ctrim);
            }
            int InLength = InString.Length;
            char[] InChars = InString.ToCharArray();
            char[] OutChars = new char[InLength];
            for (int i = 0; i < InLength; i++)
            {
                if (bEncipher)
                {
                    // Indexes 0 to 3 are the leading pad and are copied unshifted. Every later
                    // character is shifted, including the trailing pad, which the reader removes
                    // before unshifting.
                    if (i < 4)
                    {
                        OutChars[i] = InChars[i];
                    }
                    else
                    {
                        int cipherchar = CK[(i + iOffset + offset) % CK.Length];
                        // Worked example with a key character of code 65 and the text character
                        // 'z' (122): (122 + 65 − 32) % 95 = 60, and adding 32 gives 92. For
                        // printable input the result always stays between 32 and 126.
                        OutChars[i] = Convert.ToChar(((InChars[i] + cipherchar - 32) % 95) + 32);
                    }
                }
                else
                {
                    int cipherchar = CK[(i + 4 + iOffset + offset) % CK.Length];
                    // The inverse of the step above. With the same key character, (92 − 65 − 32 +
                    // 190) % 95 = 90, and adding 32 gives back 122. Adding 0xbe (190, twice 95)
                    // keeps the left side non-negative for printable input, so C#'s % never
                    // returns a negative remainder here.
                    OutChars[i] = Convert.ToChar(((InChars[i] - cipherchar - 32 + 0xbe) % 95) + 32);
                }
            }
            // Only in the mixed format is the enciphered text marked with "****" again, so that a
            // reader in the same format knows to decipher it.
            if (m_bUnenciphered && bEncipher)
            {
                string tString = new string(OutChars);
                tString = "****" + tString;
                OutChars = tString.ToCharArray();
            }
            string sOut = new string(OutChars);
            // Logs the direction and the text length, not the text. When deciphering, the length
            // is that of the trimmed text, without pads.
            Console.WriteLine("{0}crypt: {1} chars", bEncipher ? "En" : "De", InString.Length);
            return sOut;
        }


        /// <summary>
        /// Formats "Keyword=Value" using Value's ToString, enciphers the whole line with the given
        /// index and writes it as one line. A keyword such as "****APNPw" makes the key and value
        /// both enciphered. Cipher strips the marker before enciphering, so the key reads back as
        /// plain "APNPw". Callers cast enums to int so the file holds numbers, and must pass a
        /// fresh index for each line in file order.
        /// </summary>
        private void CipherWrite(StreamWriter OutStream, string Keyword,
            object Value, int iOffset)
        {
            string tString = string.Format("{0}={1}", Keyword, Value);
            string oString = Cipher(tString, true, iOffset);
            OutStream.WriteLine(oString);
        }


        /**
         * This finds a value for ReqKeyWord and returns it. If the keyword is not found or
         * the value is not readable, returns null.
         */
        public string ReadConfigValue(StreamReader CfgStream, string ReqKeyWord)
        {
            // Scans from the stream's current position for the first line whose deciphered key
            // equals ReqKeyWord exactly, and returns the text after its first '='. A found key can
            // return an empty string, while reaching the end returns null. Line indexes count from
            // 0 at the starting position, so deciphering only lines up when the scan starts at the
            // first line of the file. The stream is left open.
            KeyValuePair<string, string> e;
            string Instring;
            string workString;
            int iEQ;


            bool bFound = false;
            string sResult = null;
            // Starts by assuming the fully enciphered format. The "CFGV=2" check switches to the
            // mixed format before that same line reaches Cipher, so the marker line is returned
            // unchanged.
            m_bUnenciphered = false;
            int i = 0;
            // The line is read before bFound is tested, so after a match one more line is consumed
            // before the loop stops. A caller that keeps reading the same stream resumes after
            // that extra line.
            while ((Instring = CfgStream.ReadLine()) != null && !bFound)
            {
                if (Instring.CompareTo("CFGV=2") == 0)
                {
                    m_bUnenciphered = true;
                }
                workString = Cipher(Instring, false, i++);
                // A key must have at least one character before '=', so a line starting with '='
                // or holding no '=' is skipped. The value is everything after the first '=', so
                // values may themselves contain '='.
                iEQ = workString == null ? -1 : workString.IndexOf('=');
                if (iEQ >= 1)
                {
                    e = new KeyValuePair<string, string>(workString.Substring(0, iEQ), workString.Substring(iEQ + 1));
                    if (e.Key.CompareTo(ReqKeyWord) == 0)
                    {
                        if (e.Value != null)
                        {
                            sResult = e.Value;
                        }
                        // Secret keys are logged with a masked value, and other keys with their
                        // value.
                        workString = string.Format("Keyword {0} found: Value = {1}", ReqKeyWord, IsSecretKey(ReqKeyWord) ? "****" : sResult);
                        Console.Write(workString);
                        bFound = true;
                    }
                }
            }
            return sResult;
        }


        public bool ReadConfigFile(StreamReader CfgStream)
        {
            // Reads every line to the end of the stream. For each recognised key with an
            // acceptable value, it sets both the current field and its twin, so loaded settings
            // start clean. Bad values and unknown keys are logged and skipped, and the field keeps
            // its earlier value. Callers run DirtyFileState first. The method returns true when
            // the loop finishes; a read exception propagates after the finally block has closed
            // the stream.
            Array.Clear(m_bScheduleTable, 0, m_bScheduleTable.Length);
            // Same format detection as ReadConfigValue: assume fully enciphered until the "CFGV=2"
            // line appears.
            m_bUnenciphered = false;
            // Shows the wait cursor before the loop. DoEvents lets the cursor change appear,
            // because the UI thread does not process messages while this method reads. The finally
            // block restores the cursor.
            Application.UseWaitCursor = true;
            Application.DoEvents();
            KeyValuePair<string, string> e;
            string Instring;
            string workString;
            int iValue;
            int iEQ;
            bool tryResult;

            // Clears the cloud checkbox on the main window before anything is loaded. ActiveForm
            // is null when no window of the application has focus, and then the checkbox is left
            // as it is. This method never sets it back.
            Form1 theForm = (Form1)Form.ActiveForm;
            if (theForm != null)
            {
                theForm.SetUseCloudCheckbox(false);
            }

            // i counts every line read, including the marker line and skipped, unknown or
            // malformed lines. It therefore stays equal to the index the writer used for the same
            // line.
            int i = 0;
            try
            {
                while ((Instring = CfgStream.ReadLine()) != null)
                {
                    if (Instring.CompareTo("CFGV=2") == 0)
                    {
                        m_bUnenciphered = true;
                    }
                    workString = Cipher(Instring, false, i++);
                    // A null here means a marked line too short to hold any text. It is skipped,
                    // but it has already used up its line index.
                    if (workString != null)
                    {
                        iEQ = workString.IndexOf('=');
                        if (iEQ >= 1)
                        {
                            e = new KeyValuePair<string, string>(workString.Substring(0, iEQ), workString.Substring(iEQ + 1));
                            // Every value is tried as an integer up front. String keys ignore the
                            // result. Numeric keys require tryResult to be true and then apply
                            // their own range or enum check.
                            tryResult = int.TryParse(e.Value, out iValue);
                            bool bSecret = IsSecretKey(e.Key);
                            // Secret values are masked, and their numeric form is not printed
                            // either.
                            Console.Write("Keyword:{0}  Value:{1} ", e.Key, bSecret ? "****" : e.Value);
                            if (tryResult && !bSecret)
                            {
                                Console.Write("(Numeric={0}) ", iValue);
                            }
                            else if (!tryResult)
                            {
                                Console.Write("(Non-numeric) ");
                            }
                            if (e.Key.CompareTo("H63.ADO") == 0)
                            {
                                Console.Write("Processing H63.ADO key ... ");
                                // The writer stores a random 1001 to 4999, or 5001 to 8999 when
                                // debug output was on. A stored 3000 therefore reads back as 0,
                                // 7000 as 1, and a non-numeric value also gives 0.
                                if (tryResult && iValue > 5000)
                                {
                                    m_iOrigAllowDebugOutput = m_iAllowDebugOutput = 1;
                                }
                                else
                                {
                                    m_iOrigAllowDebugOutput = m_iAllowDebugOutput = 0;
                                }
                                Console.WriteLine("OK ({0})", iValue);
                            }
                            else if (e.Key.CompareTo("FileSource") == 0)
                            {
                                Console.Write("Processing FileSource key ... ");
                                // Enum keys accept only numbers that have a named member in the
                                // enum. Any other number is logged as illegal, and both the field
                                // and its twin keep their previous values, which after
                                // DirtyFileState means the twin keeps its sentinel.
                                if (tryResult && Enum.IsDefined(typeof(FileSource), iValue))
                                {
                                    m_OrigFileSource = m_FileSource = (FileSource)iValue;
                                    Console.WriteLine("OK ({0})", m_FileSource);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("Stamp") == 0)
                            {
                                Console.Write("Processing Stamp key ... ");
                                if (e.Value != null)
                                {
                                    // String keys accept any text after the first '=', including
                                    // an empty value, which becomes the field's new clean value.
                                    m_Stamp = m_OrigStamp = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("ActiveSchedule") == 0)
                            {
                                Console.Write("Processing ActiveSchedule key ... ");
                                if (tryResult && Enum.IsDefined(typeof(ActiveSchedule), iValue))
                                {
                                    m_OrigActiveSchedule = m_ActiveSchedule = (ActiveSchedule)iValue;
                                    Console.WriteLine("OK ({0})", m_ActiveSchedule);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("Schedule") == 0)
                            {
                                Console.Write("Processing Schedule key ... ");
                                // The value has the form "day,w0,w1,w2". The words are read from
                                // last to first: w2 fills periods 0–15, w1 fills 16–31 and w0
                                // fills 32–47, each starting at its least significant bit. For
                                // example, "2,32768,0,1" sets periods 0 and 47 of day 2 and clears
                                // the other 46. Values beyond the fourth are ignored, and fewer
                                // than four parsed values reject the line.
                                ArrayList values = ParseValuesInt(e.Value);
                                int[] parray = (int[])values.ToArray(typeof(int));
                                if (parray.Length < 4)
                                {
                                    Console.WriteLine("{0} is an illegal string", e.Value);
                                }
                                else
                                {
                                    int iDay = parray[0];
                                    int Tj = 0;
                                    // n runs 3, 2, 1, so parray[0], the day, is never treated as
                                    // bit data, and Tj climbs from 0 to 47 across the three words.
                                    for (int n = 3; n > 0; n--)
                                    {
                                        int parraybyte = parray[n];
                                        for (int j = 0; j < 16; j++)
                                        {
                                            if ((parraybyte & 0x01) != 0)
                                            {
                                                m_bScheduleTable[iDay, Tj] = true;
                                            }
                                            else
                                            {
                                                m_bScheduleTable[iDay, Tj] = false;
                                            }
                                            // Each cell's twin is set together with the cell, so a
                                            // loaded day starts clean, while days absent from the
                                            // file keep the all-false twin from DirtyFileState.
                                            m_bOrigScheduleTable[iDay, Tj] = m_bScheduleTable[iDay, Tj];
                                            Tj++;
                                            // Only 16 shifts are made, so bits above bit 15 of a
                                            // word are ignored.
                                            parraybyte = parraybyte >> 1;
                                        }
                                    }
                                    Console.Write("OK ");
                                    for (int Ti = 0; Ti < parray.Length; Ti++)
                                    {
                                        Console.Write("{0} ", parray[Ti]);
                                    }
                                    Console.WriteLine("");
                                }
                            }
                            else if (e.Key.CompareTo("TriggerMode") == 0)
                            {
                                Console.Write("Processing TriggerMode key ... ");
                                if (tryResult && Enum.IsDefined(typeof(TriggerMode), iValue))
                                {
                                    m_OrigTriggerMode = m_TriggerMode = (TriggerMode)iValue;
                                    Console.WriteLine("OK ({0})", m_TriggerMode);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("TriggerDelay") == 0)
                            {
                                Console.Write("Processing TriggerDelay key ... ");
                                // TriggerDelay is a minute count from 0 to 1439, which is 23:59 at
                                // most. For example, 90 becomes 1 hour and 30 minutes.
                                if (tryResult && iValue >= 0 && iValue <= 1439)
                                {
                                    m_iOrigDelayHr = m_iDelayHr = iValue / 60;
                                    m_iOrigDelayMin = m_iDelayMin = iValue % 60;
                                    Console.WriteLine("OK ({0} = {1}:{2})", iValue, m_iDelayHr, m_iDelayMin);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("SensorID") == 0)
                            {
                                Console.Write("Processing SensorID key ... ");
                                if (tryResult && Enum.IsDefined(typeof(WirelessSensorIDs), iValue))
                                {
                                    m_OrigSensorID = m_SensorID = (WirelessSensorIDs)iValue;
                                    Console.WriteLine("OK ({0})", m_SensorID);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("DeviceType") == 0)
                            {
                                Console.Write("Processing DeviceType key ... ");
                                if (tryResult && Enum.IsDefined(typeof(DeviceTypes), iValue))
                                {
                                    m_OrigDeviceType = m_DeviceType = (DeviceTypes)iValue;
                                    Console.WriteLine("OK ({0})", m_DeviceType);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("TLMode") == 0)
                            {
                                Console.Write("Processing TLMode key ... ");
                                if (tryResult && Enum.IsDefined(typeof(TLMode), iValue))
                                {
                                    m_OrigTLMode = m_TLMode = (TLMode)iValue;
                                    Console.WriteLine("OK ({0})", m_TLMode);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("TLIntervalHour") == 0)
                            {
                                Console.Write("Processing TLIntervalHour key ... ");
                                // Hours 1 to 12 only; 0 is rejected.
                                if (tryResult && iValue >= 1 && iValue <= 12)
                                {
                                    m_iOrigTLIntervalHr = m_iTLIntervalHr = iValue;
                                    Console.WriteLine("OK ({0})", m_iTLIntervalHr);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("TLIntervalMin") == 0)
                            {
                                Console.Write("Processing TLIntervalMin key ... ");
                                // Only the three listed minute values are accepted; anything else
                                // leaves the interval unchanged.
                                if (tryResult && (iValue == 10 || iValue == 20 || iValue == 30))
                                {
                                    m_iOrigTLIntervalMin = m_iTLIntervalMin = iValue;
                                    Console.WriteLine("OK ({0})", m_iTLIntervalMin);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("TLStartSpec") == 0)
                            {
                                Console.Write("Processing TLStartSpec key ... ");
                                if (tryResult && Enum.IsDefined(typeof(TriBool), iValue))
                                {
                                    m_OrigTLStartSpec = m_TLStartSpec = (TriBool)iValue;
                                    Console.WriteLine("OK ({0})", m_TLStartSpec);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("TLStartDay") == 0)
                            {
                                Console.Write("Processing TLStartDay key ... ");
                                // 0 to 6, the same day range the schedule table uses.
                                if (tryResult && iValue >= 0 && iValue <= 6)
                                {
                                    m_iOrigTLStartDay = m_iTLStartDay = iValue;
                                    Console.WriteLine("OK ({0})", m_iTLStartDay);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("TLStartHour") == 0)
                            {
                                Console.Write("Processing TLStartHour key ... ");
                                // Hours 0 to 23.
                                if (tryResult && iValue >= 0 && iValue <= 23)
                                {
                                    m_iOrigTLStartHour = m_iTLStartHour = iValue;
                                    Console.WriteLine("OK ({0})", m_iTLStartHour);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("TLStartMin") == 0)
                            {
                                Console.Write("Processing TLStartMin key ... ");
                                // Minutes 0 to 59.
                                if (tryResult && iValue >= 0 && iValue <= 59)
                                {
                                    m_iOrigTLStartMin = m_iTLStartMin = iValue;
                                    Console.WriteLine("OK ({0})", m_iTLStartMin);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("TriggerEmailType") == 0)
                            {
                                Console.Write("Processing TriggerEmailType key ... ");
                                if (tryResult && Enum.IsDefined(typeof(TriggerEmailType), iValue))
                                {
                                    m_OrigTriggerEmailType = m_TriggerEmailType = (TriggerEmailType)iValue;
                                    Console.WriteLine("OK ({0})", m_TriggerEmailType);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("EmailFmt") == 0)
                            {
                                Console.Write("Processing EmailFmt key ... ");
                                if (tryResult && Enum.IsDefined(typeof(EmailFmt), iValue))
                                {
                                    m_OrigEmailFormat = m_EmailFormat = (EmailFmt)iValue;
                                    Console.WriteLine("OK ({0})", m_EmailFormat);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("StatEmail") == 0)
                            {
                                Console.Write("Processing StatEmail key ... ");
                                if (tryResult && Enum.IsDefined(typeof(StatEmail), iValue))
                                {
                                    m_OrigStatEmail = m_StatEmail = (StatEmail)iValue;
                                    Console.WriteLine("OK ({0})", m_StatEmail);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("StatHour") == 0)
                            {
                                Console.Write("Processing StatHour key ... ");
                                // Same 0 to 23 hour range as TLStartHour.
                                if (tryResult && iValue >= 0 && iValue <= 23)
                                {
                                    m_iOrigStatHour = m_iStatHour = iValue;
                                    Console.WriteLine("OK ({0})", m_iStatHour);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("StatDay") == 0)
                            {
                                Console.Write("Processing StatDay key ... ");
                                // Day index 0 to 6.
                                if (tryResult && iValue >= 0 && iValue <= 6)
                                {
                                    m_iOrigStatDay = m_iStatDay = iValue;
                                    Console.WriteLine("OK ({0})", m_iStatDay);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("LED") == 0)
                            {
                                Console.Write("Processing LED key ... ");
                                if (tryResult && Enum.IsDefined(typeof(TriBool), iValue))
                                {
                                    m_OrigLedIndicator = m_LedIndicator = (TriBool)iValue;
                                    Console.WriteLine("OK ({0})", m_LedIndicator);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("QChan") == 0)
                            {
                                Console.Write("Processing QChan key ... ");
                                // Channel 1 to 1920. The chained assignment here is written in the
                                // opposite order from most branches, but it still gives the field
                                // and its twin the same value.
                                if (tryResult && iValue >= 1 && iValue <= 1920)
                                {
                                    m_iQualtronChannelNum = m_iOrigQualtronChannelNum = iValue;
                                    Console.WriteLine("OK ({0})", m_iQualtronChannelNum);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("BridgeTimeout") == 0)
                            {
                                Console.Write("Processing BridgeTimeout key ... ");
                                // 0 to 600 inclusive.
                                if (tryResult && iValue >= 0 && iValue <= 600)
                                {
                                    m_iBridgeTimeout = m_iOrigBridgeTimeout = iValue;
                                    Console.WriteLine("OK ({0})", m_iBridgeTimeout);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("StartupEmail") == 0)
                            {
                                Console.Write("Processing StartupEmail key ... ");
                                if (tryResult && Enum.IsDefined(typeof(TriBool), iValue))
                                {
                                    m_OrigStartupEmail = m_StartupEmail = (TriBool)iValue;
                                    Console.WriteLine("OK ({0})", m_StartupEmail);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("TrigCamDisable") == 0)
                            {
                                Console.Write("Processing TrigCamDisable key ... ");
                                if (tryResult && Enum.IsDefined(typeof(TrigCamDisable), iValue))
                                {
                                    m_OrigTrigCamDisable = m_TrigCamDisable = (TrigCamDisable)iValue;
                                    Console.WriteLine("OK ({0})", m_TrigCamDisable);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("PeriphPower") == 0)
                            {
                                Console.Write("Processing PeriphPowerStartup key ... ");
                                if (tryResult && Enum.IsDefined(typeof(TriBool), iValue))
                                {
                                    m_OrigPeriphPowerOnStartup = m_PeriphPowerOnStartup = (TriBool)iValue;
                                    Console.WriteLine("OK ({0})", m_PeriphPowerOnStartup);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("CameraID") == 0)
                            {
                                Console.Write("Processing CameraID key ... ");
                                // CameraID must be 0 to 99. Unlike most branches, a rejected value
                                // is logged as "null", and the field keeps its previous value.
                                if (tryResult && iValue >= 0 && iValue <= 99)
                                {
                                    m_iOrigCameraID = m_iCameraID = iValue;
                                    Console.WriteLine("OK ({0})", m_iCameraID);
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("AGCTime") == 0)
                            {
                                Console.Write("Processing AGCTime key ... ");
                                // 0 to 6000; a rejected value is logged as "null" and ignored.
                                if (tryResult && iValue >= 0 && iValue <= 6000)
                                {
                                    m_iOrigAgcTimeMs = m_iAgcTimeMs = iValue;
                                    Console.WriteLine("OK ({0})", m_iAgcTimeMs);
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("MinBattery") == 0)
                            {
                                Console.Write("Processing MinBattery key ... ");
                                // 100 to 119 only; a rejected value is logged as "null" and the
                                // field is unchanged.
                                if (tryResult && iValue >= 100 && iValue <= 119)
                                {
                                    m_iOrigMinTenthVolts = m_iMinTenthVolts = iValue;
                                    Console.WriteLine("OK ({0})", m_iMinTenthVolts);
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("ImageRes") == 0)
                            {
                                Console.Write("Processing ImageRes key ... ");
                                if (tryResult && Enum.IsDefined(typeof(ImageResolution), iValue))
                                {
                                    m_OrigImageRes = m_ImageRes = (ImageResolution)iValue;
                                    Console.WriteLine("OK ({0})", m_ImageRes);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("DvrVidMode") == 0)
                            {
                                Console.Write("Processing DvrVidMode key ... ");
                                if (tryResult && Enum.IsDefined(typeof(DvrVideoDurationMode), iValue))
                                {
                                    m_OrigDvrVidDurationMode = m_DvrVidDurationMode = (DvrVideoDurationMode)iValue;
                                    Console.WriteLine("OK ({0})", m_DvrVidDurationMode);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("DvrVidDuration") == 0)
                            {
                                Console.Write("Processing DvrVidDuration key ... ");
                                // The duration is a count of seconds from 30 to 600, split into
                                // minutes and seconds. For example, 95 becomes 1 minute 35
                                // seconds, and 600 becomes 10 minutes 0 seconds.
                                if (tryResult && iValue >= 30 && iValue <= 600)
                                {
                                    m_iOrigDvrVidDurationMin = m_iDvrVidDurationMin = iValue / 60;
                                    m_iOrigDvrVidDurationSec = m_iDvrVidDurationSec = iValue % 60;
                                    Console.WriteLine("OK ({0} = {1}:{2})", iValue, m_iDvrVidDurationMin, m_iDvrVidDurationSec);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if ( e.Key.CompareTo("DvrVidFps") == 0)
                            {
                                Console.Write("Processing DvrVidFps key ... ");
                                // 5 to 30 inclusive.
                                if (tryResult && iValue >= 5 && iValue <= 30)
                                {
                                    m_iOrigDvrVidFps = m_iDvrVidFps = iValue;
                                    Console.WriteLine("OK ({0})", m_iDvrVidFps);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("DvrVidFormat") == 0)
                            {
                                Console.Write("Processing DvrVidFormat key ... ");
                                if (tryResult && Enum.IsDefined(typeof(DvrVideoFormat), iValue))
                                {
                                    m_OrigDvrVidFormat = m_DvrVidFormat = (DvrVideoFormat)iValue;
                                    Console.WriteLine("OK ({0})", m_DvrVidFormat);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("CameraDescrip") == 0)
                            {
                                Console.Write("Processing CameraDescrip key ... ");
                                if (e.Value != null)
                                {
                                    m_CameraDescrip = m_OrigCameraDescrip = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("CameraAddress") == 0)
                            {
                                Console.Write("Processing CameraAddress key ... ");
                                if (e.Value != null)
                                {
                                    m_CamAddress = m_OrigCamAddress = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("GatewayAddress") == 0)
                            {
                                Console.Write("Processing GatewayAddress key ... ");
                                if (e.Value != null)
                                {
                                    m_GatewayAddress = m_OrigGatewayAddress = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("CloudAddress") == 0)
                            {
                                Console.Write("Processing CloudAddress key ... ");
                                if (e.Value != null)
                                {
                                    m_CloudAddress = m_OrigCloudAddress = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("TxpFtp") == 0)
                            {
                                Console.Write("Processing TxpFtp key ... ");
                                if (tryResult && Enum.IsDefined(typeof(TriBool), iValue))
                                {
                                    m_OrigTxProtocolFtp = m_TxProtocolFtp = (TriBool)iValue;
                                    Console.WriteLine("OK ({0})", m_TxProtocolFtp);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("APNAddr") == 0)
                            {
                                Console.Write("Processing APNAddr key ... ");
                                if (e.Value != null)
                                {
                                    m_ApnAddr = m_OrigApnAddr = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("APNUser") == 0)
                            {
                                Console.Write("Processing APNUser key ... ");
                                if (e.Value != null)
                                {
                                    m_ApnUser = m_OrigApnUser = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("APNPw") == 0)
                            {
                                Console.Write("Processing APNPw key ... ");
                                if (e.Value != null)
                                {
                                    m_ApnPw = m_OrigApnPw = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("WifiSSID") == 0)
                            {
                                Console.Write("Processing WifiSSID key ... ");
                                if (e.Value != null)
                                {
                                    m_WifiSSID = m_OrigWifiSSID = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("WifiSecurity") == 0)
                            {
                                Console.Write("Processing WifiSecurity key ... ");
                                if (tryResult && Enum.IsDefined(typeof(WifiSecurityMode), iValue))
                                {
                                    m_OrigWifiSecurity = m_WifiSecurity = (WifiSecurityMode)iValue;
                                    Console.WriteLine("OK ({0})", m_WifiSecurity);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value",e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("WifiKey") == 0)
                            {
                                Console.Write("Processing WifiKey key ... ");
                                if (e.Value != null)
                                {
                                    m_WifiKey = m_OrigWifiKey = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("WifiTimeServ1") == 0)
                            {
                                Console.Write("Processing WifiTimeServ1 key ... ");
                                if (e.Value != null)
                                {
                                    m_WifiTimeServer1 = m_OrigWifiTimeServer1 = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("WifiTimeServ2") == 0)
                            {
                                Console.Write("Processing WifiTimeServ2 key ... ");
                                if (e.Value != null)
                                {
                                    m_WifiTimeServer2 = m_OrigWifiTimeServer2 = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("WifiTZ") == 0)
                            {
                                Console.Write("Processing WifiTZ key ... ");
                                // -12 to 12. Outside that range the sentinel -99 stays in the twin
                                // after a full load, so the state reads as dirty.
                                if (tryResult && iValue >= -12 && iValue <= 12)
                                {
                                    m_iOrigWifiTZ = m_iWifiTZ = iValue;
                                    Console.WriteLine("OK ({0})", m_iWifiTZ);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("WifiDST") == 0)
                            {
                                Console.Write("Processing WifiDST key ... ");
                                if (tryResult && Enum.IsDefined(typeof(TriBool), iValue))
                                {
                                    m_OrigWifiDST = m_WifiDST = (TriBool)iValue;
                                    Console.WriteLine("OK ({0})", m_WifiDST);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("SMTPAddr") == 0)
                            {
                                Console.Write("Processing SMTPAddr key ... ");
                                if (e.Value != null)
                                {
                                    m_SmtpAddr = m_OrigSmtpAddr = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("SMTPAuth") == 0)
                            {
                                Console.Write("Processing SMTPAuth key ... ");
                                if (tryResult && Enum.IsDefined(typeof(TriBool), iValue))
                                {
                                    m_OrigSmtpAuth = m_SmtpAuth = (TriBool)iValue;
                                    Console.WriteLine("OK ({0})", m_SmtpAuth);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("SMTPSSL") == 0)
                            {
                                Console.Write("Processing SMTPSSL key ... ");
                                if (tryResult && Enum.IsDefined(typeof(TriBool), iValue))
                                {
                                    m_OrigSmtpSsl = m_SmtpSsl = (TriBool)iValue;
                                    Console.WriteLine("OK ({0})", m_SmtpSsl);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("SMTPPort") == 0)
                            {
                                Console.Write("Processing SMTPPort key ... ");
                                // 0 to 65535 (ushort.MaxValue); the value 0 is also accepted.
                                if (tryResult && iValue >= 0 && iValue <= ushort.MaxValue)
                                {
                                    m_iOrigSmtpPort = m_iSmtpPort = iValue;
                                    Console.WriteLine("OK ({0})", m_iSmtpPort);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("SMTPUser") == 0)
                            {
                                Console.Write("Processing SMTPUser key ... ");
                                if (e.Value != null)
                                {
                                    m_SmtpUser = m_OrigSmtpUser = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("SMTPPw") == 0)
                            {
                                Console.Write("Processing SMTPPw key ... ");
                                if (e.Value != null)
                                {
                                    m_SmtpPw = m_OrigSmtpPw = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("Subject") == 0)
                            {
                                Console.Write("Processing Subject key ... ");
                                if (e.Value != null)
                                {
                                    m_Subject = m_OrigSubject = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("MailFrom") == 0)
                            {
                                Console.Write("Processing MailFrom key ... ");
                                if (e.Value != null)
                                {
                                    m_MailFrom = m_OrigMailFrom = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("FTPAddr") == 0)
                            {
                                Console.Write("Processing FTPAddr key ... ");
                                if (e.Value != null)
                                {
                                    m_FtpAddr = m_OrigFtpAddr = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("FTPUser") == 0)
                            {
                                Console.Write("Processing FTPUser key ... ");
                                if (e.Value != null)
                                {
                                    m_FtpUser = m_OrigFtpUser = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("FTPPw") == 0)
                            {
                                Console.Write("Processing FTPPw key ... ");
                                if (e.Value != null)
                                {
                                    m_FtpPw = m_OrigFtpPw = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("FTPUseSingle") == 0)
                            {
                                Console.Write("Processing FTPUseSingle key ... ");
                                if (tryResult && Enum.IsDefined(typeof(TriBool), iValue))
                                {
                                    m_OrigFtpUseSingleFilename = m_FtpUseSingleFilename = (TriBool)iValue;
                                    Console.WriteLine("OK ({0})", m_FtpUseSingleFilename);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("FTPSingleName") == 0)
                            {
                                Console.Write("Processing FTPSingleName key ... ");
                                if (e.Value != null)
                                {
                                    m_FtpSingleFilename = m_OrigFtpSingleFilename = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("FTPPath") == 0)
                            {
                                Console.Write("Processing FTPPath key ... ");
                                if (e.Value != null)
                                {
                                    m_FtpPath = m_OrigFtpPath = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("UDPAddr") == 0)
                            {
                                Console.Write("Processing UDPAddr key ... ");
                                if (e.Value != null)
                                {
                                    m_UdpAddr = m_OrigUdpAddr = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("UDPPort") == 0)
                            {
                                Console.Write("Processing UDPPort key ... ");
                                // UDPPort is kept as text, with no numeric or range check.
                                if (e.Value != null)
                                {
                                    m_UdpPort = m_OrigUdpPort = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("UDPKey") == 0)
                            {
                                Console.Write("Processing UDPKey key ... ");
                                if (e.Value != null)
                                {
                                    m_UdpKey = m_OrigUdpKey = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("CotaCycle") == 0)
                            {
                                Console.Write("Processing CotaCycle key ... ");
                                if (tryResult && Enum.IsDefined(typeof(CotaUpdateCycle), iValue))
                                {
                                    m_OrigCotaCycle = m_CotaCycle = (CotaUpdateCycle)iValue;
                                    Console.WriteLine("OK ({0})", m_CotaCycle);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value",e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("CotaAddr") == 0)
                            {
                                Console.Write("Processing CotaAddr key ... ");
                                if (e.Value != null)
                                {
                                    m_CotaAddr = m_OrigCotaAddr = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("CotaUser") == 0)
                            {
                                Console.Write("Processing CotaUser key ... ");
                                if (e.Value != null)
                                {
                                    m_CotaUser = m_OrigCotaUser = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("CotaPw") == 0)
                            {
                                Console.Write("Processing CotaPw key ... ");
                                if (e.Value != null)
                                {
                                    m_CotaPw = m_OrigCotaPw = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("CotaSN") == 0)
                            {
                                Console.Write("Processing CotaSN key ... ");
                                if (e.Value != null)
                                {
                                    m_CotaSN = m_OrigCotaSN = e.Value;
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else if (e.Key.CompareTo("UseM2MCloud") == 0)
                            {
                                Console.Write("Processing UseM2MCloud key ... ");
                                if (tryResult && Enum.IsDefined(typeof(TriBool), iValue))
                                {
                                    m_OrigUseM2MCloud = m_UseM2MCloud = (TriBool)iValue;
                                    Console.WriteLine("OK ({0})", m_UseM2MCloud);
                                }
                                else
                                {
                                    Console.WriteLine("{0} is an illegal value", e.Value);
                                }
                            }
                            else if (e.Key.CompareTo("RcptAddress") == 0)
                            {
                                Console.Write("Processing RcptAddress key ... ");
                                if (e.Value != null)
                                {
                                    // Appends to both lists in file order, so duplicates are kept
                                    // and the two lists start out identical.
                                    m_RcptList.Add(e.Value);
                                    m_OrigRcptList.Add(e.Value);
                                    Console.WriteLine("OK");
                                }
                                else
                                {
                                    Console.WriteLine("null");
                                }
                            }
                            else
                            {
                                // Also reached for the "CFGV" marker line itself, which has no
                                // branch of its own and leaves no field changed.
                                Console.WriteLine("Unknown key");
                            }
                        }
                    }
                }
            }
            finally
            {
                // The caller's stream is always closed after this method, whether or not an
                // exception was thrown, and the cursor is restored.
                CfgStream.Close();
                Application.UseWaitCursor = false;
                Application.DoEvents();
            }
            return true;
        }


        /// <summary>
        /// Needs a prior drive scan. If the remembered drive is still present, it writes there
        /// directly; otherwise it asks the user to choose a drive. It then makes sure the system
        /// and images folders exist and writes the file through WriteConfigFileData, which closes
        /// the writer and marks the state clean.
        /// </summary>
        public bool SaveConfigFileToFlash()
        {
           if (m_strRemovableDriveList.Count == 0)
           {
               MessageBox.Show("CAN'T SAVE -- NO REMOVABLE DRIVES FOUND", "Config", MessageBoxButtons.OK, MessageBoxIcon.Error);
               return false;
           }

           // The linked drive is no longer among the scanned drives, so the link is dropped after
           // the message, and the code falls through to the drive prompt below.
           if(m_bConfigLinkedToFlashDrive && (!m_strRemovableDriveList.Contains(m_strCurrentRemovableDrive)))
           {
               MessageBox.Show("SOURCE DRIVE NOT FOUND", "Config", MessageBoxButtons.OK, MessageBoxIcon.Error);
               m_bConfigLinkedToFlashDrive = false;
           }

           if (!m_bConfigLinkedToFlashDrive)
           {
               // Cancelling the prompt returns false before any folder or file is touched.
               string strDriveNeeded = PromptUserToSelectDrive();
               if (strDriveNeeded == null)
               {
                   /* cancel pressed */
                   return false;
               }
               else
               {
                   /* first rehash the paths and filenames to fit the new current drive */
                   m_strCurrentRemovableDrive = strDriveNeeded;
                   // The chosen drive becomes the current one, and the file path is rebuilt from
                   // it.
                   m_strCurrentRemovableFilePath = string.Format("{0}{1}", m_strCurrentRemovableDrive, m_strConfigFileName);
               }            
           }

           /* Force the path to exist */
           string strFullSystemFolder = string.Format("{0}{1}",m_strCurrentRemovableDrive,m_strSystemFolder);
           // CreateDirectory does nothing if the folder already exists, so the creation time
           // logged next may come from an earlier save.
           System.IO.Directory.CreateDirectory(strFullSystemFolder);
           Console.WriteLine("{0} was created at {1}",strFullSystemFolder,System.IO.Directory.GetCreationTime(strFullSystemFolder));
           string strFullImagesFolder = string.Format("{0}{1}", m_strCurrentRemovableDrive, m_strImagesFolder);
           System.IO.Directory.CreateDirectory(strFullImagesFolder);
           Console.WriteLine("{0} was created at {1}", strFullImagesFolder, System.IO.Directory.GetCreationTime(strFullImagesFolder));
            /* Open a file stream with the path */
            System.IO.StreamWriter objStreamWriter = new System.IO.StreamWriter(m_strCurrentRemovableFilePath);
            // The StreamWriter overwrites any existing file at that path. WriteConfigFileData
            // closes it.
            if (!WriteConfigFileData(objStreamWriter))
            {                
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates or overwrites the file at the given path. The remembered removable drive and
        /// link flag are not changed.
        /// </summary>
        public bool SaveConfigFile(string strFullPathFile)
        {
            /* Open a file stream with the path */
            StreamWriter objStreamWriter = new System.IO.StreamWriter(strFullPathFile);
            /* Write to the file stream */
            return WriteConfigFileData(objStreamWriter);
        }
       

        /// <summary>
        /// Returns false if the user cancels. A chosen file is created or overwritten and the state
        /// becomes clean. The removable-drive link is not touched.
        /// </summary>
        public bool SaveConfigFileCopy()
        {
            bool bResult = false;
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.Filter = "Config files (*.cfg)|*.cfg";
            saveFile.AddExtension = true;
            saveFile.ValidateNames = true;
            if (saveFile.ShowDialog() == DialogResult.OK)
            {
                StreamWriter stream = new StreamWriter(saveFile.FileName);
                bResult = WriteConfigFileData(stream);
            }

            return bResult;
        }

        /// <summary>
        /// Resets the twins with DirtyFileState before reading, so keys missing from the chosen
        /// file show as changed. Cancelling leaves bResult false.
        /// </summary>
        public bool ReadConfigFileCopy()
        {
            bool bResult = false;
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Filter = "Config files (*.cfg)|*.cfg";
            openFile.AddExtension = true;
            openFile.ValidateNames = true;
            if (openFile.ShowDialog() == DialogResult.OK)
            {
                DirtyFileState();
                StreamReader stream = new StreamReader(openFile.FileName);
                if (stream != null)
                {
                    bResult = ReadConfigFile(stream);
                }
                // The removable-drive link is dropped after any attempted read. The next
                // SaveConfigFileToFlash then asks for a drive instead of silently writing over the
                // file loaded earlier.
                m_bConfigLinkedToFlashDrive = false;
            }
            if (!bResult)
            {
                MessageBox.Show("COULDN'T READ CONFIG FILE!", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                Console.WriteLine("Config file read successfully");
            }
            return bResult;
        }

        /**
         * This method actually writes the current ConfigFile values to a an already opened
         * StreamWriter.
         */
        public bool WriteConfigFileData(StreamWriter CfgStream)
        {
            // Writes every setting in a fixed order. Each line gets the next index, and the reader
            // counts lines the same way, so adding or moving a write keeps the two in step as long
            // as every line is written through CipherWrite. Marked lines depend on their index, so
            // deleting or moving lines by hand breaks the deciphering of later marked lines.
            string workString;
            int[] Out = new int[3];
            int iOffset = 0;

            // Stamp and FileSource are updated before anything is written. CleanFileState at the
            // end captures both, so they do not leave the state dirty.
            System.DateTime DateTimeNow = System.DateTime.Now;
            m_Stamp = string.Format("{0:00}{1:00}{2:00}{3:00}{4:00}{5:00}",
                DateTimeNow.Year % 100, DateTimeNow.Month, DateTimeNow.Day,
                DateTimeNow.Hour, DateTimeNow.Minute, DateTimeNow.Second);

            // Random.Next excludes 5000, so this yields 1001 to 4999. Adding 4000 gives 5001 to
            // 8999, and ReadConfigFile's "greater than 5000" test recovers the debug flag from
            // either range.
            int iK = m_RandomFcn.Next(1001, 5000);
            if (m_iAllowDebugOutput > 0)
            {
                iK += 4000;
            }
            m_FileSource = FileSource.ConfigProgram;

            // Forces the mixed format. Only keywords marked with "****" below are enciphered, and
            // the leading "CFGV=2" line tells the reader to use this format.
            m_bUnenciphered = true;
            CipherWrite(CfgStream, "CFGV", "2", iOffset++);
            CipherWrite(CfgStream, "H63.ADO", iK, iOffset++);
            CipherWrite(CfgStream, "FileSource", (int)m_FileSource, iOffset++);
            CipherWrite(CfgStream, "Stamp", m_Stamp, iOffset++);
            CipherWrite(CfgStream, "ActiveSchedule", (int)m_ActiveSchedule, iOffset++);
            // Each day becomes three 16-bit words. Out[0] holds periods 47 down to 32, with 47
            // ending in bit 15. Out[1] holds 31 to 16, and Out[2] holds 15 to 0. With only periods
            // 0 and 47 set, the line is "day,32768,0,1".
            for (int day = 0; day < 7; day++)
            {
                int tj = SCHED_PERIODS - 1;
                for (int tk = 0; tk < 3; tk++)
                {
                    Out[tk] = 0;
                    for (int j = 0; j < 16; j++)
                    {
                        // Shifting before setting the new bit means the first period visited ends
                        // up in bit 15 after 16 steps. tj goes down from 47 to 0 across the three
                        // words.
                        Out[tk] = Out[tk] << 1;
                        if (m_bScheduleTable[day, tj])
                        {
                            Out[tk] |= 0x01;
                        }
                        tj--;
                    }
                }
                workString = string.Format("{0},{1},{2},{3}", day, Out[0], Out[1], Out[2]);
                CipherWrite(CfgStream, "Schedule", workString, iOffset++);
            }
            CipherWrite(CfgStream, "TriggerMode", (int)m_TriggerMode, iOffset++);
            // Combined back into one minute count. For example, 1 hour 30 minutes is written as
            // 90.
            CipherWrite(CfgStream, "TriggerDelay", m_iDelayHr * 60 + m_iDelayMin, iOffset++);
            CipherWrite(CfgStream, "SensorID", (int)m_SensorID, iOffset++);
            CipherWrite(CfgStream, "DeviceType", (int)m_DeviceType, iOffset++);
            CipherWrite(CfgStream, "TLMode", (int)m_TLMode, iOffset++);
            CipherWrite(CfgStream, "TLIntervalHour", m_iTLIntervalHr, iOffset++);
            CipherWrite(CfgStream, "TLIntervalMin", m_iTLIntervalMin, iOffset++);
            CipherWrite(CfgStream, "TLStartSpec", (int)m_TLStartSpec, iOffset++);
            CipherWrite(CfgStream, "TLStartDay", m_iTLStartDay, iOffset++);
            CipherWrite(CfgStream, "TLStartHour", m_iTLStartHour, iOffset++);
            CipherWrite(CfgStream, "TLStartMin", m_iTLStartMin, iOffset++);
            CipherWrite(CfgStream, "TriggerEmailType", (int)m_TriggerEmailType, iOffset++);
            CipherWrite(CfgStream, "EmailFmt", (int)m_EmailFormat, iOffset++);
            CipherWrite(CfgStream, "StatEmail", (int)m_StatEmail, iOffset++);
            CipherWrite(CfgStream, "StatHour", m_iStatHour, iOffset++);
            CipherWrite(CfgStream, "StatDay", m_iStatDay, iOffset++);
            CipherWrite(CfgStream, "LED", (int)m_LedIndicator, iOffset++);
            CipherWrite(CfgStream, "QChan", m_iQualtronChannelNum, iOffset++);
            CipherWrite(CfgStream, "BridgeTimeout", m_iBridgeTimeout, iOffset++);
            CipherWrite(CfgStream, "StartupEmail", (int)m_StartupEmail, iOffset++);
            CipherWrite(CfgStream, "TrigCamDisable", (int)m_TrigCamDisable, iOffset++);
            CipherWrite(CfgStream, "PeriphPower", (int)m_PeriphPowerOnStartup, iOffset++);
            CipherWrite(CfgStream, "AGCTime", m_iAgcTimeMs, iOffset++);
            CipherWrite(CfgStream, "MinBattery", m_iMinTenthVolts, iOffset++);
            CipherWrite(CfgStream, "ImageRes", (int)m_ImageRes, iOffset++);
            CipherWrite(CfgStream, "DvrVidMode", (int)m_DvrVidDurationMode, iOffset++);
            // Stored as total seconds. For example, 1 minute 35 seconds is written as 95.
            CipherWrite(CfgStream, "DvrVidDuration", m_iDvrVidDurationMin * 60 + m_iDvrVidDurationSec, iOffset++);
            CipherWrite(CfgStream, "DvrVidFps", m_iDvrVidFps, iOffset++);
            CipherWrite(CfgStream, "DvrVidFormat", (int)m_DvrVidFormat, iOffset++);
            CipherWrite(CfgStream, "CameraID", m_iCameraID, iOffset++);
            CipherWrite(CfgStream, "CameraDescrip", m_CameraDescrip, iOffset++);
            CipherWrite(CfgStream, "CameraAddress", m_CamAddress, iOffset++);
            CipherWrite(CfgStream, "GatewayAddress", m_GatewayAddress, iOffset++);
            CipherWrite(CfgStream, "CloudAddress", m_CloudAddress, iOffset++);
            CipherWrite(CfgStream, "TxpFtp", (int)m_TxProtocolFtp, iOffset++);
            CipherWrite(CfgStream, "APNAddr", m_ApnAddr, iOffset++);
            CipherWrite(CfgStream, "APNUser", m_ApnUser, iOffset++);
            // The "****" marker makes this line be enciphered. The key reads back as "APNPw",
            // matching the reader's branch.
            CipherWrite(CfgStream, "****APNPw", m_ApnPw, iOffset++);
            CipherWrite(CfgStream, "WifiSSID", m_WifiSSID, iOffset++);
            CipherWrite(CfgStream, "WifiSecurity", (int)m_WifiSecurity, iOffset++);
            CipherWrite(CfgStream, "****WifiKey", m_WifiKey, iOffset++);
            CipherWrite(CfgStream, "WifiTimeServ1", m_WifiTimeServer1, iOffset++);
            CipherWrite(CfgStream, "WifiTimeServ2", m_WifiTimeServer2, iOffset++);
            CipherWrite(CfgStream, "WifiTZ", m_iWifiTZ, iOffset++);
            CipherWrite(CfgStream, "WifiDST", (int)m_WifiDST, iOffset++);
            CipherWrite(CfgStream, "SMTPAddr", m_SmtpAddr, iOffset++);
            CipherWrite(CfgStream, "SMTPAuth", (int)m_SmtpAuth, iOffset++);
            CipherWrite(CfgStream, "SMTPSSL", (int)m_SmtpSsl, iOffset++);
            CipherWrite(CfgStream, "SMTPPort", m_iSmtpPort, iOffset++);
            CipherWrite(CfgStream, "SMTPUser", m_SmtpUser, iOffset++);
            CipherWrite(CfgStream, "****SMTPPw", m_SmtpPw, iOffset++);
            CipherWrite(CfgStream, "Subject", m_Subject, iOffset++);
            CipherWrite(CfgStream, "MailFrom", m_MailFrom, iOffset++);
            // With the cloud option set to True, the FTP and Cota address, user and password lines
            // are written empty while the fields keep their values.
            CipherWrite(CfgStream, "FTPAddr", m_UseM2MCloud == TriBool.True ? "" : m_FtpAddr, iOffset++);
            CipherWrite(CfgStream, "FTPUser", m_UseM2MCloud == TriBool.True ? "" : m_FtpUser, iOffset++);
            CipherWrite(CfgStream, "****FTPPw", m_UseM2MCloud == TriBool.True ? "" : m_FtpPw, iOffset++);
            CipherWrite(CfgStream, "FTPUseSingle", (int)m_FtpUseSingleFilename, iOffset++);
            CipherWrite(CfgStream, "FTPSingleName", m_FtpSingleFilename, iOffset++);
            CipherWrite(CfgStream, "FTPPath", m_FtpPath, iOffset++);
            CipherWrite(CfgStream, "UDPAddr", m_UdpAddr, iOffset++);
            CipherWrite(CfgStream, "UDPPort", m_UdpPort, iOffset++);
            CipherWrite(CfgStream, "UDPKey", m_UdpKey, iOffset++);
            CipherWrite(CfgStream, "CotaCycle", (int)m_CotaCycle, iOffset++);
            CipherWrite(CfgStream, "CotaAddr", m_UseM2MCloud == TriBool.True ? "" : m_CotaAddr, iOffset++);
            CipherWrite(CfgStream, "CotaUser", m_UseM2MCloud == TriBool.True ? "" : m_CotaUser, iOffset++);
            CipherWrite(CfgStream, "****CotaPw", m_UseM2MCloud == TriBool.True ? "" : m_CotaPw, iOffset++);
            CipherWrite(CfgStream, "CotaSN", m_CotaSN, iOffset++);
            CipherWrite(CfgStream, "UseM2MCloud", (int)m_UseM2MCloud, iOffset++);
            // One RcptAddress line per recipient, in list order, which ReadConfigFile rebuilds in
            // the same order.
            foreach (string strRcpt in m_RcptList)
            {
                CipherWrite(CfgStream, "RcptAddress", strRcpt, iOffset++);
            }

            // The writer passed in is closed here, so callers must not use it again.
            CfgStream.Close();

            // The in-memory values, not the blanks written for the cloud option, become the clean
            // baseline, so IsDirty is false right after a save.
            CleanFileState();
            Console.WriteLine("Config file saved!");
            return true;
        }

        /// <summary>
        /// Fills the drive dialog from m_strRemovableDriveList and returns the drive the user
        /// picked, or null on cancel. The result is one of the listed names, such as "E:\", ready
        /// to be prefixed to the relative paths.
        /// </summary>
        public string PromptUserToSelectDrive()
        {
            SelectDrive objSelectDrive = new SelectDrive();

            objSelectDrive.LoadDropDown(m_strRemovableDriveList);
            if (objSelectDrive.ShowDialog() == DialogResult.OK)
            {
                return objSelectDrive.m_strSelectedDrive;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Rescans drives first. With no drive requested, it asks the user, but only when drives
        /// are present. A requested drive is used as given. The config file must exist at the fixed
        /// relative path on that drive. The link flag ends up equal to the result, so a failed read
        /// also unlinks the drive.
        /// </summary>
        public bool ReadConfigFileFromFlashDrive(string strDriveReq)
        {
            DialogResult drResult;
            bool bResult = false;
            string strDrive = null;

            FindRemovableDrives();
            // When strDriveReq is null and no drive is present, this else branch copies the null,
            // so nothing is read, no message is shown, and false is returned.
            if (m_strRemovableDriveList.Count > 0 && strDriveReq == null)
            {
                /* try to ask the user*/
                if (m_strRemovableDriveList.Count > 1)
                {
                    drResult = MessageBox.Show("Multiple removable drives found.\r\nLoad Config from Removable Drive?", "Config", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (drResult == DialogResult.Yes)
                    {
                        strDrive = PromptUserToSelectDrive();
                    }
                }
                else
                {
                    drResult = MessageBox.Show("Removable drive found.\r\nLoad Config from Removable Drive?", "Config", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (drResult == DialogResult.Yes)
                    {
                        // A single drive is used directly once the user says yes.
                        strDrive = (string)m_strRemovableDriveList[0];
                    }
                }
            }
            else
            {
                /* no user auto confirm */
                strDrive = strDriveReq;
            }
            if (strDrive != null)
            {
                string strCandidate = string.Format("{0}{1}",strDrive,m_strConfigFileName);
                Console.WriteLine("Testing {0} ... ", strCandidate);
                // If no file is at the expected path, bResult stays false and the error message
                // below is shown.
                if (System.IO.File.Exists(strCandidate))
                {
                    m_strCurrentRemovableDrive = strDrive;
                    m_strCurrentRemovableFilePath = strCandidate;
                    Console.WriteLine("File found");
                    // Resets the twins just before loading, so keys missing from this file show as
                    // changed.
                    DirtyFileState();
                    StreamReader stream = new StreamReader(m_strCurrentRemovableFilePath);
                    if (stream != null)
                    {
                        bResult = ReadConfigFile(stream);
                    }
                }
                if (!bResult)
                {
                    MessageBox.Show("COULDN'T READ CONFIG FROM REMOVABLE DRIVE!", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    Console.WriteLine("Config file on {0} read successfully", strDrive);
                }
            }
            // Successful reads link the drive for later saves. Failures, including a declined
            // prompt, unlink it.
            m_bConfigLinkedToFlashDrive = bResult;
            return bResult;
        }

        /// <summary>
        /// Rebuilds the drive list from scratch. Only drives of type Removable that report IsReady
        /// are kept, so an empty card reader slot is left out. The names keep DriveInfo's trailing
        /// separator, which the path building elsewhere relies on.
        /// </summary>
        public void FindRemovableDrives()
        {
            /* Empty the removable drive array (avoid potential refresh problems */
            m_strRemovableDriveList.Clear();

            /* Find all of the drives */
            System.IO.DriveInfo[] allDrives;
            allDrives = System.IO.DriveInfo.GetDrives();

            /* Identify removable drives */
            foreach (System.IO.DriveInfo d in allDrives)
            {
                if (d.DriveType == System.IO.DriveType.Removable && d.IsReady == true)
                {
                    m_strRemovableDriveList.Add(d.Name);
                }
            }
            /* Inform the user about the drives found */
            if (m_strRemovableDriveList.Count == 0)
            {
                Console.WriteLine("No removable media present");
            }
            else
            {
                foreach (string strDrive in m_strRemovableDriveList)
                {
                    Console.WriteLine("Media present in removable drive {0}",strDrive);
                }
            }
        }

        /// <summary>
        /// Prints every drive's name and type to the console. Label, format and space figures are
        /// read only for ready drives, because DriveInfo throws when those properties are read on a
        /// drive that is not ready.
        /// </summary>
        public void DumpDriveInfo()
        {
            System.IO.DriveInfo[] allDrives = System.IO.DriveInfo.GetDrives();

            foreach (System.IO.DriveInfo d in allDrives)
            {
                Console.WriteLine("Drive {0}", d.Name);
                Console.WriteLine("  Drive type: {0}", d.DriveType);

                if (d.IsReady == true)
                {
                    Console.WriteLine("  Volume label: {0}", d.VolumeLabel);
                    Console.WriteLine("  File system: {0}", d.DriveFormat);
                    Console.WriteLine(
                        "  Available space to current user:{0, 15} bytes",
                        d.AvailableFreeSpace);

                    Console.WriteLine(
                        "  Total available space:          {0, 15} bytes",
                        d.TotalFreeSpace);

                    Console.WriteLine(
                        "  Total size of drive:            {0, 15} bytes ",
                        d.TotalSize);
                }
            }
        }

    }
}
