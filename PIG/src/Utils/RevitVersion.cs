using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace PIG.Utils
{
    /// <summary>
    /// Finds the Revit release year and the category that a family file records.
    /// </summary>
    public static class RevitVersion
    {
        /// <summary>
        /// The release year a build text names, e.g. 2016 for "Autodesk Revit 2016 (Build:
        /// 20161004_0715(x64))"; -1 for a text without one, such as "20180806_1515(x64)".
        /// </summary>
        public static int GetRevitVersionFromBuildVersionString(string buildVersion)
        {
            Match match = Regex.Match(buildVersion ?? string.Empty, @"Revit (\d{4})\b");
            return match.Success ? int.Parse(match.Groups[1].Value) : -1;
        }

        /// <summary>
        /// The year of the "Format:" line, or of the "Autodesk Revit" build text, in the file's
        /// UTF-16 text; -1 when absent.
        /// </summary>
        public static int GetRevitVersionReadingStringFile(string fileName)
        {
            Match match = Regex.Match(ReadFileText(fileName, Encoding.Unicode), @"(?:Format: |Autodesk Revit )(\d{4})\b");
            return match.Success ? int.Parse(match.Groups[1].Value) : -1;
        }

        /// <summary>
        /// The Revit category named in the file's part atom, e.g. "Doors"; empty when absent.
        /// </summary>
        public static string GetRevitCategoryReadingStringFile(string fileName)
        {
            Match match = Regex.Match(ReadFileText(fileName, Encoding.UTF8), @"<category>\s*<term>([^<]*)</term>\s*<scheme>adsk:revit:grouping</scheme>");
            return match.Success ? match.Groups[1].Value : string.Empty;
        }

        /// <summary>
        /// Two-byte text may start on an odd byte, so UTF-16 is also read from the second byte.
        /// </summary>
        private static string ReadFileText(string fileName, Encoding encoding)
        {
            byte[] bytes = File.ReadAllBytes(fileName);
            if (encoding != Encoding.Unicode || bytes.Length < 2)
                return encoding.GetString(bytes);
            return encoding.GetString(bytes) + encoding.GetString(bytes, 1, bytes.Length - 1);
        }
    }
}
