/*
 * Ribbon command that starts the link of PIGExternalApp.updateButtonInfo; when that info is null
 * it does nothing and still returns Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Diagnostics;

namespace PIG.Commands {
    [Transaction(TransactionMode.Manual)]
    class AppUpdate : IExternalCommand {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {

            if (PIGExternalApp.updateButtonInfo != null) {
                Process.Start(PIGExternalApp.updateButtonInfo.Link);
            }
            return Result.Succeeded;
        }
    }
}
