namespace PIG.Utils
{
    public static class ColorUtils
    {
        /// <summary>
        /// A colour kept as 0xRRGGBB, e.g. 0xFF8000 for orange.
        /// </summary>
        public static Autodesk.Revit.DB.Color GetRevitColor(int colorValue)
        {
            return new Autodesk.Revit.DB.Color((byte)(colorValue >> 16), (byte)(colorValue >> 8), (byte)colorValue);
        }
    }
}
