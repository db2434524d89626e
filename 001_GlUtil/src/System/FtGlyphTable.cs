using System.Drawing;

namespace System {
	public struct SizeLUI {
		public uint Width;
		public uint Height;

		public SizeLUI(uint width, uint height) {
			Width = width;
			Height = height;
		}
	}
	public class CRectangle {
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public CRectangle(int x, int y, int width, int height) {
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}
	public class CGlyphMetrics {
		public int HorzAdvance;
		public int HorzBearingX;
		public int HorzBearingY;
		public int VertAdvance;
		public int VertBearingX;
		public int VertBearingY;
		public int Width;
		public int Height;

		public CGlyphMetrics(int horzAdvance, int horzBearingX, int horzBearingY, int vertAdvance, int vertBearingX, int vertBearingY, int width, int height) {
			this.HorzAdvance = horzAdvance;
			this.HorzBearingX = horzBearingX;
			this.HorzBearingY = horzBearingY;
			this.VertAdvance = vertAdvance;
			this.VertBearingX = vertBearingX;
			this.VertBearingY = vertBearingY;
			this.Width = width;
			this.Height = height;
		}
	}
}

namespace SfmlFreeType {
    /// <summary>
    /// Where a glyph sits in its texture and its metrics, stored in 26.6 fixed point (value / 64 =
    /// pixels).
    /// </summary>
    public class FtGlyphGeometry {
        public FtGlyphGeometry() {
            this.TextureExcerpt = new System.Drawing.Rectangle(0, 0, 0, 0);
            // The default is an empty area and all-zero metrics, not null.
            this.Metrics26Dot6 = new System.CGlyphMetrics(0, 0, 0, 0, 0, 0, 0, 0);
        }

        public FtGlyphGeometry(System.Drawing.Rectangle textureExcerpt, System.CGlyphMetrics metrics26Dot6) {
            this.TextureExcerpt = textureExcerpt;
            this.Metrics26Dot6 = metrics26Dot6;
        }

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

        public System.CGlyphMetrics Metrics26Dot6 { get; set; }
        public System.Drawing.Rectangle TextureExcerpt { get; set; }

        #endregion Public Properties
    }
}
