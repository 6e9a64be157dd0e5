/*
 * Ribbon command for the first entry of PIGExternalApp.adButtonsInfo: it starts that entry's link,
 * then, if RegisterManager reports an internet connection, saves an AdsClicks record of the stored
 * user mail and the entry's name through Backendless persistence.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PIG.LicenseManagers;
using PIGBackendless.Async;
using PIGBackendless.Exception;
using System;
using System.Diagnostics;
using System.IO;

namespace PIG.Commands {
    [Transaction(TransactionMode.Manual)]
    class Ad0 : IExternalCommand {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {

            // Runs outside the try block, so the link is started even offline, and an exception
            // from this call is not caught below.
            Process.Start(PIGExternalApp.adButtonsInfo[0].Link);
            if (RegisterManager.IsConnectedToInternet()) {
                try {
                    // Used when the mail file is missing; otherwise only the file's first line is
                    // taken, and an empty file gives null.
                    string userMail = "NOT AUTH USER";
                    if (File.Exists(RegisterManager.userMailFile)) {
                        using (StreamReader sr = new StreamReader(RegisterManager.userMailFile)) {
                            userMail = sr.ReadLine();
                            sr.Close();
                        }
                    }
                    AdsClicks click = new AdsClicks() {
                        User = userMail,
                        Ad = PIGExternalApp.adButtonsInfo[0].Name
                    };
                    if (PIGBackendless.Backendless.Persistence == null) RegisterManager.ConnectApp();
                    // Both handlers are empty, so the outcome of the save is not acted on.
                    AsyncCallback<AdsClicks> callback = new AsyncCallback<AdsClicks>(
                        delegate (AdsClicks saveClick) {
                        },
                        delegate (BackendlessFault fault) {
                        }

                        );
                    PIGBackendless.Backendless.Persistence.Save(click, callback);
                } catch (Exception) {
                }
            }
            return Result.Succeeded;
        }
    }
}
