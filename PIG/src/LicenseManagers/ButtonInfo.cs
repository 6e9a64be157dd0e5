/*
 * Holds the text, link and two images for one button built from fetched update or ad data. The
 * constructor starts every string empty and both images null.
 */
using System.Windows.Media.Imaging;

namespace PIG.LicenseManagers
{
    internal class ButtonInfo
    {
        string name;
        string toolTip;
        string longDescription;
        BitmapImage largeImage;
        BitmapImage image;
        string link;

        /// <summary>
        /// Name is trimmed on read, so the two leading spaces UpdateAndAds prepends are stripped
        /// when the value is read back.
        /// </summary>
        public string Name { get { return name.Trim(); } set { name = value; } }

        public string ToolTip { get { return toolTip; } set { toolTip = value; } }

        public string LongDescription { get { return longDescription; } set { longDescription = value; } }

        public BitmapImage LargeImage { get { return largeImage; } set { largeImage = value; } }

        public BitmapImage Image { get { return image; } set { image = value; } }

        public string Link { get { return link; } set { link = value; } }

        public ButtonInfo()
        {
            Name = "";
            ToolTip = "";
            LongDescription = "";
            LargeImage = null;
            Image = null;
            Link = "";
        }

    }
}
