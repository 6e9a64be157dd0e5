/*
 * Builds small compound files on disk with OpenMcdf and checks what Storage and RevitVersion read
 * from them without Revit. CreateFamilyFile writes the three streams the readers use. The first
 * test reads each of them back. The second gives the same readers a plain text file and expects
 * their not-found values instead of an exception.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using OpenMcdf;
using PIG.Utils;
using Xunit;
using Storage = Filemanager.Storage;

namespace PIG.Tests
{
    /// <summary>
    /// What the batch lists read from a family file before opening it.
    /// </summary>
    public class FamilyFileTests
    {
        /// <summary>
        /// The basic info is written as UTF-16 text, the preview as five filler bytes followed by a
        /// 3 by 2 PNG, and the part atom as UTF-8 XML whose grouping category term is Doors.
        /// </summary>
        private static string CreateFamilyFile(string basicFileInfo)
        {
            string fileName = Path.Combine(TestEnvironment.NewFolder(), "Door.rfa");
            using (RootStorage root = RootStorage.Create(fileName, OpenMcdf.Version.V3, StorageModeFlags.None))
            {
                using (CfbStream stream = root.CreateStream("BasicFileInfo"))
                {
                    byte[] text = Encoding.Unicode.GetBytes(basicFileInfo);
                    stream.Write(text, 0, text.Length);
                }
                using (CfbStream stream = root.CreateStream("RevitPreview4.0"))
                using (Bitmap picture = new Bitmap(3, 2))
                {
                    // Because these bytes come first, the preview size check passes only if the
                    // reader finds the image after them.
                    stream.Write(new byte[] { 1, 2, 3, 4, 5 }, 0, 5);
                    picture.Save(stream, ImageFormat.Png);
                }
                using (CfbStream stream = root.CreateStream("PartAtom"))
                {
                    byte[] text = Encoding.UTF8.GetBytes("<entry><category><term>Doors</term><scheme>adsk:revit:grouping</scheme></category></entry>");
                    stream.Write(text, 0, text.Length);
                }
            }
            return fileName;
        }

        [Fact]
        public void Storage_ReadsThePreviewReleaseYearAndCategoryOfAFamilyFile()
        {
            string fileName = CreateFamilyFile("Worksharing: Not enabled\r\nFormat: 2023\r\nBuild: 20220301_1515(x64)\r\n");

            Storage storage = new Storage(fileName);

            Assert.True(storage.IsInitialized);
            using (Image preview = storage.ThumbnailImage.GetPreviewAsImage())
                Assert.Equal(new Size(3, 2), preview.Size);
            Assert.Equal("20220301_1515(x64)", storage.BasicInfo.RevitBuild);
            // The build string alone gives -1, while reading the file's text gives 2023, the year
            // on the Format line.
            Assert.Equal(-1, RevitVersion.GetRevitVersionFromBuildVersionString(storage.BasicInfo.RevitBuild));
            Assert.Equal(2023, RevitVersion.GetRevitVersionReadingStringFile(fileName));
            Assert.Equal("Doors", RevitVersion.GetRevitCategoryReadingStringFile(fileName));
        }

        [Fact]
        public void Storage_RefusesAFileThatIsNotAFamily()
        {
            string fileName = Path.Combine(TestEnvironment.NewFolder(), "Notes.rfa");
            File.WriteAllText(fileName, "not a structured storage file");

            Assert.False(new Storage(fileName).IsInitialized);
            Assert.Equal(-1, RevitVersion.GetRevitVersionReadingStringFile(fileName));
            Assert.Equal(string.Empty, RevitVersion.GetRevitCategoryReadingStringFile(fileName));
        }
    }
}
