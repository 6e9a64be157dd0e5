/*
 * Revit external command that returns Succeeded immediately, without reading its arguments or
 * opening a transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PIG.Commands
{
    [Transaction(TransactionMode.Manual)]
    class RunTest : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return Result.Succeeded;
        }
    }
}
