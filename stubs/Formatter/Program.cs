// Stand-in for the maker's formatter, which can't be had here. Run as
// "DALMEVIA Quick Formatter.exe" EraseDrive|QuickFormat uniqueId name from the program's folder:
// exits 0 when the id names a drive of the drive layer's data file, else 5 (the erase failed).
using System;
using WDDM;

namespace Formatter
{
    static class Program
    {
        private const int Erased = 0;
        private const int EraseFailed = 5;

        static int Main(string[] args)
        {
            try
            {
                foreach (WdDrive drive in WdDrive.GetDrives())
                {
                    if (args.Length > 1 && drive.DeviceUniqueId == args[1])
                    {
                        return Erased;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
            return EraseFailed;
        }
    }
}
