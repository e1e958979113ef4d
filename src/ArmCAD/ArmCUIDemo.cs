/*
 * Builds an AutoCAD partial customization (CUIX) file from a pipe-delimited text script that sits
 * next to the assembly, then swaps it into the running session. The ARMCUIDEMO command runs three
 * steps in order: InitMembers derives paths and names from the assembly folder and bDemo,
 * LoadScript reads the script into a static line array, and ExecuteScript turns "menu" lines into
 * a pull-down menu with submenus and "tool" lines into floating toolbars plus ribbon panels on one
 * tab. ExecuteScript then saves the file and reloads it through command-line commands. All of this
 * state lives in static fields, so each step relies on the one before it.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Customization;
using System.IO;
using System.Reflection;

namespace ArmCUI
{
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class myCommands
	{

		/// <summary>
		/// Created on the first read of ResourceManager and reused after that.
		/// </summary>
		private static global::System.Resources.ResourceManager resourceMan;

		/// <summary>
		/// Stays null unless Culture is set; GetString with a null culture uses the current UI
		/// culture.
		/// </summary>
		private static global::System.Globalization.CultureInfo resourceCulture;

		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal myCommands()
		{
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if ((object.ReferenceEquals(resourceMan, null)))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ArmCUI.myCommands", typeof(myCommands).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		/// <summary>
		/// Each of these properties looks up its own key, and GetString returns null if that key is
		/// missing.
		/// </summary>
		internal static string MyCommandLocal
		{
			get
			{
				return ResourceManager.GetString("MyCommandLocal", resourceCulture);
			}
		}

		internal static string MyLispFunctionLocal
		{
			get
			{
				return ResourceManager.GetString("MyLispFunctionLocal", resourceCulture);
			}
		}

		internal static string MyPickFirstLocal
		{
			get
			{
				return ResourceManager.GetString("MyPickFirstLocal", resourceCulture);
			}
		}

		internal static string MySessionCmdLocal
		{
			get
			{
				return ResourceManager.GetString("MySessionCmdLocal", resourceCulture);
			}
		}
	}

	public class MyPlugin : Autodesk.AutoCAD.Runtime.IExtensionApplication
	{
		[System.Runtime.InteropServices.DllImport("accore.dll", EntryPoint = "ads_queueexpr", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		private static extern int ads_queueexpr([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.LPStr)] byte[] command);

		/// <summary>
		/// Prints a line to the editor of the active document when the extension loads.
		/// </summary>
		void Autodesk.AutoCAD.Runtime.IExtensionApplication.Initialize()
		{
			Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			doc.Editor.WriteMessage("ArmCAD CUI Initialization\n");
		}

		void Autodesk.AutoCAD.Runtime.IExtensionApplication.Terminate()
		{

		}
	}
	public class MyCommands
	{
		[DllImport("accore.dll", EntryPoint = "acedCmd", CharSet = CharSet.Ansi,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern int acedCmd(IntPtr vlist);

		/// <summary>
		/// Capacity of the line array. A script longer than this throws in LoadScript, and
		/// ArmCUIMain catches it and prints it.
		/// </summary>
		const int maxlines = 1000;
		/// <summary>
		/// Count of the valid entries in line; ExecuteScript reads only this many.
		/// </summary>
		static int nLines = 0;
		/// <summary>
		/// Switches the demo names: the cuix file, menu name, group name, POP alias, button id,
		/// ribbon tab and the suffix length cut from toolbar names.
		/// </summary>
		static bool bDemo = true;
		static string dirArmCAD;
		static string keyArmCAD;
		static string myCuiDir;
		static string myCuiFile;
		static string myScriptFile;
		static string strArmCADMenuName;
		static Editor ed;
		static string[] line;
		/// <summary>
		/// An exception from any step is printed to the command line, and the steps after it are
		/// skipped.
		/// </summary>
		[CommandMethod("ARMCUIDEMO")]
		public static void ArmCUIMain()
		{
			ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
			ed.WriteMessage("Building ArmCAD6 menu\n");

			try
			{
				InitMembers();
				LoadScript();
				ExecuteScript();
			}
			catch (System.Exception ex)
			{
				ed.WriteMessage(ex.ToString());
			}
		}
		static void InitMembers()
		{
			string strAssemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
			myCuiDir = Path.GetDirectoryName(strAssemblyPath);

			// Keeps the last folder name, e.g. "C:\Apps\ArmCAD6" gives "ArmCAD6".
			dirArmCAD = myCuiDir.Substring(myCuiDir.LastIndexOf(@"\") + 1);
			keyArmCAD = @"HKEY_CURRENT_USER\SOFTWARE\Cylarex\" + dirArmCAD;
			if (bDemo)
			{
				myCuiFile = myCuiDir + @"\ArmCAD6Demo.cuix";
			}
			else
			{
				myCuiFile = myCuiDir + @"\ArmCAD6.cuix";
			}
			myScriptFile = myCuiDir + @"\ArmCUIScript.txt";

			strArmCADMenuName = "ArmCAD";
			if (bDemo)
			{
				strArmCADMenuName += "Demo";
			}

			if (!Directory.Exists(myCuiDir))
			{
				Directory.CreateDirectory(myCuiDir);
			}
		}

		static void LoadScript()
		{
			line = new string[maxlines];

			FileStream fsScript = File.Open(myScriptFile, FileMode.Open);
			// The stream is decoded as UTF-16 little-endian unless a byte-order mark says
			// otherwise.
			StreamReader streamScript = new StreamReader(fsScript, System.Text.Encoding.Unicode);
			nLines = 0;
			while (streamScript.Peek() >= 0)
			{
				line[nLines++] = streamScript.ReadLine();
			}
			fsScript.Close();
		}
		/// <summary>
		/// Splits on '|' into the caller's array and returns the field count. Empty fields are
		/// kept: "a||b" gives "a", "", "b" and returns 3. Because the loop needs idx &gt; 0, a line
		/// that starts with '|' yields one field. More fields than the array holds throw.
		/// </summary>
		static int SplitString(string strLine, string[] strArr)
		{
			int i = 0, j = 0;
			int idx = strLine.IndexOf("|", 0);
			while (idx > 0)
			{
				strArr[i++] = strLine.Substring(j, idx - j);
				j = idx + 1;
				idx = strLine.IndexOf("|", j);
			}
			strArr[i++] = strLine.Substring(j);

			return i;
		}

		static void ExecuteScript()
		{
			// MENUNAME holds the main customization file path without its extension. That section
			// is opened only to look up pm's index below.
			string strAcadMenuPath = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("MENUNAME") + ".cuix";
			CustomizationSection customSecAcad = new CustomizationSection(strAcadMenuPath);
			StringCollection files = customSecAcad.PartialCuiFiles;

			// An empty section that receives everything built below and is saved as myCuiFile.
			CustomizationSection customSection = new CustomizationSection();
			customSection.MenuGroupName = "ARMCAD6";
			if (bDemo)
			{
				customSection.MenuGroupName += "DEMO";
			}

			MacroGroup mg = new MacroGroup(strArmCADMenuName, customSection.MenuGroup);

			StringCollection strarrPops = new StringCollection();
			string strButtonId;
			if (bDemo)
			{
				strarrPops.Add("POP16");
				strButtonId = "ID_ArmCAD_Demo";
			}
			else
			{
				strarrPops.Add("POP15");
				strButtonId = "ID_ArmCAD";
			}
			PopMenu pm = new PopMenu(strArmCADMenuName, strarrPops, strButtonId, customSection.MenuGroup);

			RibbonRoot ribbonRoot = customSection.MenuGroup.RibbonRoot;
			RibbonPanelSourceCollection panelSourceCollection = ribbonRoot.RibbonPanelSources;

			RibbonTabSource tabArmCAD = new RibbonTabSource(ribbonRoot);
			tabArmCAD.Name = "ArmCAD";
			tabArmCAD.Text = "ArmCAD";
			if (bDemo)
			{
				tabArmCAD.Name += "Demo";
				tabArmCAD.Text += "Demo";
			}

			RibbonTabSourceCollection tabSourceCollection = ribbonRoot.RibbonTabSources;
			tabSourceCollection.Add(tabArmCAD);

			int i = 0;

			string[] strArr = new string[10];
			string strNazivPopMenu = "";
			string strNazivToolbar = "";
			PopMenu pmPodMeni = null;
			Toolbar tb = null;
			RibbonPanelSource rps = null;
			RibbonRow ribRow = null;
			RibbonRowPanel ribRowPanel = null;
			// Start position of the first floating toolbar; CreateToolbar moves it for each later
			// one.
			int x = 40, y = 200;
			int ntbBtnCount = 0;
			bool bSeparatorAdded = false;
			for (i = 0; i < nLines; i++)
			{
				// A menu line needs exactly 7 fields: tag, submenu name, item name, command shown
				// in the text, macro command, macro id, image name. Any other count is skipped
				// silently.
				if (line[i].StartsWith("menu"))
				{
					int nElems = SplitString(line[i], strArr);

					if (nElems == 7)
					{
						string strNazivPM = strArr[1];
						string strNaziv = strArr[2];
						string strCmd = strArr[3];
						string strCmndDugackiNaziv = strArr[4];
						string strTag = strArr[5];
						string strImgs = strArr[6];
						// When the submenu name changes, the finished submenu is attached under
						// pm. A new submenu is then opened, or none if the name is empty, and
						// later items go straight into pm. A name that reappears after a different
						// one creates a second submenu.
						if (strNazivPopMenu != strNazivPM || strNazivPopMenu == "")
						{
							if (pmPodMeni != null)
							{
								int nIndex = customSecAcad.MenuGroup.PopMenus.IndexOf(pm);
								PopMenuRef pmr = new PopMenuRef(pmPodMeni, pm, nIndex);
							}

							if (strNazivPM != "")
							{
								pmPodMeni = new PopMenu(strNazivPM, null, null, customSection.MenuGroup);
							}
							else
							{
								pmPodMeni = null;
							}
						}
						strNazivPopMenu = strNazivPM;
						// An item name shorter than 2 characters makes a separator, appended at
						// index -1.
						if (strNaziv.Length < 2)
						{
							if (strNazivPM == "")
							{
								PopMenuItem pmisep = new PopMenuItem(pm, -1);
							}
							else
							{
								PopMenuItem pmisep = new PopMenuItem(pmPodMeni, -1);
							}
						}
						else
						{
							if (strNazivPM == "")
							{
								AddMenuItem(strNaziv, strCmd, strCmndDugackiNaziv, strTag, strImgs, mg, pm);
							}
							else
							{
								AddMenuItem(strNaziv, strCmd, strCmndDugackiNaziv, strTag, strImgs, mg, pmPodMeni);
							}
						}
					}
				}
				else if (line[i].StartsWith("tool"))
				{
					// A tool line needs exactly 6 fields: tag, toolbar name, macro id, button
					// name, tooltip, ribbon text.
					int nElems = SplitString(line[i], strArr);

					if (nElems == 6)
					{
						string strNazivToolbar1 = strArr[1];
						string strTag = strArr[2];
						string strNaziv = strArr[3];
						string strTooltip = strArr[4];
						string strRibbonText = strArr[5];

						if (strNazivToolbar1 == "")
						{
							continue;
						}

						// kreiraj toolbar
						if (strNazivToolbar != strNazivToolbar1 || strNazivToolbar == "")
						{
							tb = CreateToolbar(strNazivToolbar1, customSection, ref x, ref y);
							ntbBtnCount = 0;

							// ribbon panel
							if (rps != null)
							{
								// zatvaranje ribrowa sa poslednjim row panelom
								if (ribRowPanel != null)
								{
									ribRow.Items.Add(ribRowPanel);
									ribRowPanel = null;
									if (bSeparatorAdded)
									{
										AddRibbonSeparator(ribRow, rps);
									}
									bSeparatorAdded = false;
								}
								// zatvaranje ribpanela
								panelSourceCollection.Add(rps);

								// dodavanje panela na ribtab
								RibbonPanelSourceReference rribPanelReferenceOnTab = new RibbonPanelSourceReference(tabArmCAD);
								rribPanelReferenceOnTab.PanelId = rps.ElementID;
								rribPanelReferenceOnTab.ElementID = "ID_Panel_" + strNazivToolbar;
								tabArmCAD.Items.Add(rribPanelReferenceOnTab);
							}

							rps = new RibbonPanelSource(ribbonRoot);
							// Cuts a fixed suffix from the toolbar name: 14 characters in demo, 9
							// otherwise. A 20-character name outside demo gives its first 11
							// characters, and a name shorter than the cut throws.
							rps.Text = strNazivToolbar1.Substring(0, strNazivToolbar1.Length - (bDemo ? 14 : 9));
							ribRow = new RibbonRow(rps);
							rps.Items.Add(ribRow);
						}

						strNazivToolbar = strNazivToolbar1;
						if (strNaziv.Length < 2)
						{ // separatori
							// In the ribbon a separator only sets a flag. An invisible separator
							// is added after the current row panel once that panel is closed.
							ToolbarButton tbsep = new ToolbarButton(tb, -1);
							bSeparatorAdded = true;
						}
						else
						{
							AddToolbarItem(strNaziv, strTag, strTooltip, tb);

							// Ribbon buttons are grouped in threes: buttons 1–3 share a row panel,
							// and button 4 flushes it and starts a new one. Separators do not
							// advance the counter.
							if (ntbBtnCount == 0)
							{
								if (ribRowPanel != null)
								{
									ribRow.Items.Add(ribRowPanel);
									if (bSeparatorAdded)
									{
										AddRibbonSeparator(ribRow, rps);
									}
									bSeparatorAdded = false;
								}

								// prvi u svakoj grupi - kreiranje novog row panela
								ribRowPanel = new RibbonRowPanel(ribRow);
							}

							RibbonButtonStyle rbs = RibbonButtonStyle.SmallWithText;
							// Each button gets its own row inside the row panel, so the three in a
							// group stack vertically.
							AddRibbonButtonToPanel(ribRowPanel, rbs, strRibbonText, strTag);

							ntbBtnCount++;
							if (ntbBtnCount == 3)
							{
								ntbBtnCount = 0;
							}
						}
					}
				}
			}

			//finish last submenu
			if (pmPodMeni != null)
			{
				PopMenuRef pmr = new PopMenuRef(pmPodMeni, pm, customSecAcad.MenuGroup.PopMenus.IndexOf(pm));
			}

			//finish last ribbon panel
			if (ribRowPanel != null)
			{
				ribRow.Items.Add(ribRowPanel);
			}
			panelSourceCollection.Add(rps);
			// dodavanje panela na ribtab
			RibbonPanelSourceReference ribPanelReferenceOnTab = new RibbonPanelSourceReference(tabArmCAD);
			ribPanelReferenceOnTab.PanelId = rps.ElementID;
			ribPanelReferenceOnTab.ElementID = "ID_Panel_" + strNazivToolbar;
			tabArmCAD.Items.Add(ribPanelReferenceOnTab);

			// Only what was built into customSection goes into the file; the main customization
			// file is left unchanged.
			customSection.SaveAs(myCuiFile);

			ReloadPartialCUIFile();
		}

		static void AddMenuItem(string strNaziv, string strCmd, string strCmndDugackiNaziv, string strTag,
				string strImg, MacroGroup mg, PopMenu pm)
		{
			// "^C^C" in a macro cancels any running command before the macro's command runs.
			string strGlobalni = "^C^C";
			// Item name, two tabs, then the command in parentheses: "Beam" with "BM" gives
			// "Beam\t\tBM" inside parentheses, i.e. "Beam\t\t(BM)".
			string strMenuText = strNaziv + "\t\t(" + strCmd + ")";
			MenuMacro m = new MenuMacro(mg, strNaziv, strGlobalni + strCmndDugackiNaziv, strTag);
			PopMenuItem pmi = new PopMenuItem(m, strMenuText, pm, -1);
			if (strImg.Length > 0)
			{
				// Both sizes use the same file, images\<name>.png under the assembly folder.
				pmi.MenuMacroReference.macro.SmallImage = myCuiDir + @"\images\" + strImg + ".png";
				pmi.MenuMacroReference.macro.LargeImage = myCuiDir + @"\images\" + strImg + ".png";
			}
		}

		static void AddMenuItem(string strNaziv, string strCmd, string strCmndDugackiNaziv, string strTag,
				string strImgSmall, string strImgLarge, MacroGroup mg, PopMenu pm)
		{
			string strGlobalni = "^C^C";
			string strMenuText = strNaziv + "\t\t(" + strCmd + ")";
			MenuMacro m = new MenuMacro(mg, strNaziv, strGlobalni + strCmndDugackiNaziv, strTag);
			PopMenuItem pmi = new PopMenuItem(m, strMenuText, pm, -1);
			// Only the small image name is checked; the large path is built from strImgLarge even
			// if it is empty.
			if (strImgSmall.Length > 0)
			{
				pmi.MenuMacroReference.macro.SmallImage = myCuiDir + @"\images\" + strImgSmall + ".png";
				pmi.MenuMacroReference.macro.LargeImage = myCuiDir + @"\images\" + strImgLarge + ".png";
			}
		}
		/// <summary>
		/// Returns a floating toolbar and moves the shared position through the refs. Successive
		/// toolbars land at (40,200), (56,224), (72,248) and so on.
		/// </summary>
		static Toolbar CreateToolbar(string strNaziv, CustomizationSection pcs, ref int x, ref int y)
		{
			Toolbar tb = new Toolbar(pcs.MenuGroup);
			tb.ToolbarOrient = ToolbarOrient.Floating;
			tb.ToolbarVisible = ToolbarVisible.Show;
			tb.Name = strNaziv;
			tb.XCoordinate = x;
			tb.YCoordinate = y;
			x += 16;
			y += 24;
			return tb;
		}
		static void AddToolbarItem(string strNaziv, string strTag, string strTooltip, Toolbar tb)
		{
			ToolbarButton tbb = new ToolbarButton(tb, -1);
			tbb.Name = strNaziv;
			// The button is linked to a macro by this id, and the tooltip below is written onto
			// that macro through the reference.
			tbb.MacroID = strTag;

			ToolTip t = tbb.MenuMacroReference.macro.ToolTip;
			t.HasBasicContent = true;
			t.BasicContent = strTooltip;
			// Marks the tooltip as changed.
			t.SetIsModified();
		}

		static void AddRibbonButtonToRow(RibbonRow ribRow, RibbonButtonStyle style, string strNaziv, string strTag)
		{
			RibbonCommandButton rcb = new RibbonCommandButton(ribRow);
			rcb.Text = strNaziv;
			rcb.MacroID = strTag;
			rcb.ButtonStyle = style;

			ribRow.Items.Add(rcb);
		}

		static void AddRibbonButtonToPanel(RibbonRowPanel rowPanel, RibbonButtonStyle style, string strNaziv, string strTag)
		{
			RibbonRow ribRow = new RibbonRow(rowPanel);
			RibbonCommandButton rcb = new RibbonCommandButton(ribRow);
			rcb.Text = strNaziv;
			rcb.MacroID = strTag;
			rcb.ButtonStyle = style;

			ribRow.Items.Add(rcb);
			rowPanel.Items.Add(ribRow);
		}
		static void AddRibbonSeparator(RibbonRow ribRow, RibbonPanelSource ribPanelSource)
		{
			RibbonSeparator rsep = new RibbonSeparator(ribPanelSource);
			// An invisible separator adds space between row panels without drawing a line.
			rsep.SeparatorStyle = RibbonSeparatorStyle.Invisible;

			ribRow.Items.Add(rsep);
		}

		static void ReloadPartialCUIFile()
		{
			// With FILEDIA at 0, CUILOAD takes the path from the command line instead of opening a
			// dialog; it is set back to 1 afterwards.
			ed.Command
					(
					"FILEDIA", "0"
					);

			// Both the full and the demo groups are unloaded, so only the file just saved stays
			// loaded.
			ed.Command
					(
					"_.CUIUNLOAD", "ArmCAD6"
					);
			ed.Command
					(
					"_.CUIUNLOAD", "ArmCAD6Demo"
					);
			ed.Command
					(
					"_.CUILOAD", myCuiFile
					);

			ed.Command
					(
					"FILEDIA", "1"
					);


			// Sets WSCURRENT to its own current name, which applies that workspace again, and
			// MENUBAR 1 makes the menu bar, and with it the pull-down menu, visible.
			string s = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("WSCURRENT");
			ed.Command
					(
					"WSCURRENT", s
					);
			ed.Command
					(
					"MENUBAR", "1"
					);
		}
	}
}
