/*
 * Runs the same check as the indexer version through Set and At. Codes 3 and 300 are stored in a
 * table built with 4, unset neighbours read null, and Clear empties both.
 */
using SfmlFreeType;
using Xunit;

namespace GlUtil.Tests
{
    public class GlyphTableTests
    {
        [Fact]
        public void KeepsCodesInsideAndPastTheInitialRange()
        {
            var table = new FtGlyphTable(4);
            var low = new FtGlyphGeometry();
            var high = new FtGlyphGeometry();
            table.Set(3, low);
            table.Set(300, high);
            Assert.Same(low, table.At(3));
            Assert.Same(high, table.At(300));
            Assert.Null(table.At(2));
            Assert.Null(table.At(301));
            table.Clear();
            Assert.Null(table.At(3));
            Assert.Null(table.At(300));
        }
    }
}
