// Stand-in for the maker's unzip tool, which can't be had here. Run as WDUnzip "zip" "folder":
// extracts the zip into the folder and exits 0, or writes the error and exits 1.
using System;
using System.IO.Compression;

namespace WDUnzip
{
    static class Program
    {
        static int Main(string[] args)
        {
            try
            {
                ZipFile.ExtractToDirectory(args[0], args[1]);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
