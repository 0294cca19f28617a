/*
 * Reports a product version as four numbers. It asks Windows Installer for the first product
 * related to the upgrade code and reads that product's VersionString. It falls back to the file
 * version of the given assembly's file when the upgrade code is empty, no product is found, either
 * call fails or msi.dll can't be called. The chosen string is then parsed, and any missing build
 * or revision part becomes 0.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace DalreZo
{
    public static class ComponentInfo
    {
        private const int ERROR_SUCCESS = 0;

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiEnumRelatedProducts(string upgradeCode, int reserved, int index, StringBuilder productCode);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiGetProductInfo(string productCode, string property, StringBuilder value, ref int length);

        /// <summary>
        /// The version of the installed product that carries the upgrade code, else the
        /// assembly's file version; always four numbers, e.g. "1.2" gives "1.2.0.0".
        /// </summary>
        public static string GetProductVersion4Digits(string upgradeCode, Assembly assembly)
        {
            string version = null;
            try
            {
                // Holds a product code GUID in braces: 38 characters plus the terminating null.
                StringBuilder productCode = new StringBuilder(39);
                if (!string.IsNullOrEmpty(upgradeCode) && MsiEnumRelatedProducts(upgradeCode, 0, 0, productCode) == ERROR_SUCCESS)
                {
                    StringBuilder value = new StringBuilder(64);
                    // Passed in as the buffer size in characters; a longer version string makes
                    // the call fail rather than truncate, so the file version is used instead.
                    int length = value.Capacity;
                    if (MsiGetProductInfo(productCode.ToString(), "VersionString", value, ref length) == ERROR_SUCCESS)
                    {
                        version = value.ToString();
                    }
                }
            }
            catch
            {
                // No Windows Installer here: the file version is used.
            }
            if (string.IsNullOrEmpty(version))
            {
                version = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
            }
            Version v = new Version(version);
            return string.Format("{0}.{1}.{2}.{3}", v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
        }
    }
}
