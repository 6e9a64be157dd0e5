/*
 * The typed getters all read through GetValueFromChildNode and parse its text with the invariant
 * culture, so a value reads the same on any locale. A text that fails to parse gives zero, or the
 * default for flags.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace PIG.Settings
{
    /// <summary>
    /// Lookups XMLLoadManager reads the settings XML with. A missing child node or attribute gives
    /// an empty string, zero or the given default.
    /// </summary>
    internal static class XmlNodeExtensions
    {
        /// <summary>
        /// The indexer gives the first child element with that name, so this can return null,
        /// unlike the value getters.
        /// </summary>
        public static XmlNode LookUpNode(this XmlNode node, string name)
        {
            return node[name];
        }

        public static List<XmlNode> GetNodeListByName(this XmlNode node, string name)
        {
            // Matches every direct child with that name, in document order; an empty list when
            // none does.
            return node.ChildNodes.Cast<XmlNode>().Where(n => n.Name == name).ToList();
        }

        public static string GetValueFromChildNode(this XmlNode node, string childName, string attributeName)
        {
            return node[childName]?.Attributes?[attributeName]?.Value ?? string.Empty;
        }

        public static int GetValueFromChildNodeAsInt(this XmlNode node, string childName, string attributeName)
        {
            // A failed parse leaves value at 0, so "abc" or a missing attribute both give 0.
            int.TryParse(node.GetValueFromChildNode(childName, attributeName), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value);
            return value;
        }

        public static double GetValueFromChildNodeAsDouble(this XmlNode node, string childName, string attributeName)
        {
            // With the invariant culture, "2.5" reads as 2.5, but "2,5" does not parse and gives
            // 0.
            double.TryParse(node.GetValueFromChildNode(childName, attributeName), NumberStyles.Float, CultureInfo.InvariantCulture, out double value);
            return value;
        }

        /// <summary>
        /// Reads 1/0, as XMLSaveManager writes the flags, and true/false.
        /// </summary>
        public static bool GetValueFromChildNodeAsBool(this XmlNode node, string childName, string attributeName, bool defaultValue)
        {
            string value = node.GetValueFromChildNode(childName, attributeName).Trim();
            if (value == "1") return true;
            if (value == "0") return false;
            // bool.TryParse ignores case, so "True" and "false" are read; "yes" or an empty text
            // gives defaultValue.
            return bool.TryParse(value, out bool result) ? result : defaultValue;
        }
    }
}
