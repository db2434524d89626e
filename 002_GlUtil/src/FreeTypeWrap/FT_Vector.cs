/*
 * Two-coordinate vector passed to the FreeType imports; its field order, x then y, sets its native
 * layout.
 */
namespace FreeTypeWrap {
	public struct FT_Vector
	{
		public FT_Pos x;           /* horizontal coordinate */
		public FT_Pos y;           /* vertical coordinate   */
		public FT_Vector (int vX,int vY){
			this.x = (FT_Pos)vX;
			this.y = (FT_Pos)vY;
		}
		public FT_Vector (long vX,long vY){
			this.x = (FT_Pos)vX;
			this.y = (FT_Pos)vY;
		}
	}
}
