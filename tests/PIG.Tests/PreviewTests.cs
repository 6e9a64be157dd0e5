using Autodesk.Revit.DB;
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
    }
}
