/*
 * Scans a set of paths and builds one pre-processing entry for each existing .rfa family file that
 * is not a numbered backup. Each entry records the file's thumbnail, saved Revit version and
 * category, and whether the running Revit version can process it. Reading goes first through the
 * file's structured storage. When the version or category is still missing, it goes through a
 * temporary copy and a string scan of that copy. Files that fail a check are still listed,
 * carrying a reason text and a cause.
 */
using Filemanager;
using PIG.Properties;
using PIG.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media.Imaging;

namespace PIG.Controls
{
    public class FamilyFilePreProcessedInfo : FamilyFileInfo
    {
        public bool WillBeProcessed { get; set; }
        public bool CanBeProcessed { get; set; }
        public string CantBeProcessedReason { get; set; }
        public CantBeProcessedCause CantProcessCause { get; set; }

        public FamilyFilePreProcessedInfo(BitmapSource targetImage, bool targetWillBeProcessed, string targetFileName, string category) : base(targetImage, targetFileName, category)
        {
            WillBeProcessed = targetWillBeProcessed;
            // Starts with the WillBeProcessed cause, which CreateFamilyFileInfoList replaces only
            // for files that can't be processed.
            CantProcessCause = CantBeProcessedCause.WillBeProcessed;
        }

        /// <summary>
        /// Returns an empty list for a null or empty array. Missing paths, other extensions and
        /// backups are skipped without an entry, and read-only files are marked unprocessable
        /// unless processReadOnlyFiles is true.
        /// </summary>
        public static IList<FamilyFilePreProcessedInfo> CreateFamilyFileInfoList(string[] targetFiles, int targetCurrentRevitVersion, bool processReadOnlyFiles= false)
        {
            IList<FamilyFilePreProcessedInfo> targetFileList = new List<FamilyFilePreProcessedInfo>();
            if (targetFiles != null && targetFiles.Count() >= 1)
            {
                foreach (var targetFile in targetFiles)
                {
                    if (System.IO.File.Exists(targetFile))
                    {
                        var fileExtension = System.IO.Path.GetExtension(targetFile);
                        // The extension check ignores case, so .RFA also passes.
                        if (fileExtension.ToLower().EndsWith(".rfa") && !IsBackUpFile(targetFile))
                        {
                            Storage fileStorage = new Storage(targetFile);
                            Bitmap image = null;
                            // -1 marks a version not yet read, and the fallback below tests for
                            // exactly this value to decide whether to re-read storage.
                            var revitFileVersion = -1;
                            var category = RevitVersion.GetRevitCategoryReadingStringFile(targetFile);

                            if (fileStorage.IsInitialized)
                            {
                                using Image thumbnailImage = fileStorage.ThumbnailImage.GetPreviewAsImage();
                                if (thumbnailImage != null)
                                {
                                    // The thumbnail is copied because the using declaration
                                    // disposes the original at the end of this block.
                                    image = new Bitmap(thumbnailImage);
                                }

                                revitFileVersion = RevitVersion.GetRevitVersionFromBuildVersionString(fileStorage.BasicInfo.RevitBuild);

                            }
                            // Fallback when the version is still unknown or the category is empty:
                            // the file is copied into a PIG folder under the temp path,
                            // overwriting any earlier copy of the same name, and read from there.
                            if (revitFileVersion < 0 || string.IsNullOrEmpty(category))
                            {
                                var filename = System.IO.Path.GetFileName(targetFile);
                                var tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PIG");
                                var targetTempFile = System.IO.Path.Combine(tempPath, filename);
                                // Any exception in this block is caught and ignored, so the entry
                                // is still built with whatever image, version and category were
                                // found so far.
                                try
                                {
                                    if (!System.IO.Directory.Exists(tempPath))
                                    {
                                        System.IO.Directory.CreateDirectory(tempPath);
                                    }
                                    System.IO.File.Copy(targetFile, targetTempFile, true);
                                    fileStorage = new Storage(targetTempFile);
                                    if (System.IO.File.Exists(targetTempFile))
                                    {
                                        // Storage is re-read only when the first pass left the
                                        // version at exactly -1; any other negative result goes
                                        // straight to the string scan below.
                                        if (fileStorage.IsInitialized && revitFileVersion == -1)
                                        {
                                            using Image thumbnailImage = fileStorage.ThumbnailImage.GetPreviewAsImage();
                                            if (thumbnailImage != null)
                                            {
                                                image = new Bitmap(thumbnailImage);
                                            }

                                            revitFileVersion = RevitVersion.GetRevitVersionFromBuildVersionString(fileStorage.BasicInfo.RevitBuild);
                                        }
                                        if (revitFileVersion < 0)
                                        {
                                            revitFileVersion = RevitVersion.GetRevitVersionReadingStringFile(targetTempFile);
                                        }
                                        if (string.IsNullOrEmpty(category))
                                        {
                                            category = RevitVersion.GetRevitCategoryReadingStringFile(targetTempFile);
                                        }
                                        System.IO.File.Delete(targetTempFile);
                                    }
                                }
                                catch (Exception)
                                {

                                }
                            }

                            BitmapSource targetImageTmp = null;

                            if (image != null)
                            {
                                targetImageTmp = Images.Convert(image);
                                // The GDI bitmap is disposed once Images.Convert has produced the
                                // BitmapSource.
                                image.Dispose();
                            }
                            else
                            {
                                // Files without a readable thumbnail get the bundled legacy
                                // preview image.
                                targetImageTmp = Images.ConvertBitmapSource("previewLegacy.png");
                            }

                            bool targetCanProcess = false;
                            string targetWhyCantBeProcessed = string.Empty;
                            var cause = CantBeProcessedCause.WillBeProcessed;
                            // Only an exact version match can be processed. With Revit 2022
                            // running, a file saved in 2024 gets SavedInLaterVersion and one saved
                            // in 2020 gets SavedInPreviousVersion, while a non-positive running
                            // version gives RevitVersionCouldntBeObtained.
                            if (revitFileVersion > 0)
                            {
                                if (targetCurrentRevitVersion > 0)
                                {
                                    if (targetCurrentRevitVersion == revitFileVersion)
                                    {
                                        targetCanProcess = true;
                                    }
                                    else if (targetCurrentRevitVersion < revitFileVersion)
                                    {
                                        targetWhyCantBeProcessed = Resources.FileSavedLaterVersion;
                                        cause = CantBeProcessedCause.SavedInLaterVersion;
                                    }
                                    else
                                    {
                                        targetWhyCantBeProcessed = Resources.FileSavedPreviousVersion;
                                        cause = CantBeProcessedCause.SavedInPreviousVersion;
                                    }
                                }
                                else
                                {
                                    targetWhyCantBeProcessed = Resources.RevitVersionError;
                                    cause = CantBeProcessedCause.RevitVersionCouldntBeObtained; 
                                }
                            }
                            else
                            {
                                targetWhyCantBeProcessed = Resources.FileVersionError;
                                cause = CantBeProcessedCause.FileVersionCouldntBeObtained;
                            }

                            var targetFileInfo = new System.IO.FileInfo(targetFile);
                            // A read-only file is rejected on top of any version problem: its text
                            // is appended on a new line and the cause becomes ReadOnlyFile. A
                            // read-only file saved in a later version therefore reports both texts
                            // but only the read-only cause.
                            if (!processReadOnlyFiles && targetFileInfo.IsReadOnly)
                            {
                                targetCanProcess = false;
                                if (!string.IsNullOrWhiteSpace(targetWhyCantBeProcessed))
                                {
                                    targetWhyCantBeProcessed += "\n";
                                }
                                targetWhyCantBeProcessed += Resources.FileReadOnly;
                                cause = CantBeProcessedCause.ReadOnlyFile;
                            }

                            // Created with WillBeProcessed false, which is set to true below only
                            // for processable files.
                            var file = new FamilyFilePreProcessedInfo(targetImageTmp, false, targetFile, category);
                            file.RevitVersionThatFileWasSavedIn = revitFileVersion;

                            if (targetCanProcess)
                            {
                                file.CanBeProcessed = targetCanProcess;
                                file.WillBeProcessed = true;
                            }
                            else
                            {
                                file.CanBeProcessed = targetCanProcess;
                                file.CantBeProcessedReason = targetWhyCantBeProcessed;
                                file.CantProcessCause = cause;
                                file.WillBeProcessed = false;
                            }

                            targetFileList.Add(file);
                        }
                    }
                }
            }
            return targetFileList;
        }

        /// <summary>
        /// Detects backup names of the form name.NNNN by collecting the trailing digits plus the
        /// one character before them.
        /// </summary>
        private static bool IsBackUpFile(string fileName)
        {
            var fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(fileName);

            var last5 = "";
            // Walks backwards, prepending each digit, then prepends the first non-digit and stops.
            for (int i = fileNameWithoutExtension.Length-1; i >= 0 ; i--)
            {
                var backwardsChar = fileNameWithoutExtension[i].ToString();
                if (Int32.TryParse(backwardsChar, out int intValue))
                {
                    last5 = last5.Insert(0, intValue.ToString());
                }
                else
                {
                    last5 = last5.Insert(0, backwardsChar);
                    break;
                }
            }


            // Worked cases: "Door.0003" yields ".0003", five characters starting with '.', so
            // true. "Door.03" yields ".03" and "Door" yields "r", both false. An empty name leaves
            // last5 empty and an all-digit name never reaches a '.', so both are false.
            if (string.IsNullOrEmpty(last5))
            {
                return false;
            }

            if (last5[0] != '.')
            {
                return false;
            }

            if (last5.Length != 5)
            {
                return false;
            }

            return true;
        }
    }
}
