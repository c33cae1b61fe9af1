/*
 * Checks that IsImage accepts an upper-case image extension and rejects a text file.
 */
using Xunit;

namespace GaldeTia.Tests
{
    public class ListFilesFilterTests
    {
        [Theory]
        [InlineData("/p/a.JPEG", true)]
        [InlineData("/p/a.txt", false)]
        public void IsImage_AcceptsOnlyImageTypes(string path, bool expected)
        {
            Assert.Equal(expected, ListFilesFilter.IsImage(path));
        }
    }
}
