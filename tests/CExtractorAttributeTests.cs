using Xunit;

namespace OpennessInterface.Tests
{
    public class CExtractorAttributeTests
    {
        [Fact]
        public void MissingRegistryKeyGivesNoSupport()
        {
            CExtractorAttribute attribute = new CExtractorAttribute(@"SOFTWARE\NoSuchVendor\NoSuchProduct", @"\PublicAPI\V15", ".ap15", "15.0", 1);
            Assert.Null(attribute.LibrarySearchPath);
            Assert.False(attribute.HasOpennessSupport);
        }
    }
}
