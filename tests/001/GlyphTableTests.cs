/*
 * Builds a table with 4, then stores codes 3 and 300 through the indexer; unset neighbours on both
 * sides must read null, and Clear must empty the entries from both ranges.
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
            table[3] = low;
            table[300] = high;
            Assert.Same(low, table[3]);
            Assert.Same(high, table[300]);
            Assert.Null(table[2]);
            Assert.Null(table[301]);
            table.Clear();
            Assert.Null(table[3]);
            Assert.Null(table[300]);
        }
    }
}
