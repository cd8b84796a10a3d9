/*
 * Exercises midalia's shared globals: start-up settings, per-user data paths, language-driven
 * message boxes, file dialogs, temp files, record-format checks, file helpers, form fonts and a
 * few tools. Every class's constructor calls Host.Settings() so each test starts from the same
 * settings. Tests that change shared statics such as cglobal.objDoc, cglobal.IsWindows or
 * XDG_CONFIG_HOME restore them in a finally block, because other tests read the same statics.
 * Dialog tests run the call through Host.Answer together with an action that acts on the dialog's
 * form.
 */
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using midalia;
using Xunit;

public class StartTests
{
    /// <summary>
    /// xUnit creates a new instance for every Fact, so this reset runs before each test.
    /// </summary>
    public StartTests()
    {
        Host.Settings();
    }

    [Fact]
    public void Start_up_reads_mono_path_makes_the_main_form_and_loads_the_language_file()
    {
        // With IsWindows false, the mono_path setting is taken up at start-up. A later start-up
        // without that setting leaves MonoPath at mono.
        cglobal.IsWindows = false;
        Host.Settings("mono_path", "/opt/mono/bin/mono");
        cglobal.IsWindows = true;
        Assert.Equal("/opt/mono/bin/mono", cglobal.MonoPath);
        Host.Settings();
        cglobal.IsWindows = true;
        Assert.Equal("mono", cglobal.MonoPath);

        Assert.IsType<frmMain>(cglobal.gfrmMain);
        // DPI_MOD is the main form's horizontal DPI over 96, so a 144 DPI screen gives 1.5.
        Assert.Equal(cglobal.gfrmMain.CreateGraphics().DpiX / 96, cglobal.DPI_MOD);
        // If the header node were missing from the language document, none would come back and the
        // assert would fail.
        Assert.Equal("BradatroEdit.NET", cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "messages", "general/header", "none"));
    }

    [Fact]
    public void Files_live_in_marcedit_of_the_application_data_folder_on_Windows_else_in_shadow()
    {
        string sUser = Host.Data + "/marcedit/";
        // The shadow folder under the application path is the fallback when the marcedit folder is
        // not found.
        string sShadow = cglobal.mglobal.AppPath() + "shadow/";
        try
        {
            Assert.Equal(sUser, cglobal.mglobal.UserDataPath());
            Assert.Equal(sUser + "configs/config.xml", cglobal.mglobal.XMLPath());
            Assert.Equal(sUser + "language/us-english.xml", cglobal.mglobal.LangPath(cglobal.US_ENGLISH));
            // UserDataPath follows XDG_CONFIG_HOME. With or without a trailing slash it finds
            // marcedit under Host.Data, but a fresh empty folder gives shadow.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Host.Data + "/");
            Assert.Equal(sUser, cglobal.mglobal.UserDataPath());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Host.NewFolder());
            Assert.Equal(sShadow, cglobal.mglobal.UserDataPath());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Host.Data);
            // With IsWindows false, XMLPath uses the shadow folder even though XDG_CONFIG_HOME
            // points at Host.Data again.
            cglobal.IsWindows = false;
            Assert.Equal(sShadow + "configs/config.xml", cglobal.mglobal.XMLPath());
        }
        finally
        {
            // Restored even when an assert fails, so later tests see the usual environment.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Host.Data);
            cglobal.IsWindows = true;
        }
    }

    [Fact]
    public void GetSettings_gives_the_key_text_or_the_default_when_file_section_or_key_is_missing()
    {
        Host.Settings("font_name", "Serif");
        string sPath = cglobal.mglobal.XMLPath();
        // The same ref variable is reused, so each lookup that finds nothing must overwrite the
        // previous result with its own default.
        string sValue = "";
        cglobal.cxmlini.GetSettings(sPath, "settings", "font_name", "d", ref sValue);
        Assert.Equal("Serif", sValue);
        cglobal.cxmlini.GetSettings(sPath, "settings", "font_size", "d", ref sValue);
        Assert.Equal("d", sValue);
        cglobal.cxmlini.GetSettings(sPath, "other", "font_name", "e", ref sValue);
        Assert.Equal("e", sValue);
        cglobal.cxmlini.GetSettings(Host.Data + "/none.xml", "settings", "font_name", "f", ref sValue);
        Assert.Equal("f", sValue);
    }
}

