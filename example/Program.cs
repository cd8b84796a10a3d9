/*
 * Sets up the shared midalia state the way the host application does, lets the user pick one file
 * through the library's open dialog, and reports which record format it matches. An empty dialog
 * result skips the checks. Temporary files listed in TmpColl are deleted before Main returns.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using midalia;

namespace example
{
    static class Program
    {
        // Starts midalia as the host program does, then asks for a file and tells which record format it holds.
        [STAThread]
        static void Main()
        {
            // The globals must exist before the language document is loaded, because its path
            // comes from mglobal.
            cglobal.mglobal = new mglobal();
            cglobal.cxmlini = new cxmlini();
            cglobal.IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            cglobal.objDoc = new XmlDocument();
            cglobal.objDoc.Load(cglobal.mglobal.LangPath(cglobal.US_ENGLISH));
            cglobal.gfrmMain = null;

            string sFile = cglobal.mglobal.OpenFile("", mglobal.A_FILTER, mglobal.B_FILTER, "Open a record file");
            if (sFile != "")
            {
                string sKind;
                // The checks run in this order and the first match wins, so the whole file is read
                // as text only when both earlier checks fail.
                if (cglobal.mglobal.IsBRADATRO(sFile))
                    sKind = "a BRADATRO file";
                else if (cglobal.mglobal.IsMnemonicFile(sFile))
                    sKind = "a BRADATRO text file";
                else if (cglobal.mglobal.IsMARCXML(File.ReadAllText(sFile)))
                    sKind = "a BRADATRO XML file";
                else
                    sKind = "none of these";
                cglobal.mglobal.RaiseMessage(sFile + " is " + sKind + ".");
            }
            cglobal.DeleteTemp(cglobal.TmpColl);
        }
    }
}
