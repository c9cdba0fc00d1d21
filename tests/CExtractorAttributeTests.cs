/*
 * Checks how CExtractorAttribute builds LibrarySearchPath from a registry key plus a relative
 * subpath, and how it decides HasOpennessSupport from that path together with the project
 * extension and version. A missing key gives a null path. A second subpath is used when the first
 * is absent, and a path that is found with an unmatched extension still means no support.
 */
using System;
using Xunit;

namespace OpennessInterface.Tests
{
    /// <summary>
    /// Against the Openness stand-in, registered by its build in the store MONO_REGISTRY_PATH names.
    /// </summary>
    public class CExtractorAttributeTests
    {
        /// <summary>
        /// Registry key under which the test installation is expected to be registered.
        /// </summary>
        private const string SearchPath = @"SOFTWARE\Siemens\Automation\_InstalledSW\TIAP15\Global";

        [Fact]
        public void MissingRegistryKeyGivesNoSupport()
        {
            CExtractorAttribute attribute = new CExtractorAttribute(@"SOFTWARE\NoSuchVendor\NoSuchProduct", @"\PublicAPI\V15", ".ap15", "15.0", 1);
            Assert.Null(attribute.LibrarySearchPath);
            Assert.False(attribute.HasOpennessSupport);
        }

        [Fact]
        public void RegisteredInstallationIsFound()
        {
            CExtractorAttribute attribute = new CExtractorAttribute(SearchPath, @"\PublicAPI\V15", ".ap15", "15.0", 1);
            Assert.EndsWith(@"install\PublicAPI\V15", attribute.LibrarySearchPath);
            Assert.True(attribute.HasOpennessSupport);
        }

        [Fact]
        public void AlternateLibraryPathWhenFirstIsMissing()
        {
            // V99 is absent, so the constructor falls back to the second subpath.
            CExtractorAttribute attribute = new CExtractorAttribute(SearchPath, @"\PublicAPI\V99", @"\PublicAPI\V15", ".ap15", "15.0", 1);
            Assert.EndsWith(@"\PublicAPI\V15", attribute.LibrarySearchPath);
            Assert.True(attribute.HasOpennessSupport);
        }

        [Fact]
        public void OtherVersionHasNoSupport()
        {
            // Lookup of the path succeeds but the .ap16/16.0 pair is not supported, so support
            // depends on more than finding the library.
            CExtractorAttribute attribute = new CExtractorAttribute(SearchPath, @"\PublicAPI\V15", ".ap16", "16.0", 1);
            Assert.NotNull(attribute.LibrarySearchPath);
            Assert.False(attribute.HasOpennessSupport);
        }
    }
}
