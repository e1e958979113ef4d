using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using AutoCAD;
using Xunit;

namespace ArmCUI.Tests
{
	// One class, so that the tests, which share the plug-in's folder, run one after another.
	public class ArmCUITests
	{
		static readonly string dir = AppDomain.CurrentDomain.BaseDirectory;
		static readonly string cuixFile = Path.Combine(dir, "ArmCAD6Demo.cuix");

		// Starts the AutoCAD stand-in with ArmCUI.dll, types the commands and returns what the editor printed.
		static string Run(string script, string commands)
		{
			File.Delete(cuixFile);
			string scriptFile = Path.Combine(dir, "ArmCUIScript.txt");
			File.Delete(scriptFile);
			if (script != null)
			{
				File.WriteAllText(scriptFile, script, Encoding.Unicode);
			}
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			// ReadLine on the StringReader gives null after the last line, which ends the host's
			// prompt loop. The console stays redirected after Run returns.
			Console.SetIn(new StringReader(commands));
			Host.Main(new[] { Path.Combine(dir, "ArmCUI.dll") });
			return output.ToString();
		}

		[Fact]
		public void LoadingWritesTheGreeting()
		{
			// The greeting comes from Initialize, which runs before the first prompt.
			Assert.StartsWith("ArmCAD CUI Initialization\n", Run(null, ""));
		}

		[Fact]
		public void ArmCuiDemoSavesMenuToolbarAndRibbonAndLoadsThem()
		{
			// Script fields are separated by "|". The assertions expect the following: the alias
			// shows as a tab-separated "(B)" suffix, the command gains a "^C^C" prefix, and the
			// last menu field names a PNG under an images folder. A non-empty second field puts
			// the item in a submenu that is linked by a PopMenuRef.
			string output = Run(
				"menu||Bar|B|ARMBAR|ID_Bar|bar\n" +
				"menu|Schedules|Bar schedule|BS|ARMBARSCHEDULE|ID_Schedule|\n" +
				"menu||Settings|SET|ARMSETTINGS|ID_Settings|\n" +
				"tool|Bars ArmCAD 6 Demo|ID_Bar|Bar|Draws a bar|Bar ribbon\n", "ARMCUIDEMO\n");

			XElement group = XElement.Load(cuixFile);
			XElement menu = group.Element("PopMenu");
			Assert.Equal(new[] { "Alias:POP16", "PopMenuItem:Bar\t\t(B)", "PopMenuRef:Schedules", "PopMenuItem:Settings\t\t(SET)" },
				menu.Elements().Select(e => e.Name + ":" + e.Value + (string)e.Attribute("Name")));
			Assert.Equal("ArmCADDemo", menu.Attribute("Name").Value);
			Assert.Equal("Bar schedule\t\t(BS)", group.Elements("PopMenu").Last().Value);

			XElement macro = group.Element("MacroGroup").Element("MenuMacro");
			Assert.Equal("^C^CARMBAR", macro.Element("Command").Value);
			Assert.EndsWith(@"\images\bar.png", macro.Element("SmallImage").Value);
			Assert.Equal("Draws a bar", macro.Element("ToolTip").Value);

			XElement button = group.Element("Toolbar").Element("ToolbarButton");
			Assert.Equal("Bar|ID_Bar", button.Attribute("Name").Value + "|" + button.Attribute("MacroID").Value);

			XElement ribbon = group.Element("RibbonRoot");
			Assert.Equal("Bars", ribbon.Element("RibbonPanelSource").Attribute("Text").Value);
			Assert.Equal("Bar ribbon", ribbon.Descendants("RibbonCommandButton").Single().Attribute("Text").Value);
			Assert.Contains("Command: _.CUILOAD " + dir, output);
			// MENUBAR 1 is the last command echoed, followed by one more prompt before the input
			// runs out.
			Assert.EndsWith("Command: MENUBAR 1\nCommand: ", output.Replace("\r", ""));
		}

		[Fact]
		public void ArmCuiDemoAddsSeparatorsGroupsButtonsByThreeAndSkipsBadLines()
		{
			// Lines that lack a field, have a "rem" type or have an empty toolbar name are
			// expected to add nothing, and "-" lines become separators.
			Run("menu||Bar|B|ARMBAR|ID_Bar|\n" +
				"menu|Subs|-||||\n" +
				"menu||-||||\n" +
				"menu||Short|S|ARMSHORT|ID_Short\n" +
				"menu|Last|Last|L|ARMLAST|ID_Last|\n" +
				"tool||ID_Bar|Bar|Tip|Bar\n" +
				"tool|T ArmCAD 6 Demo|ID_Bar|B1|Tip|R1\n" +
				"tool|T ArmCAD 6 Demo||-||\n" +
				"tool|T ArmCAD 6 Demo|ID_Bar|B2|Tip|R2\n" +
				"tool|T ArmCAD 6 Demo|ID_Bar|B3|Tip|R3\n" +
				"tool|T ArmCAD 6 Demo|ID_Bar|B4|Tip|R4\n" +
				"rem|T ArmCAD 6 Demo|ID_Bar|Other|Tip|Other\n" +
				"tool|T ArmCAD 6 Demo|ID_Bar|B5|Tip\n", "ARMCUIDEMO\n");

			XElement group = XElement.Load(cuixFile);
			Assert.Equal(new[] { "Alias", "PopMenuItem", "PopMenuRef", "Separator", "PopMenuRef" }, group.Element("PopMenu").Elements().Select(e => e.Name.LocalName));
			Assert.Equal("Separator", group.Elements("PopMenu").ElementAt(1).Elements().Single().Name);
			Assert.Equal(new[] { "B1", null, "B2", "B3", "B4" }, group.Elements("Toolbar").Single().Elements().Select(e => (string)e.Attribute("Name")));
			// Ribbon buttons are expected in row panels of at most three, with a separator between
			// panels.
			Assert.Equal(new[] { "RibbonRowPanel:3", "RibbonSeparator:0", "RibbonRowPanel:1" },
				group.Descendants("RibbonRow").First().Elements().Select(e => e.Name + ":" + e.Elements().Count()));
		}

		[Fact]
		public void ArmCuiDemoWithoutScriptWritesTheErrorAndSavesNothing()
		{
			// The missing script's exception is expected to be printed by the editor rather than
			// escape Host.Main.
			Assert.Contains("FileNotFoundException", Run(null, "ARMCUIDEMO\n"));
			Assert.False(File.Exists(cuixFile));
		}
	}
}
