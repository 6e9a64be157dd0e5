/*
 * Builds a PIGSettings object from settings XML taken from a local file, a remote URL or an
 * embedded resource string. LoadLocalSettings makes sure the config and settings files exist,
 * follows the path on the config file's first line and parses that file. LoadCloudSettings tries
 * the remote copy first and falls back to local. Each parse creates an instance, loads an
 * XmlDocument into currentDocument and fills its PIGSettings in three passes: 3D views, general
 * settings, then the 2D view. Sections the XML lacks keep the new object's own values, and small
 * helpers map stored integers to Revit enums with fallbacks.
 */
using Autodesk.Revit.DB;
using PIG.LicenseManagers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace PIG.Settings
{
    internal class XMLLoadManager
    {

        /// <summary>
        /// Used both for the default local path and as the remote file name, so the local and cloud
        /// copies share one name.
        /// </summary>
        public static string settingsFileName = "PIGSettings.xml";
            
        /// <summary>
        /// Per-user folder under roaming application data that holds the config file and, by
        /// default, the settings file.
        /// </summary>
        public static string pigFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\PIG";

        /// <summary>
        /// Only the first line of this file is read: the full path of the settings XML to load.
        /// </summary>
        public static string pigConfigFile = pigFolder + "\\PIG.config";

        /// <summary>
        /// Starts as the default path, but LoadLocalSettings overwrites it with whatever the config
        /// file names. Later saves in LoadCloudSettings therefore go to that path.
        /// </summary>
        public static string pigXMLFile = pigFolder + "\\" + settingsFileName;

        /// <summary>
        /// Set by the most recent InitializeSettings call and read by InitializeXmlSettings.
        /// </summary>
        XmlDocument currentDocument;

        public PIGSettings PIGSettings { get; set; }

        /// <summary>
        /// Starts from a fresh PIGSettings, so any section missing from the XML keeps its
        /// constructor values.
        /// </summary>
        public XMLLoadManager()
        {
            this.PIGSettings = new PIGSettings();
        }


        /// <summary>
        /// On first run this creates the folder, the config file and a default settings file, then
        /// parses the file the config names. Any exception, including a missing or malformed
        /// settings file, is swallowed, and a default PIGSettings is returned.
        /// </summary>
        public static PIGSettings LoadLocalSettings()
        {

            PIGSettings newPigSettings = new PIGSettings();

            try
            {

                //Local
                #region Local

                if (!File.Exists(pigConfigFile))
                {
                    // The folder must exist before the config write, because StreamWriter does not
                    // create missing directories.
                    if (!Directory.Exists(pigFolder)) Directory.CreateDirectory(pigFolder);

                    if (!File.Exists(pigConfigFile))
                    {
                        using (StreamWriter sw = new StreamWriter(pigConfigFile, false))
                        {

                            // Every later load follows whatever path this line holds.
                            sw.WriteLine(pigXMLFile);
                        }
                    }

                    if (!File.Exists(pigXMLFile))
                    {
                        // Seeds the settings file with defaults. SaveXmlSettings also uploads what
                        // it writes, so first-run defaults reach the company's remote folder too.
                        XMLSaveManager.SaveXmlSettings(new PIGSettings(), pigXMLFile);
                    }
                }

                using (StreamReader sr = new StreamReader(pigConfigFile))
                {
                    // If the config is empty, ReadLine returns null, the load below throws, and
                    // the catch returns the defaults.
                    pigXMLFile = sr.ReadLine();
                }

                // A separate instance is needed because parsing fills instance state
                // (currentDocument and PIGSettings).
                XMLLoadManager xmlLoadManager = new XMLLoadManager();

                xmlLoadManager.InitializeSettings(pigXMLFile);

                newPigSettings = xmlLoadManager.PIGSettings;

                #endregion

            }
            catch { }

            return newPigSettings;
        }

        /// <summary>
        /// Order of attempts: cloud file, then (only on an HTTP protocol error) upload the local
        /// settings and retry the cloud, then the local file. The path embeds the app id, the REST
        /// key and the company, so it changes per company.
        /// </summary>
        public static PIGSettings LoadCloudSettings()
        {
            PIGSettings newPigSettings = new PIGSettings();

            //Define remote file path

            string pathToFile = RegisterManager.URL + "/" + RegisterManager.appId + "/" + RegisterManager.restSecretKey + "/files/Settings/" + PIGExternalApp.company + "/" + settingsFileName;

            //DOWNLOAD CLOUD FILE TO TEST URL. IF DOWNLOAD SUCCESSFUL EXTRACT FILE.
            try
            {

                XMLLoadManager cloudXMLLoadManager = new XMLLoadManager();

                // XmlDocument.Load accepts a URL and fetches it over HTTP. An HTTP error response
                // therefore surfaces as a WebException, which the catch below inspects.
                cloudXMLLoadManager.InitializeSettings(pathToFile);

                newPigSettings = cloudXMLLoadManager.PIGSettings;
                
                // Marks the result as coming from the remote file; only this path and the retry
                // below set it.
                newPigSettings.IsCloudFile = true;

                // Caches the download in the local settings file. SaveXmlSettings also uploads it
                // again to the same remote path.
                XMLSaveManager.SaveXmlSettings(newPigSettings, pigXMLFile);

                return newPigSettings;

            }
            catch (Exception ex)
            {

                // Only an HTTP error response, such as a not-found, triggers the upload-and-retry.
                // Other network failures and XML parse errors go straight to the local fallback at
                // the end.
                if (ex is System.Net.WebException && (ex as System.Net.WebException).Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    // The local settings are written back in place and uploaded. That seeds the
                    // company folder before the retry without losing the user's settings.
                    XMLSaveManager.SaveXmlSettings(LoadLocalSettings(), pigXMLFile);

                    try
                    {
                        XMLLoadManager cloudXMLLoadManager = new XMLLoadManager();

                        // Second attempt at the same URL, after the save above has uploaded a
                        // copy. Unlike the first attempt, the retry result is not re-saved
                        // locally.
                        cloudXMLLoadManager.InitializeSettings(pathToFile);

                        newPigSettings = cloudXMLLoadManager.PIGSettings;

                        newPigSettings.IsCloudFile = true;

                        return newPigSettings;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Reached when the first attempt failed for a non-HTTP reason, or when the retry also
            // failed.
            return LoadLocalSettings();
        }

        /// <summary>
        /// Gets the remote settings, or the local fallback, then resets the config to the default
        /// settings path and writes the settings there. The paths are rebuilt from scratch instead
        /// of read from pigXMLFile, which LoadLocalSettings may have replaced with a custom path.
        /// File errors here are swallowed.
        /// </summary>
        public static void DownloadCloudSettingFile()
        {
            PIGSettings newPigSettings = LoadCloudSettings();

            string pigUserSettingsFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\PIG";
            string pigUserSettingsConfigFilePath = pigUserSettingsFolderPath + "\\PIG.config";
            string pigUserSettingsXmlFilePath = pigUserSettingsFolderPath + "\\" + XMLLoadManager.settingsFileName;

            try
            {
                //Create the local user folder if it does not exist
                if (!Directory.Exists(pigUserSettingsFolderPath)) Directory.CreateDirectory(pigUserSettingsFolderPath);

                //Change the references in the PIGUserSettings Config File. 

                using (StreamWriter sw = new StreamWriter(pigUserSettingsConfigFilePath, false))
                {

                    // Overwrites the config, so later local loads follow the default path again.
                    sw.WriteLine(pigUserSettingsXmlFilePath);
                }

                //Save the downloaded file to the user folder name
                XMLSaveManager.SaveXmlSettings(newPigSettings, pigUserSettingsXmlFilePath);

            }
            catch { }
        }

        /// <summary>
        /// Parses the settings XML compiled into the resources instead of a file.
        /// </summary>
        public void InitializeSettings()
        {
            using (MemoryStream stream = GenerateStreamFromString(Properties.Resources.Settings))
            {
                currentDocument = new XmlDocument();
                // The using disposes the stream only after Load has consumed all of it.
                currentDocument.Load(stream);
            }

            InitializeXmlSettings();

        }

        /// <summary>
        /// Throws on a missing, unreachable or malformed target; the static loaders rely on that to
        /// pick a fallback.
        /// </summary>
        public void InitializeSettings(string targetFileName)
        {

            currentDocument = new XmlDocument();
            currentDocument.Load(targetFileName);

            InitializeXmlSettings();
        }

        /// <summary>
        /// An empty or rootless document leaves PIGSettings at its constructor values. The three
        /// passes read separate sections, so a missing section skips only its own pass.
        /// </summary>
        private void InitializeXmlSettings()
        {

            if (currentDocument == null) return;
            if (!currentDocument.HasChildNodes) return;

            // The root element must be named PIG, matching what XMLSaveManager writes.
            XmlNode rootNode = currentDocument.LookUpNode("PIG");

            if (rootNode == null) return;

            Configure3DViewSettings(rootNode);
            ConfigureSettings(rootNode);
            Configure2DViewSettings(rootNode);

        }



        #region 3D

        /// <summary>
        /// Fills PIG3DViewSettings from ThreeD/Default and appends one override per ThreeD/Custom
        /// element. A missing ThreeD skips both; a missing Default skips only the default view.
        /// </summary>
        private void Configure3DViewSettings(XmlNode rootNode)
        {
            XmlNode threeNode = rootNode.LookUpNode("ThreeD");

            if (threeNode != null)
            {
                XmlNode default3dNode = threeNode.LookUpNode("Default");

                if (default3dNode != null)
                {

                    // Each value sits in a Selected attribute on a child element named after the
                    // setting.
                    int pigViewTypeSelected = default3dNode.GetValueFromChildNodeAsInt("View", "Selected");

                    this.PIGSettings.PIG3DViewSettings.PigViewType = GetPigViewType(pigViewTypeSelected);

                    int pigDisplayStyleType = default3dNode.GetValueFromChildNodeAsInt("DisplayStyle", "Selected");

                    this.PIGSettings.PIG3DViewSettings.DisplayStyle = GetDisplayStyle(pigDisplayStyleType);

                    int pigDetailLevel = default3dNode.GetValueFromChildNodeAsInt("DetailLevel", "Selected");

                    this.PIGSettings.PIG3DViewSettings.DetailLevel = GetDetailLevel(pigDetailLevel);

                    // Scale falls back to Twelve when the attribute is absent or blank. Other
                    // fields are read even if blank and depend on the AsInt helper's result.
                    int targetScale = (int)PIGScale.Twelve;

                    if (!string.IsNullOrWhiteSpace(default3dNode.GetValueFromChildNode("Scale", "Selected")))
                    {

                        targetScale = default3dNode.GetValueFromChildNodeAsInt("Scale", "Selected");
                    }

                    this.PIGSettings.PIG3DViewSettings.PIGScale = GetPigScale(targetScale);

                    Configure3DBackground(default3dNode, this.PIGSettings.PIG3DViewSettings);
                }

                // Each Custom element becomes a new override, appended in document order;
                // duplicates are not merged.
                List<XmlNode> custom3dNodeList = threeNode.GetNodeListByName("Custom");

                foreach (XmlNode custom3dNode in custom3dNodeList)
                {
                    PIGOverrideSettings custom3dOverrideSettings = new PIGOverrideSettings();

                    // Comma-separated category codes, e.g. "5, 7" as written by XMLSaveManager.
                    string customCategoriesList = custom3dNode.GetValueFromChildNode("Categories", "List");

                    custom3dOverrideSettings.AppliedCategories = GetBuiltInCategories(customCategoriesList);

                    int pigViewTypeSelected = custom3dNode.GetValueFromChildNodeAsInt("View", "Selected");

                    custom3dOverrideSettings.PigViewType = GetPigViewType(pigViewTypeSelected);

                    int pigDisplayStyleType = custom3dNode.GetValueFromChildNodeAsInt("DisplayStyle", "Selected");

                    custom3dOverrideSettings.DisplayStyle = GetDisplayStyle(pigDisplayStyleType);

                    int pigDetailLevel = custom3dNode.GetValueFromChildNodeAsInt("DetailLevel", "Selected");

                    custom3dOverrideSettings.DetailLevel = GetDetailLevel(pigDetailLevel);

                    // Overrides store the raw scale code, not a PIGScale, and get the same default
                    // of Twelve as the default view.
                    custom3dOverrideSettings.PIGScaleHashCode = (int)PIGScale.Twelve;

                    if (!string.IsNullOrWhiteSpace(custom3dNode.GetValueFromChildNode("Scale", "Selected")))
                    {

                        custom3dOverrideSettings.PIGScaleHashCode = custom3dNode.GetValueFromChildNodeAsInt("Scale", "Selected");
                    }

                    Configure3DBackground(custom3dNode, custom3dOverrideSettings);

                    this.PIGSettings.PIG3DoverrideSettingsList.Add(custom3dOverrideSettings);

                }

            }
        }

        /// <summary>
        /// Shared by the default view and each override. A blank or missing attribute leaves that
        /// field unchanged, so only stored background and colour values overwrite what is already
        /// there.
        /// </summary>
        private static void Configure3DBackground(XmlNode viewNode, PIGViewSettings viewSettings)
        {
            if (!string.IsNullOrWhiteSpace(viewNode.GetValueFromChildNode("Background3D", "Selected")))
            {

                viewSettings.Background3D = viewNode.GetValueFromChildNodeAsInt("Background3D", "Selected");

            }

            if (!string.IsNullOrWhiteSpace(viewNode.GetValueFromChildNode("SkyColorValue", "Selected")))
            {

                viewSettings.SkyColorValue = viewNode.GetValueFromChildNodeAsInt("SkyColorValue", "Selected");

            }

            if (!string.IsNullOrWhiteSpace(viewNode.GetValueFromChildNode("HorizonColorValue", "Selected")))
            {

                viewSettings.HorizonColorValue = viewNode.GetValueFromChildNodeAsInt("HorizonColorValue", "Selected");

            }

            if (!string.IsNullOrWhiteSpace(viewNode.GetValueFromChildNode("GroundColorValue", "Selected")))
            {

                viewSettings.GroundColorValue = viewNode.GetValueFromChildNodeAsInt("GroundColorValue", "Selected");
            }
        }
        #endregion

        /// <summary>
        /// Reads flags from child elements of Settings. The fallback argument is true only for
        /// HideDimensions, HideRefPlanes, HideRefLines and HideRefPoints, and false for the rest.
        /// Element names such as SmoothLines, HideHosts and HideConnector differ from the
        /// properties they fill, and must stay in step with XMLSaveManager.
        /// </summary>
        private void ConfigureSettings(XmlNode rootNode)
        {
            //SETTINGS
            XmlNode settingsNode = rootNode.LookUpNode("Settings");

            this.PIGSettings.PIGgeneralSettings.ExportImages = settingsNode.GetValueFromChildNodeAsBool("ExportImages", "IsChecked", false);

            this.PIGSettings.PIGgeneralSettings.GradientBackground = settingsNode.GetValueFromChildNodeAsBool("GradientBackground", "IsChecked", false);

            this.PIGSettings.PIGgeneralSettings.HideInvisibleLines = settingsNode.GetValueFromChildNodeAsBool("HideInvisibleLines", "IsChecked", false);

            this.PIGSettings.PIGgeneralSettings.HideFlipControls = settingsNode.GetValueFromChildNodeAsBool("HideFlipControls", "IsChecked", false);

            this.PIGSettings.PIGgeneralSettings.HideCalculationPoint = settingsNode.GetValueFromChildNodeAsBool("HideCalculationPoint", "IsChecked", false);

            // Lock3dView, SubCategoriesToHide, Name and Expansion are attributes of one View
            // element, not IsChecked children.
            this.PIGSettings.PIGgeneralSettings.Lock3dView = settingsNode.GetValueFromChildNodeAsBool("View", "Lock3dView", false);

            this.PIGSettings.PIGgeneralSettings.SubCategoriesToHide = settingsNode.GetValueFromChildNode("View", "SubCategoriesToHide");
            
            this.PIGSettings.PIGgeneralSettings.HideDimensions = settingsNode.GetValueFromChildNodeAsBool("HideDimensions", "IsChecked", true);

            this.PIGSettings.PIGgeneralSettings.HideRefPlanes = settingsNode.GetValueFromChildNodeAsBool("HideRefPlanes", "IsChecked", true);

            this.PIGSettings.PIGgeneralSettings.HideRefLines = settingsNode.GetValueFromChildNodeAsBool("HideRefLines", "IsChecked", true);

            this.PIGSettings.PIGgeneralSettings.HideRefPoints = settingsNode.GetValueFromChildNodeAsBool("HideRefPoints", "IsChecked", true);

            this.PIGSettings.PIGgeneralSettings.HideTextNotes = settingsNode.GetValueFromChildNodeAsBool("HideTextNotes", "IsChecked", false);

            this.PIGSettings.PIGgeneralSettings.CustomViewName = settingsNode.GetValueFromChildNode("View", "Name");

            double viewExpansion = settingsNode.GetValueFromChildNodeAsDouble("View", "Expansion");
            // Zero becomes 110, and anything else is clamped to 10–200. For example, 250 gives
            // 200, 5 and -3 give 10, and 150 stays 150.
            if (viewExpansion == 0) viewExpansion = 110;
            else viewExpansion = Math.Max(Math.Min(viewExpansion, 200), 10);
            this.PIGSettings.PIGgeneralSettings.ViewExpansion = viewExpansion;

            this.PIGSettings.PIGgeneralSettings.AutoSave = settingsNode.GetValueFromChildNodeAsBool("AutoSave", "IsChecked", false);

            this.PIGSettings.PIGgeneralSettings.ProjectVisibily = settingsNode.GetValueFromChildNodeAsBool("ProjectVisibility", "IsChecked", false);

            this.PIGSettings.PIGgeneralSettings.SmoothEdges = settingsNode.GetValueFromChildNodeAsBool("SmoothLines", "IsChecked", false);

            this.PIGSettings.PIGgeneralSettings.HideImportedElements = settingsNode.GetValueFromChildNodeAsBool("HideImportedElements", "IsChecked", false);

            this.PIGSettings.PIGgeneralSettings.HideHostElements = settingsNode.GetValueFromChildNodeAsBool("HideHosts", "IsChecked", false);

            this.PIGSettings.PIGgeneralSettings.HideConnectors = settingsNode.GetValueFromChildNodeAsBool("HideConnector", "IsChecked", false);

            this.PIGSettings.PIGgeneralSettings.HideVoidElemens = settingsNode.GetValueFromChildNodeAsBool("HideVoidElements", "IsChecked", false);

            this.PIGSettings.PIGgeneralSettings.HideLightSources = settingsNode.GetValueFromChildNodeAsBool("HideLightSources", "IsChecked", false);
        }

        #region 2D

        /// <summary>
        /// Reads only display style, detail level and scale from TwoD/Default. Unlike the 3D
        /// default, the scale has no blank check and no fallback to Twelve.
        /// </summary>
        private void Configure2DViewSettings(XmlNode rootNode)
        {
            XmlNode twoNode = rootNode.LookUpNode("TwoD");

            if (twoNode != null)
            {
                XmlNode default2dNode = twoNode.LookUpNode("Default");

                if (default2dNode != null)
                {

                    int displayStyle = default2dNode.GetValueFromChildNodeAsInt("DisplayStyle", "Selected");

                    this.PIGSettings.PIG2DViewSettings.DisplayStyle = GetDisplayStyle(displayStyle);

                    int detailLevel = default2dNode.GetValueFromChildNodeAsInt("DetailLevel", "Selected");

                    this.PIGSettings.PIG2DViewSettings.DetailLevel = GetDetailLevel(detailLevel);

                    int targetScale = default2dNode.GetValueFromChildNodeAsInt("Scale", "Selected");

                    this.PIGSettings.PIG2DViewSettings.PIGScale = GetPigScale(targetScale);
                }

            }

        }
        #endregion

        #region BuiltinCategories
        /// <summary>
        /// Splits on commas and keeps each piece that parses as a long and names a defined
        /// BuiltInCategory. long.TryParse accepts surrounding whitespace, so the saver's ", "
        /// separator parses. For example, "5, x, 7" yields 5 and 7 if both are defined. An empty
        /// string yields an empty list.
        /// </summary>
        private List<BuiltInCategory> GetBuiltInCategories(string targetHashCodes)
        {
            List<BuiltInCategory> builtInCategories = new List<BuiltInCategory>();
            string[] builtInCategoryCodesAsStringArray = targetHashCodes.Split(',');
            if (builtInCategoryCodesAsStringArray != null && builtInCategoryCodesAsStringArray.Count() > 0)
            {
                foreach (string builtInCategoryCode in builtInCategoryCodesAsStringArray)
                {
                    long builtInCategoryCodeAsLong = -1;

                    if (long.TryParse(builtInCategoryCode, out builtInCategoryCodeAsLong))
                    {
                        if (Enum.IsDefined(typeof(BuiltInCategory), Enum.ToObject(typeof(BuiltInCategory), builtInCategoryCodeAsLong)))
                        {
                            builtInCategories.Add((BuiltInCategory)builtInCategoryCodeAsLong);
                        }
                    }

                }
            }


            return builtInCategories;
        }

        #endregion
        /// <summary>
        /// Casting any int to an enum succeeds, so IsDefined is what catches undefined codes; those
        /// fall back to TopFrontRight.
        /// </summary>
        private PIGViewType GetPigViewType(int targetPigViewInt)
        {

            PIGViewType returnPigViewType = (PIGViewType)targetPigViewInt;

            if (!Enum.IsDefined(typeof(PIGViewType), returnPigViewType))
            {
                returnPigViewType = PIGViewType.TopFrontRight;
            }

            return returnPigViewType;

        }

        /// <summary>
        /// Stored codes 0–4 map to the five styles below; any other code, e.g. 7 or -1, gives HLR.
        /// </summary>
        private DisplayStyle GetDisplayStyle(int targetDisplayStyleInt)
        {

            if (targetDisplayStyleInt == 0) return DisplayStyle.Wireframe;

            if (targetDisplayStyleInt == 1) return DisplayStyle.HLR;

            if (targetDisplayStyleInt == 2) return DisplayStyle.ShadingWithEdges;

            if (targetDisplayStyleInt == 3) return DisplayStyle.FlatColors;

            if (targetDisplayStyleInt == 4) return DisplayStyle.Realistic;

            return DisplayStyle.HLR;
        }

        /// <summary>
        /// Codes 0, 1 and 2 map to Coarse, Medium and Fine; anything else gives Coarse.
        /// </summary>
        private ViewDetailLevel GetDetailLevel(int targetDetailLevel)
        {
            if (targetDetailLevel == 0) return ViewDetailLevel.Coarse;

            if (targetDetailLevel == 1) return ViewDetailLevel.Medium;

            if (targetDetailLevel == 2) return ViewDetailLevel.Fine;

            return ViewDetailLevel.Coarse;
        }

        /// <summary>
        /// A plain cast with no range check, so an undefined code passes through as an unnamed
        /// PIGScale value.
        /// </summary>
        private PIGScale GetPigScale(int targetPigScale)
        {
            return (PIGScale)targetPigScale;
        }

        /// <summary>
        /// Writes the string with StreamWriter's default UTF-8 encoding, then rewinds to position 0
        /// so XmlDocument.Load reads from the start. The writer is not disposed, because disposing
        /// it would also close the stream before it is read.
        /// </summary>
        private MemoryStream GenerateStreamFromString(string s)
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
    }
}
