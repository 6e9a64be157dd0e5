using Filemanager;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace PIG.Utils
{
    /// <summary>
    /// Pictures for the ribbon, the dialogs and the batch lists.
    /// </summary>
    public static class Images
    {
        public static BitmapSource Convert(System.Drawing.Image image)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = stream;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                return bitmapImage;
            }
        }

        /// <summary>
        /// The picture packed under Resources/ with that file name.
        /// </summary>
        public static BitmapSource ConvertBitmapSource(string imageName)
        {
            return new BitmapImage(new Uri("pack://application:,,,/PIG;component/Resources/" + imageName, UriKind.Absolute));
        }

        /// <summary>
        /// The preview stored in the family file, or the legacy picture where it holds none.
        /// </summary>
        public static BitmapSource GetBitmapFromStorage(Storage storage)
        {
            using System.Drawing.Image preview = storage.IsInitialized ? storage.ThumbnailImage.GetPreviewAsImage() : null;
            return preview != null ? Convert(preview) : ConvertBitmapSource("previewLegacy.png");
        }
    }
}
