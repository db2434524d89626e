/*
 * Holds eight glyph metric integers: horizontal and vertical advance and bearings, plus width and
 * height. The constructor sets them all, but they stay public, mutable fields.
 */
namespace System
{
	public class CGlyphMetrics
	{
		public int HorzAdvance;
		public int HorzBearingX;
		public int HorzBearingY;
		public int VertAdvance;
		public int VertBearingX;
		public int VertBearingY;
		public int Width;
		public int Height;
		public CGlyphMetrics(int horzAdvance, int horzBearingX, int horzBearingY, int vertAdvance, int vertBearingX, int vertBearingY, int width, int height)
		{
			HorzAdvance = horzAdvance;
			HorzBearingX = horzBearingX;
			HorzBearingY = horzBearingY;
			VertAdvance = vertAdvance;
			VertBearingX = vertBearingX;
			VertBearingY = vertBearingY;
			Width = width;
			Height = height;
		}
	}
}
