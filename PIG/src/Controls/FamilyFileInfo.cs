/*
 * Abstract base holding display data for a family file: the name shown in lists, its preview
 * image, the Revit version it was saved in, its category and its folder. The constructor derives
 * the names from the file path. The version text and folder path are computed on each read from
 * the settable properties.
 */
using PIG.Properties;
using System.Linq;
using System.Windows.Media.Imaging;

namespace PIG.Controls
{
    public abstract class FamilyFileInfo
    {
        public bool IsAllowed { get; set; }
        public string Name { get; set; }
        public string NameWithoutTrim { get; set; }
        public BitmapSource Image { get; set; }
        public int RevitVersionThatFileWasSavedIn { get; set; }
        public string RevitVersionThatFileWasSavedString => GetRevitVersionThatFileWasSavedString();
        public string FileName { get; set; }
        public string FilePath => GetFilePath();
        public string FileCategory { get; set; }
        public bool IsOverriddenSettingUsed { get; set; }

        public FamilyFileInfo(BitmapSource targetImage, string targetFileName, string fileCategory)
        {
            IsAllowed = true;
            Name = System.IO.Path.GetFileNameWithoutExtension(targetFileName);
            NameWithoutTrim = Name;
            // Names of 26 or more characters are cut to 23 plus "...", so a 30-character name
            // shows as 26 characters, while NameWithoutTrim keeps the full name.
            if (Name.Count() >= 26)
            {
                Name = Name.Remove(23);
                Name += "...";
            }
            Image = targetImage;
            FileName = targetFileName;
            FileCategory = fileCategory;
        }

        private string GetRevitVersionThatFileWasSavedString()
        {
            // Zero or negative means the version was not found, and the legacy-version text is
            // shown instead.
            if (RevitVersionThatFileWasSavedIn > 0)
            {
                return "Revit " + RevitVersionThatFileWasSavedIn;
            }

            return Resources.FileLegacyVersion;
        }

        private string GetFilePath()
        {
            if (!string.IsNullOrWhiteSpace(FileName))
            {
                // Returns the folder with a trailing backslash, or an empty string when FileName
                // is blank.
                return System.IO.Path.GetDirectoryName(FileName) + "\\";
            }
            return string.Empty;
        }
    }
}
