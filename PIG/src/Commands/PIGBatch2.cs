/*
 * Ribbon command that, after a Batch license check that shows warnings, gathers the path names of
 * the open family documents and passes them, with the parsed Revit version number, to the
 * PreBatchUI_2 dialog.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using PIG.LicenseManagers;
using PIG.Views;

namespace PIG.Commands {
    [Transaction(TransactionMode.Manual)]
    class PIGBatch2 : IExternalCommand {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {

            if (!RegisterManager.CheckLicense(commandData.Application.Application, LicensePermission.Batch, showWarning: true))
                return Result.Cancelled;

            int revitVersion = -1;
            int.TryParse(commandData.Application.Application.VersionNumber, out revitVersion);

            var documentSet = commandData.Application.Application.Documents;
            IList<string> openedPathnames = new List<string>();
            if (documentSet != null && documentSet.Size > 0) {
                foreach (Document document in documentSet) {
                    // Only family documents are listed; a family that has never been saved has an
                    // empty PathName in Revit.
                    if (document.IsFamilyDocument)
                        openedPathnames.Add(document.PathName);
                }
            }
            PreBatchUI_2 dialog = new PreBatchUI_2(openedPathnames.ToArray(), revitVersion, commandData.Application);
            // The dialog is modal, so Succeeded is returned only after it closes.
            dialog.ShowDialog();
            return Result.Succeeded;
        }
    }
}
