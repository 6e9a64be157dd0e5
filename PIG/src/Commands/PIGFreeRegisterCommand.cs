/*
 * Revit command that opens a modal licence login dialog tied to the host application; the current
 * licence permission picks which instance is shown, and the command ends once the dialog closes.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PIG.LicenseManagers;
using PIG.Views.License;

namespace PIG.Commands {
    /// <summary>
    /// Shows the licence login dialog in both branches; only the instance differs.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    class PIGFreeRegisterCommand : IExternalCommand {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {
            LicenseLogin login = new LicenseLogin(commandData.Application.Application);
            if (PIGExternalApp.LicensePermittion != LicensePermission.NotPermitted)
                login.ShowDialog();
            else {
                LicenseLogin loginDialog = new LicenseLogin(commandData.Application.Application);
                loginDialog.ShowDialog();
            }
            // Returns success whatever the user does in the dialog, since its result is never
            // read.
            return Result.Succeeded;
        }
    }
}
