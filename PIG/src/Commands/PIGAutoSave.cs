/*
 * Static entry point that takes a Document rather than command data; it runs
 * PIGpreviewManager.Execute on a family document only when a Desktop license check passes without
 * warnings and the locally loaded settings enable AutoSave.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PIG.LicenseManagers;
using PIG.Views;

namespace PIG.Commands {
    class PIGAutoSave {
        public static Result Execute(Document currentFamilyDoc, string pathName) {
            // Non-family documents return Failed, while a failed license check below returns
            // Cancelled.
            if (!currentFamilyDoc.IsFamilyDocument) {
                return Result.Failed;
            }
            if (!RegisterManager.CheckLicense(currentFamilyDoc.Application, LicensePermission.Desktop, showWarning: false)) {

                return Result.Cancelled;
            }

            try {
                using (PIGpreviewManager previewManager = new PIGpreviewManager(loadFromCloud: false)) {
                    if (!previewManager.PigSettings.PIGgeneralSettings.AutoSave)
                        return Result.Succeeded;
                    if (!currentFamilyDoc.IsFamilyDocument)
                        return Result.Succeeded;
                    previewManager.Execute(currentFamilyDoc, null, batchContext: false, canUseInternalOverrideSettings: true);
                }
            } catch (Exception exception) {
                // Errors are shown as a warning dialog, and the method still returns Succeeded.
                PIGDialogs.ShowOKDialog(exception.Message, PIGDialogStyle.Warning);
            }
            return Result.Succeeded;
        }
    }
}
