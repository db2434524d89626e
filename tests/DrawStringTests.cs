/*
 * Draws text with FtFontFace.DrawString into the shared window and compares the returned Size with
 * the lit pixels read back. Checks cover the extent and placement of multi-line text, the 4 to 72
 * size range, characters past 255, bold, vertical layout, and what empty glyphs do to later draws.
 * xUnit makes a new instance for each test, so each test starts with a fresh face and the default
 * orientation.
 */
using System.Drawing;
using System.Linq;
using OpenTK.Graphics.OpenGL;
using SfmlFreeType;
using Xunit;

namespace GlUtil.Tests
{
    public class DrawStringTests : GlTest
    {
        /// <summary>
        /// The face is built in the field initializer, which runs before the GlTest constructor
        /// makes the context current.
        /// </summary>
        readonly FtFontFace _face = new FtFontFace(Sans);

        public DrawStringTests(GlWindow gl) : base(gl) { }

        /// <summary>
        /// The face is disposed before the base Dispose detaches the context from this thread.
        /// </summary>
        public override void Dispose() { _face.Dispose(); base.Dispose(); }

        [Fact]
        public void DrawsTextWhereItIsDrawnAndReturnsItsExtent()
        {
            // Each letter's width is measured alone first; the Clear then leaves only the two-line
            // draw on screen.
            Size a = _face.DrawString("A", 24, false, 0, 0);
            Size b = _face.DrawString("B", 24, false, 0, 0);
            GL.Clear(ClearBufferMask.ColorBufferBit);

            Size size = _face.DrawString("A\nB", 24, false, 40, 30);
            // The width is the wider of the two lines, and the height is 24 px a line, so two
            // lines give 48.
            Assert.Equal(System.Math.Max(a.Width, b.Width), size.Width);
            Assert.Equal(2 * 24, size.Height);
            byte[,] screen = ReadScreen();
            // Each line must light more than 20 pixels in its own 24-row band: A in rows 30 to 54,
            // B in rows 54 to 78.
            Assert.True(Lit(screen, 40, 30, 40 + a.Width, 30 + 24) > 20);
            Assert.True(Lit(screen, 40, 30 + 24, 40 + b.Width, 30 + 48) > 20);
            Rectangle bounds = LitBounds(screen);
            Assert.True(bounds.Left >= 40 && bounds.Top >= 30, bounds.ToString());
            // The right edge may fall at most one pixel past the returned width and no more than
            // four short of it.
            Assert.True(bounds.Right <= 40 + size.Width + 1 && bounds.Right > 40 + size.Width - 4 && bounds.Bottom <= 30 + 48, bounds.ToString());
        }

        [Fact]
        public void SizesOutside4To72DrawNothing()
        {
            // Sizes just outside the 4 to 72 range, 3 and 73, return Size.Empty and light nothing.
            Assert.Equal(Size.Empty, _face.DrawString("A", 3, false, 10, 10));
            Assert.Equal(Size.Empty, _face.DrawString("A", 73, false, 10, 10));
            Assert.Equal(0, Lit(ReadScreen()));
        }

        [Fact]
        public void DrawsACharacterPast255()
        {
            // A code point above 255 must give a non-empty size and light pixels inside a 30 by 24
            // box at the pen position.
            Assert.NotEqual(Size.Empty, _face.DrawString("\u03A9", 24, false, 10, 10));
            Assert.True(Lit(ReadScreen(), 10, 10, 40, 34) > 20);
        }

        [Fact]
        public void DrawsManyCharactersPast255()
        {
            const string text = "АБВГДЕЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ\nабвгдежзийклмнопрстуфхцчшщъыьэюя\nΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥΦΧΨΩαβγδεζηθ";
            Size size = _face.DrawString(text, 24, false, 0, 0);
            // There are three lines at 24 px each, so the height is 72, and each 24-row band must
            // light more than 500 pixels.
            Assert.Equal(3 * 24, size.Height);
            byte[,] screen = ReadScreen();
            for (int line = 0; line < 3; ++line)
                Assert.True(Lit(screen, 0, line * 24, GlWindow.Width, line * 24 + 24) > 500, "line " + line);

            // Each glyph, wherever it landed in the page, looks as it does drawn first in a new face.
            foreach (char c in text.Replace("\n", ""))
            {
                // Every character is drawn again with the face whose glyph page is already full,
                // then with a new face, and the two screens must match byte for byte. This shows
                // that where a glyph landed in the page doesn't change how it looks.
                GL.Clear(ClearBufferMask.ColorBufferBit);
                _face.DrawString(c.ToString(), 24, false, 0, 0);
                byte[,] placed = ReadScreen();
                GL.Clear(ClearBufferMask.ColorBufferBit);
                using (var fresh = new FtFontFace(Sans))
                    fresh.DrawString(c.ToString(), 24, false, 0, 0);
                Assert.True(Enumerable.SequenceEqual(placed.Cast<byte>(), ReadScreen().Cast<byte>()), c.ToString());
            }
        }

        [Fact]
        public void BoldLightsMorePixels()
        {
            _face.DrawString("Bold", 24, false, 0, 0);
            _face.DrawString("Bold", 24, true, 0, 40);
            byte[,] screen = ReadScreen();
            // Rows 40 to 80 hold the bold text and must light more than 1.1 times the plain rows.
            // For example, 300 plain pixels need more than 330 bold ones; the integer division
            // truncates.
            Assert.True(Lit(screen, 0, 40, GlWindow.Width, 80) > Lit(screen, 0, 0, GlWindow.Width, 40) * 11 / 10);
        }

        [Fact]
        public void VerticalTextTakesEachGlyphAsHorizontalTextDoes()
        {
            // Sums the lit pixels of each glyph drawn alone at 28 px, clearing the screen between
            // them.
            int alone = 0;
            foreach (string glyph in new[] { "H", "i", "W" })
            {
                _face.DrawString(glyph, 28, false, 10, 10);
                alone += Lit(ReadScreen());
                GL.Clear(ClearBufferMask.ColorBufferBit);
            }
            _face.TextOrientation = FtFontFace.LayoutDirection.Vertical;
            _face.DrawString("HiW", 28, false, 10, 10);
            byte[,] screen = ReadScreen();
            // The vertical draw must light exactly that sum, so no glyph overlaps or is clipped,
            // and its lit box must be taller than it is wide.
            Assert.Equal(alone, Lit(screen));
            Rectangle bounds = LitBounds(screen);
            Assert.True(bounds.Height > bounds.Width, bounds.ToString());
        }

        [Fact]
        public void EmptyGlyphsPast255LeaveThePageAlone()
        {
            // Draws the control characters before and after a string whose code points past 255
            // have no pixels. The lit count must not change, so those empty glyphs must leave what
            // is already drawn alone.
            const string controls = "\u0001\u0002\u0003\u0004";
            _face.DrawString(controls, 24, false, 0, 0);
            int before = Lit(ReadScreen());
            GL.Clear(ClearBufferMask.ColorBufferBit);
            _face.DrawString("a\u2002b\u3000c", 24, false, 0, 0);
            GL.Clear(ClearBufferMask.ColorBufferBit);
            _face.DrawString(controls, 24, false, 0, 0);
            Assert.Equal(before, Lit(ReadScreen()));
        }
    }
}
