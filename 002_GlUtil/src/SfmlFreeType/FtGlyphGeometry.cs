/*
 * Pairs a glyph's rectangle within a texture with its layout metrics; the constructors build that
 * pair empty, from ready-made objects, or from twelve separate integers.
 */
namespace SfmlFreeType
{
    using System;
    using System.Drawing;

    public class FtGlyphGeometry
    {
        public FtGlyphGeometry()
        {
            // The default leaves both properties non-null, with an all-zero rectangle and all-zero
            // metrics, so callers need not null-check a default-built instance.
            TextureExcerpt = new Rectangle(0, 0, 0, 0);
            Metrics26Dot6 = new CGlyphMetrics(0, 0, 0, 0, 0, 0, 0, 0);
        }
        public FtGlyphGeometry(Rectangle textureExcerpt, CGlyphMetrics metrics26Dot6)
        {
            TextureExcerpt = textureExcerpt;
            Metrics26Dot6 = metrics26Dot6;
        }
        public FtGlyphGeometry(int textureX, int textureY, int textureWidth, int textureHeight,
            int horzAdvance26Dot6, int horzBearingX26Dot6,
            int horzBearingY26Dot6, int vertAdvance26Dot6,
            int vertBearingX26Dot6, int vertBearingY26Dot6,
            int boundsWidth26Dot6, int boundsHeight26Dot6)
        {
            TextureExcerpt = new Rectangle(textureX, textureY, textureWidth, textureHeight);
            // Arguments pass in CGlyphMetrics constructor order, so the last two become its Width
            // and Height.
            Metrics26Dot6 = new CGlyphMetrics(horzAdvance26Dot6, horzBearingX26Dot6, horzBearingY26Dot6, vertAdvance26Dot6, vertBearingX26Dot6, vertBearingY26Dot6, boundsWidth26Dot6, boundsHeight26Dot6);
        }

        public CGlyphMetrics Metrics26Dot6 { get; set; }
        public Rectangle TextureExcerpt { get; set; }
    }
}
