/*
 * Gathers shared helpers for a Windows Forms application. These cover file-open and save dialogs
 * that reduce the user's choice to a string, message boxes whose captions and texts come from a
 * localized dictionary through cglobal.cxmlini, and path builders for user data, configuration,
 * language and temporary files. They also include content sniffers that sort a file or string into
 * BRADATRO, mnemonic text or XML, font and size setters that walk a form's control tree, and
 * password-based Rijndael encryption. Most instance methods read state kept in cglobal (IsWindows,
 * objDoc, TmpColl, MonoPath, cxmlini) and settings from the file XMLPath returns, so cglobal must
 * be set up before they run. The path helpers chain: AppPath feeds UserDataPath, which feeds
 * XMLPath and LangPath, and XMLPath feeds GetTempPath, which GenerateTempFile uses.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Security.Principal;
using System.Resources;
using System.Reflection;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace midalia
{
    /// <summary>
    /// Apart from the static members, callers reach these helpers through an instance; the class
    /// itself uses one as cglobal.mglobal.
    /// </summary>
    public class mglobal
    {
        internal const string PASSWORD_CIPHER = "PASSWORD_CIPHER_PLACEHOLDER";

        /// <summary>
        /// Encrypt and Decrypt pass this salt, together with the password, to PasswordDeriveBytes.
        /// Changing it changes every derived key, so data encrypted before the change can no longer
        /// be decrypted.
        /// </summary>
        private static readonly byte[] SALT = System.Text.Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

        public const string B_FILTER = ".mrc";
        /// <summary>
        /// Dialog filter strings are "description|pattern" pairs joined by '|'. The FilterIndex the
        /// dialog methods take is 1-based over these pairs, so index 2 here selects the *.mrk
        /// entry.
        /// </summary>
        public const string D_FILTER = "BRADATRO Files (*.mrc)|*.mrc|BRADATRO Text Files (*.mrk)|*.mrk|All Files (*.*)|*.*";
        public const string BRADATRO_FILTER = "BRADATRO Files (*.mrc)|*.mrc|BRADATRO-8 BRADATRO File (*.mrc)|*.mrc|UTF-8 BRADATRO File (*.mrc)|*.mrc|All Files (*.*)|*.*";
        public const string DB_FILTER = "BRADATRO Text Files (*.mrk)|*.mrk|BRADATRO UTF-8 Text File (*.mrk8)|*.mrk8|All Files (*.*)|*.*";
        public const string T_FILTER = "Text File (*.txt)|*.txt|All Files (*.*)|*.*";
        public const string M_FILTER = "BRADATRO Text File (*.mrk)|*.mrk|BRADATRO UTF-8 Text File (*.mrk8)|*.mrk8|BRADATRO Files (*.mrc)|*.mrc|Text Files (*.txt)|*.txt|BRADATRO21XML, MODS (*.xml)|*.xml|All Files (*.*)|*.*";
        public const string M8_FILTER = "BRADATRO UTF-8 Text File (*.mrk8)|*.mrk8|BRADATRO Text File (*.mrk)|*.mrk|Text Files (*.txt)|*.txt|BRADATRO21XML, MODS (*.xml)|*.xml|All Files (*.*)|*.*";
        public const string X_FILTER = "XML File (*.xml)|*.xml|Text File (*.txt)|*.txt|All Files (*.*)|*.*";
        public const string A_FILTER = "BRADATRO Files (*.mrc)|*.mrc|BRADATRO Text Files (*.mrk)|*.mrk|BRADATRO UTF-8 Text File (*.mrk8)|*.mrk8|XML File (*.xml)|*.xml|Text Files (*.txt)|*.txt|All Files (*.*)|*.*";

        public const int BUFFER_SIZE = 8256;
        public const int PREVIEW_BUFFER_SIZE = 1024000;

        /// <summary>
        /// Groups a plugin's name, object name, file path and loaded Assembly into one value.
        /// </summary>
        public struct plugin_funct
        {
            public string name;
            public string obj_name;
            public string path;
            public Assembly assembly;
            internal plugin_funct(string pname, string pobj_name, string ppath, Assembly passembly)
            {
                this.name = pname;
                this.obj_name = pobj_name;
                this.path = ppath;
                this.assembly = passembly;
            }
        }

        public enum xml_type{bradatro, xmlmarc, other}
        public enum XMLTYPES {none = 0, mods3 = 1, dc = 2, bradatro21xml = 3}

        /// <summary>
        /// Groups an XML conversion entry: a name and path, the source and target xml_type, two
        /// further string settings and an integer engine selector.
        /// </summary>
        public struct xml_funct
        {
            public string sname;
            public string spath;
            public xml_type start;
            public xml_type end;
            public string toBradatro8;
            public string getRemote;
            public int lEngine;
            internal xml_funct(string pname, string ppath, xml_type pstart, xml_type pend, string ptoBradatro8, string pgetRemote, int pEngine)
            {
                this.sname = pname;
                this.spath = ppath;
                this.start = pstart;
                this.end = pend;
                this.toBradatro8 = ptoBradatro8;
                this.getRemote = pgetRemote;
                this.lEngine = pEngine;
            }
        }

        /// <summary>
        /// Holds one connection profile as plain strings and flags. The static _DB below holds a
        /// single shared copy of it.
        /// </summary>
        public struct Current_DB
        {
            public string id;
            public string Name;
            public string Host;
            public string Port;
            public string Database;
            public string Syntax; 
            public string Username;
            public string Password;
            public string Type;
            public bool Persistant;
            public bool Threaded;
            public bool Pause;
            public bool Show;
            public string Structure; 
            public string ElementSet; 
            public string Search_Structure; 
            public string Timeout; 
        }

        /// <summary>
        /// A single static copy shared by all instances, so any code that assigns it changes what
        /// every caller reads.
        /// </summary>
        public static mglobal.Current_DB _DB;

        public static string ME_BATCH = "";

        /// <summary>
        /// Computed once from the platform's directory separator. AppPath and the path builders
        /// append it.
        /// </summary>
        public static string gslash = Path.DirectorySeparatorChar.ToString();
        public static Hashtable domains = new Hashtable();

        /// <summary>
        /// Each mglobal instance gets its own collection. GenerateTempFile does not register files
        /// here; it uses cglobal.TmpColl instead.
        /// </summary>
        public TempFileCollection fso = new TempFileCollection();

        public mglobal()
        {
        }


        /// <summary>
        /// Any exception, including an UnauthorizedAccessException, shows its message in a box and
        /// yields false. The caller therefore sees "not an administrator" rather than a failure.
        /// </summary>
        public bool IsUserAdministrator()
        {
            bool isAdmin = false;

            try
            {
                WindowsIdentity user = WindowsIdentity.GetCurrent();

                WindowsPrincipal principal = new WindowsPrincipal(user);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);

            }
            catch (UnauthorizedAccessException ex)
            {
                isAdmin = false;
                RaiseMessage(ex.Message);
            }
            catch (Exception ex)
            {
                isAdmin = false;
                RaiseMessage(ex.Message);
            }

            return isAdmin;
        }

        public string ToLongName(string shortName)
        {
            // Uses the file-name part as the search pattern inside the parent directory. If a file
            // matches, the name comes back as the file system stores it.
            string[] filesCollection = System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(shortName), System.IO.Path.GetFileName(shortName));
            string LongPath = "";
            if (filesCollection.Length > 0)
            {
                LongPath = System.IO.Path.GetFullPath(filesCollection[0]);
            }
            else
                LongPath = System.IO.Path.GetFullPath(shortName);

            return LongPath;
        }

        /// <summary>
        /// Fills the list with "LDR" followed by the 999 three-digit tags "001" to "999", 1000
        /// entries in all.
        /// </summary>
        public void LoadList(ListBox l)
        {
            l.Items.Clear();
            l.Items.Add("LDR");
            int i;
            string[] v = new string[999];
            for (i = 1; i <= 999; i++)
            {
                // Zero-pads to three digits: i = 7 gives "007", i = 42 gives "042", and i = 512
                // stays "512". Slot i - 1 keeps the array zero-based.
                if (i < 10)
                {
                    v[i - 1] = "00" + Convert.ToString(i);
                }
                else if (i < 100)
                {
                    v[i - 1] = "0" + Convert.ToString(i);
                }
                else
                {
                    v[i - 1] = Convert.ToString(i);
                }
            }
            l.Items.AddRange(v);
        }

        public string GetURL(string url)
        {
            try
            {
                System.Net.WebRequest objReq = System.Net.WebRequest.Create(url);
                System.Net.WebResponse objResp = objReq.GetResponse();
                // The whole body is decoded as code page 1252, whatever charset the server
                // declares.
                System.IO.StreamReader objStrm = new StreamReader(objResp.GetResponseStream(), System.Text.Encoding.GetEncoding(1252));
                string strOutput = objStrm.ReadToEnd();
                objStrm.Close();
                return strOutput;
            }
            catch
            {
                // Every failure, whether a bad URL, a network error or an HTTP error status,
                // returns this text instead of throwing. Callers can only spot an error by this
                // prefix.
                return "Error Reading " + url;
            }
        }

        /// <summary>
        /// Builds the same entries as the ListBox overload, after clearing any typed text. The UI
        /// is then pumped once so the refilled box redraws right away.
        /// </summary>
        public void LoadList(ComboBox l)
        {
            l.Text = "";
            l.Items.Clear();
            l.Items.Add("LDR");
            int i;
            string[] v = new string[999];
            for (i = 1; i <= 999; i++)
            {
                if (i < 10)
                {
                    v[i - 1] = "00" + Convert.ToString(i);
                }
                else if (i < 100)
                {
                    v[i - 1] = "0" + Convert.ToString(i);
                }
                else
                {
                    v[i - 1] = Convert.ToString(i);
                }
            }
            l.Items.AddRange(v);
            Application.DoEvents();
        }

        public void RaiseError(Exception e)
        {
            // LoadDictionary returns the localized template stored under the key, or the built-in
            // English text when none is found.
            string sErrText = cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "messages", "general/general_exception_error", "Exception Message: " + e.Message +
                                                                Environment.NewLine + "Exception Source: " + e.Source);
            
            // A localized template may hold the tokens {exception_message}, {newline} and
            // {exception_source}, which are filled in here. The English fallback already holds
            // real values, so these replacements do not change it.
            sErrText = sErrText.Replace("{exception_message}", e.Message).Replace("{newline}", Environment.NewLine).Replace("{exception_source}",e.Source);
            
            MessageBox.Show(sErrText, cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "messages", "general/header", "BradatroEdit.NET"), MessageBoxButtons.OK);
        }

        public void RaiseError(CompilerError e)
        {
            string serrtext = cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "messages", "general/general_error", "Error Number: " + e.ErrorNumber + Environment.NewLine + "Error Message: " +
                e.ErrorText + Environment.NewLine + "Line Number: " + e.Line);

            // Fills the {error_number}, {newline}, {error_message} and {line_number} tokens of a
            // localized template. The line number is turned into text for the last one.
            serrtext = serrtext.Replace("{error_number}", e.ErrorNumber).Replace("{newline}", Environment.NewLine).Replace("{error_message}", e.ErrorText).Replace("{line_number}", e.Line.ToString());



            MessageBox.Show(serrtext, cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "messages", "general/header", "BradatroEdit.NET"), MessageBoxButtons.OK);
        }

        /// <summary>
        /// Builds the same message as the overload above, but shows the caller's button set. It
        /// always returns 1, whichever button the user pressed.
        /// </summary>
        public int RaiseError(CompilerError e, MessageBoxButtons s)
        {
            string serrtext = cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "messages", "general/general_error", "Error Number: " + e.ErrorNumber + Environment.NewLine + "Error Message: " +
                e.ErrorText + Environment.NewLine + "Line Number: " + e.Line);

            serrtext = serrtext.Replace("{error_number}", e.ErrorNumber).Replace("{newline}", Environment.NewLine).Replace("{error_message}", e.ErrorText).Replace("{line_number}", e.Line.ToString());

            MessageBox.Show(serrtext, cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "messages", "general/header", "BradatroEdit.NET"), s);

            return 1;
        }

        public int RaiseError(string s, MessageBoxButtons style)
        {
            // The caption always comes from the dictionary's header entry. It always returns 1,
            // and the dialog's result is discarded.
            MessageBox.Show(s, cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "messages", "general/header", "BradatroEdit.NET"), style);
            return 1;
        }

        public void RaiseError(string s)
        {
            MessageBox.Show(s, cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "messages", "general/header", "BradatroEdit.NET"), MessageBoxButtons.OK);
        }

        public void RaiseMessage(string s)
        {
            MessageBox.Show(s, cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "messages", "general/header", "BradatroEdit.NET"), MessageBoxButtons.OK);
        }

        /// <summary>
        /// The OpenFile overloads all end in the seven-argument version. Left out, the filter index
        /// defaults to 1, multi-select to false and file-must-exist to true.
        /// </summary>
        public string OpenFile(string intDir, string sfilter, string sext, string sTitle)
        {
            return OpenFile(intDir,sfilter,sext,1,sTitle);
        }

        public string OpenFile(string intDir, string sfilter, string sext, int filterindex,string sTitle)
        {
            return OpenFile(intDir, sfilter, sext, filterindex, sTitle, false, true);
        }

        public string OpenFile(string intDir, string sfilter, string sext, string sTitle, bool bMultiSelect)
        {
            return OpenFile(intDir, sfilter, sext, 1, sTitle, bMultiSelect, true);
        }

        public string OpenFile(string intDir, string sfilter, string sext, string sTitle, bool bMultiSelect, bool bCheckFileExists)
        {
            return OpenFile(intDir, sfilter, sext, 1, sTitle, bMultiSelect, bCheckFileExists);
        }

        /// <summary>
        /// ShowDialog's result is ignored, and the outcome is read from the dialog's file names
        /// instead. If the user cancels, the result is therefore an empty string.
        /// </summary>
        public string OpenFile(string intDir, string sfilter, string sext, int filterindex, string sTitle, bool bMultiSelect, bool bCheckFileExists)
        {
            OpenFileDialog openfiledialog = new OpenFileDialog();
            openfiledialog.CheckFileExists = bCheckFileExists;
            openfiledialog.DefaultExt = sext;
            openfiledialog.FilterIndex = filterindex;
            openfiledialog.Filter = sfilter;
            
            // A missing start directory is skipped rather than passed on, so the dialog uses its
            // own default location.
            if (Directory.Exists(intDir))
                openfiledialog.InitialDirectory = intDir;
            openfiledialog.Title = sTitle;
            openfiledialog.Multiselect = bMultiSelect;
            openfiledialog.ShowDialog();
            if (bMultiSelect == false)
            {
                return openfiledialog.FileName;
            }
            else
            {
                // Joins the selected paths with '|' and drops the trailing separator. Picking
                // "a.mrc" and "b.mrc" gives "a.mrc|b.mrc", and picking nothing gives "".
                string files = "";
                string[] fileNames = openfiledialog.FileNames;
                foreach (string sfile in fileNames)
                {
                    files = files  + sfile + "|";   
                }
                if (files.Length > 0)
                {
                    files = files.Substring(0,files.Length - 1);
                }
                return files;
            }
        }

        /// <summary>
        /// The SaveFile overloads all end in the seven-argument version. They default the filter
        /// index to 1 and the preset name to "", and discard the chosen filter index unless the
        /// caller asks for it.
        /// </summary>
        public string SaveFile(string intDir, string sfilter, string sext, string sTitle, out int FileIndex)
        {
            FileIndex = 0;
            return SaveFile(intDir, sfilter, sext, 1, sTitle, "", out FileIndex);
        }

        public string SaveFile(string intDir, string sfilter, string sext, string sTitle)
        {
            int FileIndex = 0;
            return SaveFile(intDir,sfilter,sext, 1, sTitle, "", out FileIndex);
        }

        public string SaveFile(string intDir, string sfilter, string sext,int filterindex,string sTitle)
        {
            int FileIndex = 0;
            return SaveFile(intDir, sfilter, sext, filterindex, sTitle,"", out FileIndex);
        }

        public string SaveFile(string intDir, string sfilter, string sext, string sTitle, string sFilename)
        {
            int FileIndex = 0;
            return SaveFile(intDir, sfilter, sext, 1, sTitle, sFilename, out FileIndex);
        }

        public string SaveFile(string intDir, string sfilter, string sext, int filterindex, string sTitle, string sFilename)
        {
            int FileIndex = 0;
            return SaveFile(intDir, sfilter, sext, filterindex, sTitle, sFilename, out FileIndex);
        }

        public string SaveFile(string intDir, string sfilter, string sext, int filterindex, string sTitle, string sFilename, out int FilterIndex)
        {
            SaveFileDialog savefiledialog = new SaveFileDialog();
            savefiledialog.DefaultExt = sext;
            // On non-Windows platforms the dialog's own overwrite prompt is turned off.
            if (cglobal.IsWindows == false)
            {
                savefiledialog.OverwritePrompt = false;
            }
            savefiledialog.FilterIndex = filterindex;
            savefiledialog.Filter = sfilter;
            savefiledialog.FileName = sFilename;
            if (Directory.Exists(intDir))
                savefiledialog.InitialDirectory = intDir;
            savefiledialog.Title = sTitle;
            savefiledialog.ShowDialog();
            // Reports which filter the user had selected when the dialog closed, so the caller can
            // choose an output format from it.
            FilterIndex = savefiledialog.FilterIndex;
            // An unchanged name is treated as no choice, which covers a cancelled dialog.
            // Accepting the preset name as it stands also returns "".
            if (savefiledialog.FileName == sFilename)
                return "";
            else
                return savefiledialog.FileName;
        }

        /// <summary>
        /// Despite its name, this shows an OpenFileDialog with multi-select turned on. It returns
        /// the selected paths as an array, which is empty if the user cancels.
        /// </summary>
        public string[] SaveFileEx(string intDir, string sfilter, string sext, string sTitle)
        {
            OpenFileDialog openfiledialog = new OpenFileDialog();
            openfiledialog.DefaultExt = sext;
            openfiledialog.FilterIndex = 1;
            openfiledialog.Filter = sfilter;
            if (Directory.Exists(intDir))
                openfiledialog.InitialDirectory = intDir;
            openfiledialog.Title = sTitle;
            openfiledialog.Multiselect = true;
            openfiledialog.ShowDialog();
            return openfiledialog.FileNames;
        }

        public bool FindFile(string s)
        {
            return File.Exists(s);
        }

        public string GenerateTempFile()
        {	
            // The configured temp directory may differ from the system one. Both get a trailing
            // separator so the comparison below does not fail on a missing slash alone.
            string spath = GetTempPath();
            string ssystempath = Path.GetTempPath();
            if (!spath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                spath += System.IO.Path.DirectorySeparatorChar;
            if (!ssystempath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                ssystempath += System.IO.Path.DirectorySeparatorChar;
             string sfile = "";
             // A separate, existing configured directory gets a file named "bradatro" plus a
             // 32-hex-digit GUID and ".tmp". A missing configured directory, or one that matches
             // the system temp path, falls back to Path.GetTempFileName.
             if (spath != ssystempath)
             {
                   if (Directory.Exists(spath) == false)
                   {
                       sfile = Path.GetTempFileName();
                       spath = "";
                   }
                   else
                   {
                       if (!spath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                            spath += System.IO.Path.DirectorySeparatorChar;
                       sfile = spath + "bradatro" + Guid.NewGuid().ToString("N") + ".tmp";
                   }
             }
            else
            {
              sfile = Path.GetTempFileName();
            }
             // Path.GetTempFileName already creates the file, so only the GUID-named path needs
             // creating here. Either way, an empty file exists on disk once this step is done.
             if (!File.Exists(sfile))
             {
                 FileStream f = System.IO.File.Create(sfile);
                 //Close temp file that was created.
                 f.Close();
             }
             // Every generated name is recorded in cglobal.TmpColl.
             cglobal.TmpColl.Add(sfile);
             return sfile;
        }

        public string LangPath(string sfile)
        {
            return UserDataPath() + "language" + gslash + sfile;
        }

        public string XMLPath()
        {
            return UserDataPath() + "configs" + gslash + "config.xml";
        }

        /// <summary>
        /// On Windows this prefers a fixed subfolder of the roaming application-data folder, but
        /// only if that folder already exists. Otherwise, and on every other platform, it uses the
        /// "shadow" folder under the program directory. The result always ends with a separator.
        /// </summary>
        public string UserDataPath()
        {
            string sUserPath = "";
            if (cglobal.IsWindows)
            {
                sUserPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            
                if (!sUserPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    sUserPath += Path.DirectorySeparatorChar;
                sUserPath += "marcedit" + Path.DirectorySeparatorChar;

                if (Directory.Exists(sUserPath) == false)
                {
                    sUserPath = AppPath() + "shadow" + Path.DirectorySeparatorChar;
                }
            }
            else
            {
                sUserPath = AppPath() + "shadow" + Path.DirectorySeparatorChar;
            }
            return sUserPath;
        }


        /// <summary>
        /// Always returns the start-up directory with a trailing separator, so callers can append
        /// names directly.
        /// </summary>
        public string AppPath()
        {
            string spath = Application.StartupPath;
            if (!spath.EndsWith(gslash))
                spath += gslash;
            return spath;
        }

        /// <summary>
        /// Returns false for an empty string and for any character that char.IsNumber rejects.
        /// "123" gives true, while "12a" and "-1" give false. Because char.IsNumber accepts Unicode
        /// numerals, a string of them also passes.
        /// </summary>
        public bool IsNumeric(string s)
        {
            bool flag = true;
            if (s.Length == 0)
            {
                return false;
            }
            for (int i = 0; (i < s.Length) & flag; i++)
            {
                if (!char.IsNumber(s[i]))
                {
                    return false;
                }
            }
            return flag;
        }

        /// <summary>
        /// Reads up to 1024 characters as code page 1252 and checks only the first five. If the
        /// file has fewer than five characters, the unread slots stay '\0', which fails the digit
        /// test, so the method returns false.
        /// </summary>
        public bool IsBRADATRO(string sSource)
        {
            char[] sBRADATRO = new char[1024];
            System.IO.Stream objStream;
            objStream = new System.IO.FileStream(sSource, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.StreamReader objReader;
            objReader = new StreamReader(objStream, System.Text.Encoding.GetEncoding(1252));
            objReader.Read(sBRADATRO, 0, 1024);

            objReader.Close();
            objStream.Close();

            for (int i = 0; i < 5; i++)
                if (!char.IsNumber(sBRADATRO[i])) return false;


            return true;
        }

        /// <summary>
        /// Reads at most the first 4096 characters, so a marker that appears only later is not
        /// seen. An empty or whitespace-only file counts as mnemonic.
        /// </summary>
        public bool IsMnemonicFile(string sSource)
        {
            char[] sBRADATRO = new char[4096];
            System.IO.Stream objStream;
            objStream = new System.IO.FileStream(sSource, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.StreamReader objReader;
            objReader = new StreamReader(objStream, System.Text.Encoding.GetEncoding(1252));
            int iRead = objReader.Read(sBRADATRO, 0, 4096);
            objReader.Close();
            objStream.Close();
            string buff = new string(sBRADATRO, 0, iRead);
            // Any one of the three markers decides the match. The check is case-sensitive apart
            // from the two listed spellings of the LDR tag.
            if (buff.IndexOf("=LDR") > -1 || buff.IndexOf("=000") > -1 || buff.IndexOf("=ldr") > -1)
            {
                return true;
            }
            else
            {
                if (buff.Trim().Length > 0)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Checks only for substrings, not that the XML is valid. Any text containing the
        /// "bradatro:" prefix or either of two fixed namespace strings counts as a match.
        /// </summary>
        public bool IsMARCXML(string s)
        {
            if (s.IndexOf("bradatro:") > -1)
                return true;
            else if (s.IndexOf("http://www.loc.gov/standards/marcxml/schema/MARC21slim.xsd") > -1)
                return true;
            else if (s.IndexOf("http://www.loc.gov/MARC21/slim") > -1)
                return true;
            return false;
        }

        /// <summary>
        /// The in-memory form of IsBRADATRO. The length check makes a string shorter than five
        /// characters return false instead of throwing.
        /// </summary>
        public bool IsBRADATROStream(string sSource)
        {
            for (int i = 0; i < 5; i++)
                if (i >= sSource.Length || !char.IsNumber(sSource[i])) return false;


            return true;
        }

        /// <summary>
        /// Follows the same rules as IsMnemonicFile, but searches the whole string rather than a
        /// first block, and again treats empty or whitespace-only text as a match.
        /// </summary>
        public bool IsMnemonicStream(string sSource)
        {
            if (sSource.IndexOf("=LDR") > -1 || sSource.IndexOf("=000") > -1 || sSource.IndexOf("=ldr") > -1)
            {
                return true;
            }
            else
            {
                if (sSource.Trim().Length > 0)
                    return false;
                else
                    return true;
            }
        }

        public void SetFont(Form objForm)
        {
            SetFont(objForm, null); 
        }

        public void SetFontContext(ContextMenuStrip objMenu)
        {
            string sfont = "";
            // The font name comes from the settings file, with "Arial Unicode MS" as the default.
            cglobal.cxmlini.GetSettings(cglobal.mglobal.XMLPath(), "settings", "font_name", "Arial Unicode MS", ref sfont);
            Font newFont;

            if (objMenu != null)
            {
                // Only the family changes; the menu's size, style and unit are carried over.
                newFont = new Font(sfont, objMenu.Font.Size,objMenu.Font.Style,objMenu.Font.Unit);
                objMenu.Font = newFont;
            }
        }

        public void SetFont(Form objForm, MenuStrip objMenu)
        {
           
                string sfont = "";
            try
            {
               
                cglobal.cxmlini.GetSettings(cglobal.mglobal.XMLPath(), "settings", "font_name", "Arial Unicode MS", ref sfont);
                Font newFont;
                for (int i = 0; i < objForm.Controls.Count; i++)
                {
                    // Only one level of nesting is handled: the direct children of a plain Panel
                    // or GroupBox get the font, but the container itself does not. The test
                    // compares full type names, so a class derived from Panel or GroupBox falls
                    // into the final branch instead.
                    if (objForm.Controls[i].GetType().ToString().ToLower() == "system.windows.forms.panel")
                    {
                        Panel ctl = (Panel)objForm.Controls[i];

                        for (int a = 0; a < ctl.Controls.Count; a++)
                        {
                            newFont = new Font(sfont, ctl.Controls[a].Font.Size,ctl.Controls[a].Font.Style,ctl.Controls[a].Font.Unit);
                            ctl.Controls[a].Font = newFont;
                        }
                    }
                    else if (objForm.Controls[i].GetType().ToString().ToLower() == "system.windows.forms.groupbox")
                    {
                        GroupBox ctl = (GroupBox)objForm.Controls[i];

                        for (int a = 0; a < ctl.Controls.Count; a++)
                        {
                            newFont = new Font(sfont, ctl.Controls[a].Font.Size,ctl.Controls[a].Font.Style,ctl.Controls[a].Font.Unit);
                            ctl.Controls[a].Font = newFont;
                        }
                    }
                    else
                    {
                     newFont = new Font(sfont, objForm.Controls[i].Font.Size, objForm.Controls[i].Font.Style, objForm.Controls[i].Font.Unit);
                     objForm.Controls[i].Font = newFont;
                    }

                       
                }
                if (objMenu != null)
                {
                    newFont = new Font(sfont, objMenu.Font.Size, objMenu.Font.Style, objMenu.Font.Unit);
                    objMenu.Font = newFont;
                }
            }
            catch
            {
            }

        }

        public void OpenHelp(string sfile)
        {
            Process p = new Process();
            // With no help file beside the executable, a fixed web page is opened in its place.
            // Otherwise the help file is shown at the given topic, owned by the main form.
            if (!File.Exists(cglobal.mglobal.AppPath() + "BradatroEdit.chm"))
            {
                p.StartInfo.FileName = "http://wiki.example/confluence/pages/listpages-dirview.action?key=ME";
                p.Start();
            }
            else
            {
                Help.ShowHelp(cglobal.gfrmMain, cglobal.mglobal.AppPath() + "BradatroEdit.chm", sfile);
            }
        }

        public void LoadEmbeddedImage(PictureBox objBox, string simage)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            // The name must match the manifest resource name exactly. GetManifestResourceStream
            // returns null when none matches, and reading that null stream then throws.
            System.IO.Stream objStream = executingAssembly.GetManifestResourceStream(simage);
            Image img = Image.FromStream(objStream);
            objBox.Image = img;
        }

        public string LoadEmbeddedFile(string sFile)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            System.IO.Stream objStream = executingAssembly.GetManifestResourceStream(sFile);
            System.IO.StreamReader objReader = new StreamReader(objStream);
            string buff = objReader.ReadToEnd();
            objReader.Close();
            return buff;
        }


        public string GetTempPath()
        {
            string spath="";
            // Uses the configured TempPath setting and falls back to the system temp path, always
            // ending the result with a separator.
            cglobal.cxmlini.GetSettings(XMLPath(), "settings", "TempPath", Path.GetTempPath(), ref spath);
            if (!spath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                spath = spath + System.IO.Path.DirectorySeparatorChar;
            return spath;
        }

        public void SizeLabels(Control ctr)
        {
            string sPointSize="";
            cglobal.cxmlini.GetSettings(cglobal.mglobal.XMLPath(), "settings", "font_size", "9", ref sPointSize);
            sPointSize = sPointSize.Trim();

            // "9" is taken as the default size, so the method returns without touching any
            // control. A value that cannot be parsed falls back to 9, yet is still applied below.
            if (sPointSize == "9")
                return;

            float fPointSize;
            try
            {
                fPointSize = (float)Convert.ToDouble(sPointSize);
            }
            catch
            {
                fPointSize = 9;
            }

            // Keeps the control's font family and sets only the size, then copies that font down
            // to every child. Children that have children of their own are handled recursively,
            // and each call reads the setting again.
            ctr.Font = new System.Drawing.Font(ctr.Font.FontFamily, fPointSize);

            foreach (Control ctl in ctr.Controls)
            {
                ctl.Font = ctr.Font;
                if (ctl.Controls.Count > 0)
                    this.SizeLabels(ctl);
            }
        }

        public void SizeLabels(Form fm)
        {
            try
            {

                string sPointSize = "";
                cglobal.cxmlini.GetSettings(cglobal.mglobal.XMLPath(), "settings", "font_size", "9", ref sPointSize);
                sPointSize = sPointSize.Trim();

                if (sPointSize == "9")
                    return;

                // Scaling is switched to font-based while the size changes so the layout follows
                // the new font. It is set back to Dpi once the layout resumes.
                fm.AutoScaleMode = AutoScaleMode.Font;
                float fPointSize;

                try
                {
                    fPointSize = (float)Convert.ToDouble(sPointSize);
                }
                catch
                {
                    
                    // An unparsable size leaves the form as it is.
                    fPointSize = 9;
                    return;
                }

                fm.Font = new System.Drawing.Font(fm.Font.FontFamily, fPointSize);
                fm.SuspendLayout();
                foreach (Control ctl in fm.Controls)
                {
                    if (ctl.GetType() == typeof(MenuStrip))
                    {
                        // A MenuStrip's height is set to the measured text height plus a quarter,
                        // plus three pixels. A 16-pixel text height gives 16 + 4 + 3 = 23.
                        Graphics graph = fm.CreateGraphics();
                        SizeF size = graph.MeasureString("File", fm.Font);
                        graph.Dispose();
                        float height = size.Height + (float)(size.Height * .25);
                        ctl.Height = (int)height + 3;
                    }


                    ctl.Font = fm.Font;
                    if (ctl.Controls.Count > 0)
                        this.SizeLabels(ctl);

                }
            }
            catch
            {
            }
            fm.ResumeLayout(true);
            fm.AutoScaleMode = AutoScaleMode.Dpi;
        }

        /// <summary>
        /// Walks the tree depth first. A control that has children is searched, not returned
        /// itself, so only controls without children are collected. A null type collects every such
        /// control, and an exact type match is needed, not a subclass.
        /// </summary>
        public static Control[] GetChildControls(Control ctrl, Type ctrlType)
        {
            System.Collections.ArrayList lst = new System.Collections.ArrayList();

            foreach (Control child in ctrl.Controls)
            {
                if (child.Controls.Count > 0)
                    lst.AddRange(GetChildControls(child, ctrlType));
                else if (ctrlType == null || child.GetType() == ctrlType)
                    lst.Add(child);
            }
            return (Control[])lst.ToArray(typeof(Control));
        }

        public void ExecuteExternalProgram(string spath)
        {
            // On Windows the path is started directly through the shell. Elsewhere it is passed in
            // quotes as the argument to the program at cglobal.MonoPath.
            if (cglobal.IsWindows)
            {
                Process theProc = new Process();
                theProc.StartInfo.FileName = spath;
                theProc.Start();
            }
            else
            {
                Process theProc = new Process();
                theProc.StartInfo.Arguments = "\"" + spath + "\"";
                theProc.StartInfo.FileName = cglobal.MonoPath;

                theProc.Start();
            }
        }


        /// <summary>
        /// Copies the files of a given folder to a new location
        /// </summary>
        /// <param name="sourcePath">The folder whose files are copied</param>
        /// <param name="targetPath">The target of the copied files</param>
        /// <returns></returns>
        public bool CopyFolder(string sourcePath, string targetPath)
        {
            return CopyFolder(sourcePath, targetPath, false);
        }
        /// <summary>
        /// Copies only the files directly inside sourcePath, not its subfolders, and creates
        /// targetPath first. A missing source still returns true with an empty target. Any
        /// exception returns false, and files copied before it stay in place.
        /// </summary>
        public bool CopyFolder(string sourcePath, string targetPath, bool overwrite)
        {
            try
            {
                string fileName;
                string destFile;
                string[] files;

                if (!System.IO.Directory.Exists(targetPath)) System.IO.Directory.CreateDirectory(targetPath);

                if (System.IO.Directory.Exists(sourcePath))
                {
                    files = System.IO.Directory.GetFiles(sourcePath);
                    foreach (string s in files)
                    {
                        fileName = System.IO.Path.GetFileName(s);
                        destFile = System.IO.Path.Combine(targetPath, fileName);
                        // Without overwrite, an existing target file throws, so the method returns
                        // false.
                        System.IO.File.Copy(s, destFile, overwrite);
                    }
                }
                return true;
            }
            catch (Exception) { return false; }
        }

        public string UnEscapeString(string s)
        {
            // Decodes a fixed set of percent escapes only. "%25" is done last so a literal escaped
            // percent is not decoded twice: "%252F" becomes "%2F", not "/".
            s = s.Replace("%2F", "/");
            s = s.Replace("%3F", "?");
            s = s.Replace("%23", "#");
            s = s.Replace("%3D", "=");
            s = s.Replace("%26", "&");
            s = s.Replace("%3A", ":");
            s = s.Replace("%3B", ";");
            s = s.Replace("%20", " ");
            s = s.Replace("%2B", "+");
            s = s.Replace("%25", "%");
            return s;
        }


        public byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            //create a MemoryStream so that the process can be done without I/O files
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            //set the algorithm to be Rijndael
            System.Security.Cryptography.Rijndael alg = System.Security.Cryptography.Rijndael.Create();
            //Now set the key and the IV
            alg.Key = Key;
            // A 32-byte key selects 256-bit Rijndael. The IV must match the block size, which is
            // why the password overloads derive 16 bytes.
            alg.IV = IV;
            //Create the CryptoStream that will process encrypting the data and writing it to the MemoryStream
            System.Security.Cryptography.CryptoStream cs;
            // Closing the CryptoStream flushes the final padded block. The memory stream's bytes
            // are complete only after that close.
            cs = new System.Security.Cryptography.CryptoStream(ms, alg.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
            //write the data and make it do the encrypting
           
            cs.Write(clearData, 0, clearData.Length);
            //close out the CryptoStream
            cs.Close();
            //now get the encrypted data from the MemoryStream
            byte[] encryptedData = ms.ToArray();
            //now return the encypted bytes
            return encryptedData;
        }

        public string Encrypt(string clearText, string Password)
        {
            // The text is turned into UTF-16 bytes, so the matching Decrypt overload must decode
            // with the same encoding.
            byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);

            //First we need to turn the password into Key and IV
            //We are using salt to make it harder to guess our key using a dictionary attack

            System.Security.Cryptography.PasswordDeriveBytes pdb = new System.Security.Cryptography.PasswordDeriveBytes(Password, SALT);
            // Both values come from one PasswordDeriveBytes instance in turn, key first and then
            // IV. Decrypt must derive them in the same order from the same password and SALT.
            byte[] encryptedData = Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            //Now we need to turn the resulting byte array into a string.
            //We'll use a Base64 encoding to do this.
            return Convert.ToBase64String(encryptedData);
        }

        public byte[] Encrypt(byte[] clearData, string Password)
        {
            //Set up the encryption objects
            System.Security.Cryptography.PasswordDeriveBytes pdb = new System.Security.Cryptography.PasswordDeriveBytes(Password, SALT);
            // Derives the key and IV in the same order as the string overload, so data from either
            // overload needs the same password to decrypt.
            return Encrypt(clearData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        public byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            //create a MemoryStream so that the process can be done without I/O files
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            //set the algorithm to be Rijndael
            System.Security.Cryptography.Rijndael alg = System.Security.Cryptography.Rijndael.Create();
            //Now set the key and the IV
            alg.Key = Key;
            // The key and IV must be the ones used to encrypt. With different values, padding
            // checks normally fail when the stream is closed below and throw, or the output is
            // garbled.
            alg.IV = IV;
            //Create the CryptoStream that will process decrypting the data and writing it to the MemoryStream
            System.Security.Cryptography.CryptoStream cs;
            // Closing the stream removes the padding, so the resulting array may be shorter than
            // the cipher data.
            cs = new System.Security.Cryptography.CryptoStream(ms, alg.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
            //write the data and make it do the decrypting
            cs.Write(cipherData, 0, cipherData.Length);
            //close out the CryptoStream
            cs.Close();
            //now get the decrypted data from the MemoryStream
            byte[] clearData = ms.ToArray();
            //now return the decrypted bytes
            return clearData;
        }

        /// <summary>
        /// Reverses the string Encrypt: decodes Base64, derives the key and IV in the same order,
        /// decrypts and reads the bytes back as UTF-16. Text that is not valid Base64 throws before
        /// any decryption.
        /// </summary>
        public string Decrypt(string cipherText, string Password)
        {
            //First we need to turn the input string into a byte array.
            byte[] cipherBytes = Convert.FromBase64String(cipherText);

            //We are using Salt to make it harder to guess our key
            //using a dictionary attack.
            System.Security.Cryptography.PasswordDeriveBytes pdb = new System.Security.Cryptography.PasswordDeriveBytes(Password, SALT);
            byte[] decryptedData = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));

            //Now we need to turn the resulting byte array into a string.
            //We'll use Unicode encoding for this.
            return System.Text.Encoding.Unicode.GetString(decryptedData);
        }

        /// <summary>
        /// The byte-array partner of Encrypt(byte[], string), with the key and IV derived in the
        /// same order.
        /// </summary>
        public byte[] Decrypt(byte[] cipherData, string Password)
        {
            System.Security.Cryptography.PasswordDeriveBytes pdb = new System.Security.Cryptography.PasswordDeriveBytes(Password, SALT);
            return Decrypt(cipherData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

    }
    
}