public class MessageTests
{
    public MessageTests()
    {
        Host.Settings();
    }

    [Fact]
    public void RaiseError_shows_the_language_texts_with_the_placeholders_filled_in()
    {
        XmlDocument objDoc = cglobal.objDoc;
        // A small language document replaces the real one so that each placeholder can be checked.
        // The real one comes back in finally.
        cglobal.objDoc = new XmlDocument();
        cglobal.objDoc.LoadXml("<language><messages><general><header>Head</header>" +
            "<general_exception_error>{exception_message} from {exception_source}{newline}.</general_exception_error>" +
            "<general_error>{error_number}|{error_message}|{line_number}</general_error></general></messages></language>");
        try
        {
            Exception ex = new Exception("boom") { Source = "here" };
            // Host.Message returns the caption and text shown. {exception_message},
            // {exception_source} and {newline} are filled from the exception and
            // Environment.NewLine.
            Assert.Equal(new[] { "Head", "boom from here" + Environment.NewLine + "." }, Host.Message(() => cglobal.mglobal.RaiseError(ex)));
            CompilerError err = new CompilerError("a.cs", 3, 5, "CS0103", "no name");
            // The template has no column placeholder, so column 5 does not appear in the text.
            Assert.Equal(new[] { "Head", "CS0103|no name|3" }, Host.Message(() => cglobal.mglobal.RaiseError(err)));
            Assert.Equal(new[] { "Head", "note" }, Host.Message(() => cglobal.mglobal.RaiseMessage("note")));
        }
        finally
        {
            cglobal.objDoc = objDoc;
        }
    }

    [Fact]
    public void RaiseError_falls_back_to_the_code_texts_and_the_button_overloads_return_1()
    {
        XmlDocument objDoc = cglobal.objDoc;
        // With no language document, the built-in English labels and header are used.
        cglobal.objDoc = null;
        try
        {
            CompilerError err = new CompilerError("a.cs", 3, 5, "CS0103", "no name");
            int iResult = 0;
            Assert.Equal(new[] { "BradatroEdit.NET", "Error Number: CS0103" + Environment.NewLine + "Error Message: no name" + Environment.NewLine + "Line Number: 3" },
                Host.Message(() => iResult = cglobal.mglobal.RaiseError(err, MessageBoxButtons.OKCancel)));
            // The overloads taking MessageBoxButtons give 1 in both cases asserted here.
            Assert.Equal(1, iResult);
            // new Exception("boom") sets no Source, so the text ends right after the Source label.
            Assert.Equal(new[] { "BradatroEdit.NET", "Exception Message: boom" + Environment.NewLine + "Exception Source: " },
                Host.Message(() => cglobal.mglobal.RaiseError(new Exception("boom"))));
            Assert.Equal(new[] { "BradatroEdit.NET", "plain" }, Host.Message(() => iResult = cglobal.mglobal.RaiseError("plain", MessageBoxButtons.YesNo)));
            Assert.Equal(1, iResult);
        }
        finally
        {
            cglobal.objDoc = objDoc;
        }
    }
}

public class DialogTests
{
    public DialogTests()
    {
        Host.Settings();
    }

