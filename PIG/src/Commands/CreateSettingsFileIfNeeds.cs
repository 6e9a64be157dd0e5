/*
 * Ribbon command that connects to Backendless and, for 11 pages of users, asks the SettingsFixer
 * custom service to SweepAndCreateSettings at an offset, then calls CreateSettingsIfNeeds with
 * each returned user's email.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using PIGBackendless;
using System.Threading;
using PIG.LicenseManagers;

namespace PIG.Commands {
    [Transaction(TransactionMode.Manual)]
    public class CreateSettingsFileIfNeeds : IExternalCommand {

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {
            RegisterManager.ConnectApp();

            // Offsets run 0, 100, 200 and so on up to 1000, one call for each i from 0 to 10.
            for (int i = 0; i < 11; i++) {
                Iterate(i * 100);
            }
            
            

            return Result.Succeeded;
        }

        private void emailGo(string email) {
            object[] args = { email.ToString() };
            Backendless.CustomService.Invoke<BackendlessUser>("SettingsFixer", "CreateSettingsIfNeeds", args);

            
        }

        private static void Iterate(int offset) {

            object[] args = { offset };
            var users = Backendless.CustomService.Invoke<List<object>>("SettingsFixer", "SweepAndCreateSettings", args);
            
            // Each item is handled as a dictionary, and its "email" entry is passed on as a
            // string.
            foreach (var item in users) {
                object value;
                ((IDictionary<Object, Object>)item).TryGetValue("email", out value);
                object[] args2 = { value.ToString() };
                Backendless.CustomService.Invoke<BackendlessUser>("SettingsFixer", "CreateSettingsIfNeeds", args2);
                // Pauses one second after each user, so a page of n users takes at least n
                // seconds.
                Thread.Sleep(1000);
            }
            
            
        }
    }
}
