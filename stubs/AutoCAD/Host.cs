// Stands in for AutoCAD itself: loads the plug-in named on its command line as NETLOAD does, calls
// Initialize on its IExtensionApplication classes, then runs the [CommandMethod] commands typed at its prompt.
using System;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;

namespace AutoCAD
{
	public static class Host
	{
		public static void Main(string[] args)
		{
			Type[] types = Assembly.LoadFrom(args[0]).GetTypes();
			foreach (Type type in types.Where(t => typeof(IExtensionApplication).IsAssignableFrom(t)))
			{
				((IExtensionApplication)Activator.CreateInstance(type)).Initialize();
			}

			Console.Write("Command: ");
			string name;
			while ((name = Console.ReadLine()) != null)
			{
				// Only public static methods are found; AutoCAD also runs instance command
				// methods.
				MethodInfo command = types.SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
					.FirstOrDefault(m => string.Equals(m.GetCustomAttribute<CommandMethodAttribute>()?.GlobalName, name.Trim(), StringComparison.OrdinalIgnoreCase));
				if (command == null)
				{
					Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Unknown command \"" + name.Trim() + "\".\n");
				}
				else
				{
					command.Invoke(null, null);
				}
				Console.Write("Command: ");
			}
		}
	}
}
