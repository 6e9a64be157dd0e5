/*
 * Checks that XMLLoadManager.LoadLocalSettings follows the path in its config file to a settings
 * XML and maps each section of it onto PIGSettings. The test writes the XML into a fresh folder
 * and writes that file's path into pigConfigFile under the test root. It then compares each loaded
 * 3D default, 3D override, 2D default and general setting with the file. This includes values the
 * loader drops, changes or fills in.
 */
using System;
using System.IO;
using Autodesk.Revit.DB;
using PIG.Settings;
using Xunit;

namespace PIG.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Mono reads XMLLoadManager's static paths when it compiles a test method, so the test
        /// folders are set up before, here.
        /// </summary>
        public SettingsTests()
        {
            Directory.CreateDirectory(TestEnvironment.Root);
        }

        [Fact]
        public void LoadLocalSettings_ReadsTheFileThatPIGConfigNamesWithTheLoadersRules()
        {
            // As the asserts below show, View 99 comes back as TopFrontRight, Custom View 5 as
            // FrontElevation and 2D Scale 9 as Twentyfour. The 12345 in the first Categories list
            // is not a built-in category and is dropped.
            string settingsFile = Path.Combine(TestEnvironment.NewFolder(), "Company.xml");
            File.WriteAllText(settingsFile, $@"<PIG>
  <ThreeD>
    <Default>
      <View Selected=""99"" /><DisplayStyle Selected=""3"" /><DetailLevel Selected=""1"" /><Scale Selected=""16"" />
      <Background3D Selected=""2"" /><SkyColorValue Selected=""255"" />
    </Default>
    <Custom>
      <Categories List=""{(long)BuiltInCategory.OST_Doors}, 12345, {(long)BuiltInCategory.OST_Windows}"" />
      <View Selected=""5"" /><DisplayStyle Selected=""0"" /><DetailLevel Selected=""2"" />
    </Custom>
    <Custom>
      <Categories List=""{(long)BuiltInCategory.OST_Furniture}"" />
      <View Selected=""2"" /><Scale Selected=""20"" />
    </Custom>
  </ThreeD>
  <TwoD>
    <Default><DisplayStyle Selected=""0"" /><DetailLevel Selected=""0"" /><Scale Selected=""9"" /></Default>
  </TwoD>
  <Settings>
    <View Name=""Company Preview"" Expansion=""250"" Lock3dView=""true"" SubCategoriesToHide=""Glass"" />
    <ExportImages IsChecked=""1"" />
    <AutoSave IsChecked=""0"" />
  </Settings>
</PIG>");
            // pigFolder must lie under the test root, or the config written next would land
            // outside the test area.
            Assert.StartsWith(TestEnvironment.Root, XMLLoadManager.pigFolder);
            Directory.CreateDirectory(XMLLoadManager.pigFolder);
            // The config holds just the settings path plus a line break, which the loader has to
            // ignore when it opens the file.
            File.WriteAllText(XMLLoadManager.pigConfigFile, settingsFile + Environment.NewLine);

            PIGSettings settings = XMLLoadManager.LoadLocalSettings();

            Assert.Equal(PIGViewType.TopFrontRight, settings.PIG3DViewSettings.PigViewType);
            Assert.Equal(DisplayStyle.FlatColors, settings.PIG3DViewSettings.DisplayStyle);
            Assert.Equal(ViewDetailLevel.Medium, settings.PIG3DViewSettings.DetailLevel);
            Assert.Equal(PIGScale.MetricOneHundred, settings.PIG3DViewSettings.PIGScale);
            Assert.Equal(2, settings.PIG3DViewSettings.Background3D);
            Assert.Equal(255, settings.PIG3DViewSettings.SkyColorValue);

            Assert.Equal(2, settings.PIG3DoverrideSettingsList.Count);
            PIGOverrideSettings doorsAndWindows = settings.PIG3DoverrideSettingsList[0];
            Assert.Equal(new[] { (long)BuiltInCategory.OST_Doors, (long)BuiltInCategory.OST_Windows }, doorsAndWindows.AppliedCategoriesIds);
            Assert.Equal(PIGViewType.FrontElevation, doorsAndWindows.PigViewType);
            Assert.Equal(DisplayStyle.Wireframe, doorsAndWindows.DisplayStyle);
            Assert.Equal(ViewDetailLevel.Fine, doorsAndWindows.DetailLevel);
            // The first override sets no Scale, so its scale code is the loader's value of 6,
            // while the second keeps the 20 it names.
            Assert.Equal(6, doorsAndWindows.PIGScaleHashCode);
            Assert.True(settings.PIG3DoverrideSettingsList[1].ContainsCategory((long)BuiltInCategory.OST_Furniture, out int index));
            Assert.Equal(0, index);
            Assert.Equal(20, settings.PIG3DoverrideSettingsList[1].PIGScaleHashCode);

            Assert.Equal(DisplayStyle.Wireframe, settings.PIG2DViewSettings.DisplayStyle);
            Assert.Equal(ViewDetailLevel.Coarse, settings.PIG2DViewSettings.DetailLevel);
            Assert.Equal(PIGScale.Twentyfour, settings.PIG2DViewSettings.PIGScale);

            Assert.Equal("Company Preview", settings.PIGgeneralSettings.CustomViewName);
            // Expansion 250 in the file is read as 200. HideDimensions and HideTextNotes, absent
            // from the file, come out true and false.
            Assert.Equal(200, settings.PIGgeneralSettings.ViewExpansion);
            Assert.True(settings.PIGgeneralSettings.Lock3dView);
            Assert.Equal("Glass", settings.PIGgeneralSettings.SubCategoriesToHide);
            Assert.True(settings.PIGgeneralSettings.ExportImages);
            Assert.False(settings.PIGgeneralSettings.AutoSave);
            Assert.True(settings.PIGgeneralSettings.HideDimensions);
            Assert.False(settings.PIGgeneralSettings.HideTextNotes);
        }
    }
}
