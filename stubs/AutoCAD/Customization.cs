// Stands in for AutoCAD's customization API (the CUI classes): it keeps what the plug-in builds and
// SaveAs writes it as plain XML. Elements made with a parent go into it, index -1 meaning at the end;
// ribbon elements do not, as the plug-in adds them to Items itself.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Autodesk.AutoCAD.Customization
{
	/// <summary>
	/// Each element writes itself through ToXml, and MenuGroup.ToXml nests macro groups, pop menus,
	/// toolbars and the ribbon root in that order, so SaveAs saves a single tree. Element IDs
	/// default to "ID_" plus a counter shared by all element types, and a constructor argument can
	/// replace that default. A toolbar button's MacroID setter looks the macro up by ID across the
	/// group's macro groups, and a button or menu item without a macro is written as a Separator.
	/// The enums here hold one value each, whereas AutoCAD's have more.
	/// </summary>
	public enum ToolbarOrient
	{
		Floating
	}

	public enum ToolbarVisible
	{
		Show
	}

	public enum RibbonButtonStyle
	{
		SmallWithText
	}

	public enum RibbonSeparatorStyle
	{
		Invisible
	}

	public class CustomizationSection
	{
		// With a file name it stands for AutoCAD's main menu file, which the stand-in does not read.
		public CustomizationSection(string fileName = null)
		{
		}

		public StringCollection PartialCuiFiles { get; } = new StringCollection();
		public string MenuGroupName { get; set; }
		public MenuGroup MenuGroup { get; } = new MenuGroup();

		public void SaveAs(string fileName)
		{
			XElement group = MenuGroup.ToXml();
			group.SetAttributeValue("Name", MenuGroupName);
			group.Save(fileName);
		}
	}

	public class MenuGroup
	{
		internal List<MacroGroup> MacroGroups = new List<MacroGroup>();
		internal List<Toolbar> Toolbars = new List<Toolbar>();
		public List<PopMenu> PopMenus { get; } = new List<PopMenu>();
		public RibbonRoot RibbonRoot { get; } = new RibbonRoot();

		internal XElement ToXml()
		{
			return new XElement("MenuGroup", MacroGroups.Select(g => g.ToXml()), PopMenus.Select(p => p.ToXml()),
				Toolbars.Select(t => t.ToXml()), RibbonRoot.ToXml());
		}
	}

	public abstract class CustomizationElement
	{
		static int nElements = 0;

		public string ElementID { get; set; } = "ID_" + ++nElements;

		internal abstract XElement ToXml();
	}

	public class MacroGroup
	{
		string name;
		internal List<MenuMacro> MenuMacros = new List<MenuMacro>();

		public MacroGroup(string name, MenuGroup parent)
		{
			this.name = name;
			parent.MacroGroups.Add(this);
		}

		internal XElement ToXml()
		{
			return new XElement("MacroGroup", new XAttribute("Name", name), MenuMacros.Select(m => m.ToXml()));
		}
	}

	public class MenuMacro : CustomizationElement
	{
		public MenuMacro(MacroGroup parent, string name, string command, string tag)
		{
			macro.Name = name;
			macro.Command = command;
			ElementID = tag;
			parent.MenuMacros.Add(this);
		}

		public Macro macro { get; } = new Macro();

		internal override XElement ToXml()
		{
			return new XElement("MenuMacro", new XAttribute("ElementID", ElementID), new XAttribute("Name", macro.Name),
				new XElement("Command", macro.Command), new XElement("SmallImage", macro.SmallImage), new XElement("LargeImage", macro.LargeImage),
				macro.ToolTip.HasBasicContent ? new XElement("ToolTip", macro.ToolTip.BasicContent) : null);
		}
	}

	public class Macro
	{
		internal string Name;
		internal string Command;
		public string SmallImage { get; set; }
		public string LargeImage { get; set; }
		public ToolTip ToolTip { get; } = new ToolTip();
	}

	public class ToolTip
	{
		public bool HasBasicContent { get; set; }
		public string BasicContent { get; set; }

		// The stand-in tracks no changes: SaveAs writes what was set.
		public void SetIsModified()
		{
		}
	}

	public class PopMenu : CustomizationElement
	{
		internal string Name;
		StringCollection aliases;
		internal List<CustomizationElement> Items = new List<CustomizationElement>();

		public PopMenu(string name, StringCollection aliases, string elementId, MenuGroup parent)
		{
			Name = name;
			this.aliases = aliases;
			ElementID = elementId ?? ElementID;
			parent.PopMenus.Add(this);
		}

		internal override XElement ToXml()
		{
			return new XElement("PopMenu", new XAttribute("ElementID", ElementID), new XAttribute("Name", Name),
				aliases?.Cast<string>().Select(a => new XElement("Alias", a)), Items.Select(i => i.ToXml()));
		}
	}

	public class PopMenuItem : CustomizationElement
	{
		string text;

		// A separator.
		public PopMenuItem(PopMenu parent, int index)
		{
			parent.Items.Insert(index < 0 ? parent.Items.Count : index, this);
		}

		public PopMenuItem(MenuMacro macro, string text, PopMenu parent, int index) : this(parent, index)
		{
			MenuMacroReference = macro;
			this.text = text;
		}

		public MenuMacro MenuMacroReference { get; }

		internal override XElement ToXml()
		{
			return MenuMacroReference == null ? new XElement("Separator") : new XElement("PopMenuItem", new XAttribute("MacroID", MenuMacroReference.ElementID), text);
		}
	}

	public class PopMenuRef : CustomizationElement
	{
		PopMenu menu;

		public PopMenuRef(PopMenu menu, PopMenu parent, int index)
		{
			this.menu = menu;
			parent.Items.Insert(index < 0 ? parent.Items.Count : index, this);
		}

		internal override XElement ToXml()
		{
			return new XElement("PopMenuRef", new XAttribute("MenuID", menu.ElementID), new XAttribute("Name", menu.Name));
		}
	}

	public class Toolbar
	{
		internal MenuGroup MenuGroup;
		internal List<ToolbarButton> Buttons = new List<ToolbarButton>();

		public Toolbar(MenuGroup parent)
		{
			MenuGroup = parent;
			parent.Toolbars.Add(this);
		}

		public ToolbarOrient ToolbarOrient { get; set; }
		public ToolbarVisible ToolbarVisible { get; set; }
		public string Name { get; set; }
		public int XCoordinate { get; set; }
		public int YCoordinate { get; set; }

		internal XElement ToXml()
		{
			return new XElement("Toolbar", new XAttribute("Name", Name), new XAttribute("Orient", ToolbarOrient), new XAttribute("Visible", ToolbarVisible),
				new XAttribute("X", XCoordinate), new XAttribute("Y", YCoordinate), Buttons.Select(b => b.ToXml()));
		}
	}

	public class ToolbarButton : CustomizationElement
	{
		Toolbar toolbar;

		// Without a macro, a separator.
		public ToolbarButton(Toolbar parent, int index)
		{
			toolbar = parent;
			parent.Buttons.Insert(index < 0 ? parent.Buttons.Count : index, this);
		}

		public string Name { get; set; }
		public MenuMacro MenuMacroReference { get; private set; }

		public string MacroID
		{
			set
			{
				MenuMacroReference = toolbar.MenuGroup.MacroGroups.SelectMany(g => g.MenuMacros).FirstOrDefault(m => m.ElementID == value);
			}
		}

		internal override XElement ToXml()
		{
			return MenuMacroReference == null ? new XElement("Separator") : new XElement("ToolbarButton", new XAttribute("Name", Name), new XAttribute("MacroID", MenuMacroReference.ElementID));
		}
	}

	public class RibbonRoot
	{
		public RibbonTabSourceCollection RibbonTabSources { get; } = new RibbonTabSourceCollection();
		public RibbonPanelSourceCollection RibbonPanelSources { get; } = new RibbonPanelSourceCollection();

		internal XElement ToXml()
		{
			return new XElement("RibbonRoot", RibbonTabSources.Select(t => t.ToXml()), RibbonPanelSources.Select(p => p.ToXml()));
		}
	}

	public class RibbonTabSourceCollection : List<RibbonTabSource>
	{
	}

	public class RibbonPanelSourceCollection : List<RibbonPanelSource>
	{
	}

	// Written as an element named for its class, its other properties as attributes and its Items inside.
	public abstract class RibbonItem : CustomizationElement
	{
		public string Text { get; set; }
		public List<RibbonItem> Items { get; } = new List<RibbonItem>();

		internal override XElement ToXml()
		{
			XElement x = new XElement(GetType().Name, Items.Select(i => i.ToXml()));
			foreach (PropertyInfo p in GetType().GetProperties().Where(p => p.Name != "Items"))
			{
				x.SetAttributeValue(p.Name, p.GetValue(this));
			}
			return x;
		}
	}

	public class RibbonTabSource : RibbonItem
	{
		public RibbonTabSource(RibbonRoot parent)
		{
		}

		public string Name { get; set; }
	}

	public class RibbonPanelSource : RibbonItem
	{
		public RibbonPanelSource(RibbonRoot parent)
		{
		}
	}

	public class RibbonPanelSourceReference : RibbonItem
	{
		public RibbonPanelSourceReference(RibbonTabSource parent)
		{
		}

		public string PanelId { get; set; }
	}

	public class RibbonRow : RibbonItem
	{
		public RibbonRow(RibbonPanelSource parent)
		{
		}

		public RibbonRow(RibbonRowPanel parent)
		{
		}
	}

	public class RibbonRowPanel : RibbonItem
	{
		public RibbonRowPanel(RibbonRow parent)
		{
		}
	}

	public class RibbonCommandButton : RibbonItem
	{
		public RibbonCommandButton(RibbonRow parent)
		{
		}

		public string MacroID { get; set; }
		public RibbonButtonStyle ButtonStyle { get; set; }
	}

	public class RibbonSeparator : RibbonItem
	{
		public RibbonSeparator(RibbonPanelSource parent)
		{
		}

		public RibbonSeparatorStyle SeparatorStyle { get; set; }
	}
}
