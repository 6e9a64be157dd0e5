/*
 * Writes a PIGSettings object to an XML file in the element layout XMLLoadManager reads back, then
 * uploads that file to a per-company remote folder. SaveXmlSettings emits the PIG root with ThreeD
 * (Default plus one Custom per override), TwoD (Default) and Settings, handing each section to a
 * private writer method. Values go into Selected, IsChecked, List and View attributes. Every call
 * uploads the result, whatever local path it was given, under one fixed remote name.
 */
using PIG.LicenseManagers;
using System.IO;
using System.Xml;

namespace PIG.Settings
{
    internal class XMLSaveManager
    {
        /// <summary>
        /// Exceptions from the local write or the upload propagate to the caller. The local file is
        /// complete before the upload starts, so a failed upload still leaves it saved.
        /// </summary>
        public static void SaveXmlSettings(PIGSettings targetPigSettings, string targetXmlFile)
        {

            // No XML declaration is written and the output is indented. Entitize writes line
            // breaks inside values as character references, so they come back unchanged on reload.
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings()
            {
                OmitXmlDeclaration = true,
                Indent = true,
                NewLineHandling = NewLineHandling.Entitize
            };

            // The using closes the file, so the complete output is on disk before
            // File.ReadAllBytes reads it for upload.
            using (XmlWriter xmlWriter = XmlWriter.Create(targetXmlFile, xmlWriterSettings))
            {
                // The root and section names must match those XMLLoadManager looks up.
                xmlWriter.WriteStartElement("PIG");

                xmlWriter.WriteStartElement("ThreeD");

                WriteDefault3dNode(targetPigSettings, xmlWriter);

                Write3dCustomNodes(targetPigSettings, xmlWriter);

                xmlWriter.WriteEndElement(); // Close 3d node

                xmlWriter.WriteStartElement("TwoD");

                WriteDefault2dNode(targetPigSettings, xmlWriter);

                xmlWriter.WriteEndElement(); // Close 2d node

                WriteGeneralSettings(targetPigSettings, xmlWriter);

                xmlWriter.WriteEndElement(); // Close PIG

                xmlWriter.Flush();
            }

            //Save file to the cloud
            RegisterManager.ConnectApp();

            PIGBackendless.Service.FileService fileService = new PIGBackendless.Service.FileService();

            byte[] originalXmlBytes = File.ReadAllBytes(targetXmlFile);

            // This is the same folder and file name that LoadCloudSettings downloads from under
            // its files URL.
            string backendlessDirectory = "/Settings/" + PIGExternalApp.company + "/";
            string newFileName = backendlessDirectory + XMLLoadManager.settingsFileName;

            fileService.Exists(backendlessDirectory);

            // The remote name ignores targetXmlFile, so a save from any local path uploads to the
            // one company-wide file.
            fileService.SaveFile(newFileName, originalXmlBytes, true);

        }

        /// <summary>
        /// One View element carries the view name, expansion, lock flag and hidden subcategories as
        /// attributes. Every other flag gets its own element with IsChecked written as 1 or 0.
        /// </summary>
        private static void WriteGeneralSettings(PIGSettings targetPigSettings, XmlWriter writer)
        {
            writer.WriteStartElement("Settings");
            //Save the View Name 
            writer.WriteStartElement("View");

            writer.WriteStartAttribute("Name");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.CustomViewName);
            writer.WriteEndAttribute();

            writer.WriteStartAttribute("Expansion");
            // WriteValue(double) formats through XmlConvert, which does not depend on culture. For
            // example, 110 is written as "110" and 12.5 as "12.5".
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.ViewExpansion);
            writer.WriteEndAttribute();

