using PIG.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace PIG.Settings
{
    /// <summary>
    /// Every PIG setting: the general switches, the 3D and 2D view settings and the custom 3D
    /// appearances. A new instance holds the defaults.
    /// </summary>
    public class PIGSettings : INotifyPropertyChanged
    {
        public PIGgeneralSettings PIGgeneralSettings { get; set; } = new PIGgeneralSettings();
        public PIGViewSettings PIG3DViewSettings { get; set; } = new PIGViewSettings();
        public PIGViewSettings PIG2DViewSettings { get; set; } = new PIGViewSettings { PigViewType = PIGViewType.FloorPlan, DisplayStyle = Autodesk.Revit.DB.DisplayStyle.HLR };
        /// <summary>
        /// Custom 3D appearances in the order they were loaded; the first one holding a family's
        /// category is the one used.
        /// </summary>
        public List<PIGOverrideSettings> PIG3DoverrideSettingsList { get; set; } = new List<PIGOverrideSettings>();
        /// <summary>
        /// True when these settings were kept in a family and replace the global ones.
        /// </summary>
        public bool IsOverride { get; set; }
        public bool IsCloudFile { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for every public property, so bound views show the current values.
        /// </summary>
        public void NotifyUI()
        {
            foreach (PropertyInfo propInfo in GetType().GetProperties())
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propInfo.Name));
            }
        }

        /// <summary>
        /// 3D categories take the given view settings as their 3D default, every other type as the
        /// 2D default.
        /// </summary>
        public void SetDefaultViewSettings(PIGCategoryType categoryType, PIGViewSettings viewSettings)
        {
            if (categoryType == PIGCategoryType.ThreeD)
                PIG3DViewSettings = viewSettings;
            else
                PIG2DViewSettings = viewSettings;
        }
    }
}
