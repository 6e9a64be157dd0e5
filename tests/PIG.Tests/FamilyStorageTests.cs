/*
 * Checks the two stores PIG keeps inside a family document. PIGFamilySettingsStorage is taken from
 * empty through save, load and reset. PIGStorage's per-view flag is set through one instance and
 * read through a new one, so the flag has to be kept with the view, not in the storage object.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using PIG.FamilyStorage;
using PIG.Managers;
using PIG.Settings;
using Xunit;

namespace PIG.Tests
{
    /// <summary>
    /// What a family keeps for PIG: its own settings and the flag on its preview view.
    /// </summary>
    public class FamilyStorageTests
    {
        /// <summary>
        /// Writes an empty .rfa and opens it with Application("2024"); PreviewTests also calls this
        /// to get a family to work on.
        /// </summary>
        internal static Document OpenFamily()
        {
            string fileName = Path.Combine(TestEnvironment.NewFolder(), "Chair.rfa");
            File.WriteAllText(fileName, string.Empty);
            return new Application("2024").OpenDocumentFile(fileName);
        }

        [Fact]
        public void FamilySettings_AreSavedLoadedBackAndReset()
        {
            Document family = OpenFamily();
            PIGSettings settings = new PIGSettings();
            settings.PIG2DViewSettings.PIGScale = PIGScale.MetricFifty;
            settings.PIGgeneralSettings.CustomViewName = "Chair Preview";
            PIGOverrideSettings custom = new PIGOverrideSettings();
            custom.AppliedCategories.Add(BuiltInCategory.OST_Furniture);
            settings.SetDefaultViewSettings(Controls.PIGCategoryType.ThreeD, custom);

            using (PIGFamilySettingsStorage storage = new PIGFamilySettingsStorage())
            {
                // A fresh family has no saved settings, so TryLoadSettings gives null rather than
                // defaults.
                Assert.Null(storage.TryLoadSettings(family));

                storage.Save(family, settings);
                PIGSettings loaded = storage.Load(family);

                Assert.True(loaded.IsOverride);
                Assert.Equal(BuiltInCategory.OST_Furniture, ((PIGOverrideSettings)loaded.PIG3DViewSettings).AppliedCategories.Single());
                Assert.Equal(PIGScale.MetricFifty, loaded.PIG2DViewSettings.PIGScale);
                Assert.Equal("Chair Preview", loaded.PIGgeneralSettings.CustomViewName);

                // Reset has to remove the saved settings entirely, bringing TryLoadSettings back
                // to null.
                storage.Reset(family);
                Assert.Null(storage.TryLoadSettings(family));
            }
        }

        [Fact]
        public void PIGStorage_FlagsOnlyThePreviewView()
        {
            Document family = OpenFamily();
            View[] views = new FilteredElementCollector(family).OfClass(typeof(View)).Cast<View>().ToArray();

            using (PIGStorage storage = new PIGStorage())
            {
                storage.SetPIGView(views[0], true);
            }

            using (PIGStorage storage = new PIGStorage())
            {
                Assert.True(storage.GetPIGView(views[0]));
                // views[1] was never flagged, so a flag on one view does not spill onto the
                // others.
                Assert.False(storage.GetPIGView(views[1]));

                // A view read without a flag leaves the storage able to flag another.
                storage.SetPIGView(views[2], true);
                Assert.True(storage.GetPIGView(views[2]));
            }
        }
    }
}