            writer.WriteStartAttribute("Lock3dView");
            // WriteValue(bool) writes "true" or "false", unlike the 1/0 used for the IsChecked
            // flags below.
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.Lock3dView);
            writer.WriteEndAttribute();

            writer.WriteStartAttribute("SubCategoriesToHide");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.SubCategoriesToHide);
            writer.WriteEndAttribute();

            writer.WriteEndElement(); //end view

            //Continue to write settings as ischecked.
            writer.WriteStartElement("ExportImages");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.ExportImages == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("GradientBackground");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.GradientBackground == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            // SmoothLines, HideHosts and HideConnector are the names the loader reads for
            // SmoothEdges, HideHostElements and HideConnectors; renaming one side breaks the round
            // trip.
            writer.WriteStartElement("SmoothLines");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.SmoothEdges == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("HideCalculationPoint");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.HideCalculationPoint == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("ProjectVisibility");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.ProjectVisibily == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("AutoSave");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.AutoSave == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("HideDimensions");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.HideDimensions == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("HideRefPlanes");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.HideRefPlanes == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("HideRefLines");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.HideRefLines == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("HideRefPoints");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.HideRefPoints == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("HideFlipControls");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.HideFlipControls == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("HideTextNotes");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.HideTextNotes == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("HideInvisibleLines");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.HideInvisibleLines == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("HideImportedElements");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.HideImportedElements == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("HideHosts");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.HideHostElements == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("HideConnector");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.HideConnectors == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("HideVoidElements");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.HideVoidElemens == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("HideLightSources");
            writer.WriteStartAttribute("IsChecked");
            writer.WriteValue(targetPigSettings.PIGgeneralSettings.HideLightSources == true ? 1 : 0);
            writer.WriteEndAttribute();
            writer.WriteEndElement();




            writer.WriteEndElement(); //End Settings

        }

        /// <summary>
        /// Writes the default 3D view as child elements, each with a Selected attribute. The values
        /// are the codes the loader maps back through GetPigViewType, GetDisplayStyle,
        /// GetDetailLevel and GetPigScale.
        /// </summary>
        private static void WriteDefault3dNode(PIGSettings targetPigSettings, XmlWriter writer)
        {

            writer.WriteStartElement("Default");

            //Save the Pig 3dView 
            writer.WriteStartElement("View");

            writer.WriteStartAttribute("Selected");
            writer.WriteValue(targetPigSettings.PIG3DViewSettings.PIGViewTypeHashCode);
            writer.WriteEndAttribute();

            writer.WriteEndElement(); //end select view

            writer.WriteStartElement("DisplayStyle");

            writer.WriteStartAttribute("Selected");
            writer.WriteValue(targetPigSettings.PIG3DViewSettings.PIGDisplayStyleHashCode);
            writer.WriteEndAttribute();

            writer.WriteEndElement(); //end display style

            writer.WriteStartElement("DetailLevel");

            writer.WriteStartAttribute("Selected");
            writer.WriteValue(targetPigSettings.PIG3DViewSettings.PIGDetailLevelHashCode);
            writer.WriteEndAttribute();

            writer.WriteEndElement(); // end detail level

            writer.WriteStartElement("Scale");

            writer.WriteStartAttribute("Selected");
            // Always written, so the loader's blank check sees a value, and the stored scale
            // replaces its Twelve fallback.
            writer.WriteValue(targetPigSettings.PIG3DViewSettings.PIGScaleHashCode);
            writer.WriteEndAttribute();

            writer.WriteEndElement(); // end scale

            writer.WriteStartElement("Background3D");

            writer.WriteStartAttribute("Selected");
            // Background and colour values are always written, so a reload finds non-blank
            // attributes and restores each one.
            writer.WriteValue(targetPigSettings.PIG3DViewSettings.Background3D);
            writer.WriteEndAttribute();

            writer.WriteEndElement(); // end background

            writer.WriteStartElement("SkyColorValue");

            writer.WriteStartAttribute("Selected");
            writer.WriteValue(targetPigSettings.PIG3DViewSettings.SkyColorValue);
            writer.WriteEndAttribute();

            writer.WriteEndElement(); // end sky color

            writer.WriteStartElement("HorizonColorValue");

            writer.WriteStartAttribute("Selected");
            writer.WriteValue(targetPigSettings.PIG3DViewSettings.HorizonColorValue);
            writer.WriteEndAttribute();

            writer.WriteEndElement(); // end horizon color

            writer.WriteStartElement("GroundColorValue");

            writer.WriteStartAttribute("Selected");
            writer.WriteValue(targetPigSettings.PIG3DViewSettings.GroundColorValue);
            writer.WriteEndAttribute();

            writer.WriteEndElement(); // end ground color



            writer.WriteEndElement(); //end default
        }

        /// <summary>
        /// Writes only the three values the loader reads for TwoD: display style, detail level and
        /// scale.
        /// </summary>
        private static void WriteDefault2dNode(PIGSettings targetPigSettings, XmlWriter writer)
        {
            writer.WriteStartElement("Default");

            //Save display formats
            writer.WriteStartElement("DisplayStyle");
            writer.WriteStartAttribute("Selected");
            writer.WriteValue(targetPigSettings.PIG2DViewSettings.PIGDisplayStyleHashCode);
            writer.WriteEndAttribute();
            writer.WriteEndElement();



            writer.WriteStartElement("DetailLevel");
            writer.WriteStartAttribute("Selected");
            writer.WriteValue(targetPigSettings.PIG2DViewSettings.PIGDetailLevelHashCode);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("Scale");
            writer.WriteStartAttribute("Selected");
            writer.WriteValue(targetPigSettings.PIG2DViewSettings.PIGScaleHashCode);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteEndElement(); //Close default


        }

        /// <summary>
        /// One Custom element per override, in list order, which is the order they are appended on
        /// reload.
        /// </summary>
        private static void Write3dCustomNodes(PIGSettings targetPigSettings, XmlWriter writer)
        {
            foreach (PIGOverrideSettings pigOverride in targetPigSettings.PIG3DoverrideSettingsList)
            {
                writer.WriteStartElement("Custom");

                string categories = string.Empty;

                // Joins codes with ", ", e.g. 5 and 7 become "5, 7". The separator is added only
                // once the string is non-empty, so there is no leading comma. An override with no
                // categories writes an empty List, which loads back as an empty list.
                foreach (long builtInCategoryCode in pigOverride.AppliedCategoriesIds)
                {
                    if (!string.IsNullOrWhiteSpace(categories)) categories += ", ";

                    categories += builtInCategoryCode.ToString();
                }

                writer.WriteStartElement("Categories");
                writer.WriteStartAttribute("List");
                writer.WriteValue(categories);
                writer.WriteEndAttribute();
                writer.WriteEndElement();



                //Save the Pig 3dView 
                writer.WriteStartElement("View");

                writer.WriteStartAttribute("Selected");
                writer.WriteValue(pigOverride.PIGViewTypeHashCode);
                writer.WriteEndAttribute();

                writer.WriteEndElement(); //end select view

                writer.WriteStartElement("DisplayStyle");

                writer.WriteStartAttribute("Selected");
                writer.WriteValue(pigOverride.PIGDisplayStyleHashCode);
                writer.WriteEndAttribute();

                writer.WriteEndElement(); //end display style

                writer.WriteStartElement("DetailLevel");

                writer.WriteStartAttribute("Selected");
                writer.WriteValue(pigOverride.PIGDetailLevelHashCode);
                writer.WriteEndAttribute();

                writer.WriteEndElement(); // end detail level

                writer.WriteStartElement("Scale");

                writer.WriteStartAttribute("Selected");
                writer.WriteValue(pigOverride.PIGScaleHashCode);
                writer.WriteEndAttribute();

                writer.WriteEndElement(); // end scale

                writer.WriteStartElement("Background3D");

                writer.WriteStartAttribute("Selected");
                writer.WriteValue(pigOverride.Background3D);
                writer.WriteEndAttribute();

                writer.WriteEndElement(); // end background

                writer.WriteStartElement("SkyColorValue");

                writer.WriteStartAttribute("Selected");
                writer.WriteValue(pigOverride.SkyColorValue);
                writer.WriteEndAttribute();

                writer.WriteEndElement(); // end sky color

                writer.WriteStartElement("HorizonColorValue");

                writer.WriteStartAttribute("Selected");
                writer.WriteValue(pigOverride.HorizonColorValue);
                writer.WriteEndAttribute();

                writer.WriteEndElement(); // end horizon color

                writer.WriteStartElement("GroundColorValue");

                writer.WriteStartAttribute("Selected");
                writer.WriteValue(pigOverride.GroundColorValue);
                writer.WriteEndAttribute();

                writer.WriteEndElement(); // end ground color

                // Closes this override's Custom element before the next one begins.
                writer.WriteEndElement();


            }
        }


    }
}
