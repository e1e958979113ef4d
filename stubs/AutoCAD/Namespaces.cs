// Stands in for AutoCAD's namespaces that ArmCUI names in its using directives but does not call:
// a namespace exists for the compiler only where it holds a type.
namespace Autodesk.AutoCAD.Colors
{
	internal static class Placeholder
	{
	}
}

namespace Autodesk.AutoCAD.DatabaseServices
{
	internal static class Placeholder
	{
	}
}

namespace Autodesk.AutoCAD.Geometry
{
	internal static class Placeholder
	{
	}
}

namespace Autodesk.AutoCAD.PlottingServices
{
	internal static class Placeholder
	{
	}
}
