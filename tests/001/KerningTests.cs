/*
 * Measures the same string three times at 24 px: plain, then with the sixth DrawString argument,
 * then with the seventh as well. The widths must strictly shrink, and the failure message shows
 * all three.
 */
using SfmlFreeType;
using Xunit;

namespace GlUtil.Tests
{
    public class KerningTests : GlTest
    {
        public KerningTests(GlWindow gl) : base(gl) { }

        [Fact]
        public void KerningAndShrinkNarrowTheText()
        {
            using (var face = new FtFontFace(Sans))
            {
                int plain = face.DrawString("AVAVAV", 24, false, 0, 0).Width;
                int kerned = face.DrawString("AVAVAV", 24, false, 0, 0, true).Width;
                int shrunk = face.DrawString("AVAVAV", 24, false, 0, 0, true, true).Width;
                Assert.True(plain > kerned && kerned > shrunk, plain + " " + kerned + " " + shrunk);
            }
        }
    }
}
