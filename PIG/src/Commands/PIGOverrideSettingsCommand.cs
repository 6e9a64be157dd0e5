/*
 * Ribbon command that, for users whose permission is Batch, runs
 * PIGStorageManager.FamilyStorageSettings on the active document, keeping it open and saving it.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PIG.Managers;
using PIG.LicenseManagers;

namespace PIG.Commands {
    [Transaction(TransactionMode.Manual)]
    class PIGOverrideSettingsCommand : IExternalCommand {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {

            // This check shows warnings; the Batch comparison on the next line then cancels every
            // other permission without any message.
            if (!RegisterManager.CheckLicense(commandData.Application.Application, LicensePermission.Free, showWarning: true))
                return Result.Cancelled;

            if (PIGExternalApp.LicensePermittion != LicensePermission.Batch) return Result.Cancelled;

            var currentFamilyDoc = commandData.Application.ActiveUIDocument.Document;
            // Updates the shared PIGExternalApp.Application from the active document before the
            // storage manager runs.
            PIGExternalApp.Application = currentFamilyDoc.Application;

            PIGStorageManager storageManager = new PIGStorageManager();
            storageManager.FamilyStorageSettings(currentFamilyDoc, closeDocAfter: false, isDocumentOpen: true, saveDocument: true);

            return Result.Succeeded;
        }
    }
}
