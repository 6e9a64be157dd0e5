/*
 * Ribbon command that opens SettingsUI modally, with no license check, and returns Succeeded once
 * it closes.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PIG.Views;

namespace PIG.Commands {
    [Transaction(TransactionMode.Manual)]
    class PIGSettingCommand : IExternalCommand {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {

            SettingsUI settings = new SettingsUI();
            settings.ShowDialog();

            return Result.Succeeded;
        }
    }
}
