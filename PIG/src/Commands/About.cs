/*
 * Revit external command that shows the AboutUI window.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PIG.Views;

namespace PIG.Commands
{
    [Transaction(TransactionMode.Manual)]
    class About: IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            AboutUI aboutUI = new AboutUI();
            // ShowDialog blocks until the user closes the window, so the command returns Succeeded
            // only after that.
            aboutUI.ShowDialog();
            return Result.Succeeded;
        }
    }
}
