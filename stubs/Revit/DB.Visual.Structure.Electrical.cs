// Stand-in for the Autodesk Revit API (RevitAPI/RevitAPIUI): only the members PIG calls, in memory, no rendering.
// PIG only imports these namespaces; each holds one small Revit type so the imports resolve.
namespace Autodesk.Revit.DB.Visual
{
    public class Asset
    {
        internal Asset()
        {
        }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural = 0,
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public enum WiringType
    {
        Arc = 0,
    }
}
