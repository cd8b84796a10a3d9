using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using midalia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts midalia as the example program does, with the application-data folder in a temporary folder,
// and answers the dialogs and message boxes that a call opens as a user would.
static class Host
{
    public static readonly string Data = NewFolder();

    static Host()
    {
        Directory.CreateDirectory(Path.Combine(Data, "marcedit", "configs"));
        Directory.CreateDirectory(Path.Combine(Data, "marcedit", "language"));
        File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(typeof(Host).Assembly.CodeBase).LocalPath), "shadow", "language", cglobal.US_ENGLISH),
            Path.Combine(Data, "marcedit", "language", cglobal.US_ENGLISH));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Data);

        cglobal.mglobal = new mglobal();
        cglobal.cxmlini = new cxmlini();
        cglobal.IsWindows = true;
        cglobal.objDoc = new XmlDocument();
        cglobal.objDoc.Load(cglobal.mglobal.LangPath(cglobal.US_ENGLISH));
        cglobal.gfrmMain = null;
    }

    public static string NewFolder()
    {
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "midalia-" + Guid.NewGuid().ToString("N"))).FullName;
    }

    // Writes config.xml with the given key, value pairs in its settings section.
    public static void Settings(params string[] pairs)
    {
        XmlDocument doc = new XmlDocument();
        XmlNode settings = doc.AppendChild(doc.CreateElement("config")).AppendChild(doc.CreateElement("settings"));
        for (int i = 0; i < pairs.Length; i += 2)
            settings.AppendChild(doc.CreateElement(pairs[i])).InnerText = pairs[i + 1];
        doc.Save(Path.Combine(Data, "marcedit", "configs", "config.xml"));
    }

    // Runs call and answers the first modal form that it opens; returns that form.
    public static Form Answer(Action call, Action<Form> answer)
    {
        Form shown = null;
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            shown = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
            if (shown == null)
                return;
            timer.Stop();
            answer(shown);
        };
        timer.Start();
        call();
        timer.Dispose();
        return shown;
    }

    public static void Press(Form f, string sButton)
    {
        f.Controls.OfType<Button>().First(b => b.Text == sButton).PerformClick();
    }

    // Types a name into a file dialog's name box and presses the button.
    public static Action<Form> Choose(string sName, string sButton)
    {
        return f =>
        {
            f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = sName;
            Press(f, sButton);
        };
    }

    // The caption and the text of the message box that call shows, closed with its first button.
    public static string[] Message(Action call)
    {
        Form box = Answer(call, f => f.Controls.OfType<Button>().First().PerformClick());
        return new[] { box.Text, (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box) };
    }
}
