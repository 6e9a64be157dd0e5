/*
 * Ribbon command that refreshes licensing through RegisterManager.RefreshLicensingFetch, then
 * calls PIGExternalApp.SetButtonsVisibility, and always returns Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PIG.LicenseManagers;

namespace PIG.Commands {
    [Transaction(TransactionMode.Manual)]
    class RefreshCommand : IExternalCommand {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {

            RegisterManager.RefreshLicensingFetch(commandData.Application.Application);

            PIGExternalApp.SetButtonsVisibility();
            return Result.Succeeded;
        }
    }
}