    [Fact]
    public void OpenFile_gives_the_chosen_file_or_the_chosen_files_joined_by_bars()
    {
        string sDir = Host.NewFolder();
        File.WriteAllText(sDir + "/a.mrc", "");
        File.WriteAllText(sDir + "/b.mrk", "");
        string sFile = "";
        // The dialog is answered with the name a.mrc and the Open button, and the result is the
        // full path inside sDir.
        Host.Answer(() => sFile = cglobal.mglobal.OpenFile(sDir, mglobal.A_FILTER, ".mrc", "Open"), Host.Choose("a.mrc", "Open"));
        Assert.Equal(sDir + "/a.mrc", sFile);
        // With the multi-select flag, each quoted name is chosen and the paths are joined with a
        // bar, in the order typed.
        Host.Answer(() => sFile = cglobal.mglobal.OpenFile(sDir, mglobal.A_FILTER, ".mrc", "Open", true), Host.Choose("\"a.mrc\" \"b.mrk\"", "Open"));
        Assert.Equal(sDir + "/a.mrc|" + sDir + "/b.mrk", sFile);
        string[] files = null;
        // SaveFileEx gives the same choice back as an array instead of a joined string.
        Host.Answer(() => files = cglobal.mglobal.SaveFileEx(sDir, mglobal.A_FILTER, ".mrc", "Pick"), Host.Choose("\"a.mrc\" \"b.mrk\"", "Open"));
        Assert.Equal(new[] { sDir + "/a.mrc", sDir + "/b.mrk" }, files);
    }

    [Fact]
    public void SaveFile_gives_the_chosen_name_and_filter_or_nothing_when_cancelled_or_left_as_suggested()
    {
        string sDir = Host.NewFolder();
        string sFile = null;
        int iFilter = 0;
        Host.Answer(() => sFile = cglobal.mglobal.SaveFile(sDir, mglobal.D_FILTER, ".mrc", 1, "Save", "", out iFilter), f =>
        {
            // Picks the second entry of the filter drop-down list. iFilter then comes back as 2,
            // so the returned filter index is one-based.
            f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDownList).SelectedIndex = 1;
            Host.Choose("new.mrk", "Save")(f);
        });
        Assert.Equal(sDir + "/new.mrk", sFile);
        Assert.Equal(2, iFilter);
        // Cancel gives an empty string.
        Host.Answer(() => sFile = cglobal.mglobal.SaveFile(sDir, mglobal.D_FILTER, ".mrc", "Save"), f => Host.Press(f, "Cancel"));
        Assert.Equal("", sFile);
        // Pressing Save on the suggested old.mrc also gives an empty string, the same as cancel.
        Host.Answer(() => sFile = cglobal.mglobal.SaveFile(sDir, mglobal.D_FILTER, ".mrc", "Save", sDir + "/old.mrc"), f => Host.Press(f, "Save"));
        Assert.Equal("", sFile);
    }
}

public class FileTests
{
    public FileTests()
    {
        Host.Settings();
    }

    [Fact]
    public void GenerateTempFile_makes_a_listed_empty_file_in_TempPath_and_DeleteTemp_removes_it()
    {
        string sDir = Host.NewFolder();
        Host.Settings("TempPath", sDir);
        // GetTempPath returns TempPath with exactly one trailing slash added.
        Assert.Equal(sDir + "/", cglobal.mglobal.GetTempPath());
        string sFile = cglobal.mglobal.GenerateTempFile();
        Assert.Equal(sDir, Path.GetDirectoryName(sFile));
        Assert.Equal(0, new FileInfo(sFile).Length);
        // GenerateTempFile records each new file in TmpColl. DeleteTemp deletes the listed files
        // and empties the list.
        Assert.Contains(sFile, cglobal.TmpColl.ToArray());
        cglobal.DeleteTemp(cglobal.TmpColl);
        Assert.False(File.Exists(sFile));
        Assert.Empty(cglobal.TmpColl);
    }

