// Part of the stand-in for the drive layer (WDDM): locking a drive's volume before an erase.
namespace WDDM
{
    public static class IOWrapper
    {
        private const int VolumeLocked = 0;
        private const int VolumeNotLocked = 30;

        /// <summary>
        /// 0 when a drive holds the volume, so it is locked and dismounted; 30 when no drive does.
        /// </summary>
        public static int LockAndDismountVolume(char letter)
        {
            foreach (WdDrive drive in WdDrive.GetDrives())
            {
                if (drive.DriveLetters.IndexOf(letter) >= 0)
                {
                    return VolumeLocked;
                }
            }
            return VolumeNotLocked;
        }
    }
}
