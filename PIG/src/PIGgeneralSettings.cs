/*
 * Holds the plugin's general options as an object that XmlSerializer reads and writes. The
 * constructor sets every property through SetDefaultSettings, so a new or freshly deserialized
 * instance starts from defaults and loaded values replace them. Two setters guard their input: the
 * backup count is clamped and a blank view name is replaced.
 */
using PIG.Properties;
using System;
using System.Xml.Serialization;

namespace PIG
{
    //PIG general settings
    public class PIGgeneralSettings
    {
        public bool ExportImages {get; set;}
        public bool GradientBackground {get; set;}
        public bool HideInvisibleLines {get; set;}
        public double ViewExpansion {get; set;}
        public bool Lock3dView {get; set;}
        public string SubCategoriesToHide {get; set;}
        public bool HideFlipControls {get; set;}
        public bool HideCalculationPoint {get; set;}
        public bool AutoSave {get; set;}
        public bool HideDimensions {get; set;}
        public bool HideRefPlanes {get; set;}
        public bool HideRefLines {get; set;}
        public bool HideRefPoints {get; set;}
        public bool HideTextNotes {get; set;}
        public bool HideHostElements {get; set;}
        public bool HideVoidElemens {get; set;}
        public bool HideLightSources {get; set;}
        public bool HideConnectors {get; set;}
        public bool HideImportedElements {get; set;}
        public bool SmoothEdges {get; set;}//smooth edges
        public bool RefreshViewWhenSavingRfaFilesManually {get; set;}
        public bool ProjectVisibily { get; set; }
        private int numberOfRevitBackups;
        /// <summary>
        /// Kept out of the XML, so after deserialization this still holds the constructor's default
        /// of 3.
        /// </summary>
        [XmlIgnore]
        public int NumberOfRevitBackups
        {
            get { return this.numberOfRevitBackups; }
            set
            {
                // Anything below 1 is raised to 1; for example 0 or -5 stores 1, while 3 stores 3.
                this.numberOfRevitBackups = value > 1 ? value : 1;
            }
        }
        private string customViewName;
        /// <summary>
        /// Written under the element name "Name", not the property name, so changing this name
        /// stops existing XML from filling the property.
        /// </summary>
        [XmlElement(ElementName ="Name")]
        public string CustomViewName
        {
            get { return this.customViewName; }
            set
            {
                // Null, empty or whitespace-only input falls back to the resource default; "  "
                // stores the default name.
                this.customViewName = String.IsNullOrWhiteSpace(value) ? Resources.PIGDefaultViewName : value;
            }
        }

        public PIGgeneralSettings()
        {
            // Defaults must be set here because the clamping and fallback setters depend on them
            // being run at least once.
            SetDefaultSettings();
        }

        private void SetDefaultSettings()
        {
            this.ExportImages = false;
            this.GradientBackground = true;
            this.HideInvisibleLines = true;
            this.HideFlipControls = true;
            this.HideCalculationPoint = true;
            this.AutoSave = true;
            this.HideDimensions = true;
            this.HideRefPlanes = true;
            this.HideRefLines = true;
            this.HideRefPoints = true;
            this.HideTextNotes = true;
            this.HideHostElements = true;
            this.HideConnectors = true;
            this.HideVoidElemens = true;
            this.HideLightSources = true;
            this.HideImportedElements = false;
            this.SmoothEdges = true;
            this.RefreshViewWhenSavingRfaFilesManually = true;
            this.ProjectVisibily = true;
            this.NumberOfRevitBackups = 3;
            this.CustomViewName = Resources.PIGDefaultViewName;
            this.ViewExpansion = 100;
            this.Lock3dView = false;
            // Starts as an empty string rather than null.
            this.SubCategoriesToHide = "" ;
        }
    }
}