    [Fact]
    public void Temp_files_go_to_the_system_temp_folder_when_TempPath_is_unset_or_missing()
    {
        // Compared without the trailing slash, since GetTempPath adds exactly one.
        string sSystem = Path.GetTempPath().TrimEnd('/');
        Assert.Equal(sSystem + "/", cglobal.mglobal.GetTempPath());
        // A TempPath naming a folder that does not exist falls back to the system temp folder.
        Host.Settings("TempPath", Host.Data + "/missing");
        string sFile = cglobal.mglobal.GenerateTempFile();
        Assert.Equal(sSystem, Path.GetDirectoryName(sFile));
        Assert.True(File.Exists(sFile));
        // Removes the file made here so it does not stay in the system temp folder.
        cglobal.DeleteTemp(cglobal.TmpColl);
    }

    [Fact]
    public void Record_formats_are_told_from_files_and_text()
    {
        mglobal m = cglobal.mglobal;
        string sDir = Host.NewFolder();
        // a.mrc starts with five digits; a.txt has a letter in the fifth place.
        File.WriteAllText(sDir + "/a.mrc", "00714cam  2200205 a 4500");
        File.WriteAllText(sDir + "/a.mrk", "=LDR  00714cam  2200205 a 4500\n=001  1\n");
        File.WriteAllText(sDir + "/blank.mrk", "  \n");
        File.WriteAllText(sDir + "/a.txt", "0071x text");
        // The file is held open for reading while IsBRADATRO checks it.
        using (new FileStream(sDir + "/a.mrc", FileMode.Open, FileAccess.Read, FileShare.Read))
            Assert.True(m.IsBRADATRO(sDir + "/a.mrc"));
        Assert.False(m.IsBRADATRO(sDir + "/a.txt"));
        Assert.True(m.IsMnemonicFile(sDir + "/a.mrk"));
        // A file holding only whitespace counts as mnemonic, like empty text.
        Assert.True(m.IsMnemonicFile(sDir + "/blank.mrk"));
        Assert.False(m.IsMnemonicFile(sDir + "/a.txt"));
        // The first five characters must all be digits: 12345abc passes, while 1234a is too short
        // and ends in a letter.
        Assert.True(m.IsBRADATROStream("12345abc"));
        Assert.False(m.IsBRADATROStream("1234a"));
        // An equals sign at the start of any line is enough, even when it is not the first line.
        // Empty text also passes.
        Assert.True(m.IsMnemonicStream("x\n=000  y"));
        Assert.True(m.IsMnemonicStream(""));
        Assert.False(m.IsMnemonicStream("text"));
        // The MARC21 slim namespace or a bradatro: prefix is accepted. A bare collection element
        // without either fails.
        Assert.True(m.IsMARCXML("<collection xmlns=\"http://www.loc.gov/MARC21/slim\"/>"));
        Assert.True(m.IsMARCXML("<bradatro:record/>"));
        Assert.False(m.IsMARCXML("<collection/>"));
        Assert.True(m.FindFile(sDir + "/a.mrc"));
        Assert.False(m.FindFile(sDir + "/none"));
    }

    [Fact]
    public void IsNumeric_takes_only_a_non_empty_run_of_digits()
    {
        Assert.True(cglobal.mglobal.IsNumeric("0123"));
        Assert.False(cglobal.mglobal.IsNumeric("12a"));
        // Empty input gives false even though it has no non-digit character.
        Assert.False(cglobal.mglobal.IsNumeric(""));
    }

    [Fact]
    public void GetURL_reads_Windows_1252_or_tells_the_error()
    {
        string sFile = Host.NewFolder() + "/page.txt";
        // The high bytes make the expected string match only when the file is read as
        // Windows-1252.
        File.WriteAllBytes(sFile, new byte[] { 0x63, 0x61, 0x66, 0xE9, 0x80 });
        Assert.Equal("caf\u00e9\u20ac", cglobal.mglobal.GetURL(new Uri(sFile).AbsoluteUri));
        string sMissing = new Uri(sFile + ".none").AbsoluteUri;
        // A failed read does not throw. It returns the fixed text followed by the URL.
        Assert.Equal("Error Reading " + sMissing, cglobal.mglobal.GetURL(sMissing));
    }

