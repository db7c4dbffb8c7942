/*
 * Tests ConfigFile's reading and saving through real temp files: Read writes the given lines after
 * a version line and reads them back, and Saved saves a config and returns its lines. The tests
 * check range limits on reading and the bit layout of schedule lines. They also check that
 * password fields never appear in clear in the file, and that IsDirty reacts to each kind of
 * change and clears on save.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace DraroRio.Tests
{
    public class ConfigFileTests
    {
        private static ConfigFile Read(params string[] lines)
        {
            string strPath = Ui.TempFolder() + "in.cfg";
            // Every input gets "CFGV=2" as its first line, so callers pass only setting lines.
            File.WriteAllLines(strPath, new[] { "CFGV=2" }.Concat(lines));
            return Ui.ReadConfig(strPath);
        }

        private static string[] Saved(ConfigFile cf)
        {
            string strPath = Ui.TempFolder() + "out.cfg";
            cf.SaveConfigFile(strPath);
            return File.ReadAllLines(strPath);
        }

        [Fact]
        public void ValuesAtTheEdgesOfTheirRangesAreRead()
        {
            // Each value is at the top or bottom of its range: 1439 minutes splits into 23 hours
            // and 59 minutes, and 600 seconds into 10 minutes and 0 seconds.
            ConfigFile cf = Read("TriggerDelay=1439", "DvrVidDuration=600", "MinBattery=119", "TLIntervalMin=30",
                "WifiTZ=-12", "QChan=1920", "DeviceType=10", "CameraID=99");
            Assert.Equal(23, cf.m_iDelayHr);
            Assert.Equal(59, cf.m_iDelayMin);
            Assert.Equal(10, cf.m_iDvrVidDurationMin);
            Assert.Equal(0, cf.m_iDvrVidDurationSec);
            Assert.Equal(119, cf.m_iMinTenthVolts);
            Assert.Equal(30, cf.m_iTLIntervalMin);
            Assert.Equal(-12, cf.m_iWifiTZ);
            Assert.Equal(1920, cf.m_iQualtronChannelNum);
            Assert.Equal(DeviceTypes.RemoteMonitor_Water, cf.m_DeviceType);
            Assert.Equal(99, cf.m_iCameraID);
        }

        [Fact]
        public void ValuesOutsideTheirRangesKeepTheDefaults()
        {
            // Each value is just past its range or can't be parsed: CameraID=abc is not a number,
            // and the Schedule line with one number after the day sets no cell.
            ConfigFile cf = Read("TriggerDelay=1440", "DvrVidDuration=29", "MinBattery=99", "TLIntervalMin=15",
                "WifiTZ=13", "SMTPPort=65536", "ImageRes=8", "TriggerMode=2", "CameraID=abc", "Schedule=1,5");
            ConfigFile fresh = new ConfigFile();
            Assert.Equal(fresh.m_iDelayHr, cf.m_iDelayHr);
            Assert.Equal(fresh.m_iDvrVidDurationSec, cf.m_iDvrVidDurationSec);
            Assert.Equal(fresh.m_iMinTenthVolts, cf.m_iMinTenthVolts);
            Assert.Equal(fresh.m_iTLIntervalMin, cf.m_iTLIntervalMin);
            Assert.Equal(fresh.m_iWifiTZ, cf.m_iWifiTZ);
            Assert.Equal(fresh.m_iSmtpPort, cf.m_iSmtpPort);
            Assert.Equal(fresh.m_ImageRes, cf.m_ImageRes);
            Assert.Equal(TriggerMode.SensorEvent, cf.m_TriggerMode);
            Assert.Equal(fresh.m_iCameraID, cf.m_iCameraID);
            Assert.DoesNotContain(true, cf.m_bScheduleTable.Cast<bool>());
        }

        [Fact]
        public void ScheduleCellsAreWrittenAsBitsAndReadBack()
        {
            ConfigFile cf = new ConfigFile();
            cf.m_bScheduleTable[0, 0] = true;
            cf.m_bScheduleTable[3, 15] = true;
            cf.m_bScheduleTable[3, 16] = true;
            // Each line holds a day and three 16-bit numbers, last number first. Period 0 is bit 0
            // of the last number (1) and period 15 its bit 15 (32768); period 16 is bit 0 of the
            // middle number, and the last period is bit 15 of the first number.
            cf.m_bScheduleTable[6, ConfigFile.SCHED_PERIODS - 1] = true;
            string[] lines = Saved(cf);
            Assert.Contains("Schedule=0,0,0,1", lines);
            Assert.Contains("Schedule=3,0,1,32768", lines);
            Assert.Contains("Schedule=6,32768,0,0", lines);
            // Days with no set cell still get a line of zeros.
            Assert.Contains("Schedule=5,0,0,0", lines);

            // Skip(1) drops the first saved line because Read prepends its own version line; the
            // config read back must then be clean.
            ConfigFile back = Read(lines.Skip(1).ToArray());
            for (int day = 0; day < 7; day++)
            {
                for (int i = 0; i < ConfigFile.SCHED_PERIODS; i++)
                {
                    Assert.Equal(cf.m_bScheduleTable[day, i], back.m_bScheduleTable[day, i]);
                }
            }
            Assert.False(back.IsDirty());
        }

        [Fact]
        public void SecretsAreEncipheredInTheFileAndReadBack()
        {
            ConfigFile cf = new ConfigFile();
            cf.m_SmtpPw = "Mail#Pass1";
            cf.m_WifiKey = "wifi key 42";
            cf.m_CotaPw = "cota~pw";
            string[] lines = Saved(cf);
            string strText = string.Join("\n", lines);
            Assert.DoesNotContain("Mail#Pass1", strText);
            Assert.DoesNotContain("wifi key 42", strText);
            Assert.DoesNotContain("SMTPPw", strText);
            // Five lines start with "****", and neither the values nor the SMTPPw key appear in
            // clear.
            Assert.Equal(5, lines.Count(l => l.StartsWith("****")));

            // An extra "****short" line is appended; the read still restores all three values and
            // leaves m_ApnPw empty.
            ConfigFile back = Read(lines.Skip(1).Concat(new[] { "****short" }).ToArray());
            Assert.Equal("Mail#Pass1", back.m_SmtpPw);
            Assert.Equal("wifi key 42", back.m_WifiKey);
            Assert.Equal("cota~pw", back.m_CotaPw);
            Assert.Equal("", back.m_ApnPw);

            string strPath = Ui.TempFolder() + "value.cfg";
            File.WriteAllLines(strPath, lines);
            using (StreamReader reader = new StreamReader(strPath))
            {
                // ReadConfigValue still finds the value by its key name, although the key isn't in
                // the file in clear.
                Assert.Equal("Mail#Pass1", new ConfigFile().ReadConfigValue(reader, "SMTPPw"));
            }
        }

        [Fact]
        public void IsDirtySeesEachKindOfChangeAndClearsOnSave()
        {
            // One change of each kind: an int, a string, an enum, a TriBool, a schedule cell, a
            // recipient added and a recipient replaced in place.
            Action<ConfigFile>[] changes =
            {
                cf => cf.m_iAgcTimeMs = 1000,
                cf => cf.m_Subject = "Other",
                cf => cf.m_DvrVidFormat = DvrVideoFormat.QVGA,
                cf => cf.m_SmtpAuth = TriBool.True,
                cf => cf.m_bScheduleTable[4, 20] = true,
                cf => cf.m_RcptList.Add("a@example.org"),
                cf => cf.m_RcptList[0] = "c@example.org",
            };
            foreach (Action<ConfigFile> change in changes)
            {
                // Each change starts from a freshly read config holding one recipient, so the
                // in-place replacement at index 0 has an entry to change.
                ConfigFile cf = Read("RcptAddress=b@example.org");
                Assert.False(cf.IsDirty());
                change(cf);
                Assert.True(cf.IsDirty());
                Saved(cf);
                Assert.False(cf.IsDirty());
            }
        }
    }
}
