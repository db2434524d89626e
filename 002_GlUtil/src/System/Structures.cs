/*
 * Two plain data holders: SizeLUI, a value type with an unsigned width and height, and CRectangle,
 * a mutable reference type with a position and a size.
 */
namespace System
{
	public struct SizeLUI
	{
		public uint Width;
		public uint Height;
		public SizeLUI (uint width, uint height)
		{
			Width = width;
			Height = height;
		}
	}
	
	public class CRectangle
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
		
		public CRectangle (int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}
}
