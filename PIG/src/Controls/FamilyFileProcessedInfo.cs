/*
 * Result entry for a family file after processing, shown with before and after images, where the
 * error and context-menu visibility follow the Processed flag.
 */
using PIG.Utils;
using System.Windows;
using System.Windows.Media.Imaging;


namespace PIG.Controls
{
    public class FamilyFileProcessedInfo : FamilyFileInfo
    {
        public bool Processed { get; set; }
        public BitmapSource BeforeProcessingImage { get; set; }
        public string NotProcessedReason { get; set; }
        public Visibility ShowUpgraded { get; set; }
        /// <summary>
        /// The setters of ShowError and ShowContextMenu discard the value. Both are recomputed from
        /// Processed on every read: the error is visible when it is false and the menu when it is
        /// true.
        /// </summary>
        public Visibility ShowError { get => GetShowError(); set => _ = value; }
        public Visibility ShowContextMenu { get => GetShowContextMenu(); set => _ = value; }

        private Visibility GetShowContextMenu()
        {
            if (Processed)
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        private Visibility GetShowError()
        {
            if (Processed)
            {
                return Visibility.Collapsed;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        public FamilyFileProcessedInfo(BitmapSource targetBeforeProcessingImage, BitmapSource targetImage, string targetFileName, string category) : base(targetImage, targetFileName, category)
        {
            BeforeProcessingImage = targetBeforeProcessingImage;
            ShowUpgraded = Visibility.Collapsed;
            ShowError = Visibility.Collapsed;
        }

        /// <summary>
        /// Converts a pre-processed entry into an unprocessed result: its preview becomes
        /// BeforeProcessingImage, the current image is set to the warning picture, and name,
        /// category and saved version carry over. Processed stays false, so the error shows, and a
        /// null input gives null.
        /// </summary>
        public static explicit operator FamilyFileProcessedInfo(FamilyFilePreProcessedInfo preProcessedInfo)
        {
            if (preProcessedInfo == null)
            {
                return null;
            }
            var fileProcessedInfo = new FamilyFileProcessedInfo(preProcessedInfo.Image, null, preProcessedInfo.FileName, preProcessedInfo.FileCategory);
            fileProcessedInfo.RevitVersionThatFileWasSavedIn = preProcessedInfo.RevitVersionThatFileWasSavedIn;
            fileProcessedInfo.Image = Images.ConvertBitmapSource("warning64Framed.png");
            return fileProcessedInfo;
        }
    }
}
