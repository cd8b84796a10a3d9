using System;
using System.Windows.Forms;

namespace midalia
{
    // The program's main form: cglobal.gfrmMain creates it, and mglobal.OpenHelp hands it to Help.ShowHelp as the owner.
    public class frmMain : Form
    {
    }
}