    [Fact]
    public void CopyFolder_copies_into_a_new_folder_and_fails_on_an_existing_file_unless_overwriting()
    {
        string sSource = Host.NewFolder();
        // The target lies two levels below a new folder, so CopyFolder must create the missing
        // parents.
        string sTarget = Host.NewFolder() + "/new/target";
        File.WriteAllText(sSource + "/a.txt", "one");
        Assert.True(cglobal.mglobal.CopyFolder(sSource, sTarget));
        Assert.Equal("one", File.ReadAllText(sTarget + "/a.txt"));
        File.WriteAllText(sSource + "/a.txt", "two");
        // A second copy without the overwrite flag fails because a.txt already exists in the
        // target.
        Assert.False(cglobal.mglobal.CopyFolder(sSource, sTarget));
        Assert.True(cglobal.mglobal.CopyFolder(sSource, sTarget, true));
        Assert.Equal("two", File.ReadAllText(sTarget + "/a.txt"));
    }

    [Fact]
    public void Names_are_made_full_and_unescaped()
    {
        string sDir = Host.NewFolder();
        Directory.CreateDirectory(sDir + "/sub");
        // The .. step is resolved against the existing sub folder into a full path.
        Assert.Equal(sDir + "/a.txt", cglobal.mglobal.ToLongName(sDir + "/sub/../a.txt"));
        // Each escape is decoded once, so %2520 becomes %20 and not a space.
        Assert.Equal("a b/c?d#e=f&g:h;i+j%k%20", cglobal.mglobal.UnEscapeString("a%20b%2Fc%3Fd%23e%3Df%26g%3Ah%3Bi%2Bj%25k%2520"));
    }
}

public class FormTests
{
    public FormTests()
    {
        Host.Settings();
    }

    [Fact]
    public void LoadList_lists_LDR_then_the_tags_001_to_999()
    {
        ListBox list = new ListBox();
        cglobal.mglobal.LoadList(list);
        ComboBox combo = new ComboBox { Text = "old" };
        cglobal.mglobal.LoadList(combo);
        foreach (IList items in new IList[] { list.Items, combo.Items })
        {
            Assert.Equal(1000, items.Count);
            // Index n holds tag n padded to three digits, so index 10 is 010 and index 999 is 999,
            // after LDR at index 0.
            Assert.Equal(new object[] { "LDR", "001", "010", "100", "999" }, new[] { items[0], items[1], items[10], items[100], items[999] });
        }
        // Loading also clears the combo box's typed text.
        Assert.Equal("", combo.Text);
    }

