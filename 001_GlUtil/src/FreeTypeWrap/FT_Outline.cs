using System;

namespace FreeTypeWrap {
/// <summary>
/// FreeType's FT_Outline, which a glyph slot and an outline glyph hold inline. Shared by both
/// parts.
/// </summary>
public struct FT_Outline {
	public FT_Short n_contours;
	public FT_Short n_points;
	public IntPtr points; // FT_Vector*
	public IntPtr tags; // char*
	public IntPtr contours; // short*
	public FT_Int flags;
}

} // namespace
