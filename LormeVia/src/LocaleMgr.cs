/*
 * Loads TMX translation documents into XmlDataProviders keyed by application name and looks up
 * strings by tuid and culture, falling back to the EN-US entry and then to the tuid itself. One
 * lazily built instance holds the provider dictionary, the normalized culture name and the culture
 * folders derived from it. Building it first resolves the locale folder and file, then loads the
 * Default document, then applies the current UI culture. The static path properties cache a value
 * once it is non-empty and strip the "file:\" prefix that code-base paths leave. Win32 error codes
 * can also be turned into messages in a chosen language.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml;
using System.Xml.XPath;

namespace LormeVia
{
    public class LocaleMgr
    {
        #region Constants

        /// <summary>
        /// Assigned only in CreateLocalInstance; every static entry point that needs it checks for
        /// null and creates it first.
        /// </summary>
        private static LocaleMgr _instance = null;

        /// <summary>
        /// An empty backing field means "not computed yet", so the getters below keep recomputing
        /// until they produce a non-empty value.
        /// </summary>
        private static String _commonLocaleFolder = String.Empty;
        private static String _commonLocaleAppFolder = String.Empty;
        private static String _commonLocaleAppFilePath = String.Empty;

        private static String _localeFolder = String.Empty;
        private static String _localeFile = String.Empty;
        private static String _localeFilePath = String.Empty;

        #endregion

        #region Locale Path Declarations

        public static string CommonLocaleFolder
        {
            get
            {
                if (String.IsNullOrEmpty(_commonLocaleFolder))
                {
                    // On a 64-bit OS the x86 common program files folder is used, which is the
                    // folder 32-bit and 64-bit processes both see under that name.
                    if (Environment.Is64BitOperatingSystem)
                    {
                        _commonLocaleFolder = Path.Combine(
                            Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFilesX86), "ObsaVio", "Locale");
                    }
                    else
                    {
                        _commonLocaleFolder = Path.Combine(
                            Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles), "ObsaVio", "Locale");
                    }
                }
                return _commonLocaleFolder;
            }
            set
            {
                _commonLocaleFolder = value;
                // The prefix is six characters, so "file:\C:\Shared\Locale" is stored as
                // "C:\Shared\Locale".
                if (_commonLocaleFolder.StartsWith(@"file:\"))
                {
                    _commonLocaleFolder = _commonLocaleFolder.Substring(6);
                }
            }
        }


        public static string CommonLocaleAppFolder
        {
            get
            {
                if (String.IsNullOrEmpty(_commonLocaleAppFolder))
                {
                    // With no "ProductName" app setting the folder stays empty, and
                    // CommonLocaleAppFilePath and the culture folder then have nothing to build
                    // on.
                    string productName = ConfigurationManager.AppSettings["ProductName"];
                    if (!String.IsNullOrEmpty(productName))
                    {
                        _commonLocaleAppFolder = Path.Combine(CommonLocaleFolder, productName);
                    }
                }
                return _commonLocaleAppFolder;
            }
            set
            {
                _commonLocaleAppFolder = value;
                if (_commonLocaleAppFolder.StartsWith(@"file:\"))
                {
                    _commonLocaleAppFolder = _commonLocaleAppFolder.Substring(6);
                }
            }
        }


        public static string CommonLocaleAppFilePath
        {
            get
            {
                // The path is cached the first time both parts exist; later changes to LocaleFile
                // or the app folder do not change it unless the setter overwrites it.
                if (String.IsNullOrEmpty(_commonLocaleAppFilePath) &&
                    !String.IsNullOrEmpty(CommonLocaleAppFolder) &&
                    !String.IsNullOrEmpty(LocaleFile))
                {
                    _commonLocaleAppFilePath = Path.Combine(CommonLocaleAppFolder, LocaleFile);
                    if (_commonLocaleAppFilePath.StartsWith(@"file:\"))
                    {
                        _commonLocaleAppFilePath = _commonLocaleAppFilePath.Substring(6);
                    }
                }
                return _commonLocaleAppFilePath;
            }
            set
            {
                _commonLocaleAppFilePath = value;
            }
        }


        /// <summary>
        /// Holds the normalized name from GetCultureName, not the name passed to SetCulture, and
        /// stays empty until SetLocaleInfo gets past its culture assignments.
        /// </summary>
        private String _cultureName = String.Empty;
        private String _threeLetterCode = String.Empty;

        public string CultureName
        {
            get { return _cultureName; }
        }

        private String _commonLocaleAppCultureFolder = String.Empty;
        public String CommonLocaleAppCultureFolder
        {
            get
            {
                if (String.IsNullOrEmpty(_commonLocaleAppCultureFolder))
                {
                    // SetLocaleInfo assigns this property on every culture change, so the cached
                    // value follows the current culture; when the app folder is empty,
                    // Path.Combine yields just the culture folder name, such as "de_DE.lproj".
                    _commonLocaleAppCultureFolder = Path.Combine(CommonLocaleAppFolder, CultureFolder);
                }
                if (_commonLocaleAppCultureFolder.StartsWith(@"file:\"))
                {
                    _commonLocaleAppCultureFolder = _commonLocaleAppCultureFolder.Substring(6);
                }
                return _commonLocaleAppCultureFolder;
            }
            set
            {
                _commonLocaleAppCultureFolder = value;
            }
        }

        /// <summary>
        /// GetPaths fills this only when it is empty, so setting it before the first use of
        /// Instance overrides the default folder beside the assembly.
        /// </summary>
        public static string LocaleFolder
        {
            get
            {
                return _localeFolder;
            }
            set
            {
                _localeFolder = value;
                if (_localeFolder.StartsWith(@"file:\"))
                {
                    _localeFolder = _localeFolder.Substring(6);
                }
            }
        }


        /// <summary>
        /// Filled by GetPaths from the "Locale" app setting when empty; a missing setting leaves it
        /// null and no file is loaded.
        /// </summary>
        public static string LocaleFile
        {
            get
            {
                return _localeFile;
            }
            set
            {
                _localeFile = value;
            }
        }


        public static string LocaleFilePath
        {
            get
            {
                // Like CommonLocaleAppFilePath, the combined path is cached once both parts are
                // present; for example, folder "C:\App\Locale" and file "strings.tmx" give
                // "C:\App\Locale\strings.tmx".
                if (String.IsNullOrEmpty(_localeFilePath) &&
                    !String.IsNullOrEmpty(LocaleFolder) &&
                    !String.IsNullOrEmpty(LocaleFile))
                {
                    _localeFilePath = Path.Combine(LocaleFolder, LocaleFile);
                    if (_localeFilePath.StartsWith(@"file:\"))
                    {
                        _localeFilePath = _localeFilePath.Substring(6);
                    }
                }
                return _localeFilePath;
            }
            set
            {
                _localeFilePath = value;
            }
        }


        /// <summary>
        /// Set by SetLocaleInfo to LocaleFolder combined with CultureFolder, such as
        /// "...\Locale\de_DE.lproj".
        /// </summary>
        public string LocaleDir { get; set; }


        /// <summary>
        /// Another name for LocaleDir; reading or writing either changes the same value.
        /// </summary>
        public string LocaleCultureFolder
        {
            get { return LocaleDir; }
            set { LocaleDir = value; }
        }

        /// <summary>
        /// CreateLocalInstance turns this on; while it is on, LookupString retries a missing or
        /// empty entry with EN-US.
        /// </summary>
        public bool UseEnglishIfKeyNotFound { get; set; }

        #endregion

        #region Singleton Definition

        /// <summary>
        /// The first access builds the instance, which reads config, may load a file and changes
        /// the thread cultures.
        /// </summary>
        public static LocaleMgr Instance
        {
            get
            {
                if (_instance == null)
                {
                    CreateLocalInstance();
                }
                return _instance;
            }
        }

        #endregion

        /// <summary>
        /// Parses the given TMX text into the provider for appName, creating that provider if
        /// needed. Parse errors are written to the console and leave the call without effect beyond
        /// what LoadXml already did.
        /// </summary>
        public static void AddAdditionalLocale(string tmxXml, string appName = "")
        {
            if (String.IsNullOrEmpty(tmxXml))
                return;

            if (_instance == null)
                CreateLocalInstance();

            try
            {
                if (String.IsNullOrEmpty(appName))
                    appName = "Default";

                XmlDataProvider provider;
                if (!_instance.Provider.ContainsKey(appName))
                {
                    provider = new XmlDataProvider();
                    provider.Document = new XmlDocument();
                    _instance.Provider.Add(appName, provider);
                }
                provider = _instance.Provider[appName];
                // LoadXml replaces the whole document, so any strings loaded earlier for this app
                // name, including the Default file, are discarded.
                provider.Document.LoadXml(tmxXml);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Loads a TMX file for appName; unlike AddAdditionalLocale, it merges into a document that
        /// already has content instead of replacing it.
        /// </summary>
        public static void AddAdditionLocaleFile(string localeFilePath, string appName = "")
        {
            if (String.IsNullOrEmpty(localeFilePath))
                return;

            if (_instance == null)
                CreateLocalInstance();

            try
            {
                if (String.IsNullOrEmpty(appName))
                    appName = "Default";

                XmlDataProvider provider;
                if (!_instance.Provider.ContainsKey(appName))
                {
                    provider = new XmlDataProvider();
                    provider.Document = new XmlDocument();
                    _instance.Provider.Add(appName, provider);
                }

                provider = _instance.Provider[appName];
                // An empty document, such as a provider created just above or a Default provider
                // with no file, takes the file as it is.
                if (provider.Document.DocumentElement == null)
                {
                    provider.Document.Load(localeFilePath);
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(localeFilePath);
                    // Every child of the new root, such as its header and body, is appended under
                    // the existing root. Lookups use /tmx/body/tu, which matches tu elements in
                    // all the bodies, and SelectSingleNode returns the first in document order, so
                    // for a duplicate tuid the earlier-loaded entry wins.
                    foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                    {
                        var n = provider.Document.ImportNode(node, true);
                        provider.Document.DocumentElement.AppendChild(n);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Only forwards to AddAdditionalLocale, so it replaces the document for appName rather
        /// than building a new instance.
        /// </summary>
        public static void CreateInstance(String tmxXml, String appName = "")
        {
            AddAdditionalLocale(tmxXml, appName);
        }

        public static string GetExecutablePathName()
        {
            Assembly curAsm = Assembly.GetExecutingAssembly();
            return curAsm.CodeBase;
        }

        public static string GetExecutableDirectory()
        {
            return Path.GetDirectoryName(LocaleMgr.GetExecutablePathName());
        }

        /// <summary>
        /// The comparison is against the normalized stored name, so passing "de-AT" while "de-DE"
        /// is stored still runs SetLocaleInfo.
        /// </summary>
        public void SetCulture(String name)
        {
            if (name == _cultureName)
                return;

            SetLocaleInfo(name);
        }

        /// <summary>
        /// Maps a culture name to the one culture kept per supported language by switching on its
        /// first three characters, lowercased; for example, "de-AT" gives "de-DE" and "fr-CA" gives
        /// "fr-FR". A name shorter than three characters makes Substring throw, and the catch
        /// returns the name unchanged.
        /// </summary>
        public static String GetCultureName(String name)
        {
            String newName = name;

            try
            {
                // Return the standardized culture name
                switch (newName.Substring(0, 3).ToLower())
                {
                    case "zh-":
                        // Traditional-script regions map to "zh-TW" and every other "zh-" name to
                        // "zh-CN", so "zh-SG" gives "zh-CN".
                        if (newName.StartsWith("zh-TW", StringComparison.CurrentCultureIgnoreCase) ||
                            newName.StartsWith("zh-HK", StringComparison.CurrentCultureIgnoreCase) ||
                            newName.StartsWith("zh-MO", StringComparison.CurrentCultureIgnoreCase))
                            newName = "zh-TW";
                        else
                            newName = "zh-CN";
                        break;
                    // Cases that break without assigning keep the input as given, so "ja-JP" stays
                    // "ja-JP" and "cs-CZ" stays "cs-CZ".
                    case "cs-":
                        break;
                    case "de-":
                        newName = "de-DE";
                        break;
                    case "es-":
                        newName = "es-ES";
                        break;
                    case "fr-":
                        newName = "fr-FR";
                        break;
                    case "hu-":
                        break;
                    case "it-":
                        newName = "it-IT";
                        break;
                    case "ja-":
                        break;
                    case "ko-":
                        break;
                        // this is the same code as Norsk Bokmål ("nb-NO") and Norsk Nynorsk ("nn-NO)
                    case "nb-":
                    case "nn-":
                        newName = "nb-NO";
                        break;
                    case "nl-":
                        newName = "nl-NL";
                        break;
                    case "pl-":
                        break;
                    case "pt-":
                        newName = "pt-BR";
                        break;
                    case "ru-":
                        break;
                    case "sv-":
                        newName = "sv-SE";
                        break;
                    case "tr-":
                        break;
                    // Any language not listed, such as "el-GR", becomes "en-US".
                    default:
                        newName = "en-US";
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return newName;
        }

        /// <summary>
        ///  Find the Three Letter Code in the ThreeLetterWindowsLanguageName
        /// </summary>
        public static string ConvertThreeLetterWindowsLanguageName(String name)
        {
            // Stays "ENG" when the name matches nothing, or when it throws in the default branch.
            String newName = "ENG";  // default to English if not found

            try
            {
                // Return the standardized three character name
                switch (name)
                {
                    // in some languages microsoft use CSY instead of CZE
                    case "CSY":
                        newName = "CZE";
                        break;
                    // none of these languages need to be changed
                    case "CES":
                    case "CZE":
                    case "CHS":
                    case "CHT":
                    case "DEU":
                    case "DUT":
                    case "NLD":
                    case "ELL":
                    case "GRE":
                    case "ENG":
                    case "ESN":
                    case "FRA":
                    case "HUN":
                    case "ITA":
                    case "JPN":
                    case "KOR":
                    case "NOR":
                    case "PLK":
                    case "POL":
                    case "POR":
                    case "PBR":
                    case "RUS":
                    case "SWE":
                    case "TUR":
                    case "TRK":
                        newName = name;
                        break;
                    // Now do general guess work for the rest of the languages to land us in the right neighborhood
                    default:
                        // Unlisted codes are matched by their first two letters, lowercased, so
                        // "ESP" gives "es" and then "ESN". A prefix with no case leaves "ENG", and
                        // a name shorter than two characters throws into the catch, which also
                        // leaves "ENG".
                        String tmp = name.Substring(0, 2).ToLower();
                        switch (tmp)
                        {
                            case "de":
                                newName = "DEU";
                                break;
                            case "es":
                                newName = "ESN";
                                break;
                            case "fr":
                                newName = "FRA";
                                break;
                            case "it":
                                newName = "ITA";
                                break;
                            case "nl":
                                newName = "NLD";
                                break;
                            case "no":
                                newName = "NOR";
                                break;
                            case "pt":
                                newName = "PTB";
                                break;
                            case "sv":
                                newName = "SVE";
                                break;
                            case "zh":
                                newName = "CHT";
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return newName;
        }

        /// <summary>
        /// Return the three letter code for the current locale or default English (ENG) if an error occurs.
        /// </summary>
        public string ThreeLetterCode
        {
            // Starts empty and is set only as the last step of SetLocaleInfo, so it stays empty if
            // that method throws earlier.
            get { return _threeLetterCode; }
            private set { _threeLetterCode = value; }
        }


        /// <summary>
        /// Uses the stored normalized culture, so the lookup language is whatever SetLocaleInfo
        /// last produced.
        /// </summary>
        public string LookupString(String tuid, string appName = "")
        {
            return LookupString(tuid, _cultureName, appName);
        }

        public string LookupString(string tuid, string locale, string appName = "")
        {
            // The tuid is the result whenever no entry is found, the provider is missing or the
            // lookup throws.
            string rval = tuid;
            try
            {
                if (String.IsNullOrEmpty(appName))
                    appName = "Default";

                XmlDataProvider provider = null;
                // An unknown appName gets no fallback to the Default provider; the tuid comes back
                // as it is.
                if (_instance.Provider.ContainsKey(appName))
                    provider = _instance.Provider[appName];

                if (provider == null)
                    return tuid;

                // The locale is uppercased, so the TMX lang attributes must be uppercase; for
                // example, "de-DE" searches for xml:lang='DE-DE'. The tuid and locale go into the
                // XPath as literal text.
                string xPath = string.Format("/tmx/body/tu[@tuid='{0}']/tuv[@xml:lang='{1}']/seg", tuid, locale.ToUpper());

                XPathNavigator nav = provider.Document.CreateNavigator();
                XPathExpression expr = nav.Compile(xPath);
                // The xml prefix must be bound to the XML namespace URI for the @xml:lang test to
                // match.
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(nav.NameTable);
                nsmgr.AddNamespace("xml", "http://www.w3.org/XML/1998/namespace");
                expr.SetContext(nsmgr);

                XPathNavigator iterator = nav.SelectSingleNode(expr);
                if (iterator != null)
                    rval = iterator.Value;

                // A key missing from the locale, or found with an empty segment, takes the EN-US
                // entry where there is one.
                if (UseEnglishIfKeyNotFound && (iterator == null || String.IsNullOrEmpty(rval)))
                {
                    // Reuses the same navigator and namespace manager; if this also finds nothing,
                    // rval keeps either the tuid or the empty segment from the first search.
                    xPath = string.Format("/tmx/body/tu[@tuid='{0}']/tuv[@xml:lang='EN-US']/seg", tuid);

                    expr = nav.Compile(xPath);
                    expr.SetContext(nsmgr);

                    iterator = nav.SelectSingleNode(expr);
                    if (iterator != null)
                        rval = iterator.Value;
                }

                // Only non-empty results are adjusted; for example, a segment "Hello\nWorld" comes
                // back with a real line break.
                if (!String.IsNullOrEmpty(rval))
                    rval = AdjustString(rval);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return rval;
        }

        /// <summary>
        /// Lists the languages of the first translation unit in the document as CultureInfo
        /// objects; the other units are not read.
        /// </summary>
        public CultureInfo[] GetCultures(XmlDataProvider provider = null)
        {
            List<CultureInfo> rval = new List<CultureInfo>();
            try
            {
                // Without an argument the Default provider is read; if it does not exist the
                // indexer throws and an empty array is returned.
                if (provider == null)
                    provider = _instance.Provider["Default"];

                XmlNode root = provider.Document.SelectSingleNode("/tmx/body/tu");

                if (root != null)
                {
                    List<string> list = new List<String>();
                    XmlNodeList nodes = root.SelectNodes("tuv");
                    foreach (XmlNode node in nodes)
                    {
                        // Underscores become dashes, so "de_DE" gives "de-DE". A tuv without an
                        // xml:lang attribute throws here and the outer catch returns an empty
                        // array.
                        list.Add(node.Attributes["xml:lang"].Value.Replace('_', '-'));
                    }
                    // Sorting on the code strings orders the cultures by code, not by display
                    // name.
                    list.Sort(StringComparer.OrdinalIgnoreCase);

                    foreach (string loc in list)
                    {
                        try
                        {
                            // An unrecognized code is logged and skipped, so the array can be
                            // shorter than the number of tuv elements.
                            CultureInfo culture = new CultureInfo(loc);
                            rval.Add(culture);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            return rval.ToArray();
        }


        /// <summary>
        /// Format a Win32 system error HRESULT into a readable string.
        /// </summary>
        /// <param name="errorCode">The error code</param>
        /// <returns>a human message for the error, in English.</returns>
        public static String GetErrorMessage(Int32 errorCode)
        {
            try
            {
                // For a success code such as 0 this returns null, so reading Message throws and
                // the catch returns an empty string.
                Exception exc = Marshal.GetExceptionForHR(errorCode);
                return exc.Message;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return string.Empty;
            }
        }

        const uint FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
        const uint FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
        const uint FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;

        [DllImport("Kernel32.dll", EntryPoint = "FormatMessageW", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        static extern uint FormatMessage(
            uint dwFlags,
            System.IntPtr lpSource,
            uint dwMessageId,
            uint dwLanguageId,
            out System.IntPtr lpBuffer,
            uint nSize,
            System.IntPtr pArguments);

        [DllImport("kernel32.dll", EntryPoint = "LocalFree")]
        private static extern IntPtr LocalFree(IntPtr hMem);

        /// <summary>
        /// Asks Windows for the system message text in the language of the given culture; when it
        /// has none, FormatMessage returns zero and the one-argument overload is used instead.
        /// </summary>
        public static String GetErrorMessage(Int32 errorCode, string locale)
        {
            String rval = "";

            try
            {
                IntPtr lpMsgBuf = IntPtr.Zero;
                CultureInfo cultureInfo = new CultureInfo(locale);
                // ALLOCATE_BUFFER makes Windows allocate the text buffer, which is why it is freed
                // with LocalFree after copying; IGNORE_INSERTS leaves placeholders such as %1
                // untouched.
                UInt32 dwChars = FormatMessage(
                    FORMAT_MESSAGE_ALLOCATE_BUFFER | FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS,
                    System.IntPtr.Zero,
                    (uint)errorCode,
                    (uint)cultureInfo.LCID,
                    out lpMsgBuf,
                    0,
                    System.IntPtr.Zero);
                // Zero means no message was produced, such as an unknown code or a language with
                // no text for it.
                if (dwChars == 0)
                {
                    return GetErrorMessage(errorCode);
                }

                rval = Marshal.PtrToStringUni(lpMsgBuf);
                // The managed string is a copy, so the native buffer can be released right after.
                LocalFree(lpMsgBuf);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            // Trims the trailing line break system messages end with; an unknown locale makes
            // CultureInfo throw, and an empty string is returned.
            return rval.TrimEnd(null);
        }

        #region Helper Objects

        /// <summary>
        /// Chooses a font by CultureFolder, so it follows the normalized culture; for example,
        /// "zh-HK" normalizes to "zh-TW", which gives "zh_TW.lproj" and MingLiU.
        /// </summary>
        public System.Windows.Media.FontFamily Font
        {
            get
            {
                System.Windows.Media.FontFamily font;

                try
                {
                    // Any culture folder not listed, including an empty culture name (".lproj"),
                    // falls to Arial.
                    switch (Instance.CultureFolder)
                    {
                        // these cultures use the MingLiU font
                        case "zh_TW.lproj":
                            font = new System.Windows.Media.FontFamily("MingLiU");
                            break;

                        // these cultures use the SimSun font
                        case "zh_CN.lproj":
                            font = new System.Windows.Media.FontFamily("SimSun");
                            break;

                        case "ja_JP.lproj":
                            font = new System.Windows.Media.FontFamily("MS UI Gothic");
                            break;

                        case "ko_KR.lproj":
                            font = new System.Windows.Media.FontFamily("Gulim");
                            break;

                        // default to Arial for all other languages
                        default:
                            font = new System.Windows.Media.FontFamily("Arial");
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());

                    font = new System.Windows.Media.FontFamily("Arial");
                }

                return font;
            }
        }

        /// <summary>
        /// Builds the folder name from the normalized culture with dashes turned into underscores,
        /// so "pt-BR" gives "pt_BR.lproj".
        /// </summary>
        public string CultureFolder
        {
            get { return String.Format("{0}.lproj", Instance._cultureName.Replace('-', '_')); }
        }

        /// <summary>
        /// Keyed by application name; CreateLocalInstance always adds "Default", and lookups with
        /// an empty app name use that key.
        /// </summary>
        public Dictionary<String, XmlDataProvider> Provider { get; private set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the single instance: it resolves the paths, creates the Default provider, applies
        /// the current UI culture and turns on the English fallback. Errors are written to the
        /// console.
        /// </summary>
        private static void CreateLocalInstance(string tmxFileXmlContent = null)
        {
            if (_instance != null)
                return;

            try
            {
                _instance = new LocaleMgr();
                // Must run before the file load below, because LocaleFilePath is derived from
                // LocaleFolder and LocaleFile, which GetPaths fills.
                _instance.GetPaths();

                XmlDataProvider provider = new XmlDataProvider();
                provider.Document = new XmlDocument();
                // With neither XML text nor an existing file, the Default provider keeps an empty
                // document and every lookup returns its tuid.
                if (tmxFileXmlContent != null)
                {
                    provider.Document.LoadXml(tmxFileXmlContent);
                }
                else if (!string.IsNullOrEmpty(LocaleMgr.LocaleFilePath) && File.Exists(LocaleMgr.LocaleFilePath))
                {
                    provider.Document.Load(LocaleMgr.LocaleFilePath);
                }

                _instance.Provider = new Dictionary<String, XmlDataProvider>();
                _instance.Provider.Add("Default", provider);

                // Changes the thread cultures to normalized values and fills the culture folders
                // and ThreeLetterCode.
                _instance.SetLocaleInfo(CultureInfo.CurrentUICulture.Name);

                // Set after the culture so it applies to every lookup made through the returned
                // instance.
                _instance.UseEnglishIfKeyNotFound = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Fills LocaleFolder and LocaleFile only when they are still empty, so values assigned
        /// before the instance is created take precedence.
        /// </summary>
        private void GetPaths()
        {
            try
            {
                //  If the locale folder has not been set externally,
                //  use the Locale folder beside the executable
                if (string.IsNullOrEmpty(LocaleMgr.LocaleFolder))
                {
                    string exepath = LocaleMgr.GetExecutableDirectory();

                    // Strip the file:\ prefix of the code base path
                    if (exepath.StartsWith(@"file:\"))
                    {
                        exepath = exepath.Substring(6);
                    }
                    LocaleMgr.LocaleFolder = Path.Combine(exepath, "Locale");
                }

                if (String.IsNullOrEmpty(LocaleMgr.LocaleFile))
                {
                    // A missing "Locale" setting leaves LocaleFile null, so LocaleFilePath stays
                    // empty and no file is loaded.
                    LocaleMgr.LocaleFile = ConfigurationManager.AppSettings["Locale"];
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// The thread cultures get the name as given, while the stored name, folders and
        /// three-letter code use the normalized form; for example, "de-AT" sets de-AT cultures but
        /// stores "de-DE" and "de_DE.lproj". An unknown name throws on the first line and leaves
        /// all stored values unchanged.
        /// </summary>
        private void SetLocaleInfo(string name)
        {
            if (name == _cultureName)
                return;

            try
            {
                // CreateSpecificCulture accepts a neutral name such as "de" and returns a specific
                // culture, which formatting needs; the UI culture keeps the name as given.
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(name);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);

                _cultureName = GetCultureName(name);

                // LocaleFolder is static while LocaleDir belongs to the instance; both must be set
                // before this combine, which uses the culture just stored.
                LocaleDir = Path.Combine(LocaleMgr.LocaleFolder, CultureFolder);

                CommonLocaleAppCultureFolder = Path.Combine(CommonLocaleAppFolder, CultureFolder);

                // Reads the UI culture set above, so the code follows the raw name, not the
                // normalized one.
                ThreeLetterCode = ConvertThreeLetterWindowsLanguageName(CultureInfo.CurrentUICulture.ThreeLetterWindowsLanguageName);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Turns escaped line breaks and positional placeholders in a TMX segment into a .NET
        /// format string, then trims trailing whitespace.
        /// </summary>
        private static String AdjustString(String stringToAdjust)
        {
            string adjustedString = stringToAdjust;

            try
            {
                // if strings contain "\\n" this means a literal Newline as the result should be.
                // so, change it to the Cr/Lf.
                if (stringToAdjust.Contains(@"\n"))
                {
                    adjustedString = stringToAdjust.Replace(@"\n", Environment.NewLine);
                }

                // if strings contain "/n" this means a literal Newline as the result should be.
                // so, change it to the Cr/Lf.
                if (stringToAdjust.Contains(@"/n"))
                {
                    // Works on the already adjusted text, so both \n and /n in one segment are
                    // replaced.
                    adjustedString = adjustedString.Replace(@"/n", Environment.NewLine);
                }

                // adjust the multiple parameters
                adjustedString = adjustedString.Replace("%1$@", "{0}");
                // Each %n$@ becomes index n−1, so "%2$@ of %1$@" becomes "{1} of {0}", ready for
                // String.Format; only %1 to %9 are mapped.
                adjustedString = adjustedString.Replace("%2$@", "{1}");
                adjustedString = adjustedString.Replace("%3$@", "{2}");
                adjustedString = adjustedString.Replace("%4$@", "{3}");
                adjustedString = adjustedString.Replace("%5$@", "{4}");
                adjustedString = adjustedString.Replace("%6$@", "{5}");
                adjustedString = adjustedString.Replace("%7$@", "{6}");
                adjustedString = adjustedString.Replace("%8$@", "{7}");
                adjustedString = adjustedString.Replace("%9$@", "{8}");

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            // TrimEnd(null) trims all trailing whitespace, including a line break produced by a
            // final \n.
            return adjustedString.TrimEnd(null);
        }

        #endregion
    }
}
