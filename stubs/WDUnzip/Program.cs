// Stand-in for the maker's unzip tool, which can't be had here. Run as WDUnzip "zip" "folder":
// extracts each entry of the zip into the folder, replacing a file of the same name, and exits 0,
// or writes the error and exits 1.
using System;
using System.IO;
using System.IO.Compression;

namespace WDUnzip
{
    static class Program
    {
        static int Main(string[] args)
        {
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(args[0]))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        string path = Path.Combine(args[1], entry.FullName);
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        if (entry.Name.Length > 0)
                        {
                            entry.ExtractToFile(path, true);
                        }
                    }
                }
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
