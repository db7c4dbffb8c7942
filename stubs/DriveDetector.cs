// Stand-in: this replaces the drive detector that hears the Windows device-change notifications.
// Here it compares the machine's drives (System.IO.DriveInfo) on a timer instead.
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace Dolinay
{
    /// <summary>
    /// Raises DeviceArrived for a drive that appears and DeviceRemoved for one that goes, with
    /// DriveDetectorEventArgs.Drive set to the drive's root, ending with a separator. Create it on
    /// the thread of the form that handles the events: the timer ticks on that thread.
    /// </summary>
    public class DriveDetector
    {
        public event DriveDetectorEventHandler DeviceArrived;
        public event DriveDetectorEventHandler DeviceRemoved;

        private ArrayList m_Drives;
        private Timer m_Timer;

        public DriveDetector()
        {
            m_Drives = ReadyDrives();
            m_Timer = new Timer();
            m_Timer.Interval = 1000;
            m_Timer.Tick += OnTick;
            m_Timer.Start();
        }

        private static ArrayList ReadyDrives()
        {
            ArrayList drives = new ArrayList();
            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                if (d.IsReady)
                {
                    string strRoot = d.Name;
                    if (!strRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        strRoot += Path.DirectorySeparatorChar;
                    }
                    drives.Add(strRoot);
                }
            }
            return drives;
        }

        private void OnTick(object sender, EventArgs e)
        {
            ArrayList now = ReadyDrives();
            ArrayList before = m_Drives;
            m_Drives = now;
            foreach (string strDrive in before)
            {
                if (!now.Contains(strDrive))
                {
                    Raise(DeviceRemoved, strDrive);
                }
            }
            foreach (string strDrive in now)
            {
                if (!before.Contains(strDrive))
                {
                    Raise(DeviceArrived, strDrive);
                }
            }
        }

        private void Raise(DriveDetectorEventHandler handler, string strDrive)
        {
            if (handler != null)
            {
                DriveDetectorEventArgs e = new DriveDetectorEventArgs();
                e.Drive = strDrive;
                handler(this, e);
            }
        }
    }
}