    /// <summary>
    /// Builds a bold 12 pt label on the form itself, a button inside a panel, a text box inside a
    /// group box and a menu strip, so tests can see how far font changes reach.
    /// </summary>
    static Form MakeForm(out Label label, out Button button, out TextBox text, out MenuStrip menu)
    {
        Form form = new Form();
        label = new Label { Font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold) };
        Panel panel = new Panel();
        panel.Controls.Add(button = new Button());
        GroupBox group = new GroupBox();
        group.Controls.Add(text = new TextBox());
        form.Controls.AddRange(new Control[] { label, panel, group, menu = new MenuStrip() });
        return form;
    }

    [Fact]
    public void SetFont_gives_the_font_name_to_controls_a_level_into_panels_and_groups_and_menus()
    {
        string sName = FontFamily.GenericMonospace.Name;
        Host.Settings("font_name", sName);
        Label label; Button button; TextBox text; MenuStrip menu;
        Form form = MakeForm(out label, out button, out text, out menu);
        // Only the family changes: the label keeps its 12 pt size and bold style, as the last two
        // asserts check.
        cglobal.mglobal.SetFont(form, menu);
        ContextMenuStrip context = new ContextMenuStrip();
        cglobal.mglobal.SetFontContext(context);
        foreach (Font font in new[] { label.Font, button.Font, text.Font, menu.Font, context.Font })
            Assert.Equal(sName, font.Name);
        Assert.Equal(12, label.Font.Size);
        Assert.True(label.Font.Bold);
    }

    [Fact]
    public void SizeLabels_gives_font_size_to_a_form_and_all_nested_controls_but_not_size_9()
    {
        Label label; Button button; TextBox text; MenuStrip menu;
        Form form = MakeForm(out label, out button, out text, out menu);
        float fSize = form.Font.Size;
        // A font_size of 9 leaves the form's font size as it was.
        Host.Settings("font_size", "9");
        cglobal.mglobal.SizeLabels(form);
        Assert.Equal(fSize, form.Font.Size);
        Host.Settings("font_size", "14");
        // Size 14 reaches the form, the label, the button in the panel and the text box in the
        // group box.
        cglobal.mglobal.SizeLabels(form);
        foreach (Control c in new Control[] { form, label, button, text })
            Assert.Equal(14, c.Font.Size);
    }

    [Fact]
    public void GetChildControls_lists_the_leaf_controls_of_a_type_or_all()
    {
        Label label; Button button; TextBox text; MenuStrip menu;
        Form form = MakeForm(out label, out button, out text, out menu);
        // Controls are listed depth first in Controls order, and containers with children are left
        // out. That gives label, button, text, menu for all types.
        Assert.Equal(new Control[] { button }, mglobal.GetChildControls(form, typeof(Button)));
        Assert.Equal(new Control[] { label, button, text, menu }, mglobal.GetChildControls(form, null));
    }
}

public class ToolTests
{
    public ToolTests()
    {
        Host.Settings();
    }

    [Fact]
    public void Encrypt_and_Decrypt_give_the_input_back()
    {
        string sCipher = cglobal.mglobal.Encrypt("record text", "secret");
        Assert.NotEqual("record text", sCipher);
        // The same key must give back the original string, and byte arrays must round-trip as
        // well.
        Assert.Equal("record text", cglobal.mglobal.Decrypt(sCipher, "secret"));
        byte[] data = { 1, 2, 3, 250 };
        Assert.Equal(data, cglobal.mglobal.Decrypt(cglobal.mglobal.Encrypt(data, "secret"), "secret"));
    }

    [Fact]
    public void ExecuteExternalProgram_starts_the_path_on_Windows_else_MonoPath_with_the_path()
    {
        string sDir = Host.NewFolder();
        File.WriteAllText(sDir + "/run.sh", "#!/bin/sh\necho ran >> " + sDir + "/log\n");
        try
        {
            // With IsWindows false the script is passed to MonoPath as its argument, running it as
            // sh run.sh, so it needs no execute bit.
            cglobal.IsWindows = false;
            cglobal.MonoPath = "sh";
            cglobal.mglobal.ExecuteExternalProgram(sDir + "/run.sh");
            // The execute bit is set before the Windows branch, which starts the path itself.
            System.Diagnostics.Process.Start("chmod", "+x " + sDir + "/run.sh").WaitForExit();
            cglobal.IsWindows = true;
            cglobal.mglobal.ExecuteExternalProgram(sDir + "/run.sh");
            // Started programs are not awaited, so the test polls up to 50 times at 100 ms, 5
            // seconds in all, for two lines in the log.
            for (int i = 0; i < 50 && !(File.Exists(sDir + "/log") && File.ReadAllLines(sDir + "/log").Length == 2); i++)
                Thread.Sleep(100);
            Assert.Equal(new[] { "ran", "ran" }, File.ReadAllLines(sDir + "/log"));
        }
        finally
        {
            cglobal.IsWindows = true;
        }
    }

    [Fact]
    public void IsUserAdministrator_is_true_for_root_only()
    {
        // Here the expected value is true exactly when the user name is root.
        Assert.Equal(Environment.UserName == "root", cglobal.mglobal.IsUserAdministrator());
    }
}
