using System.Linq;
using Autodesk.Revit.DB;
using PIG.Managers;
using Xunit;

namespace PIG.Tests
{
    public class PreviewTests
    {
        [Fact]
        public void IsValidBuiltInCategory_RefusesACustomCategory()
        {
            Assert.True(PIGpreviewManager.IsValidBuiltInCategory((long)BuiltInCategory.OST_GenericModel));
            Assert.False(PIGpreviewManager.IsValidBuiltInCategory(123456));
        }

        [Fact]
        public void Crop_KeepsTheCropCentreOfAViewFacingAlongANegativeAxis()
        {
            Document family = FamilyStorageTests.OpenFamily();
            // The back elevation looks north, so its right direction is -X.
            View back = new FilteredElementCollector(family).OfClass(typeof(View)).Cast<View>().Single(v => v.Name == "Back");
            back.CropBox = new BoundingBoxXYZ { Min = new XYZ(1, 1, -1), Max = new XYZ(3, 3, 1) };

            // With nothing to measure the crop is 1 either side of the centre.
            PIGCropView.Crop(back, 100);

            Assert.True(back.CropBox.Min.IsAlmostEqualTo(new XYZ(1, 1, -99999)));
            Assert.True(back.CropBox.Max.IsAlmostEqualTo(new XYZ(3, 3, 99999)));
        }
    }
}
