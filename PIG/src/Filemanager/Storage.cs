using OpenMcdf;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;

namespace Filemanager {
    /// <summary>
    /// Reads the structured storage of a family file: its basic file information and its preview
    /// picture. IsInitialized stays false when the file is not a structured storage file.
    /// </summary>
    public class Storage {
        public bool IsInitialized { get; }
        public BasicFileInfo BasicInfo { get; }
        public PreviewImage ThumbnailImage { get; }

        public Storage(string fileName) {
            try {
                using (RootStorage root = RootStorage.OpenRead(fileName)) {
                    BasicInfo = new BasicFileInfo(ReadStream(root, "BasicFileInfo"));
                    ThumbnailImage = new PreviewImage(ReadStream(root, "RevitPreview4.0"));
                }
                IsInitialized = true;
            } catch (Exception) {
            }
        }

        private static byte[] ReadStream(RootStorage root, string streamName) {
            if (!root.TryOpenStream(streamName, out CfbStream stream))
                return new byte[0];

            using (stream)
            using (MemoryStream memoryStream = new MemoryStream()) {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }

    /// <summary>
    /// The BasicFileInfo stream, whose text is UTF-16 with one "Name: value" pair a line.
    /// </summary>
    public class BasicFileInfo {
        /// <summary>
        /// The value of the first line that names the build, such as "20180806_1515(x64)", or
        /// "Autodesk Revit 2016 (Build: 20161004_0715(x64))" in older files; empty when absent.
        /// </summary>
        public string RevitBuild { get; }

        public BasicFileInfo(byte[] data) {
            string line = Encoding.Unicode.GetString(data).Split('\r', '\n').FirstOrDefault(l => l.Contains("Build:"));
            RevitBuild = line == null ? string.Empty : line.Substring(line.IndexOf("Build:") + "Build:".Length).Trim();
        }
    }

    /// <summary>
    /// The preview stream, which holds a PNG picture after a header of its own.
    /// </summary>
    public class PreviewImage {
        private static readonly byte[] pngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        private readonly byte[] data;

        public PreviewImage(byte[] data) {
            this.data = data;
        }

        /// <summary>
        /// The stored picture, or null where the stream holds none.
        /// </summary>
        public Image GetPreviewAsImage() {
            for (int start = 0; start + pngSignature.Length <= data.Length; start++) {
                if (pngSignature.Where((b, i) => data[start + i] == b).Count() == pngSignature.Length) {
                    try {
                        return Image.FromStream(new MemoryStream(data, start, data.Length - start));
                    } catch (ArgumentException) {
                        return null;
                    }
                }
            }
            return null;
        }
    }
}
