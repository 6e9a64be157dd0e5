/*
 * A modal WPF settings window that finds, creates, loads and saves the PIG settings XML and shapes
 * its controls to the current license level. On construction it makes sure the per-user
 * application data folder exists, then uses a small config file whose first line names the active
 * XML settings path, creating the config, the XML or both when missing. After the content is
 * rendered it fetches settings with LoadCloudSettings on a worker thread and applies them back on
 * the UI thread, with error and retry panels if that fails. Every edit path that replaces the
 * PIGSettings object calls UpdateWindowBindings afterwards so the grid rebinds to the new
 * instance.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;

using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Path = System.IO.Path;

using PIGSettings = PIG.Settings.PIGSettings;
using System.Net;
using PIG.LicenseManagers;
using PIG.Settings;
using PIGBackendless.Exception;

namespace PIG.Views
{
    //.......................................... Classes ..........................................//
    //--------------------------------- Settings Window UI ------------------------------------//
    public partial class SettingsUI : Window, INotifyPropertyChanged
    {
        //........................................ Readers Properties  .........................//
        private PIGSettings PIGSettings { get; set; }
        /// <summary>
        /// Active settings XML path, read from the first line of the config file or picked in a
        /// dialog; it stays null if the constructor returns early.
        /// </summary>
        private string XMLSettingFile { get; set; }
        private string PIGFolder { get; set; }
        private string PIGConfigFile { get; set; }
        private string PIGXMLFile { get; set; }
        /// <summary>
        /// Set in the Loaded handler from the license check; the window raises no change event for
        /// it there, so bindings see the new value only after UpdateWindowBindings runs.
        /// </summary>
        public bool EnabledControls { get; set; }
        public bool ReadOnlyControls { get; set; }


        //................................... Constructors and Event Handlers ......................//

        /// <summary>
        /// Standard constructor to build an instance of the UI and initializing all the components
        /// </summary>
        public SettingsUI()
        {
            // Controls must exist before the constructor touches stkBatches or any other named
            // element.
            InitializeComponent();
            RevitParentWindow.SetRevitAsParent(this);

            // Every other path in this window hangs off this folder, which sits under the user's
            // roaming application data directory.
            PIGFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\PIG";
            PIGConfigFile = PIGFolder + @"\PIG.config";
            PIGXMLFile = PIGFolder + @"\PIGSettings.xml";
            // A default object is created first, so a settings instance is always present to bind
            // or save even when every load below fails.
            PIGSettings = new PIGSettings();
            

            // A folder-creation failure is swallowed; any later write into the folder then throws
            // without this catch around it.
            try
            {
                if (!Directory.Exists(PIGFolder))
                {
                    Directory.CreateDirectory(PIGFolder);
                }
                
            }
            catch (Exception)
            {
            }

            // These two checks rely on the enum order: anything at or below Free counts as the
            // free tier, anything above it as a paid tier.
            if (PIGExternalApp.LicensePermittion <= LicenseManagers.LicensePermission.Free)
            {
                
                stkBatches.Visibility = Visibility.Collapsed;
            }

            
            if (PIGExternalApp.LicensePermittion > LicenseManagers.LicensePermission.Free)
            {

                
                // Paid tiers: a missing config file means no chosen path yet, so the user is asked
                // whether to create one at the default location.
                if (!File.Exists(PIGConfigFile))
                {
                    if (PIGDialogs.ShowYesNoDialog(Properties.Resources.SettingsFileNotFound, PIGDialogStyle.Warning))
                    {

                        // append false overwrites the config, so it only ever holds one path line.
                        using (StreamWriter writer = new StreamWriter(PIGConfigFile, append: false))
                        {
                            writer.WriteLine(PIGXMLFile);
                        }
                        try
                        {

                            XMLSaveManager.SaveXmlSettings(PIGSettings, PIGXMLFile);
                            // XMLSettingFile is assigned only after the save succeeds; if the save
                            // throws, it stays null and the check below asks the user again.
                            XMLSettingFile = PIGXMLFile;

                        }
                        catch (Exception)
                        {
                            PIGDialogs.ShowOKDialog(Properties.Resources.SettingsFileCorrupt, PIGDialogStyle.Error);
                        }
                    }
                    else
                    {
                        // Declining leaves XMLSettingFile null and skips the XML check; the window
                        // still opens with default settings.
                        return;
                    }
                }
                else
                {
                    using (StreamReader reader = new StreamReader(PIGConfigFile))
                    {
                        // Only the first line is read; an empty config gives null, which then
                        // fails the existence check below.
                        XMLSettingFile = reader.ReadLine();
                    }
                }
                

                // Settings isnt found at the specified path 
                if (!File.Exists(XMLSettingFile))
                {
                    if (PIGDialogs.ShowYesNoDialog(Properties.Resources.SettingsFileNotFound, PIGDialogStyle.Warning))
                    {
                        // The save dialog writes the current default settings to a location the
                        // user picks and records that path in the config.
                        SaveSettingsXMLFileDialog();
                    }
                    else
                    {
                        return;
                    }
                }

            }
            else
            {
                // Free tier always uses the fixed default path and rewrites the config on each
                // open, so a path chosen earlier is replaced.
                XMLSettingFile = PIGXMLFile;

                using (StreamWriter writer = new StreamWriter(PIGConfigFile, append: false))
                {
                    writer.WriteLine(PIGXMLFile);
                }

                // Create it if it doesn't exist
                if (!File.Exists(XMLSettingFile))
                {
                    XMLSaveManager.SaveXmlSettings(PIGSettings, XMLSettingFile);
                }
                
            }

        }
        /// <summary>
        /// Interface member that raise an event when the properties changes. Used to update bindings
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        //................................... General Methods ..............................//

        /// <summary>
        /// Loads the default settings class values
        /// </summary>

        private void LoadDefaultSettings()
        {
            // Create a default PIGSettings object
            PIGSettings = new PIGSettings();

            // Before the window has loaded, the path box is filled by the later refresh, so only a
            // loaded window is touched here.
            if (this.IsLoaded)
            {
                txtSettingsFile.Text = "";
            }
        }

        /// <summary>
        /// Loads the settings from the cloud
        /// </summary>

        private void LoadSettingsFromXMLFile()
        {
            // The settings come from LoadCloudSettings rather than from XMLSettingFile; the path
            // is only shown in the text box. On failure the previous PIGSettings object is kept.
            try
            {
                // Try to do the deserialization of the settings class
                this.PIGSettings = XMLLoadManager.LoadCloudSettings();
                if (this.IsLoaded)
                {
                    txtSettingsFile.Text = XMLSettingFile;
                }
                

            }
            catch (Exception)
            {
                PIGDialogs.ShowOKDialog(Properties.Resources.SettingsFileCorrupt, PIGDialogStyle.Error);
            }
        }

        /// <summary>
        /// Lets the user choose an XML settings file and loads the settings
        /// </summary>
        private void LoadSettingsXMLFileDialog()
        {
            // The open dialog starts in the folder of the current settings file when it exists,
            // otherwise in the PIG folder.
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = "XML Files | *.xml";

            // Check if the file already exist
            if (File.Exists(XMLSettingFile))
            {
                openFileDlg.InitialDirectory = Path.GetDirectoryName(XMLSettingFile);
            }
            else
            {
                openFileDlg.InitialDirectory = PIGFolder;
            }


            openFileDlg.Title = "Choose a PIG XML settings file";

            if (openFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Store the new route in config variable
                XMLSettingFile = openFileDlg.FileName;

                // Load the settings with the new path
                LoadSettingsFromXMLFile();

                // Stores the path in the config file
                using (StreamWriter writer = new StreamWriter(PIGConfigFile, append: false))
                {
                    // The chosen path is written to the config so the next window opens with this
                    // file.
                    writer.WriteLine(XMLSettingFile);
                }

                UpdateWindowBindings();
            }
        }


        /// <summary>
        /// Updates the properties bindings.
        /// </summary>
        private void UpdateWindowBindings()
        {
            // to force data binding to refresh on list object
            this.gridWindow.DataContext = null;
            // Both the settings object and the window raise change events so that bindings on
            // either one re-read their values.
            this.PIGSettings.NotifyUI();
            this.NotifyUI();
            // Clearing and then resetting DataContext forces every binding in the grid to
            // re-evaluate, even when the same instance is assigned back.
            this.gridWindow.DataContext = PIGSettings;

        }
        /// <summary>
        /// Raises the notification for the properties
        /// </summary>
        private void NotifyUI()
        {
            Type windowType = this.GetType();

            if (windowType != null)
            {
                // GetProperties returns only public properties, so EnabledControls and
                // ReadOnlyControls are notified, along with the public properties inherited from
                // Window; the private path properties are not.
                PropertyInfo[] propInfoArray = windowType.GetProperties();

                foreach (PropertyInfo propInfo in propInfoArray)
                {
                    //notify UI that target property changed
                    OnPropertyChanged(propInfo.Name);
                }
            }


        }
        /// <summary>
        /// Event that raise the notification for the properties specified
        /// </summary>
        /// <param name="targetProperty"></param>
        private void OnPropertyChanged(string targetProperty)
        {
            // PropertyChanged is null while nothing is bound to the window, so the check skips
            // raising in that case.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(targetProperty));

            }
        }

        /// <summary>
        /// Save settings file dialog box, save the current settings in the selected file and path by the user. 
        /// </summary>

        private void SaveSettingsXMLFileDialog()
        {
            SaveFileDialog saveFileDlg = new SaveFileDialog();
            saveFileDlg.Filter = "XML Files | *.xml";
            // Same starting-folder rule as the open dialog: the current file's folder when it
            // exists, otherwise the PIG folder.
            if (File.Exists(XMLSettingFile))
            {
                saveFileDlg.InitialDirectory = Path.GetDirectoryName(XMLSettingFile);
            }
            else
            {
                saveFileDlg.InitialDirectory = PIGFolder;
            }
            
            saveFileDlg.Title = "Choose a location to save the file";

            if (saveFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                
                // XMLSettingFile is assigned before the save, so if the save fails it still points
                // to the new, possibly unwritten path.
                try
                {
                    
                    // Store the new route in config variable
                    XMLSettingFile = saveFileDlg.FileName;
                    // Save the settings in the new path
                    XMLSaveManager.SaveXmlSettings(PIGSettings, XMLSettingFile);

                    // Stores the path in the config file
                    using (StreamWriter writer = new StreamWriter(PIGConfigFile, append: false))
                    {
                        writer.WriteLine(XMLSettingFile);
                    }

                    
                }
                catch (Exception)
                {
                    PIGDialogs.ShowOKDialog(Properties.Resources.SettingsFileCorrupt, PIGDialogStyle.Error);
                }


            }
            else
            {
                // Cancelling the dialog leaves the path box and config untouched.
                return;
            }

            if (this.IsLoaded)
            {
                txtSettingsFile.Text = XMLSettingFile;
            }
        }

        /// <summary>
        /// Adjusts the available controls and texts to the license permission
        /// </summary>
        private void settingsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Window chrome can only be adjusted after load, once the window has a native handle.
            RevitParentWindow.HideMinimizeMaximizeButton(this);
            EnabledControls = true;
            ReadOnlyControls = false;
            // Free hides autosave and view-scale controls; Desktop locks the controls unless the
            // licence company matches the registered user email; Batch keeps them all enabled.
            if (PIGExternalApp.LicensePermittion == LicensePermission.Free)
            {
                checkAutoSave.Visibility = Visibility.Collapsed;
                DesktopWarning.Visibility = Visibility.Collapsed;
                TextSync.Text = PIG.Properties.Resources.SettingsSyncFree;
                stk2dviewscale.Visibility = Visibility.Collapsed;
                stk3dviewscale.Visibility = Visibility.Collapsed;
                gridColumnScale.Visibility = Visibility.Collapsed;
            }
            else if (PIGExternalApp.LicensePermittion == LicenseManagers.LicensePermission.Desktop
                && PIGExternalApp.company != LicenseManagers.RegisterManager.GetUserEmail())
            {
                // These flags are passed on to AddCustomCategoriesUI and read by bindings once
                // UpdateWindowBindings runs.
                EnabledControls = false;
                ReadOnlyControls = true;
                DesktopWarning.Visibility = Visibility.Visible;
                TextSync.Text = PIG.Properties.Resources.SettingsSyncBatchDesktop;
            }
            else if (PIGExternalApp.LicensePermittion == LicenseManagers.LicensePermission.Desktop
                && PIGExternalApp.company == LicenseManagers.RegisterManager.GetUserEmail())
            {
                DesktopWarning.Visibility = Visibility.Collapsed;
                TextSync.Text = PIG.Properties.Resources.SettingsSyncBatchDesktop;
            }
            else if (PIGExternalApp.LicensePermittion == LicenseManagers.LicensePermission.Batch)
            {
                DesktopWarning.Visibility = Visibility.Collapsed;
                TextSync.Text = PIG.Properties.Resources.SettingsSyncBatchDesktop;
            }
        }

        /// <summary>
        /// Shows the success or the error indicator depending on whether the loaded settings came
        /// from the cloud; on error it also switches to the second tab.
        /// </summary>
        private void CloudRefresh()
        {
            if (PIGSettings != null)
            {
                if (PIGSettings.IsCloudFile)
                {
                    CloudSuccess.Visibility = Visibility.Visible;
                    CloudError.Visibility = Visibility.Collapsed;
                }
                else
                {
                    Tabs.SelectedIndex = 1;
                    CloudSuccess.Visibility = Visibility.Collapsed;
                    CloudError.Visibility = Visibility.Visible;
                }
            }
        }

        private void btn3DCategory_Click(object sender, RoutedEventArgs e)
        {
            // The child dialog receives the current settings and selected row; its possibly
            // replaced PIGSettings is taken back afterwards whatever the dialog result.
            var customForm = new AddCustomCategoriesUI(PIGSettings, grid3DCustom.SelectedIndex, true, EnabledControls);
            customForm.ShowDialog();

            this.PIGSettings = customForm.PIGSettings;

            UpdateWindowBindings();

        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and returns false
            // to the caller.
            this.DialogResult = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Saving targets the path shown in the text box, not XMLSettingFile; a path whose file
            // no longer exists goes to the else branch.
            if (File.Exists(txtSettingsFile.Text))
            {
                try
                {
                    XMLSaveManager.SaveXmlSettings(PIGSettings, txtSettingsFile.Text);

                    this.DialogResult = true;
                }
                catch (Exception ex)
                {
                   
                    string error = "";
                    // Network and Backendless failures get a generic web message; any other
                    // exception gets the save error text plus the exception message.
                    if (ex is WebException || ex is BackendlessException)
                    {
                        error = Properties.Resources.SettingsFileSaveWebError;
                    }
                    else
                    {
                        error = Properties.Resources.SettingsFileSaveError + "\n" + ex.Message;
                    }
                    PIGDialogs.ShowOKDialog(error, PIGDialogStyle.Error);
                }

                
            }
            else
            {
                
                // Answering yes closes the window as accepted without saving anything.
                if (PIGDialogs.ShowYesNoDialog(Properties.Resources.SettingFilePathError, PIGDialogStyle.Error))
                {
                    this.DialogResult = true;
                }
            }
        }

        private void btn3DAdd_Click(object sender, RoutedEventArgs e)
        {

            // A new default override entry is appended to the 3D list.
            var newAppearance = new PIGOverrideSettings();


            //If not possible adding the object to the list, the item will not appear.
            this.PIGSettings.PIG3DoverrideSettingsList.Add(newAppearance);

            // Refresh makes the grid re-read the list so the new row appears.
            this.grid3DCustom.Items.Refresh();
        }

        private void btn3DRemove_Click(object sender, RoutedEventArgs e)
        {

            // SelectedItem guards the empty-selection case; the count then picks the singular or
            // plural confirmation text.
            if (grid3DCustom.SelectedItem is PIGOverrideSettings)
            {
                bool question = false;

                if (grid3DCustom.SelectedItems.Count == 1)
                {
                    question = PIGDialogs.ShowYesNoDialog(Properties.Resources.DeleteAppearanceConfirm, PIGDialogStyle.Warning);
                }
                else
                {
                    question = PIGDialogs.ShowYesNoDialog(Properties.Resources.DeleteAppearancesConfirm, PIGDialogStyle.Warning);
                }
                if (question)

                {
                    foreach (var item in grid3DCustom.SelectedItems)
                    {
                        //Remove the ViewInfo object of the litBox.
                        try
                        {
                            // Items are removed from the settings list, not from SelectedItems; a
                            // failed removal is ignored and the loop moves on.
                            this.PIGSettings.PIG3DoverrideSettingsList.Remove(item as PIGOverrideSettings);
                        }
                        catch
                        {
                        }

                    }
                    //Update the grid to show the empty box in the delete position.
                    this.grid3DCustom.Items.Refresh();

                    return;
                }
                else
                {
                    //Nothing to remove.
                    return;
                }

            }
            else
            {
                // Reached when nothing is selected or the selection is not a PIGOverrideSettings
                // row.
                PIGDialogs.ShowOKDialog(Properties.Resources.SelectAItemToRemove, PIGDialogStyle.None);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Unlike OK, this asks the user for a location and also repoints the config file at
            // it.
            SaveSettingsXMLFileDialog();
        }

        private void btnLoadSettings_Click(object sender, RoutedEventArgs e)
        {
            LoadSettingsXMLFileDialog();
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {

            // Reset only replaces the in-memory settings; nothing is written until OK or Save.
            if (PIGDialogs.ShowYesNoDialog(Properties.Resources.SettingsReset, PIGDialogStyle.Question))
            {
                LoadDefaultSettings();
                UpdateWindowBindings();
            }
        }

        //................................. UI components Events................//

        private void grid3DCustom_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
           
            // Selection and focus changes on the 3D grid both route to RemoveButtonToggle.
            RemoveButtonToggle(sender);
        }

        private void grid3DCustom_GotFocus(object sender, RoutedEventArgs e)
        {
            RemoveButtonToggle(sender);
        }

        private void grid3DCustom_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void RemoveButtonToggle(object sender)
        {
        }

        private void FetchCloud(object sender, RoutedEventArgs e)
        {
            // LoadSettingsFromXMLFile reports its own errors; if it fails, the old settings stay
            // and their IsCloudFile flag decides the warning.
            LoadSettingsFromXMLFile();
            if (!PIGSettings.IsCloudFile)
            {
                PIGDialogs.ShowOKDialog(Properties.Resources.SettingsLoadSyncError, PIGDialogStyle.Warning);
            }

            UpdateWindowBindings();

            // Indicators are updated after rebinding so they reflect the settings object now
            // bound.
            CloudRefresh();
        }

        private async void SettingsWindow_ContentRendered(object sender, EventArgs e)
        {
            // ContentRendered fires after the window first paints, so the loading panel is visible
            // while the fetch runs.
            await RetrieveSettingsFromCloud();
        }

        private async Task RetrieveSettingsFromCloud()
        {
            try
            {
                // Offline is turned into an exception so it reaches the same error panel as a load
                // failure or timeout.
                if (!RegisterManager.IsConnectedToInternet())
                {
                    throw new Exception(PIG.Properties.Resources._NotConnectedToInternet);
                }


                // The fetch is given a five-second limit through AsyncManager.TimeoutAfter.
                await AsyncManager.TimeoutAfter(RetrieveSettings(), TimeSpan.FromSeconds(5));
            }
            catch (Exception e)
            {
                // Any failure hides both the loading panel and the settings grid, leaving only the
                // error message and retry.
                ErrorText.Text = e.Message;
                ErrorPanel.Visibility = Visibility.Visible;
                LoadingPanel.Visibility = Visibility.Collapsed;
                gridWindow.Visibility = Visibility.Collapsed;
            }
            
        }

        private async void TryAgainClicked(object sender, RoutedEventArgs e)
        {
            
            // The panels go back to the loading state before retrying, so a second failure shows
            // the error panel again.
            ErrorPanel.Visibility = Visibility.Collapsed;
            LoadingPanel.Visibility = Visibility.Visible;
            gridWindow.Visibility = Visibility.Collapsed;
            await RetrieveSettingsFromCloud();
        }


        private Task RetrieveSettings()
        {
            // The cloud load runs on a pool thread so the window stays responsive; StartNew
            // completes once the UI work is queued, not when it has run.
            return Task.Factory.StartNew(() =>
            {
                var cloudSettings = XMLLoadManager.LoadCloudSettings();

                // Controls belong to the UI thread, so the new settings and panel changes are
                // posted through the Dispatcher; the MethodInvoker cast supplies the delegate type
                // BeginInvoke needs.
                return Dispatcher.BeginInvoke(
                    (MethodInvoker)delegate
                    {
                        PIGSettings = cloudSettings;
                        txtSettingsFile.Text = XMLSettingFile;
                        CloudRefresh();
                        gridWindow.DataContext = PIGSettings;

                        // Rebinding runs after the DataContext assignment above and clears then
                        // re-sets it, so all bindings refresh against the fetched settings.
                        this.UpdateWindowBindings();
                        LoadingPanel.Visibility = Visibility.Collapsed;
                        gridWindow.Visibility = Visibility.Visible;
                        ErrorPanel.Visibility = Visibility.Collapsed;

                        return;
                    });
            });
        }

        private void OnOpenSubcategoriesToHideView(object sender, RoutedEventArgs e)
        {
            // The child view edits the hidden-subcategories value from the general settings and
            // hands it back on acceptance.
            SubcategoriesToHideView subcategoriesToHide = new SubcategoriesToHideView();
            subcategoriesToHide.SubcategoriesToHide = this.PIGSettings.PIGgeneralSettings.SubCategoriesToHide;
            // ShowDialog returns a nullable bool; null is treated as cancel, leaving the settings
            // unchanged.
            if (subcategoriesToHide.ShowDialog() ?? false)
            {
                this.PIGSettings.PIGgeneralSettings.SubCategoriesToHide = subcategoriesToHide.SubcategoriesToHide;
                // Only the settings object is notified; DataContext is not reset because the
                // settings instance is the same.
                this.PIGSettings.NotifyUI();
            }
        }


        private void SettingsWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Escape closes the dialog exactly as Cancel does, discarding unsaved edits.
            if (e.Key == Key.Escape)
            {
                this.DialogResult = false;
            }
        }
    }





    //-------------------------------------- end ---------------------------//
}
