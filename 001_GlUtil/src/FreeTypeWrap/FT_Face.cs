using System;
using System.Runtime.InteropServices;

namespace FreeTypeWrap {
/// <summary>
/// FreeType's FT_FaceRec in its native field order, up to the size object; the fields that
/// follow it are not read. Shared by both parts.
/// </summary>
public struct FT_Face {
	public FT_Long num_faces;
	public FT_Long face_index;
	public FT_Long face_flags;
	public FT_Long style_flags;
	public FT_Long num_glyphs;
	public string family_name;
	public string style_name;
	public FT_Int num_fixed_sizes;
	public IntPtr available_sizes; // FT_Bitmap_Size*
	public FT_Int num_charmaps;
	public IntPtr charmaps;
	public FT_Generic generic;
	public FT_BBox bbox;
	public FT_UShort units_per_EM;
	public FT_Short ascender;
	public FT_Short descender;
	public FT_Short height;
	public FT_Short max_advance_width;
	public FT_Short max_advance_height;
	public FT_Short underline_position;
	public FT_Short underline_thickness;
	public IntPtr glyph; // FT_GlyphSlot
	public FT_Size size;
}

/// <summary>
/// FreeType's FT_Size, a pointer to the face's active FT_SizeRec. Its metrics are read from the
/// native record on every access, so they follow FT.Set_Pixel_Sizes on a copied FT_Face.
/// </summary>
public struct FT_Size {
	private IntPtr _sizeRec;
	public FT_Size_Metrics metrics {
		get { return ((FT_SizeRec)Marshal.PtrToStructure(_sizeRec, typeof(FT_SizeRec))).metrics; }
	}
}

} // namespace
