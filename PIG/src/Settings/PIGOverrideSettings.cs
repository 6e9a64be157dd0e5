using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace PIG.Settings
{
    /// <summary>
    /// A custom 3D appearance: view settings that replace the 3D default for the families of the
    /// applied categories.
    /// </summary>
    public class PIGOverrideSettings : PIGViewSettings
    {
        public List<BuiltInCategory> AppliedCategories { get; set; } = new List<BuiltInCategory>();

        [XmlIgnore]
        public IList<long> AppliedCategoriesIds => AppliedCategories.Select(c => (long)c).ToList();

        /// <summary>
        /// index is the category's place in AppliedCategories, -1 when it is not applied.
        /// </summary>
        public bool ContainsCategory(long categoryId, out int index)
        {
            index = AppliedCategories.IndexOf((BuiltInCategory)categoryId);
            return index >= 0;
        }
    }
}
