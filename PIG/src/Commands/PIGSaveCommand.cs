/*
 * Ribbon command that writes previews for the active document into the folder of its saved file.
 * Free users are stopped with an interval message while PIGExternalApp.CanRun is false. After a
 * successful run, CanRun is cleared and PIGExternalApp.Timer is restarted; errors at any step end
 * in an error dialog and Cancelled.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PIG.LicenseManagers;
using PIG.Properties;
using System;
using System.IO;
using PIG.Views;

namespace PIG.Commands {
    [Transaction(TransactionMode.Manual)]
    class PIGSaveCommand : IExternalCommand {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {

            if (!RegisterManager.CheckLicense(commandData.Application.Application, LicensePermission.Free, showWarning: true))
                return Result.Cancelled;

            if (PIGExternalApp.LicensePermittion == LicensePermission.Free && !PIGExternalApp.CanRun) {
                PIGDialogs.ShowOKDialog(Resources._SaveUpdatePreviewTimeInterval, PIGDialogStyle.Information);
                return Result.Cancelled;
            }

            UIDocument uiDocument = commandData.Application.ActiveUIDocument;


            Document document = uiDocument.Document;
            try {
                string originalPathName = document.PathName;
                // Unsaved documents (empty path) and read-only ones go through SaveAs first, and
                // the path is read again afterwards because SaveAs can change it.
                if (string.IsNullOrWhiteSpace(originalPathName) || document.IsReadOnly || document.IsReadOnlyFile)
                    uiDocument.SaveAs();
                
                string pathName = document.PathName;
                // An unsaved document whose SaveAs leaves no path ends here, reaching the error
                // dialog below.
                if (string.IsNullOrWhiteSpace(pathName)) throw new Exception(Resources.FileInvalidPath);

                using (PIGpreviewManager previewManager = new PIGpreviewManager(loadFromCloud: false)) {
                    // Previews go to the directory that holds the saved file, not to the file path
                    // itself.
                    string dirPath = Path.GetDirectoryName(pathName);

                    previewManager.Execute(document, dirPath, batchContext: false, canUseInternalOverrideSettings: true, isDocumentOpen: true);
                }
            } catch (Exception exception) {
                PIGDialogs.ShowOKDialog(Resources._FileNotSaved + "\n" + exception.Message, PIGDialogStyle.Error);
                return Result.Cancelled;
            }

            // Reached only on success; Stop followed by Start restarts the timer from this run.
            PIGExternalApp.CanRun = false;
            PIGExternalApp.Timer.Stop();
            PIGExternalApp.Timer.Start();

            return Result.Succeeded;
        }
    }
}
