/*
 * Holds static state shared across the program: the main form, language settings, helper objects,
 * an XML document and platform flags. Setting gfrmMain measures the form's DPI to derive a scale
 * factor. Setting IsWindows reloads the mono path from settings. DeleteTemp removes the files
 * named in a list, such as TmpColl.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace midalia
{
	public class cglobal
	{
		private static int pEditors;
		private static frmMain pfrmMain;
		private static String planguage;
		private static String plang_path;
		private static mglobal pmglobal;
		private static cxmlini pcxmlini;
		private static XmlDocument pobjDoc;
		public static NormalizationForm UTFNormalization { get => pUTFNormalization; set => pUTFNormalization = value; }
		public static bool Debug_Mode { get => pdebug_mode; set => pdebug_mode = value; }
		public static String MonoPath { get => pmonopath; set => pmonopath = value; }
		public static float DPI_MOD { get => dpi_mod; set => dpi_mod = value; }
		public static bool IsWindows
		{
			get
			{
				return pIsWindows;
			}
			set
			{
				pIsWindows = value;
				String mpath = "";
				// Uses the static cxmlini and mglobal properties, so both must be assigned before
				// IsWindows is set; MonoPath is overwritten on every assignment.
				cxmlini.GetSettings(mglobal.XMLPath(), "settings", "mono_path", "mono", ref mpath);
				MonoPath = mpath;
			}
		}
		public static int gEditors { get => pEditors; set => pEditors = value; }
		public static frmMain gfrmMain
		{
			get
			{ return pfrmMain; }
			set
			{
				// Assigning null creates a new frmMain instead of storing null, so gfrmMain is
				// non-null after any set.
				if (value == null)
				{
					pfrmMain = new frmMain();
				}
				else
				{
					pfrmMain = value;
				}

				var g = pfrmMain.CreateGraphics();
				// Scale relative to 96 DPI: at 144 DPI, DPI_MOD becomes 1.5.
				DPI_MOD = g.DpiX / 96;
				g.Dispose();
			}
		}

		public static String gLanguage { get => planguage; set => planguage = value; }
		public static String Lang_Path { get => plang_path; set => plang_path = value; }
		public const String US_ENGLISH = "us-english.xml";
		public static mglobal mglobal { get => pmglobal; set => pmglobal = value; }
		public static cxmlini cxmlini { get => pcxmlini; set => pcxmlini = value; }
		public static XmlDocument objDoc { get => pobjDoc; set => pobjDoc = value; }

		public static ArrayList TmpColl = new ArrayList();
		private static bool pdebug_mode = false;
		private static NormalizationForm pUTFNormalization = NormalizationForm.FormKD;
		private static String pmonopath = "";
		private static bool pIsWindows = false;
		private static float dpi_mod = 1;

		public static void DeleteTemp(ArrayList list)
		{
			// Each element is cast to String here, outside the try, so a non-string entry throws.
			foreach (String file in list)
			{
				try
				{
					if (System.IO.File.Exists(file))
					{
						System.IO.File.Delete(file);
					}
				}
				catch (Exception)
				{
				}
			}
			// The list is cleared even when some deletions failed, so those paths are no longer
			// kept.
			list.Clear();
		}
	}
}
