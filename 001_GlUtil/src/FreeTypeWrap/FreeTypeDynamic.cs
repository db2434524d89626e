/*
 * Binds a set of FreeType C functions from the shared library named by LIB through P/Invoke, and
 * adds the tag and flag constants and small helpers that FreeType defines as C macros. Native
 * objects are passed as IntPtr handles. The library handle from Init_FreeType goes into New_Face,
 * Bitmap_Embolden and Stroker_New. The face handle from New_Face goes into the sizing, character
 * lookup, loading and kerning calls. Most functions return FreeType's int error code, where 0 is
 * success (Err_Ok), and each Init, New or Get call has a matching Done call that frees the native
 * object.
 */
using System;
using System.Runtime.InteropServices;

namespace FreeTypeWrap {
public class FT {
	/// <summary>
	/// The runtime resolves this library when one of the imported functions is first called. A
	/// missing library therefore shows up as an exception at that call, not when the class loads.
	/// </summary>
	public const string LIB = "libfreetype.so";

	/// <summary>
	/// Every import here uses Cdecl and SuppressUnmanagedCodeSecurity, which skips the per-call
	/// security stack walk. The handle written to lib should only be used when the returned code is
	/// 0.
	/// </summary>
	[DllImport (LIB, EntryPoint = "FT_Init_FreeType", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public extern static int Init_FreeType( out IntPtr lib );

	[DllImport (LIB, EntryPoint = "FT_Done_FreeType", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public extern static int Done_FreeType( IntPtr lib );

	[DllImport (LIB, EntryPoint = "FT_New_Face", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public extern static int New_Face( IntPtr lib, string fname, int index, out IntPtr face );
	
	[DllImport (LIB, EntryPoint = "FT_Done_Face", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public extern static int Done_Face( IntPtr face );

	/// <summary>
	/// Sizes are FT_F26Dot6 values, 26.6 fixed point in points, so 12 pt is 12 * 64 = 768. The
	/// resolutions are in dots per inch, and Set_Pixel_Sizes sets pixel sizes directly instead.
	/// </summary>
	[DllImport (LIB, EntryPoint = "FT_Set_Char_Size", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public extern static int Set_Char_Size( IntPtr face, FT_F26Dot6 width, FT_F26Dot6 height, 
	                                           FT_UInt horz_resolution, FT_UInt vert_resolution );

	[DllImport (LIB, EntryPoint = "FT_Set_Pixel_Sizes", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public extern static int Set_Pixel_Sizes( IntPtr face, FT_UInt pixelWidth, FT_UInt pixelHeight );
	
	/// <summary>
	/// Packs four characters into one 32-bit tag with b3 in the top byte: ('b','i','t','s') gives
	/// 0x62 * 16777216 + 0x69 * 65536 + 0x74 * 256 + 0x73 = 0x62697473. The Byte cast keeps only
	/// each char's low byte, and a b3 of 0x80 or more makes the int sum wrap to a negative value.
	/// </summary>
	public static FT_Int FT_IMAGE_TAG( char b3, char b2, char b1, char b0 )
	{
	    return ( ( (Byte)b3 ) * 16777216 ) + ( ((Byte)b2) * 65536 ) + ( ((Byte)b1) * 256 ) + ((Byte)b0);	
	}
	
	/// <summary>
	/// These glyph format tags are computed once, when the class is initialised. They are mutable
	/// statics, so any reassignment is seen by every caller.
	/// </summary>
	public static FT_Int FT_GLYPH_FORMAT_NONE      = FT.FT_IMAGE_TAG('\x0', '\x0', '\x0', '\x0');
    public static FT_Int FT_GLYPH_FORMAT_COMPOSITE = FT.FT_IMAGE_TAG('c', 'o', 'm', 'p');
    public static FT_Int FT_GLYPH_FORMAT_BITMAP    = FT.FT_IMAGE_TAG('b', 'i', 't', 's');
    public static FT_Int FT_GLYPH_FORMAT_OUTLINE   = FT.FT_IMAGE_TAG('o', 'u', 't', 'l');
    public static FT_Int FT_GLYPH_FORMAT_PLOTTER   = FT.FT_IMAGE_TAG('p', 'l', 'o', 't');

	/// <summary>
	/// Returns the glyph index of a character code in the face's active charmap, or 0 when the face
	/// has no glyph for it.
	/// </summary>
	[DllImport (LIB, EntryPoint = "FT_Get_Char_Index", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public extern static uint Get_Char_Index( IntPtr face, FT_ULong charCode );

	[DllImport (LIB, EntryPoint = "FT_Load_Char", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public extern static int Load_Char( IntPtr face, FT_ULong charCode, FT_Int32 loadFlags );    

	/// <summary>
	/// Writes the kerning between two glyph indices into kerning. kernMode selects scaled, unscaled
	/// or unfitted values, and FT_HAS_KERNING tells whether the face has kerning data at all.
	/// </summary>
	[DllImport (LIB, EntryPoint = "FT_Get_Kerning", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public extern static int Get_Kerning( IntPtr face, 
	                                         FT_UInt firstGlyph, FT_UInt secondGlyph,
                                             FT_UInt kernMode, out FT_Vector kerning );

	/// <summary>
	/// glyphRec is the face's glyph slot after Load_Char or Load_Glyph. The glyph written out is a
	/// separate copy that must be freed with Done_Glyph.
	/// </summary>
	[DllImport (LIB, EntryPoint = "FT_Get_Glyph", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public extern static int Get_Glyph( IntPtr glyphRec, out IntPtr glyph );

	[DllImport (LIB, EntryPoint = "FT_Load_Glyph", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public extern static int Load_Glyph( IntPtr face, FT_UInt index, FT_LOAD_TYPES flags );

    /// <summary>
    /// With destroy set, the glyph passed in is freed once the bitmap glyph replaces it. origin
    /// shifts the image before it is rendered.
    /// </summary>
    [DllImport (LIB, EntryPoint = "FT_Glyph_To_Bitmap", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
    public extern static int Glyph_To_Bitmap( out IntPtr glyph, FT_RENDER_MODES renderMode, ref FT_Vector origin, FT_Bool destroy ); 

	/// <summary>
	/// The strengths are FT_Pos values in 26.6 pixels, so 64 thickens the bitmap by one pixel.
	/// </summary>
	[DllImport (LIB, EntryPoint = "FT_Bitmap_Embolden", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public extern static int Bitmap_Embolden( IntPtr library, ref FT_Bitmap bitmap, FT_Pos xStrength, FT_Pos yStrength );

	[DllImport (LIB, EntryPoint = "FT_Done_Glyph", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public extern static void Done_Glyph( IntPtr glyph );

	[DllImport (LIB, EntryPoint = "FT_Stroker_New", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public extern static int Stroker_New( IntPtr library, out IntPtr stroker );

	[DllImport (LIB, EntryPoint = "FT_Stroker_Done", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public extern static int Stroker_Done( IntPtr stroker );
	
	/// <summary>
	/// Configures a stroker created by Stroker_New; this must happen before Glyph_Stroke uses that
	/// stroker.
	/// </summary>
	[DllImport (LIB, EntryPoint = "FT_Stroker_Set", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public extern static int Stroker_Set( IntPtr stroker, 
	                                     FT_Fixed radius, FT_Stroker_LineCap line_cap,
                                         FT_Stroker_LineJoin line_join ,
                                         FT_Fixed miter_limit );
                                         
	/// <summary>
	/// The glyph is passed by ref because the handle is replaced with the stroked glyph. With
	/// destroy set, the previous glyph is freed.
	/// </summary>
	[DllImport (LIB, EntryPoint = "FT_Glyph_Stroke", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public extern static int Glyph_Stroke( ref IntPtr glyph, IntPtr stroker, FT_Bool destroy );


	/// <summary>
	/// Codes to compare against the int results of the imports above.
	/// </summary>
	public static int Err_Invalid_Pixel_Size = 23;
	public static int Err_Ok = 0;
	
	/// <summary>
	/// Each helper tests one bit of the managed FT_Face's face_flags, casting the enum to long for
	/// the AND. The result is true only when that bit is set.
	/// </summary>
	public static bool FT_IS_FIXED_SIZES(FT_Face face) { return (face.face_flags & (long)FT_FACE_FLAGS.FT_FACE_FLAG_FIXED_SIZES)!=0; }
    public static bool FT_IS_FIXED_WIDTH(FT_Face face) { return (face.face_flags & (long)FT_FACE_FLAGS.FT_FACE_FLAG_FIXED_WIDTH)!=0; }
    public static bool FT_IS_SCALABLE(FT_Face face) { return (face.face_flags & (long)FT_FACE_FLAGS.FT_FACE_FLAG_SCALABLE)!=0; }
    
    public static bool FT_HAS_KERNING(FT_Face face) { return (face.face_flags & (long)FT_FACE_FLAGS.FT_FACE_FLAG_KERNING)!=0; }
}



/// <summary>
/// Load flags are single bits combined with OR and passed as loadFlags to Load_Char.
/// </summary>
public class FT_LOAD {
	public static FT_Int32       FT_LOAD_DEFAULT                     = 0;
    public static FT_Int32       FT_LOAD_NO_SCALE                    = 1 << 0;
    public static FT_Int32       FT_LOAD_NO_HINTING                  = 1 << 1;
    public static FT_Int32       FT_LOAD_RENDER                      = 1 << 2;
    public static FT_Int32       FT_LOAD_NO_BITMAP                   = 1 << 3;
    public static FT_Int32       FT_LOAD_VERTICAL_LAYOUT             = 1 << 4;
    public static FT_Int32       FT_LOAD_FORCE_AUTOHINT              = 1 << 5;
    public static FT_Int32       FT_LOAD_CROP_BITMAP                 = 1 << 6;
    public static FT_Int32       FT_LOAD_PEDANTIC                    = 1 << 7;
    public static FT_Int32       FT_LOAD_IGNORE_GLOBAL_ADVANCE_WIDTH = 1 << 9;
    public static FT_Int32       FT_LOAD_NO_RECURSE                  = 1 << 10;
    public static FT_Int32       FT_LOAD_IGNORE_TRANSFORM            = 1 << 11;
    public static FT_Int32       FT_LOAD_MONOCHROME                  = 1 << 12;
    public static FT_Int32       FT_LOAD_LINEAR_DESIGN               = 1 << 13;
    public static FT_Int32       FT_LOAD_NO_AUTOHINT                 = 1 << 15;
    /// <summary>
    /// Keeps the low four bits of a render mode and shifts them into bits 16 to 19, which none of
    /// the single-bit flags here use, so a target can be ORed with them. For example, mode 2 gives
    /// 2 &lt;&lt; 16 = 0x20000.
    /// </summary>
    public static FT_Int32 FT_LOAD_TARGET( int x ) { return (FT_Int32)( (x & 15) << 16); }
    
    public static FT_Int32       FT_LOAD_TARGET_NORMAL               = FT_LOAD_TARGET( (int)FT_RENDER_MODES.FT_RENDER_MODE_NORMAL);
    public static FT_Int32       FT_LOAD_TARGET_LIGHT                = FT_LOAD_TARGET( (int)FT_RENDER_MODES.FT_RENDER_MODE_LIGHT );
	public static FT_Int32       FT_LOAD_TARGET_MONO                 = FT_LOAD_TARGET( (int)FT_RENDER_MODES.FT_RENDER_MODE_MONO  );
    public static FT_Int32       FT_LOAD_TARGET_LCD                  = FT_LOAD_TARGET( (int)FT_RENDER_MODES.FT_RENDER_MODE_LCD   );
    public static FT_Int32       FT_LOAD_TARGET_LCD_V                = FT_LOAD_TARGET( (int)FT_RENDER_MODES.FT_RENDER_MODE_LCD_V );

    public static FT_Int32       FT_LOAD_COLOR                       = 1 << 20;
    public static FT_Int32       FT_LOAD_COMPUTE_METRICS             = 1 << 21;
    public static FT_Int32       FT_LOAD_BITMAP_METRICS_ONLY         = 1 << 22;
}

/// <summary>
/// Two-component position in FT_Pos units, with fields in the same order as FreeType's native
/// vector, so it can be passed to Get_Kerning and Glyph_To_Bitmap.
/// </summary>
public struct FT_Vector {
	public FT_Pos x;
	public FT_Pos y;
	
	/// <summary>
	/// The int overload assigns through an implicit conversion to FT_Pos, while the long overload
	/// casts explicitly.
	/// </summary>
	public FT_Vector(int vX, int vY) {
		this.x = vX;
		this.y = vY;
	}

	public FT_Vector(long vX, long vY) {
		this.x = (FT_Pos)vX;
		this.y = (FT_Pos)vY;
	}
	
}

} // namespace
