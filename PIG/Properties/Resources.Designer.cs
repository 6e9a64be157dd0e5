//------------------------------------------------------------------------------
// Strongly typed access to the strings of Resources.resx, written by hand in the form of the ResX
// code generator's class, which WPF's temporary build of the XAML does not see.
//------------------------------------------------------------------------------

namespace PIG.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("PIG.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string _BackendlessMessageEmailNotConfirmed => ResourceManager.GetString("_BackendlessMessageEmailNotConfirmed", Culture);
        internal static string _BackendlessMessageUserAlreadyExists => ResourceManager.GetString("_BackendlessMessageUserAlreadyExists", Culture);
        internal static string _FileNotSaved => ResourceManager.GetString("_FileNotSaved", Culture);
        internal static string _LicenseEmailConfirmationMatch => ResourceManager.GetString("_LicenseEmailConfirmationMatch", Culture);
        internal static string _LicenseEmailInvalid => ResourceManager.GetString("_LicenseEmailInvalid", Culture);
        internal static string _LicenseLastNameEmpty => ResourceManager.GetString("_LicenseLastNameEmpty", Culture);
        internal static string _LicenseNameEmpty => ResourceManager.GetString("_LicenseNameEmpty", Culture);
        internal static string _LicenseNotActivated => ResourceManager.GetString("_LicenseNotActivated", Culture);
        internal static string _LicensePasswordEmpty => ResourceManager.GetString("_LicensePasswordEmpty", Culture);
        internal static string _LicensePasswordTooShort => ResourceManager.GetString("_LicensePasswordTooShort", Culture);
        internal static string _LicenseResetConfirm => ResourceManager.GetString("_LicenseResetConfirm", Culture);
        internal static string _LicenseRestorationSent => ResourceManager.GetString("_LicenseRestorationSent", Culture);
        internal static string _LicenseUnableToLogin => ResourceManager.GetString("_LicenseUnableToLogin", Culture);
        internal static string _LicenseUnableToRegister => ResourceManager.GetString("_LicenseUnableToRegister", Culture);
        internal static string _NotConnectedToInternet => ResourceManager.GetString("_NotConnectedToInternet", Culture);
        internal static string _PIGPanelName => ResourceManager.GetString("_PIGPanelName", Culture);
        internal static string _PasswordCantHaveWhiteSpace => ResourceManager.GetString("_PasswordCantHaveWhiteSpace", Culture);
        internal static string _PasswordConfirmDoesntMatch => ResourceManager.GetString("_PasswordConfirmDoesntMatch", Culture);
        internal static string _PermissionWarning => ResourceManager.GetString("_PermissionWarning", Culture);
        internal static string _SaveUpdatePreviewTimeInterval => ResourceManager.GetString("_SaveUpdatePreviewTimeInterval", Culture);
        internal static string CategoryNotSupported => ResourceManager.GetString("CategoryNotSupported", Culture);
        internal static string DeleteAppearanceConfirm => ResourceManager.GetString("DeleteAppearanceConfirm", Culture);
        internal static string DeleteAppearancesConfirm => ResourceManager.GetString("DeleteAppearancesConfirm", Culture);
        internal static string DestinationDirectoryContainsFamily => ResourceManager.GetString("DestinationDirectoryContainsFamily", Culture);
        internal static string DestinationDirectoryExceedsLimit => ResourceManager.GetString("DestinationDirectoryExceedsLimit", Culture);
        internal static string DestinationDirectoryInvalid => ResourceManager.GetString("DestinationDirectoryInvalid", Culture);
        internal static string DirectoryExceedsLimit => ResourceManager.GetString("DirectoryExceedsLimit", Culture);
        internal static string DirectoryNotSelected => ResourceManager.GetString("DirectoryNotSelected", Culture);
        internal static string ElevationInvalid => ResourceManager.GetString("ElevationInvalid", Culture);
        internal static string FamiliesNotFound => ResourceManager.GetString("FamiliesNotFound", Culture);
        internal static string FamiliesNotOpened => ResourceManager.GetString("FamiliesNotOpened", Culture);
        internal static string FamiliesValidNotFoundinDirectory => ResourceManager.GetString("FamiliesValidNotFoundinDirectory", Culture);
        internal static string FileDoesNotExists => ResourceManager.GetString("FileDoesNotExists", Culture);
        internal static string FileInvalidPath => ResourceManager.GetString("FileInvalidPath", Culture);
        internal static string FileLegacyVersion => ResourceManager.GetString("FileLegacyVersion", Culture);
        internal static string FileNotSelected => ResourceManager.GetString("FileNotSelected", Culture);
        internal static string FileReadOnly => ResourceManager.GetString("FileReadOnly", Culture);
        internal static string FileSavedLaterVersion => ResourceManager.GetString("FileSavedLaterVersion", Culture);
        internal static string FileSavedPreviousVersion => ResourceManager.GetString("FileSavedPreviousVersion", Culture);
        internal static string FileVersionError => ResourceManager.GetString("FileVersionError", Culture);
        internal static string Links_AdsUpdatesXML => ResourceManager.GetString("Links_AdsUpdatesXML", Culture);
        internal static string Links_Purchase => ResourceManager.GetString("Links_Purchase", Culture);
        internal static string Links_SupportMail => ResourceManager.GetString("Links_SupportMail", Culture);
        internal static string Links_Update => ResourceManager.GetString("Links_Update", Culture);
        internal static string Links_VersionComparison => ResourceManager.GetString("Links_VersionComparison", Culture);
        internal static string NoFilesChecked => ResourceManager.GetString("NoFilesChecked", Culture);
        internal static string PIGDefaultViewName => ResourceManager.GetString("PIGDefaultViewName", Culture);
        internal static string RevitVersionError => ResourceManager.GetString("RevitVersionError", Culture);
        internal static string SelectAItemToRemove => ResourceManager.GetString("SelectAItemToRemove", Culture);
        internal static string SettingFilePathError => ResourceManager.GetString("SettingFilePathError", Culture);
        internal static string Settings => ResourceManager.GetString("Settings", Culture);
        internal static string SettingsFileCorrupt => ResourceManager.GetString("SettingsFileCorrupt", Culture);
        internal static string SettingsFileNotFound => ResourceManager.GetString("SettingsFileNotFound", Culture);
        internal static string SettingsFileSaveError => ResourceManager.GetString("SettingsFileSaveError", Culture);
        internal static string SettingsFileSaveWebError => ResourceManager.GetString("SettingsFileSaveWebError", Culture);
        internal static string SettingsLoadSyncError => ResourceManager.GetString("SettingsLoadSyncError", Culture);
        internal static string SettingsReset => ResourceManager.GetString("SettingsReset", Culture);
        internal static string SettingsSyncBatchDesktop => ResourceManager.GetString("SettingsSyncBatchDesktop", Culture);
        internal static string SettingsSyncFree => ResourceManager.GetString("SettingsSyncFree", Culture);
        internal static string SomeFilesNotSaved => ResourceManager.GetString("SomeFilesNotSaved", Culture);
        internal static string TransactionDefault => ResourceManager.GetString("TransactionDefault", Culture);
        internal static string ViewInvalidOrNull => ResourceManager.GetString("ViewInvalidOrNull", Culture);
    }
}
