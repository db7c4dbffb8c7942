/*
 * Drive-event data whose constructor sets Cancel and HookQueryRemove to false and Drive to an
 * empty string.
 */
using System;

namespace Dolinay
{
    public partial class DriveDetectorEventArgs : EventArgs
    {
        public DriveDetectorEventArgs() {
            Cancel = false;
            Drive = "";
            HookQueryRemove = false;
        }
        public bool Cancel;
        public bool HookQueryRemove;
    }
}
