/*
 * Runs a batch over family files in two passes: first the files that need an upgrade, then the
 * regular ones. The constructor splits the input list into FilesToUpgrade and FilesToRun, and
 * records the dated output folder name and the document to reactivate. Each file goes through
 * ProcessFile, which works out the destination path and opens the source. ProcessDocument then
 * runs the preview manager and adds a processed entry. Every failure path instead records a failed
 * entry through ConvertToFailedFile. Options, progress and cancellation all go through the UI
 * window, and only ProcessRegularFiles calls UI.JobCompleted.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Filemanager;
using PIG.Controls;
using PIG.Properties;
using PIG.Utils;
using PIG.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PIG.Managers
{
    internal class BatchManager
    {
        /// <summary>
        /// Pre-batch window whose radio buttons and checkboxes choose the options, and which
        /// receives progress, cancellation and completion calls.
        /// </summary>
        private PreBatchUI_2 UI;
        /// <summary>
        /// Fixed at construction, so every file in one run goes under the same dated folder.
        /// </summary>
        private string TimeStamp { get; set; }
        private UIApplication App { get; set; }
        private IList<FamilyFilePreProcessedInfo> TotalFiles { get; set; }
        /// <summary>
        /// Files already flagged WillBeProcessed when ConfigureFiles ran.
        /// </summary>
        public IList<FamilyFilePreProcessedInfo> FilesToRun { get; set; }
        /// <summary>
        /// Files whose version couldn't be read or that were saved in a previous version;
        /// ConfigureFiles forces them to processable.
        /// </summary>
        public IList<FamilyFilePreProcessedInfo> FilesToUpgrade { get; set; }
        /// <summary>
        /// Results of both passes, holding successful and failed entries alike.
        /// </summary>
        public IList<FamilyFileProcessedInfo> FilesProcessed { get; set; }
        /// <summary>
        /// Paths of family documents already open in the session. These are not closed after
        /// processing, and their path becomes the entry's FileName.
        /// </summary>
        private string[] OpenedFamilyDocuments { get; set; }
        /// <summary>
        /// Document brought back to the front in batch mode before a processed document is closed.
        /// </summary>
        private string activeDocumentPathName { get; set; }

        public BatchManager(UIApplication app, IList<FamilyFilePreProcessedInfo> totalFiles, PreBatchUI_2 preBatchUI_2, string[] openedFamilyDocuments)
        {
            App = app;
            TotalFiles = totalFiles;
            UI = preBatchUI_2;
            // ConfigureFiles runs before anything else reads the file lists.
            ConfigureFiles();
            TimeStamp = CreateTimeStamp(UI.CurrentRevitVersion.ToString());
            OpenedFamilyDocuments = openedFamilyDocuments;

            if (app.ActiveUIDocument?.Document is not null)
            {
                activeDocumentPathName = app.ActiveUIDocument.Document.PathName;
            }
            else
            {
                // With no active document, the first already-opened family path is used, or null
                // when there is none.
                activeDocumentPathName = openedFamilyDocuments?.FirstOrDefault();
            }
        }

        public void UpgradeNecessaryFiles()
        {
            // For the upgrade pass only, failures raised while opening older files are handled
            // automatically by App_FailuresProcessing. The finally block detaches the handler even
            // if processing throws.
            App.Application.FailuresProcessing += App_FailuresProcessing;

            try
            {
                using (OpenOptions openOptions = new OpenOptions())
                {
                    openOptions.Audit = UI.checkAudit.IsChecked.Value;
                    // Lets a workshared local file be opened by a user other than its owner.
                    openOptions.AllowOpeningLocalByWrongUser = true;

                    int i = 0;
                    if (FilesToUpgrade is not null)
                    {
                        foreach (FamilyFilePreProcessedInfo currentFamilyFileInfo in FilesToUpgrade.Where(f => f.IsAllowed))
                        {
                            // showUpgraded set to true marks the resulting entries as upgraded in
                            // the results.
                            ProcessFile(openOptions, currentFamilyFileInfo, true);

                            // Progress advances after each file, whether it succeeded or failed.
                            // Cancellation is checked afterwards, so the current file always
                            // finishes.
                            UI.UpdateFamilyFileStatus(++i);

                            if (UI.ProcessCancelled) break;
                        }
                    }
                }
            }
            finally
            {
                App.Application.FailuresProcessing -= App_FailuresProcessing;
            }
        }

        public void ProcessRegularFiles()
        {
            using (OpenOptions openOptions = new OpenOptions())
            {
                openOptions.Audit = UI.checkAudit.IsChecked.Value;
                openOptions.AllowOpeningLocalByWrongUser = true;

                // The counter continues from the count of upgraded (allowed) files, so progress
                // runs through both passes as one sequence. FilesToUpgrade is read without a null
                // check, so ConfigureFiles must have run.
                int i = FilesToUpgrade.Count(f => f.IsAllowed);
                foreach (FamilyFilePreProcessedInfo currentFamilyFileInfo in FilesToRun.Where(f => f.IsAllowed))
                {
                    // The flag is checked again here. Allowed files that won't be processed are
                    // skipped but still advance the progress counter.
                    if (currentFamilyFileInfo.WillBeProcessed)
                    {
                        ProcessFile(openOptions, currentFamilyFileInfo);
                    }

                    UI.UpdateFamilyFileStatus(++i);

                    if (UI.ProcessCancelled) break;
                }

                // Reached also after a cancel, because the break only leaves the loop.
                UI.JobCompleted();
            }
        }

        private void ConfigureFiles()
        {
            // Selects on the flag as it is before the upgrade candidates below get their flags
            // set.
            FilesToRun = TotalFiles.Where(f => f.WillBeProcessed == true).ToList();
            FilesToUpgrade = TotalFiles.Where(f => f.CantProcessCause == CantBeProcessedCause.FileVersionCouldntBeObtained || f.CantProcessCause == CantBeProcessedCause.SavedInPreviousVersion).ToList();

            // Both flags are forced true so that the CanBeProcessed and WillBeProcessed checks in
            // ProcessFile let upgrade files through.
            foreach (var fileInfo in FilesToUpgrade)
            {
                fileInfo.CanBeProcessed = true;
                fileInfo.WillBeProcessed = true;
            }

            FilesProcessed = new List<FamilyFileProcessedInfo>();
        }

        /// <summary>
        /// Warnings are deleted and other failures are resolved. A resolved failure leaves
        /// ProceedWithCommit; otherwise the result is Continue.
        /// </summary>
        private void App_FailuresProcessing(object sender, FailuresProcessingEventArgs e)
        {
            FailuresAccessor failuresAccessor = e.GetFailuresAccessor();

            var failureMessages = failuresAccessor.GetFailureMessages();
            // Set first, so the result stays Continue when only warnings are present. A single
            // resolved error switches it to ProceedWithCommit, and later warnings don't reset it.
            e.SetProcessingResult(FailureProcessingResult.Continue);

            foreach (FailureMessageAccessor f in failureMessages)
            {
                if (f.GetSeverity() == FailureSeverity.Warning)
                {
                    failuresAccessor.DeleteWarning(f);
                }
                else
                {
                    failuresAccessor.ResolveFailure(f);
                    e.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
                }
            }
        }

        private static string CreateTimeStamp(string revitVersion)
        {
            // Gives "R", the version string, two spaces and today's month-day-year, so the folder
            // name changes from day to day.
            return "R" + revitVersion + "  " + DateTime.Now.ToString("MM-dd-yyyy");
        }

        public static string CreateFolderStructure(string saveDirectory, string revitVersion, string currentPathName)
        {
            // Recomputes the stamp from the current date, so it matches a run's folder only on the
            // same day and with the same version string.
            return saveDirectory + "\\" + CreateTimeStamp(revitVersion) + "\\" + currentPathName;
        }

        private string CreateFolderStructure(string SaveDirectory, string currentPathName)
        {
            // Uses the stamp captured at construction rather than the current date.
            return SaveDirectory + "\\" + TimeStamp + "\\" + currentPathName;
        }

        /// <summary>
        /// FileName is rewritten to the destination path before opening, while sourceFilePath keeps
        /// the source path that is actually opened.
        /// </summary>
        private void ProcessFile(OpenOptions openOptions, FamilyFilePreProcessedInfo currentFamilyFileInfo, bool showUpgraded = false)
        {
            // A missing source is recorded as failed before any path work or folder creation.
            if (!File.Exists(currentFamilyFileInfo.FileName))
            {
                ConvertToFailedFile(currentFamilyFileInfo, Resources.FileDoesNotExists);
                return;
            }

            var currentPath = Path.GetDirectoryName(currentFamilyFileInfo.FileName);
            // When no source folder was chosen, the first file's folder becomes the source folder
            // and stays on the UI for the following files.
            if (UI.SourceFamilyFolder is null)
                UI.SourceFamilyFolder = currentPath;

            // Only the last segment of the source folder name is reused under the target.
            var originalSourceFamilyFolder = new DirectoryInfo(UI.SourceFamilyFolder).Name;

            string sourceFilePath = currentFamilyFileInfo.FileName;
            if (UI.radioBatch.IsChecked.GetValueOrDefault())
            {
                if (UI.radioSaveNewLocation.IsChecked.GetValueOrDefault())
                {
                    // Rebuilds the file's relative location under target\stamp\sourceName. For
                    // example, source C:\Fam and file path C:\Fam\Doors give
                    // target\stamp\Fam\Doors. Otherwise currentPath stays the source directory.
                    currentPath = CreateFolderStructure(UI.TargetFamilyFolder, originalSourceFamilyFolder) + currentFamilyFileInfo.FilePath.Replace(UI.SourceFamilyFolder, "");

                    var fileName = Path.GetFileName(sourceFilePath);
                    // Count() counts characters. The directory length plus the file name length,
                    // without a separator, may not exceed 250.
                    if (currentPath.Count() + fileName.Count() > 250)
                    {
                        ConvertToFailedFile(currentFamilyFileInfo, Resources.DestinationDirectoryExceedsLimit);
                        return;
                    }

                    // The destination folder is created before the document is opened.
                    if (!Directory.Exists(currentPath))
                        Directory.CreateDirectory(currentPath);
                }
            }

            using (PIGpreviewManager pigManager = new PIGpreviewManager(false))
            {
                // A separator is added only when currentPath doesn't already end with a backslash,
                // and doubled backslashes are then collapsed.
                var lastChar = currentPath.LastOrDefault();
                string lastSlash = "\\";
                if (lastChar == '\\')
                    lastSlash = "";
                currentFamilyFileInfo.FileName = currentPath + lastSlash + currentFamilyFileInfo.NameWithoutTrim + ".rfa";
                currentFamilyFileInfo.FileName = currentFamilyFileInfo.FileName.Replace("\\\\", "\\");
                using (FilePath modelPath = new FilePath(sourceFilePath))
                {
                    // These checks run after FileName was rewritten, so failed entries carry the
                    // destination path.
                    if (!currentFamilyFileInfo.CanBeProcessed)
                    {
                        ConvertToFailedFile(currentFamilyFileInfo, currentFamilyFileInfo.CantBeProcessedReason);
                        return;
                    }
                    else
                    {
                        if (!currentFamilyFileInfo.WillBeProcessed)
                        {
                            ConvertToFailedFile(currentFamilyFileInfo, currentFamilyFileInfo.CantBeProcessedReason);
                            return;
                        }
                    }

                    try
                    {
                        // The opened document is disposed when this block ends. Exceptions from
                        // opening are recorded with their message, because ProcessDocument catches
                        // its own.
                        using (Document currentFamilyDoc = App.Application.OpenDocumentFile(modelPath, openOptions))
                        {
                            ProcessDocument(currentFamilyDoc, pigManager, showUpgraded, currentPath, currentFamilyFileInfo);
                        }
                    }
                    catch (Exception ex)
                    {
                        currentFamilyFileInfo.CantBeProcessedReason = ex.Message;
                        ConvertToFailedFile(currentFamilyFileInfo, currentFamilyFileInfo.CantBeProcessedReason);
                        return;
                    }
                }
            }
        }

        private void ProcessDocument(Document currentFamilyDoc, PIGpreviewManager pigManager, bool showUpgraded, string currentPath, FamilyFilePreProcessedInfo currentFamilyFileInfo)
        {
            FamilyFileProcessedInfo newInfo = null;
            bool isDocOpen;
            try
            {
                // The read-only check applies only when saving in place, since saving to a new
                // location doesn't write the source.
                if (UI.radioSaveNewLocation.IsChecked == false)
                {
                    if (currentFamilyDoc.IsReadOnly || currentFamilyDoc.IsReadOnlyFile)
                    {
                        ConvertToFailedFile(currentFamilyFileInfo, Resources.FileReadOnly);
                        return;
                    }
                }

                // True when this document was already open before the batch.
                isDocOpen = OpenedFamilyDocuments?.Contains(currentFamilyDoc.PathName) ?? false;
                pigManager.Execute(currentFamilyDoc, currentPath, true, true, isDocOpen, UI.checkCompactFile.IsChecked.GetValueOrDefault());

                if (isDocOpen)
                    currentFamilyFileInfo.FileName = currentFamilyDoc.PathName;

                // The explicit conversion builds a new processed entry from the pre-processed one.
                newInfo = (FamilyFileProcessedInfo)currentFamilyFileInfo;
                // The category name comes from the family document that is still open.
                newInfo.FileCategory = currentFamilyDoc.OwnerFamily.FamilyCategory.Name;

                // The thumbnail is read back from the file at newInfo.FileName, so that file must
                // exist once Execute has run.
                var storage = new Storage(newInfo.FileName);
                newInfo.Image = Images.GetBitmapFromStorage(storage);

                newInfo.Processed = true;
                // IsOverride counts as false when the preview manager has no settings.
                newInfo.IsOverriddenSettingUsed = pigManager.PigSettings?.IsOverride ?? false;
                if (showUpgraded)
                {
                    newInfo.ShowUpgraded = System.Windows.Visibility.Visible;
                }

                // A success adds one entry here, and a failure adds one through
                // ConvertToFailedFile instead.
                FilesProcessed.Add(newInfo);
            }
            catch (Exception ex)
            {
                currentFamilyFileInfo.CantBeProcessedReason = ex.Message;
                ConvertToFailedFile(currentFamilyFileInfo, currentFamilyFileInfo.CantBeProcessedReason);
                return;
            }
            finally
            {
                // Closing runs in batch mode, including after the early read-only return. With no
                // opened-documents list, the document is simply closed. With no saved active path,
                // this document becomes the active one and stays open. Otherwise a document that
                // was neither the active one nor open before is closed, after bringing the active
                // document forward. Errors while closing are swallowed so that they don't replace
                // the recorded result.
                if (UI.radioBatch.IsChecked.GetValueOrDefault())
                {
                    try
                    {
                        if (OpenedFamilyDocuments?.Any() ?? false)
                        {
                            if (!string.IsNullOrEmpty(activeDocumentPathName))
                            {
                                if (!activeDocumentPathName.Equals(currentFamilyDoc.PathName, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    if (!(OpenedFamilyDocuments?.Contains(currentFamilyDoc.PathName) ?? false))
                                    {
                                        if (!(App?.ActiveUIDocument?.Document?.PathName ?? string.Empty).Equals(activeDocumentPathName))
                                        {
                                            // Revit does not close the active document, so the
                                            // saved active document is activated first.
                                            App.OpenAndActivateDocument(activeDocumentPathName);
                                        }
                                        currentFamilyDoc.Close(false);
                                    }
                                }
                            }
                            else
                            {
                                activeDocumentPathName = currentFamilyDoc.PathName;
                            }
                        }
                        else
                        {
                            currentFamilyDoc.Close(false);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Records a failed entry with its reason, converted as on success.
        /// </summary>
        private void ConvertToFailedFile(FamilyFilePreProcessedInfo currentFamilyFileInfo, string failedReason)
        {
            FamilyFileProcessedInfo newInfo = (FamilyFileProcessedInfo)currentFamilyFileInfo;
            newInfo.Processed = false;
            // The reason comes from resources, the file's own stored reason, or an exception
            // message, depending on the caller.
            newInfo.NotProcessedReason = failedReason;
            FilesProcessed.Add(newInfo);
            return;
        }
    }
}
