using Autodesk.Revit.DB;
using System.Xml.Serialization;

namespace PIG
{
    /// <summary>
    /// How one preview view is set up. The hash codes are the numbers kept in the settings XML:
    /// XMLSaveManager writes them and XMLLoadManager reads them back into the same values.
    /// XmlInclude lets a custom appearance that became a default view setting be kept in a family.
    /// </summary>
    [XmlInclude(typeof(Settings.PIGOverrideSettings))]
    public class PIGViewSettings
    {
        public PIGViewType PigViewType { get; set; }
        public DisplayStyle DisplayStyle { get; set; } = DisplayStyle.ShadingWithEdges;
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Fine;
        public PIGScale PIGScale { get; set; } = PIGScale.Twelve;
        /// <summary>
        /// A PIG3DBackground value; 2 is the gradient made of the three colours.
        /// </summary>
        public int Background3D { get; set; }
        /// <summary>
        /// Colours as 0xRRGGBB.
        /// </summary>
        public int SkyColorValue { get; set; } = 0xB4D2F0;
        public int HorizonColorValue { get; set; } = 0xFFFFFF;
        public int GroundColorValue { get; set; } = 0xA0A0A0;

        public int PIGViewTypeHashCode => (int)PigViewType;

        public int PIGDisplayStyleHashCode
        {
            get
            {
                switch (DisplayStyle)
                {
                    case DisplayStyle.Wireframe: return 0;
                    case DisplayStyle.ShadingWithEdges: return 2;
                    case DisplayStyle.FlatColors: return 3;
                    case DisplayStyle.Realistic: return 4;
                    default: return 1;
                }
            }
        }

        public int PIGDetailLevelHashCode
        {
            get
            {
                if (DetailLevel == ViewDetailLevel.Medium) return 1;
                if (DetailLevel == ViewDetailLevel.Fine) return 2;
                return 0;
            }
        }

        public int PIGScaleHashCode
        {
            get { return (int)PIGScale; }
            set { PIGScale = (PIGScale)value; }
        }
    }
}
