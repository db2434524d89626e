/*
 * Plain holders with public mutable fields: an unsigned width and height pair, an integer
 * rectangle that is a class and so passes by reference, and a glyph's eight metrics.
 */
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
	/// <summary>
	/// Keeps whatever units its caller gives; LoadGlyph fills it with 26.6 values, where 64 is one
	/// pixel, and leaves all eight at zero when a glyph can't be loaded.
	/// </summary>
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
