/*
 * Holds one glyph's placement: a rectangle giving its area in a texture, plus eight metric values
 * named with a 26Dot6 suffix. All three constructors only store values and apply no scaling or
 * conversion. The flat-integer constructor builds the same two values that the two-argument
 * constructor takes ready-made.
 */
namespace SfmlFreeType {
    public class FtGlyphGeometry {
        public FtGlyphGeometry() {
            // The default instance is an empty rectangle at the origin with all eight metrics
            // zero.
            this.TextureExcerpt = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.Metrics26Dot6 = new System.CGlyphMetrics(0, 0, 0, 0, 0, 0, 0, 0);
        }

        public FtGlyphGeometry(System.Drawing.Rectangle textureExcerpt, System.CGlyphMetrics metrics26Dot6) {
            this.TextureExcerpt = textureExcerpt;
            this.Metrics26Dot6 = metrics26Dot6;
        }

        /// <summary>
        /// The first four ints form the rectangle, and the other eight go to CGlyphMetrics in the
        /// order listed, so swapping any two arguments changes which metric they set.
        /// </summary>
        public FtGlyphGeometry(int textureX, int textureY,
                               int textureWidth, int textureHeight,
                               int horzAdvance26Dot6, int horzBearingX26Dot6, int horzBearingY26Dot6,
                               int vertAdvance26Dot6, int vertBearingX26Dot6, int vertBearingY26Dot6,
                               int boundsWidth26Dot6, int boundsHeight26Dot6) {
            this.TextureExcerpt = new System.Drawing.Rectangle(textureX, textureY, textureWidth, textureHeight);
            this.Metrics26Dot6 = new System.CGlyphMetrics(horzAdvance26Dot6, horzBearingX26Dot6, horzBearingY26Dot6,
                                                   vertAdvance26Dot6, vertBearingX26Dot6, vertBearingY26Dot6,
                                                   boundsWidth26Dot6, boundsHeight26Dot6);
        }

        #region Public Properties

        /// <summary>
        /// Both properties are settable, so callers can replace either part after construction.
        /// </summary>
        public System.CGlyphMetrics Metrics26Dot6 { get; set; }
        public System.Drawing.Rectangle TextureExcerpt { get; set; }

        #endregion Public Properties
    }
}
