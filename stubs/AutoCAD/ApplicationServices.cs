// Stands in for AutoCAD's application services and editor: one document, whose editor is the console.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
	public class Document
	{
		public Editor Editor { get; } = new Editor();
	}

	public class DocumentCollection
	{
		public Document MdiActiveDocument { get; } = new Document();
	}
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
	public static class Application
	{
		static readonly Dictionary<string, object> systemVariables = new Dictionary<string, object>
		{
			{ "MENUNAME", "acad" },
			{ "WSCURRENT", "Drafting & Annotation" }
		};

		public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

		public static object GetSystemVariable(string name)
		{
			// Only two variables, with fixed values; AutoCAD answers for all.
			return systemVariables[name];
		}
	}
}

namespace Autodesk.AutoCAD.EditorInput
{
	public class Editor
	{
		public void WriteMessage(string message)
		{
			Console.Write(message);
		}

		// AutoCAD runs the command line; the stand-in echoes it.
		public void Command(params object[] parameter)
		{
			Console.WriteLine("Command: " + string.Join(" ", parameter));
		}
	}
}
