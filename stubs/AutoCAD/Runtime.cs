// Stands in for AutoCAD's Autodesk.AutoCAD.Runtime: what a plug-in implements and marks for the host.
using System;

namespace Autodesk.AutoCAD.Runtime
{
	public interface IExtensionApplication
	{
		void Initialize();
		void Terminate();
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class CommandMethodAttribute : Attribute
	{
		/// <summary>
		/// Only the name form; AutoCAD's attribute also takes flags.
		/// </summary>
		public CommandMethodAttribute(string globalName)
		{
			GlobalName = globalName;
		}

		public string GlobalName { get; }
	}
}
