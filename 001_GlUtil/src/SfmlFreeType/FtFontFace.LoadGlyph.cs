using System;
using System.Drawing;
using System.Runtime.InteropServices;
using FreeTypeWrap;

namespace SfmlFreeType
{
    // Shared by both parts: 001 passes its ushort char codes, 002 its ulong ones.
    public partial class FtFontFace
    {
        // Loads one character at the requested size and renders it anti-aliased in gray.
        // Gives the glyph's metrics in 26.6, its bitmap's left, top (rows above the baseline),
        // width and rows in whole pixels, and its pixels, one gray byte a pixel in rows of Width
        // bytes (null for a glyph without pixels, such as a space). Outlines are not supported
        // yet: outlineThickness only picks the page, and nothing strokes.
        private void LoadGlyph(ulong charCode, uint characterSizeInPPEm, bool bold, uint outlineThickness,
            out CGlyphMetrics metrics26Dot6, out Rectangle glyphDimensions, out byte[] pixelData)
        {
            metrics26Dot6 = new CGlyphMetrics(0, 0, 0, 0, 0, 0, 0, 0);
            glyphDimensions = Rectangle.Empty;
            pixelData = null;

            IntPtr glyph;
            if (!SetCurrentSize(characterSizeInPPEm)
                || FT.Load_Char(_facePtr, charCode, FT_LOAD.FT_LOAD_NO_BITMAP) != FT.Err_Ok
                || FT.Get_Glyph(_ftFaceN.Value.glyph, out glyph) != FT.Err_Ok)
                return;

            FT_Glyph_Metrics m = ((FT_GlyphSlotRec)Marshal.PtrToStructure(_ftFaceN.Value.glyph, typeof(FT_GlyphSlotRec))).metrics;
            metrics26Dot6 = new CGlyphMetrics((int)m.horiAdvance, (int)m.horiBearingX, (int)m.horiBearingY,
                (int)m.vertAdvance, (int)m.vertBearingX, (int)m.vertBearingY, (int)m.width, (int)m.height);

            // The outline glyph holds its FT_Outline inline after the glyph header; 64 in 26.6
            // widens it by one pixel.
            if (bold)
                Outline.FT_Outline_Embolden(glyph + (int)Marshal.OffsetOf(typeof(FT_OutlineGlyphRec), "outline"), 64);

            FT_Vector origin = new FT_Vector(0, 0);
            if (FT.Glyph_To_Bitmap(out glyph, FT_RENDER_MODES.FT_RENDER_MODE_NORMAL, ref origin, true) == FT.Err_Ok)
            {
                FT_BitmapGlyph bitmapGlyph = (FT_BitmapGlyph)Marshal.PtrToStructure(glyph, typeof(FT_BitmapGlyph));
                int width = (int)(uint)bitmapGlyph.bitmap.width;
                int rows = (int)(uint)bitmapGlyph.bitmap.rows;
                glyphDimensions = new Rectangle(bitmapGlyph.left, bitmapGlyph.top, width, rows);
                if (width > 0 && rows > 0)
                {
                    pixelData = new byte[width * rows];
                    for (int row = 0; row < rows; ++row)
                        Marshal.Copy(bitmapGlyph.bitmap.buffer + row * bitmapGlyph.bitmap.pitch, pixelData, row * width, width);
                }
            }
            FT.Done_Glyph(glyph);
        }
    }
}
