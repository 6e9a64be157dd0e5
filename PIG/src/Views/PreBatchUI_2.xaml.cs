/*
 * Drives a Revit add-in dialog that collects family files (.rfa) for a batch, previews which of
 * them can be processed, and then runs and tracks the batch. The user either scans a source folder
 * or takes the family documents already open in Revit.
 * FamilyFilePreProcessedInfo.CreateFamilyFileInfoList builds FamilyFileInfoList, which LoadFiles
 * splits into FamilyToProcess and FamilyCantBeProcessed; the IsAllowed flags on those entries hold
 * the user's check marks. currentContext moves from ChooseMode to PreviewFiles, Processing and
 * Finished, and btnNext_Click and GoBack branch on it. Processing hands FamilyToProcess and the
 * window itself to a new BatchManager, and the public UpdateFamilyFileStatus and JobCompleted are
 * the window's entry points for progress and completion.
 */
using PIG.Controls;
using PIG.FolderSelect;
using PIG.Managers;
using PIG.Properties;
using Autodesk.Revit.UI;
using System;

using System.Collections.Generic;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace PIG.Views
{
    /// <summary>
    /// Interaction logic for PreBatchUI_2.xaml
    /// </summary>
    public partial class PreBatchUI_2 : Window
    {
        /// <summary>
        /// Delegate type with no parameters and no result. It is used to cast method groups so they
        /// can be passed to Dispatcher.Invoke, which takes a Delegate.
        /// </summary>
        public delegate void ProgressPIGDelegate();

        #region Properties

        /// <summary>
        /// Dependency property that backs SelectedFilesToProcess. Its default is null, so code that
        /// reads it must handle null until the first selection change creates a collection.
        /// </summary>
        public static readonly DependencyProperty SelectedFilesToProcessProperty = DependencyProperty.Register("SelectedFilesToProcess", typeof(ObservableCollection<FamilyFilePreProcessedInfo>), typeof(PreBatchUI_2), new UIPropertyMetadata(null));

        /// <summary>
        /// Step of the wizard that btnNext_Click and GoBack branch on. ChooseMode is the enum's
        /// default value, so a new window starts in that step without any assignment.
        /// </summary>
        private enum BatchContext { ChooseMode, PreviewFiles, Processing, Finished }
        private BatchContext currentContext;
        /// <summary>
        /// Every file found for the batch, before it is split. It is rebuilt on each Next from
        /// ChooseMode, set to an empty list on load, and emptied when a browsed folder holds no
        /// families.
        /// </summary>
        public IList<FamilyFilePreProcessedInfo> FamilyFileInfoList { get; set; }
        /// <summary>
        /// Files shown in the ready list. Which entries it holds depends on checkUpgrade (see
        /// ConfigureReadyFilesCount). Each entry's IsAllowed is the user's check mark, and only
        /// allowed entries are counted for processing.
        /// </summary>
        public IList<FamilyFilePreProcessedInfo> FamilyToProcess { get; set; }
        /// <summary>
        /// Files whose CanBeProcessed is false. ConfigureCounters groups them by CantProcessCause
        /// into the read-only, earlier-version and later-version warning rows.
        /// </summary>
        public IList<FamilyFilePreProcessedInfo> FamilyCantBeProcessed { get; set; }

        /// <summary>
        /// Files currently selected in lstReadyFiles, rebuilt on each selection change. The check
        /// and uncheck buttons and the context menu act only on these.
        /// </summary>
        public ObservableCollection<FamilyFilePreProcessedInfo> SelectedFilesToProcess
        {
            get
            {
                return (ObservableCollection<FamilyFilePreProcessedInfo>)GetValue(SelectedFilesToProcessProperty);
            }

            set
            {
                SetValue(SelectedFilesToProcessProperty, value);
            }
        }

        /// <summary>
        /// Number of checked files when processing starts. It is also used as the progress bar
        /// maximum.
        /// </summary>
        public int MaximumFiles { get; set; }
        public int NumberOfTotalFiles { get; set; }
        /// <summary>
        /// Version of the running Revit. In ConfigureReadyFilesCount, files saved in any other
        /// version get IsAllowed tied to the upgrade check box.
        /// </summary>
        public int CurrentRevitVersion { get; set; }

        private UIApplication App { get; set; }
        /// <summary>
        /// Paths of the family documents open in Revit. Empty strings are treated as unsaved
        /// documents and dropped in btnNext_Click. The array is also passed to BatchManager and
        /// processedItemsControl.
        /// </summary>
        private string[] OpenedFamilyDocuments { get; set; }
        /// <summary>
        /// Reading falls back to the user's Documents folder when the stored path is blank or no
        /// longer exists. Writing stores the raw value on PIGExternalApp, so a null written here
        /// reads back as the Documents folder.
        /// </summary>
        public string SourceFamilyFolder
        {
            get
            {
                return GetSourceFamilyFolder();
            }
            set
            {
                PIGExternalApp.SourceFamilyFolder = value;
            }
        }

        /// <summary>
        /// Same fallback as SourceFamilyFolder, applied to the output folder stored on
        /// PIGExternalApp.
        /// </summary>
        public string TargetFamilyFolder
        {
            get
            {
                return GetTargetFamilyFolder();
            }
            set
            {
                PIGExternalApp.TargetFamilyFolder = value;
            }
        }

        /// <summary>
        /// Set to true by GoBack while processing, when the Back button reads "Cancel". In this
        /// window it only changes what JobCompleted shows (a red bar).
        /// </summary>
        public bool ProcessCancelled { get; set; }

        #region Private Properties
        /// <summary>
        /// Created anew for each run in UpgradeOlderFiles. It stays null until the first run, which
        /// GotoProcessing checks before clearing its processed list.
        /// </summary>
        private BatchManager BatchManager { get; set; }
        /// <summary>
        /// Last count passed to UpdateFamilyFileStatus. UpdateStatus and JobCompleted read it.
        /// </summary>
        private int Progress { get; set; }
        /// <summary>
        /// Started in GotoProcessing and stopped in ConfigureElapsedTime, which turns it into the
        /// "in ..." suffix of the final status line.
        /// </summary>
        private Stopwatch StopWatch { get; set; }
        #endregion
        #endregion
        #region Helpers

        /// <summary>
        /// Same check and fallback as the SourceFamilyFolder getter. A blank or vanished path
        /// yields the Documents folder, so callers always get a non-empty path to open a dialog at.
        /// </summary>
        private string GetSourceFamilyFolder()
        {
            if (string.IsNullOrWhiteSpace(PIGExternalApp.SourceFamilyFolder) || !Directory.Exists(PIGExternalApp.SourceFamilyFolder))
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return PIGExternalApp.SourceFamilyFolder;
        }

        private string GetTargetFamilyFolder()
        {
            if (string.IsNullOrWhiteSpace(PIGExternalApp.TargetFamilyFolder) || !Directory.Exists(PIGExternalApp.TargetFamilyFolder))
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return PIGExternalApp.TargetFamilyFolder;
        }
        #endregion

        /// <summary>
        /// Stores the open document paths, the Revit version and the UI application. It also puts
        /// the application object on PIGExternalApp.Application for code that reads it from there.
        /// </summary>
        public PreBatchUI_2(string[] targetOpenedFamilyDocuments, int targetCurrentRevitVersion, UIApplication targetApp)
        {
            InitializeComponent();
            RevitParentWindow.SetRevitAsParent(this);
            this.OpenedFamilyDocuments = targetOpenedFamilyDocuments;
            this.CurrentRevitVersion = targetCurrentRevitVersion;
            this.App = targetApp;
            PIGExternalApp.Application = this.App.Application;

        }

        /// <summary>
        /// Shows the choose grid on load. FamilyFileInfoList is empty at this point, so LoadFiles
        /// produces two empty lists, hides every warning row and shows the "No families will be
        /// processed" warning. It leaves btnNext unchanged because the step is still ChooseMode.
        /// </summary>
        private void preBatchWindow_Loaded(object sender, RoutedEventArgs e)
        {
            RevitParentWindow.HideMinimizeMaximizeButton(this);
            FamilyFileInfoList = new List<FamilyFilePreProcessedInfo>();
            gridChoose.Visibility = Visibility.Visible;
            gridPreviewFiles.Visibility = Visibility.Collapsed;
            gridProcessingFiles.Visibility = Visibility.Collapsed;
            LoadFiles();
            toggleStackBatchSaveFiles();
            // The folder buttons show a stored folder only if it still exists; otherwise they keep
            // their XAML content. btnNext_Click later tests Directory.Exists on this button text.
            if (!string.IsNullOrWhiteSpace(PIGExternalApp.SourceFamilyFolder) && Directory.Exists(PIGExternalApp.SourceFamilyFolder))
            {
                btnBrowse.Content = PIGExternalApp.SourceFamilyFolder;
            }
            if (!string.IsNullOrWhiteSpace(PIGExternalApp.TargetFamilyFolder) && Directory.Exists(PIGExternalApp.TargetFamilyFolder))
            {
                btnDestBrowse.Content = PIGExternalApp.TargetFamilyFolder;
            }
        }

        /// <summary>
        /// Hover highlight: light blue fill at half opacity with a sky blue border.
        /// Border_MouseLeave sets it back to white with a grey (160,160,160) border. Senders that
        /// are not Borders are ignored.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!(sender is Border))
            {
                return;
            }
            Border border = sender as Border;
            SolidColorBrush background = new SolidColorBrush(Colors.LightBlue);
            background.Opacity = 0.5;
            border.Background = background;
            SolidColorBrush borderBrush = new SolidColorBrush(Colors.LightSkyBlue);
            border.BorderBrush = borderBrush;
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!(sender is Border))
            {
                return;
            }
            Border border = sender as Border;
            SolidColorBrush background = new SolidColorBrush(Colors.White);
            border.Background = background;
            SolidColorBrush borderBrush = new SolidColorBrush(Color.FromRgb(160, 160, 160));
            border.BorderBrush = borderBrush;
        }

        #region Sizing
        private void uniReadyFiles_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        #endregion
        #region Button Event Handlers

        #region Overwrite file button
        /// <summary>
        /// Overwriting saves in place, so the output folder row is hidden. Any other choice shows
        /// it, and btnNext_Click then requires a valid destination.
        /// </summary>
        private void radioSaveDest_Click(object sender, RoutedEventArgs e)
        {
            if (radioSaveOverWrite.IsChecked.GetValueOrDefault())
            {
                stckOutPutDir.Visibility = Visibility.Collapsed;
            }
            else
            {
                stckOutPutDir.Visibility = Visibility.Visible;
            }
        }
        #endregion
        #region Batch/Opened Radio Button Click
        private void radioBatch_Click(object sender, RoutedEventArgs e)
        {
            toggleStackBatchSaveFiles();
        }

        private void radioOpened_Click(object sender, RoutedEventArgs e)
        {
            toggleStackBatchSaveFiles();
        }

        /// <summary>
        /// The batch-save options are visible only in folder mode and are collapsed when
        /// opened-documents mode is chosen. Both radio buttons and the Loaded handler call this, so
        /// the row matches whichever button is checked.
        /// </summary>
        private void toggleStackBatchSaveFiles()
        {
            if (radioBatch.IsChecked.GetValueOrDefault())
            {
                stkBatchSave.Visibility = Visibility.Visible;
            }
            else
            {
                stkBatchSave.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        #region Families Count
        /// <summary>
        /// Splits FamilyFileInfoList by CanBeProcessed. For example, 5 files with 3 processable
        /// give 3 ready and 2 not-ready entries. ConfigureCounters then rebuilds FamilyToProcess
        /// through ConfigureReadyFilesCount, so this split is only a starting point. ItemsSource is
        /// cleared first so the list is not bound to the old FamilyToProcess while it is replaced.
        /// </summary>
        private void LoadFiles()
        {
            lstReadyFiles.ItemsSource = null;

            FamilyToProcess = new List<FamilyFilePreProcessedInfo>();
            FamilyCantBeProcessed = new List<FamilyFilePreProcessedInfo>();
            if (FamilyFileInfoList != null)
            {
                FamilyToProcess = FamilyFileInfoList.Where(f => f.CanBeProcessed).ToList();
                FamilyCantBeProcessed = FamilyFileInfoList.Where(f => !f.CanBeProcessed).ToList();

                lstReadyFiles.ItemsSource = FamilyToProcess;
                ConfigureCounters();
            }

            // "Run" when anything is ready. "Close" is set only in PreviewFiles; in ChooseMode
            // with nothing ready, the button keeps its "Next" text.
            if (FamilyToProcess.Count > 0)
            {
                btnNext.Content = "Run";
            }
            else if (currentContext == BatchContext.PreviewFiles)
            {
                btnNext.Content = "Close";
            }

            lstReadyFiles.Items.Refresh();
        }

        private void ConfigureCounters()
        {
            // The total is taken before ConfigureReadyFilesCount may add earlier-version files to
            // FamilyToProcess, so each file is counted once.
            lblTotalNumberOfFiles.Text = (FamilyToProcess.Count() + FamilyCantBeProcessed.Count()).ToString();
            // ReadOnly Configuration
            int readOnlyCount = FamilyCantBeProcessed.Where(f => f.CantProcessCause == CantBeProcessedCause.ReadOnlyFile).Count();
            // Each warning row shows a count plus singular or plural wording, and is collapsed
            // when its count is zero. For example, 1 read-only file gives "1 read-only file was
            // found...".
            if (readOnlyCount > 0)
            {
                if (readOnlyCount > 1)
                {
                    txtReadOnlyComp.Text = "read-only files were found and will not be processed.";
                }
                else
                {
                    txtReadOnlyComp.Text = "read-only file was found and will not be processed.";
                }
                txtReadOnly.Text = readOnlyCount.ToString() + " ";
                stackReadOnly.Visibility = Visibility.Visible;
            }
            else
            {
                stackReadOnly.Visibility = Visibility.Collapsed;
            }

            // Earlier version Configuration
            int earlierCount = FamilyCantBeProcessed.Where(f => f.CantProcessCause == CantBeProcessedCause.SavedInPreviousVersion || f.CantProcessCause == CantBeProcessedCause.FileVersionCouldntBeObtained).Count();
            // Files whose version could not be read are counted with the earlier-version files.
            // The upgrade check box also offers them for processing.
            if (earlierCount > 0)
            {
                if (earlierCount > 1)
                {
                    txtEarlierVersionComp.Text = "files were created in an earlier version of Revit.";
                    checkUpgrade.Content = "Upgrade these files to this version of Revit while processing?";
                }
                else
                {
                    txtEarlierVersionComp.Text = "file was created in an earlier version of Revit.";
                    checkUpgrade.Content = "Upgrade this file to this version of Revit while processing?";
                }
                txtEarlierVersion.Text = earlierCount.ToString() + " ";
                stackEarlierVersion.Visibility = Visibility.Visible;
            }
            else
            {
                stackEarlierVersion.Visibility = Visibility.Collapsed;
            }

            // Later version Configuration
            int laterCount = FamilyCantBeProcessed.Where(f => f.CantProcessCause == CantBeProcessedCause.SavedInLaterVersion).Count();
            // Later-version files get only a warning row; nothing in this window offers them for
            // processing.
            if (laterCount > 0)
            {
                if (laterCount > 1)
                {
                    txtLaterVersionComp.Text = "files were created in an later version of Revit.";
                }
                else
                {
                    txtLaterVersionComp.Text = "files was created in an later version of Revit.";
                }
                txtLaterVersion.Text = laterCount.ToString() + " ";
                stackLaterVersion.Visibility = Visibility.Visible;
            }
            else
            {
                stackLaterVersion.Visibility = Visibility.Collapsed;
            }

            ConfigureReadyFilesCount();
        }

        /// <summary>
        /// With upgrade checked, FamilyToProcess is extended by the earlier-version and
        /// unknown-version files; Union drops entries already present. With it unchecked, the list
        /// is rebuilt from FamilyFileInfoList by WillBeProcessed, which removes any files added
        /// before. For example, 3 ready and 2 older files give 5 entries when checked, with the 2
        /// older ones marked allowed.
        /// </summary>
        private void ConfigureReadyFilesCount()
        {
            lstReadyFiles.ItemsSource = null;
            if (checkUpgrade.IsChecked.GetValueOrDefault())
            {
                FamilyToProcess = FamilyToProcess.Union(FamilyCantBeProcessed.Where(f => f.CantProcessCause == CantBeProcessedCause.SavedInPreviousVersion || f.CantProcessCause == CantBeProcessedCause.FileVersionCouldntBeObtained)).ToList();
            }
            else
            {
                FamilyToProcess = FamilyFileInfoList.Where(f => f.WillBeProcessed).ToList();
            }

            // Every listed file saved in a version other than CurrentRevitVersion is checked or
            // unchecked together with the upgrade box. Files already in the current version keep
            // their own check marks.
            foreach (FamilyFilePreProcessedInfo familyInfo in FamilyToProcess)
            {
                if (familyInfo.RevitVersionThatFileWasSavedIn != CurrentRevitVersion)
                {
                    familyInfo.IsAllowed = checkUpgrade.IsChecked.Value;
                }
            }

            txtReadyFiles.Text = FamilyToProcess.Where(f => f.WillBeProcessed).Count().ToString() + " ";



            lstReadyFiles.ItemsSource = FamilyToProcess;
            lstReadyFiles.Items.Refresh();
            // A count of 1 uses singular wording, and more than 1 uses plural with the exact
            // count. Run/Close are switched only in PreviewFiles, so the button keeps "Next" on
            // the choose step.
            if (FamilyToProcess.Count > 0)
            {
                if (currentContext == BatchContext.PreviewFiles)
                {
                    btnNext.Content = "Run";
                }
                if (FamilyToProcess.Count > 1)
                {
                    imgReadyFiles.Source = Utils.Images.ConvertBitmapSource("checked.png");
                    txtReadyFiles.Text = FamilyToProcess.Count.ToString() + " ";
                    txtReadyFilesComp.Text = "files are ready for processing";
                }
                else
                {
                    imgReadyFiles.Source = Utils.Images.ConvertBitmapSource("checked.png");
                    txtReadyFiles.Text = "1 ";
                    txtReadyFilesComp.Text = "file is ready for processing";
                }
            }
            else
            {
                imgReadyFiles.Source = Utils.Images.ConvertBitmapSource("warning.png");
                txtReadyFiles.Text = string.Empty;
                txtReadyFilesComp.Text = "No families will be processed";
                if (currentContext == BatchContext.PreviewFiles)
                {
                    btnNext.Content = "Close";
                }
            }
        }
        #endregion
        /// <summary>
        /// Marks every selected file as allowed and redraws the rows. Next is then enabled only if
        /// at least one file in FamilyToProcess is allowed, so it follows the whole list and not
        /// just the selection.
        /// </summary>
        private void CheckProcessFiles(object sender, RoutedEventArgs e)
        {
            if (SelectedFilesToProcess != null)
            {
                foreach (FamilyFilePreProcessedInfo file in SelectedFilesToProcess)
                {
                    file.IsAllowed = true;
                }
                lstReadyFiles.Items.Refresh();
            }

            if (FamilyToProcess.Where(f => f.IsAllowed).Count() == 0)
            {
                btnNext.IsEnabled = false;
            }
            else
            {
                btnNext.IsEnabled = true;
            }

            ToggleCheckUncheckButtons();
            ConfigureCount();
        }

        /// <summary>
        /// Mirror of CheckProcessFiles: clears IsAllowed on the selected files. Unchecking the last
        /// allowed file disables Next.
        /// </summary>
        private void CheckNotProcessFiles(object sender, RoutedEventArgs e)
        {
            if (SelectedFilesToProcess != null)
            {
                foreach (FamilyFilePreProcessedInfo file in SelectedFilesToProcess)
                {
                    file.IsAllowed = false;
                }
                lstReadyFiles.Items.Refresh();
            }

            if (FamilyToProcess.Where(f => f.IsAllowed).Count() == 0)
            {
                btnNext.IsEnabled = false;
            }
            else
            {
                btnNext.IsEnabled = true;
            }

            ToggleCheckUncheckButtons();
            ConfigureCount();
        }
        /// <summary>
        /// Counts allowed and not-allowed files in the selection. With no selection both counts are
        /// null, and null &gt; 0 is false, so both buttons are disabled. For example, 2 selected
        /// files with 1 allowed enable both buttons. This method can enable Next but never disables
        /// it; callers do that.
        /// </summary>
        private void ToggleCheckUncheckButtons()
        {
            int? itemsProcess = SelectedFilesToProcess?.Where(f => f.IsAllowed).Count();
            int? itemsNotProcess = SelectedFilesToProcess?.Where(f => !f.IsAllowed).Count();
            if (itemsProcess > 0)
            {
                btnCheckNotProcessFiles.IsEnabled = true;
                btnNext.IsEnabled = true;
            }
            else
            {
                btnCheckNotProcessFiles.IsEnabled = false;
            }
            if (itemsNotProcess > 0)
            {
                btnCheckProcessFiles.IsEnabled = true;
            }
            else
            {
                btnCheckProcessFiles.IsEnabled = false;
            }
            ConfigureCount();
        }
        #region Browse
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            Browse();
        }

        /// <summary>
        /// The dialog opens at SourceFamilyFolder, which is the Documents folder when none is
        /// stored. Cancelling or picking a folder that no longer exists changes nothing.
        /// </summary>
        private void Browse()
        {
            FolderSelectDialog dialog = new FolderSelectDialog();
            dialog.InitialDirectory = SourceFamilyFolder;
            dialog.Title = "Select the source location";
            if (dialog.ShowDialog())
            {
                if (!string.IsNullOrWhiteSpace(dialog.FileName) && Directory.Exists(dialog.FileName))
                {
                    ConfigureBrowsedFolders(dialog.FileName);
                }
            }
        }
        /// <summary>
        /// Same flow as Browse through the Windows Forms folder browser. Any non-blank path from an
        /// OK result goes to ConfigureBrowsedFolders.
        /// </summary>
        private void BrowseLegacy()
        {
            using (System.Windows.Forms.FolderBrowserDialog folderBrowser = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderBrowser.Description = "Select the source location";
                folderBrowser.SelectedPath = SourceFamilyFolder;

                System.Windows.Forms.DialogResult result = folderBrowser.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK
                    && !string.IsNullOrWhiteSpace(folderBrowser.SelectedPath))
                {
                    ConfigureBrowsedFolders(folderBrowser.SelectedPath);
                }
            }
        }

        /// <summary>
        /// Checks the chosen source folder and stores it; the family list itself is built later, in
        /// btnNext_Click.
        /// </summary>
        private void ConfigureBrowsedFolders(string folderBrowsed)
        {
            // A scan that throws, such as on an unreadable subfolder, is reported and the folder
            // chosen before is kept.
            string[] files = new string[0];
            try
            {
                // Count() on a string counts characters, so folders whose path is longer than 200
                // characters are refused, and the folder chosen before is kept.
                if (folderBrowsed.Count() > 200)
                {
                    PIGDialogs.ShowOKDialog(PIG.Properties.Resources.DirectoryExceedsLimit, PIGDialogStyle.Warning);
                    return;
                }
                files = Directory.GetFiles(folderBrowsed, "*.rfa", SearchOption.AllDirectories);
                // The folder is stored only after a recursive scan succeeds. When the scan finds
                // no .rfa files, the code below clears the stored folder again.
                SourceFamilyFolder = folderBrowsed;
            }
            catch (Exception ex)
            {
                PIGDialogs.ShowOKDialog(ex.Message, PIGDialogStyle.Warning);
                return;
            }
            // When no families are found, the button goes back to "Browse...", the stored folder
            // becomes null (which reads back as Documents) and all three lists are emptied.
            // Otherwise the button shows the path, which is the value btnNext_Click validates.
            if (files.Count() < 1)
            {
                PIGDialogs.ShowOKDialog(PIG.Properties.Resources.FamiliesNotFound, PIGDialogStyle.Warning);
                btnBrowse.Content = "Browse...";
                SourceFamilyFolder = null;
                FamilyFileInfoList = new List<FamilyFilePreProcessedInfo>();
                FamilyToProcess = new List<FamilyFilePreProcessedInfo>();
                FamilyCantBeProcessed = new List<FamilyFilePreProcessedInfo>();
                return;
            }
            else
            {
                btnBrowse.Content = folderBrowsed;
            }
        }
        #endregion
        #region Browse Dest  
        private void btnDestBrowse_Click(object sender, RoutedEventArgs e)
        {
            DestBrowse();
        }

        /// <summary>
        /// Output-folder counterpart of Browse; it opens at TargetFamilyFolder and passes only
        /// existing folders on.
        /// </summary>
        private void DestBrowse()
        {
            FolderSelectDialog dialog = new FolderSelectDialog();
            dialog.InitialDirectory = TargetFamilyFolder;
            dialog.Title = "Select the output location";
            if (dialog.ShowDialog())
            {
                if (!string.IsNullOrWhiteSpace(dialog.FileName) && Directory.Exists(dialog.FileName))
                {
                    ConfigureDestBrowsedFolder(dialog.FileName);
                }
            }
        }
        /// <summary>
        /// Windows Forms counterpart of DestBrowse, passing any non-blank path from an OK result to
        /// ConfigureDestBrowsedFolder.
        /// </summary>
        private void DestBrowseLegacy()
        {
            using (System.Windows.Forms.FolderBrowserDialog folderBrowser = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderBrowser.Description = "Select the output location";
                folderBrowser.SelectedPath = TargetFamilyFolder;

                System.Windows.Forms.DialogResult result = folderBrowser.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK
                    && !string.IsNullOrWhiteSpace(folderBrowser.SelectedPath))
                {
                    ConfigureDestBrowsedFolder(folderBrowser.SelectedPath);
                }
            }
        }
        /// <summary>
        /// Stores the destination before scanning it, so a scan that throws still leaves it stored.
        /// Paths longer than 200 characters are refused with a warning, and the previous
        /// destination is kept.
        /// </summary>
        private void ConfigureDestBrowsedFolder(string destBrowsed)
        {
            string[] files = new string[0];
            try
            {
                if (destBrowsed.Count() > 200)
                {
                    PIGDialogs.ShowOKDialog(PIG.Properties.Resources.DestinationDirectoryExceedsLimit, PIGDialogStyle.Warning);
                    return;
                }

                TargetFamilyFolder = destBrowsed;

                files = Directory.GetFiles(TargetFamilyFolder, "*.rfa", SearchOption.AllDirectories);
            }
            catch (Exception) { }

            // The warning check runs only when the destination already holds .rfa files. It asks
            // BatchManager.CreateFolderStructure for the output path built from the destination,
            // the Revit version and the source folder's name. It warns when that path exists and
            // holds family files. An error here shows its message and returns before the button
            // shows the new path.
            if (files.Count() > 0)
            {
                try
                {
                    // Creating path for warning check
                    DirectoryInfo di = new DirectoryInfo(SourceFamilyFolder);
                    var verOutputPath = BatchManager.CreateFolderStructure(TargetFamilyFolder, CurrentRevitVersion.ToString(), di.Name);
                    if (Directory.Exists(verOutputPath))
                    {
                        var familyInfoInOutputFolder = FamilyFilePreProcessedInfo.CreateFamilyFileInfoList(Directory.GetFiles(verOutputPath, "*.rfa", SearchOption.AllDirectories), CurrentRevitVersion, true);
                        if (familyInfoInOutputFolder.Count > 0)
                        {
                            PIGDialogs.ShowOKDialog(PIG.Properties.Resources.DestinationDirectoryContainsFamily, PIGDialogStyle.Warning);
                        }
                    }
                }
                catch (Exception ex)
                {
                    PIGDialogs.ShowOKDialog(ex.Message, PIGDialogStyle.Warning);
                    return;
                }
            }

            btnDestBrowse.Content = destBrowsed;
        }
        #endregion        

        /// <summary>
        /// Advances the wizard by step. From ChooseMode it validates the inputs, builds
        /// FamilyFileInfoList and moves to preview. From PreviewFiles it requires at least one
        /// checked file and starts processing, or closes with a false result when nothing is ready.
        /// From Processing or Finished it closes with a true result.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // This flag is true when saving to a new location, and it is passed to
            // CreateFamilyFileInfoList when the info list is built.
            bool processReadOnlyFiles = radioSaveNewLocation.IsChecked.Value;

            // The selection is cleared on every Next, so the check and uncheck buttons cannot act
            // on files from an earlier step.
            processedItemsControl.SelectedItems = null;
            SelectedFilesToProcess = null;
            btnCheckNotProcessFiles.Visibility = Visibility.Collapsed;
            btnCheckProcessFiles.Visibility = Visibility.Collapsed;

            if (currentContext == BatchContext.ChooseMode)
            {
                if (radioBatch.IsChecked.GetValueOrDefault())
                {
                    // The button text is tested instead of SourceFamilyFolder because the property
                    // falls back to Documents. Only the text shows whether a source folder was
                    // actually picked and accepted.
                    if (!Directory.Exists(btnBrowse.Content.ToString()))
                    {
                        PIGDialogs.ShowOKDialog(PIG.Properties.Resources.FamiliesValidNotFoundinDirectory, PIGDialogStyle.None);
                        return;
                    }
                    if (radioSaveNewLocation.IsChecked.GetValueOrDefault() && !Directory.Exists(btnDestBrowse.Content.ToString()) && !Directory.Exists(btnDestBrowse.Content.ToString()))
                    {
                        PIGDialogs.ShowOKDialog(PIG.Properties.Resources.DestinationDirectoryInvalid, PIGDialogStyle.None);
                        return;
                    }

                    string[] files = new string[0];
                    try
                    {
                        // The folder is rescanned here, so files added or removed since browsing
                        // are picked up. A scan error leaves the array empty, and the count check
                        // below reports it.
                        files = Directory.GetFiles(SourceFamilyFolder, "*.rfa", SearchOption.AllDirectories);
                    }
                    catch (Exception) { }

                    if (files != null)
                    {
                        // Read-only handling follows the save mode captured in
                        // processReadOnlyFiles.
                        FamilyFileInfoList = FamilyFilePreProcessedInfo.CreateFamilyFileInfoList(files, CurrentRevitVersion, processReadOnlyFiles);
                        NumberOfTotalFiles = FamilyFileInfoList.Count();
                        if (NumberOfTotalFiles < 1)
                        {
                            PIGDialogs.ShowOKDialog(PIG.Properties.Resources.FamiliesValidNotFoundinDirectory, PIGDialogStyle.None);
                            return;
                        }

                        //configure other options
                        if (radioSaveNewLocation.IsChecked.GetValueOrDefault() && !Directory.Exists(TargetFamilyFolder))
                        {
                            PIGDialogs.ShowOKDialog(PIG.Properties.Resources.DestinationDirectoryInvalid, PIGDialogStyle.None);
                            return;
                        }

                        // GoToPreviewFiles must run before LoadFiles, because LoadFiles chooses
                        // the Run/Close text only when the step is already PreviewFiles.
                        GoToPreviewFiles();
                        LoadFiles();
                        ConfigureCheckedCount();
                    }
                    else
                    {
                        PIGDialogs.ShowOKDialog(PIG.Properties.Resources.DirectoryNotSelected, PIGDialogStyle.None);
                        return;
                    }
                }
                else if (radioOpened.IsChecked.GetValueOrDefault())
                {
                    // An empty path marks an open document that has not been saved. Such entries
                    // are removed after a warning, and the field keeps the filtered array for
                    // later steps and for BatchManager.
                    if (OpenedFamilyDocuments.Contains(""))
                    {
                        PIGDialogs.ShowOKDialog(PIG.Properties.Resources.SomeFilesNotSaved, PIGDialogStyle.Warning);
                        IList<string> openedFilePath = new List<string>();
                        foreach (var openedFamily in OpenedFamilyDocuments)
                        {
                            if (!string.IsNullOrWhiteSpace(openedFamily))
                                openedFilePath.Add(openedFamily);
                        }

                        OpenedFamilyDocuments = openedFilePath.ToArray();
                    }
                    // If every open document was unsaved, filtering leaves nothing, and the step
                    // stays on ChooseMode with a message.
                    if (OpenedFamilyDocuments == null || OpenedFamilyDocuments.Count() < 1)
                    {
                        PIGDialogs.ShowOKDialog(PIG.Properties.Resources.FamiliesNotOpened, PIGDialogStyle.None);
                        return;
                    }

                    FamilyFileInfoList = FamilyFilePreProcessedInfo.CreateFamilyFileInfoList(OpenedFamilyDocuments, CurrentRevitVersion, processReadOnlyFiles);
                    NumberOfTotalFiles = FamilyFileInfoList.Count();

                    GoToPreviewFiles();
                    LoadFiles();
                    ConfigureCheckedCount();
                }
            }
            else if (currentContext == BatchContext.PreviewFiles)
            {
                // When files are listed but none is checked, the user is told and stays on the
                // preview.
                if (FamilyToProcess.Count > 0)
                {
                    if (FamilyToProcess == null || !FamilyToProcess.Any(f => f.IsAllowed))
                    {
                        PIGDialogs.ShowOKDialog(PIG.Properties.Resources.NoFilesChecked, PIGDialogStyle.Information);
                        return;
                    }
                }

                if (FamilyFileInfoList != null)
                {
                    // With nothing listed at all, the dialog closes with a false result, which
                    // matches the "Close" text LoadFiles gave the button.
                    if (FamilyToProcess == null || FamilyToProcess.Count < 1)
                    {
                        DialogResult = false;
                        return;
                    }

                    if (FamilyToProcess.Count < 1)
                    {
                        PIGDialogs.ShowOKDialog(PIG.Properties.Resources.FileNotSelected, PIGDialogStyle.None);
                        return;
                    }
                    // The step becomes Processing before the run starts, so Back acts as Cancel
                    // and a later Next closes the dialog.
                    currentContext = BatchContext.Processing;
                    UpgradeOlderFiles();
                    return;
                }
                else
                {
                    DialogResult = false;
                    return;
                }
            }
            else if (currentContext == BatchContext.Processing)
            {
                DialogResult = true;
                return;
            }
            else if (currentContext == BatchContext.Finished)
            {
                DialogResult = true;
                return;
            }

        }

        /// <summary>
        /// Shows the preview grid and its check buttons and enables Back. ToggleCheckUncheckButtons
        /// disables the check buttons here because the selection was just cleared.
        /// </summary>
        private void GoToPreviewFiles()
        {
            currentContext = BatchContext.PreviewFiles;
            gridChoose.Visibility = Visibility.Collapsed;
            gridPreviewFiles.Visibility = Visibility.Visible;
            gridProcessingFiles.Visibility = Visibility.Collapsed;
            btnCheckNotProcessFiles.Visibility = Visibility.Visible;
            btnCheckProcessFiles.Visibility = Visibility.Visible;
            btnBack.IsEnabled = true;
            btnNext.Content = "Run";
            ToggleCheckUncheckButtons();
        }

        /// <summary>
        /// Prepares the processing screen: resets the cancel flag, shows a green bar, starts the
        /// timer and sets the bar maximum to the number of checked files (4 checked gives a maximum
        /// of 4). A BatchManager left from an earlier run has its processed list cleared, and the
        /// status is reset to 0.
        /// </summary>
        private void GotoProcessing()
        {
            ProcessCancelled = false;
            btnSettingOverrides.Visibility = Visibility.Visible;
            btnSettingOverrides.IsEnabled = false;
            gridChoose.Visibility = Visibility.Collapsed;
            gridPreviewFiles.Visibility = Visibility.Collapsed;
            gridProcessingFiles.Visibility = Visibility.Visible;
            btnCheckNotProcessFiles.Visibility = Visibility.Collapsed;
            btnCheckProcessFiles.Visibility = Visibility.Collapsed;
            progressBar.Foreground = new SolidColorBrush(Color.FromRgb(0, 173, 38));
            if (processedItemsControl != null)
            {
                processedItemsControl.IsEnabled = false;
            }
            StopWatch = new Stopwatch();
            StopWatch.Start();
            MaximumFiles = FamilyToProcess.Where(f => f.IsAllowed).Count();
            progressBar.Maximum = MaximumFiles;
            progressBar.Value = 0;
            if (BatchManager != null)
            {
                BatchManager.FilesProcessed?.Clear();
                UpdateFamilyFileStatus(0);
            }
            btnBack.Content = "Cancel";
            btnNext.Content = "Processing";
            txtProcessing.Text = "Initializing...";
            btnNext.IsEnabled = false;
        }

        /// <summary>
        /// While processing, this only raises ProcessCancelled; the step and grids stay as they
        /// are. From any other step, including Finished ("New Batch"), it returns to ChooseMode.
        /// The lists are kept until the next Next rebuilds them.
        /// </summary>
        private void GoBack(object sender, RoutedEventArgs e)
        {
            processedItemsControl.SelectedItems = null;
            SelectedFilesToProcess = null;
            btnCheckNotProcessFiles.Visibility = Visibility.Collapsed;
            btnCheckProcessFiles.Visibility = Visibility.Collapsed;
            btnSettingOverrides.Visibility = Visibility.Collapsed;
            txtOverrideSymbol.Visibility = Visibility.Collapsed;
            txtOverrideLabel.Visibility = Visibility.Collapsed;
            lstReadyFiles.SelectedItems.Clear();
            if (currentContext == BatchContext.Processing)
            {
                ProcessCancelled = true;
            }
            else
            {
                currentContext = BatchContext.ChooseMode;
                gridChoose.Visibility = Visibility.Visible;
                gridPreviewFiles.Visibility = Visibility.Collapsed;
                gridProcessingFiles.Visibility = Visibility.Collapsed;

                btnBack.IsEnabled = false;
                btnNext.IsEnabled = true;
                btnNext.Content = "Next";
                btnBack.Content = "Back";
            }
        }

        /// <summary>
        /// The ready list is rebuilt first, so the checked count and the button states see the new
        /// IsAllowed values.
        /// </summary>
        private void checkUpgrade_Click(object sender, RoutedEventArgs e)
        {
            ConfigureReadyFilesCount();
            ConfigureCheckedCount();
            ToggleCheckUncheckButtons();
        }

        /// <summary>
        /// Writes the "n of " prefix in front of the ready count. For example, 5 listed files with
        /// 3 checked give "3 of ". The prefix is cleared when no listed file has WillBeProcessed
        /// set, and null entries are skipped.
        /// </summary>
        private void ConfigureCheckedCount()
        {
            if (FamilyToProcess.Where(f => f.WillBeProcessed).Count() != 0)
            {
                int totalProcessed = 0;
                foreach (FamilyFilePreProcessedInfo family in FamilyToProcess)
                {
                    if (family != null)
                    {
                        if (family.IsAllowed)
                        {
                            totalProcessed += 1;
                        }
                    }
                }
                txtCheckedFiles.Text = totalProcessed.ToString() + " of ";
            }
            else
            {
                txtCheckedFiles.Text = ""; ;
            }
        }

        /// <summary>
        /// Replaces the ready line with the checked count in front of the ready total, as
        /// "n of total files are ready for processing".
        /// </summary>
        private void ConfigureCount()
        {
            // With 5 listed and 2 checked, the line reads "2 of 5 files are ready for processing".
            // With 0 checked, it shows the warning icon and text.
            int countItemsChecked = FamilyToProcess.Where(f => f.IsAllowed).Count();
            if (countItemsChecked > 0)
            {
                txtCheckedFiles.Text = countItemsChecked.ToString() + " of ";
                txtReadyFiles.Text = FamilyToProcess.Count.ToString() + " ";
                txtReadyFilesComp.Text = "files are ready for processing";
                imgReadyFiles.Source = Utils.Images.ConvertBitmapSource("checked.png");
            }
            else
            {
                txtCheckedFiles.Text = ""; ;
                txtReadyFiles.Text = "";
                txtReadyFilesComp.Text = "No Families will be processed";
                imgReadyFiles.Source = Utils.Images.ConvertBitmapSource("warning.png");
            }
        }

        /// <summary>
        /// Dispatcher.Invoke waits for GotoProcessing to finish, so the processing screen is set up
        /// before BatchManager is created. The new BatchManager gets the checked list, the open
        /// documents and this window. Older files are upgraded first, and then the regular files
        /// are processed through the dispatcher.
        /// </summary>
        private void UpgradeOlderFiles()
        {
            Dispatcher.Invoke((ProgressPIGDelegate)GotoProcessing, DispatcherPriority.Background, null);
            BatchManager = new BatchManager(App, FamilyToProcess, this, OpenedFamilyDocuments);
            BatchManager.UpgradeNecessaryFiles();
            Dispatcher.Invoke((ProgressPIGDelegate)BatchManager.ProcessRegularFiles, DispatcherPriority.Background, null);
        }

        #region Process Callback
        /// <summary>
        /// Stores the count, refreshes the bar and status text through the dispatcher, and then
        /// rebinds the processed list to a fresh copy of BatchManager.FilesProcessed. Using a new
        /// list object forces the control to rebind. The rebind reads BatchManager, which
        /// GotoProcessing guarantees by calling this only when it is set.
        /// </summary>
        public void UpdateFamilyFileStatus(int progress)
        {
            Progress = progress;
            this.Dispatcher.Invoke((ProgressPIGDelegate)UpdateStatus, DispatcherPriority.Background, null);

            if (processedItemsControl != null)
            {

                processedItemsControl.ItemsSource = BatchManager.FilesProcessed.ToList();

                processedItemsControl.OpenedFamilyDocuments = OpenedFamilyDocuments;
            }
        }

        /// <summary>
        /// Shows, for example, "Processed 2 of 5". The total is recounted from the checked files
        /// each time, and the list is scrolled so the newest entry is visible.
        /// </summary>
        private void UpdateStatus()
        {
            progressBar.Value = Progress;
            txtProcessing.Text = string.Format("Processed {0} of {1}", Progress, FamilyToProcess.Where(f => f.IsAllowed).Count());
            if (processedItemsControl != null)
            {
                processedItemsControl.ScrollToEnd();
            }
        }
        #endregion
        #region Completion
        /// <summary>
        /// Moves to Finished, re-enables the processed list and offers "New Batch" and "OK". A
        /// cancelled run keeps the bar at its last value and turns it red; otherwise the bar is
        /// filled. The total counts files that are both checked and WillBeProcessed, for example
        /// "Processed 7 of 7 in 01:05 minutes".
        /// </summary>
        public void JobCompleted()
        {
            currentContext = BatchContext.Finished;
            if (processedItemsControl != null)
            {
                processedItemsControl.IsEnabled = true;
            }
            btnBack.Visibility = Visibility.Visible;
            btnBack.Content = "New Batch";
            btnNext.Content = "OK";
            btnNext.IsEnabled = true;

            txtOverrideSymbol.Visibility = Visibility.Visible;
            txtOverrideLabel.Visibility = Visibility.Visible;
            string elapsedTime = ConfigureElapsedTime();
            if (ProcessCancelled)
            {
                txtProcessing.Text = $"Processed {Progress} of {FamilyToProcess.Where(f => f.IsAllowed && f.WillBeProcessed).Count()} {elapsedTime}";
                progressBar.Foreground = new SolidColorBrush(Colors.Red);
            }
            else
            {
                progressBar.Value = progressBar.Maximum;
                txtProcessing.Text = $"Processed {Progress} of {FamilyToProcess.Where(f => f.IsAllowed && f.WillBeProcessed).Count()} {elapsedTime}";
            }
        }

        /// <summary>
        /// Formats only the largest non-zero unit. 3725 s gives "in 01:02:05 hours", 65 s gives "in
        /// 01:05 minutes", 12 s gives "in 12 seconds", and 1 s or less gives an empty string. If
        /// the timer was never started, a new one measures almost nothing, so the suffix is empty.
        /// </summary>
        private string ConfigureElapsedTime()
        {
            if (StopWatch == null)
            {
                StopWatch = new Stopwatch();
                StopWatch.Start();
            }

            StopWatch.Stop();
            TimeSpan ts = StopWatch.Elapsed;

            string elapsedTime = string.Empty;

            if (ts.Hours != 0)
            {
                elapsedTime = string.Format("in {0:00}:{1:00}:{2:00} hours", ts.Hours, ts.Minutes, ts.Seconds);
            }
            else if (ts.Minutes != 0)
            {
                elapsedTime = string.Format("in {0:00}:{1:00} minutes", ts.Minutes, ts.Seconds);
            }
            else if (ts.Seconds > 1)
            {
                elapsedTime = string.Format("in {0:00} seconds", ts.Seconds);
            }

            return elapsedTime;
        }
        #endregion 



        /// <summary>
        /// Opens Explorer on the clicked row's file. A sender that is not a MenuItem, a row that is
        /// not a FamilyFileInfo, or a file that no longer exists is ignored.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }
            FamilyFileInfo familyFileInfo = menuItem.DataContext as FamilyFileInfo;
            if (familyFileInfo == null)
            {
                return;
            }
            if (!File.Exists(familyFileInfo.FileName))
            {
                return;
            }
            OpenFilePath(familyFileInfo.FileName);
        }

        private static void OpenFilePath(string path)
        {
            try
            {
                // "/select," makes Explorer open the containing folder with the file selected, and
                // the quotes keep paths with spaces intact. Any failure to start Explorer is
                // swallowed.
                string argument = "/select, \"" + path + "\"";
                Process.Start("explorer.exe", argument);
            }
            catch
            {

            }
        }
        #endregion

        /// <summary>
        /// Dropping a folder on the source button goes through the same checks as browsing. Only
        /// the first dropped item is used, and only when it is an existing directory. Drops that
        /// are not file drops yield null and are ignored.
        /// </summary>
        private void btnBrowse_Drop(object sender, DragEventArgs e)
        {
            try
            {
                string[] pathArray = e.Data.GetData(DataFormats.FileDrop) as string[];

                if (pathArray != null && !string.IsNullOrWhiteSpace(pathArray[0]) && Directory.Exists(pathArray[0]))
                {
                    ConfigureBrowsedFolders(pathArray[0]);
                }
            }
            catch { }
        }

        /// <summary>
        /// Drop counterpart for the output button; the first dropped item must be an existing
        /// directory and goes through ConfigureDestBrowsedFolder.
        /// </summary>
        private void btnDestBrowse_Drop(object sender, DragEventArgs e)
        {
            try
            {
                string[] pathArray = e.Data.GetData(DataFormats.FileDrop) as string[];

                if (pathArray != null && !string.IsNullOrWhiteSpace(pathArray[0]) && Directory.Exists(pathArray[0]))
                {
                    ConfigureDestBrowsedFolder(pathArray[0]);
                }
            }
            catch { }
        }

        /// <summary>
        /// Clicking a row's check mark changes IsAllowed, so the "n of " prefix is recounted.
        /// </summary>
        private void FamilyClicked(object sender, RoutedEventArgs e)
        {
            ConfigureCheckedCount();
        }

        private void OverrideSettings(object sender, RoutedEventArgs e)
        {
            processedItemsControl.OpenFamilyStorageSettings();
        }

        /// <summary>
        /// Rebuilds SelectedFilesToProcess from the list selection, skipping items of any other
        /// type. It then updates the check buttons and enables Next only while at least one listed
        /// file is checked.
        /// </summary>
        private void lstReadyFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                SelectedFilesToProcess = new ObservableCollection<FamilyFilePreProcessedInfo>();

                foreach (object item in lstReadyFiles.SelectedItems)
                {
                    FamilyFilePreProcessedInfo familyFile = item as FamilyFilePreProcessedInfo;
                    if (familyFile != null)
                    {
                        SelectedFilesToProcess.Add(familyFile);
                    }
                }
                ToggleCheckUncheckButtons();
                if (FamilyToProcess.Where(f => f.IsAllowed).Count() == 0)
                {
                    btnNext.IsEnabled = false;
                }
                else
                {
                    btnNext.IsEnabled = true;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Escape clears the selection in both the ready list and the processed list and disables
        /// the check and uncheck buttons. Errors, such as a missing processed list, are swallowed.
        /// </summary>
        private void preBatchWindow2_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Escape)
                {
                    SelectedFilesToProcess = null;
                    processedItemsControl.SelectedItems = null;
                    btnCheckNotProcessFiles.IsEnabled = false;
                    btnCheckProcessFiles.IsEnabled = false;
                    processedItemsControl.PART_ITEMSCONTROL.SelectedIndex = -1;
                    lstReadyFiles.SelectedIndex = -1;
                }
            }
            catch { }
        }

        /// <summary>
        /// Storage settings can be overridden only while at least one processed file is selected; a
        /// null control or selection counts as none.
        /// </summary>
        private void processedItemsControl_SelectedItemsChanged(object sender, RoutedEventArgs e)
        {
            if (processedItemsControl?.SelectedItems?.Count > 0)
            {
                btnSettingOverrides.IsEnabled = true;
            }
            else
            {
                btnSettingOverrides.IsEnabled = false;
            }
        }

        /// <summary>
        /// The menu items at positions 1 and 2 are taken as "check" and "uncheck". They are enabled
        /// by the same rule as ToggleCheckUncheckButtons, so with no selection both stay disabled.
        /// </summary>
        private void ContextMenu_ContextMenuOpening(object sender, RoutedEventArgs e)
        {
            ContextMenu cm = sender as ContextMenu;
            if (cm != null)
            {
                MenuItem check = cm.Items.GetItemAt(1) as MenuItem;
                MenuItem uncheck = cm.Items.GetItemAt(2) as MenuItem;

                if (check != null && uncheck != null)
                {
                    int? itemsProcess = SelectedFilesToProcess?.Where(f => f.IsAllowed).Count();
                    int? itemsNotProcess = SelectedFilesToProcess?.Where(f => !f.IsAllowed).Count();

                    if (itemsProcess > 0)
                    {
                        uncheck.IsEnabled = true;
                    }
                    else
                    {
                        uncheck.IsEnabled = false;
                    }
                    if (itemsNotProcess > 0)
                    {
                        check.IsEnabled = true;
                    }
                    else
                    {
                        check.IsEnabled = false;
                    }
                }
            }
        }


    }
}
