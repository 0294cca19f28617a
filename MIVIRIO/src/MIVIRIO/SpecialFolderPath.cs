/*
 * Builds program, data and log folder paths and reads names from appSettings. The data and log
 * paths pass the common application data folder through VolumeInfo.PathAsVolume, put a fixed
 * company folder under it, then add the configured ProductName. The Create methods make those
 * folders when they are missing, and CreateAppDataPath creates the company folder first.
 */
using System;
using System.Configuration;
using System.IO;
using System.Security.AccessControl;

namespace MIVIRIO
{
  public class SpecialFolderPath
  {
    static public string ProgramFiles()
    {
      string s = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
      // Adds a trailing separator only if one is missing, so C:\Program Files becomes C:\Program
      // Files\ and a path that already ends in a separator is unchanged.
      return String.Format("{0}{1}", s, (s.EndsWith(Path.DirectorySeparatorChar.ToString()) ? String.Empty : Path.DirectorySeparatorChar.ToString()));
    }
    static public string ProgramData()
    {
      string s = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
      return String.Format("{0}{1}", s, (s.EndsWith(Path.DirectorySeparatorChar.ToString()) ? String.Empty : Path.DirectorySeparatorChar.ToString()));
    }

    public static string AppName()
    {
      // Returns null when the key is absent from appSettings.
      return System.Configuration.ConfigurationSettings.AppSettings["AppName"];
    }

    public static string ProductName()
    {
      return System.Configuration.ConfigurationSettings.AppSettings["ProductName"];
    }

    public static string CompanyName()
    {
      return "ObsaVio";
    }

    public static string DestinationStoreName()
    {
      return System.Configuration.ConfigurationSettings.AppSettings["DestinationStoreName"];
    }

    public static string CompanyDataPath(string parentPath)
    {
      string companyName = "ObsaVio"; 
      return Path.Combine(parentPath, companyName);
    }

    public static string CompanyDataPath()
    {
      string parent = VolumeInfo.PathAsVolume(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
      string dir = "ObsaVio";
      return Path.Combine(parent, dir);
    }

    public static string AppDataPath(string parentPath)
    {
      string companyName, dir;
      string productName = System.Configuration.ConfigurationSettings.AppSettings["ProductName"];

      companyName = "ObsaVio";
      // A missing ProductName setting makes Path.Combine throw ArgumentNullException. The
      // separator check below makes the result always end with a separator.
      dir = (Path.Combine(Path.Combine(parentPath, companyName), productName));
      if (!dir.EndsWith(Path.DirectorySeparatorChar.ToString()))
      {
	dir += Path.DirectorySeparatorChar;
      }
      return dir;
    }

    public static string AppDataPath()
    {
      string companyName, path;
      string productName = System.Configuration.ConfigurationSettings.AppSettings["ProductName"];
      string parent = VolumeInfo.PathAsVolume(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
      companyName = "ObsaVio";
      path = (Path.Combine(Path.Combine(parent, companyName), productName));
      if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
      {
	path+=Path.DirectorySeparatorChar;
      }
      return path;
    }

    public static string LogPath()
    {
      string parentPath = VolumeInfo.PathAsVolume(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
      string companyName = "ObsaVio";
      // Logs ends with a separator, but the combined result ends with the product name and has no
      // trailing separator, unlike AppDataPath.
      string logParent = Path.Combine(Path.Combine(parentPath, companyName), "Logs" + Path.DirectorySeparatorChar);
      String productName = System.Configuration.ConfigurationSettings.AppSettings["ProductName"];
      return Path.Combine(logParent, productName);
    }

    public static string CreateCompanyPath()
    {
      string companyDir;
      string parentPath = VolumeInfo.PathAsVolume(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
      string companyName = "ObsaVio";
      companyDir = Path.Combine(parentPath, companyName);
      // CreateDirectory also creates missing parent folders; the check only skips the call when
      // the folder already exists.
      if (!Directory.Exists(companyDir))
      {
	Directory.CreateDirectory(companyDir);
      }
      return companyDir;
    }

    public static string CreateAppDataPath()
    {
      string appDataDir = AppDataPath();
      if (!Directory.Exists(appDataDir))
      {
	// The company folder is made first so the product folder is created under an existing parent.
	CreateCompanyPath();
	Directory.CreateDirectoryAllAccess(appDataDir);
	// OR-ing keeps the existing attributes and adds System. A folder that already existed keeps
	// its attributes untouched.
	System.IO.FileAttributes attr = Directory.GetAttributes(appDataDir)|System.IO.FileAttributes.System;
	Directory.SetAttributes(appDataDir, attr);
      }
      return appDataDir;
    }

    public static string CreateLogPath()
    {
      string path = LogPath();
      // Uses the same create-if-missing pattern for the log folder and returns its path either
      // way.
      if (!Directory.Exists(path))
      {
	Directory.CreateDirectory(path);
      }
      return path;
    }
  }
}
