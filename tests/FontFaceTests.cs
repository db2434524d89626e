/*
 * Checks FtFontFace's face properties, its constructor errors and its 96-DPI conversions, and
 * calls the FreeTypeWrap bindings directly. The binding checks cover image tags, load-target bits,
 * face flags, live size metrics, glyph slot layout and stroking. This class isn't in the GL
 * collection, so it runs with no GL context current. The raw-binding tests open their own library
 * with Init_FreeType and end it in finally with Done_FreeType, which in FreeType also frees the
 * faces opened from it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using FreeTypeWrap;
using SfmlFreeType;
using Xunit;

namespace GlUtil.Tests
{
    public class FontFaceTests
    {
        const string Sans = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
        const string SansMono = "/usr/share/fonts/truetype/dejavu/DejaVuSansMono.ttf";

        [Fact]
        public void OpensAScalableFont()
        {
            using (var face = new FtFontFace(Sans))
            {
                Assert.Equal("DejaVu Sans", face.FamilyName);
                Assert.Equal("Book", face.StyleName);
                Assert.Equal(1901, face.Ascender);
                Assert.Equal(-483, face.Descender);
                // The proportional file must report Monospace false and the mono file true.
                Assert.False(face.Monospace);
            }
            using (var face = new FtFontFace(SansMono))
                Assert.True(face.Monospace);
        }

        [Fact]
        public void RejectsWhatIsNoScalableFont()
        {
            // A blank path and a path that doesn't exist both give ArgumentOutOfRangeException. A
            // file that isn't a font gives TypeLoadException. A bitmap-only font copied next to
            // the test assembly gives ArgumentException.
            Assert.Throws<ArgumentOutOfRangeException>(() => new FtFontFace(" "));
            Assert.Throws<ArgumentOutOfRangeException>(() => new FtFontFace("/no/such/font.ttf"));
            // The temporary file holds plain text, and finally deletes it even when the assertion
            // fails.
            string text = Path.GetTempFileName();
            File.WriteAllText(text, "no font");
            try { Assert.Throws<TypeLoadException>(() => new FtFontFace(text)); }
            finally { File.Delete(text); }
            Assert.Throws<ArgumentException>(() => new FtFontFace(Path.Combine(Path.GetDirectoryName(typeof(FontFaceTests).Assembly.Location), "tiny.bdf")));
        }

        [Fact]
        public void ConvertsPixelsAndPointsAt96Dpi()
        {
            // At 96 DPI a pixel is 72/96 of a point: 16 px times 0.75 is 12 pt, and 12 pt times
            // 96/72 is 16 px.
            Assert.Equal(12u, FtFontFace.PixelToPoint96DPI(16));
            Assert.Equal(16u, FtFontFace.PointToPixel96DPI(12));
        }

        [Fact]
        public void ImageTagsEqualGlyphFormats()
        {
            // FT_IMAGE_TAG packs the four characters with the first in the high byte, as
            // FreeType's macro does, so the result must equal the enum's bitmap value.
            Assert.Equal((int)FT_Glyph_Format.FT_GLYPH_FORMAT_BITMAP, (int)FT.FT_IMAGE_TAG('b', 'i', 't', 's'));
            Assert.Equal((int)FT_Glyph_Format.FT_GLYPH_FORMAT_OUTLINE, (int)FT.FT_GLYPH_FORMAT_OUTLINE);
            Assert.Equal((int)FT_Glyph_Format.FT_GLYPH_FORMAT_NONE, (int)FT.FT_GLYPH_FORMAT_NONE);
        }

        [Fact]
        public void LoadTargetPutsTheModeInBits16To19()
        {
            // FT_LOAD_TARGET shifts the low four bits of the mode left by 16. The mono mode, 2,
            // gives 0x20000, and 17 keeps only 1, giving 0x10000.
            Assert.Equal(0x20000, (int)FT_LOAD.FT_LOAD_TARGET((int)FT_RENDER_MODES.FT_RENDER_MODE_MONO));
            Assert.Equal(0x10000, (int)FT_LOAD.FT_LOAD_TARGET(17));
        }

        [Fact]
        public void ReadsFaceFlagsAndTheLiveSize()
        {
            IntPtr lib, sans, mono;
            Assert.Equal(FT.Err_Ok, FT.Init_FreeType(out lib));
            try
            {
                Assert.Equal(FT.Err_Ok, FT.New_Face(lib, Sans, 0, out sans));
                Assert.Equal(FT.Err_Ok, FT.New_Face(lib, SansMono, 0, out mono));
                // The face is marshalled once. Later reads of face.size go back through the size
                // pointer, so x_ppem must follow each Set_Pixel_Sizes call, first to 16 and then
                // to 24.
                var face = (FT_Face)Marshal.PtrToStructure(sans, typeof(FT_Face));
                Assert.True(FT.FT_IS_SCALABLE(face));
                Assert.True(FT.FT_HAS_KERNING(face));
                Assert.False(FT.FT_IS_FIXED_WIDTH(face));
                Assert.True(FT.FT_IS_FIXED_WIDTH((FT_Face)Marshal.PtrToStructure(mono, typeof(FT_Face))));

                FT.Set_Pixel_Sizes(sans, 0u, 16u);
                Assert.Equal(16, (ushort)face.size.metrics.x_ppem);
                FT.Set_Pixel_Sizes(sans, 0u, 24u);
                Assert.Equal(24, (ushort)face.size.metrics.x_ppem);
            }
            finally { FT.Done_FreeType(lib); }
        }

        [Fact]
        public void ReadsTheGlyphSlotAndStrokesItsGlyph()
        {
            IntPtr lib, sans, glyph, stroker;
            Assert.Equal(FT.Err_Ok, FT.Init_FreeType(out lib));
            try
            {
                Assert.Equal(FT.Err_Ok, FT.New_Face(lib, Sans, 0, out sans));
                FT.Set_Pixel_Sizes(sans, 0u, 24u);
                // The slot pointer is read once, because each Load_Char reuses the same slot and
                // overwrites the record read from it.
                IntPtr slotPtr = ((FT_Face)Marshal.PtrToStructure(sans, typeof(FT_Face))).glyph;
                Assert.Equal(FT.Err_Ok, FT.Load_Char(sans, (ulong)'H', FT_LOAD.FT_LOAD_RENDER));
                var slot = (FT_GlyphSlotRec)Marshal.PtrToStructure(slotPtr, typeof(FT_GlyphSlotRec));
                // The 26.6 metrics shifted right by 6 are whole pixels, for example 1024 >> 6 is
                // 16. Matching them against the rendered bitmap's size and offsets checks the
                // FT_GlyphSlotRec field layout.
                Assert.Equal(slot.metrics.width >> 6, (uint)slot.bitmap.width);
                Assert.Equal(slot.metrics.height >> 6, (uint)slot.bitmap.rows);
                Assert.Equal(slot.metrics.horiBearingX >> 6, (int)slot.bitmap_left);
                Assert.Equal(slot.metrics.horiBearingY >> 6, (int)slot.bitmap_top);
                Assert.Equal(1, (short)slot.outline.n_contours);

                // Loads again without rendering so that Get_Glyph copies an outline glyph, which
                // the stroker needs.
                Assert.Equal(FT.Err_Ok, FT.Load_Char(sans, (ulong)'H', FT_LOAD.FT_LOAD_DEFAULT));
                Assert.Equal(FT.Err_Ok, FT.Get_Glyph(slotPtr, out glyph));
                IntPtr outlineGlyph = glyph;
                Assert.Equal(FT.Err_Ok, FT.Stroker_New(lib, out stroker));
                FT.Stroker_Set(stroker, default(FT_Fixed), FT_Stroker_LineCap.FT_STROKER_LINECAP_ROUND, FT_Stroker_LineJoin.FT_STROKER_LINEJOIN_ROUND, default(FT_Fixed));
                // With its last argument true, Glyph_Stroke frees the input glyph and replaces the
                // pointer. So the pointer must change, and only the stroked glyph is freed below,
                // before the stroker.
                Assert.Equal(FT.Err_Ok, FT.Glyph_Stroke(ref glyph, stroker, true));
                Assert.NotEqual(outlineGlyph, glyph);
                FT.Done_Glyph(glyph);
                FT.Stroker_Done(stroker);
            }
            finally { FT.Done_FreeType(lib); }
        }
    }
}
