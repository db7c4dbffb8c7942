using System;

namespace Dolinay
{
    /// <summary>
    /// Delegate to handle device arrival / removal events
    /// </summary>
    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);

    /// <summary>
    /// DriveEventArgs contains the drive letter that raised the event
    /// </summary>
    public partial class DriveDetectorEventArgs : EventArgs
    {
        /// <summary>
        /// Both fields stay null until set, and neither setter checks its value, so handlers must
        /// allow null or empty text.
        /// </summary>
        string _drive;
        string _label;

        /// <summary>
        /// Gets / sets the drive that the event relates to.
        /// </summary>
        public string Drive
        {
            // Returns the stored text as given, with no format applied to the drive letter.
            get { return _drive; }
            set { _drive = value; }
        }

        // Gets / sets the Volume Label
        public string VolumeLabel
        {
            get { return _label; }
            set { _label = value; }
        }
    }

}
