/*
 * Exposes FreeType's C functions to C# through P/Invoke with the Cdecl convention, plus helpers
 * that build glyph format tags and test face flags. Library, face, glyph and stroker handles are
 * opaque IntPtr values owned by the native library. A caller opens the library with Init_FreeType,
 * gets a face from New_Face, sizes it, loads glyphs, and then frees glyphs, faces and the library
 * with the matching Done calls. Most imports return an int error code that is compared against
 * Err_Ok.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace FreeTypeWrap {
	public class FT
	{
		/// <summary>
		/// Every import below names this library, so the runtime loader resolves it on the first
		/// call to any of them.
		/// </summary>
		public const string LIB = "libfreetype.so";
		
		/// <summary>
		/// These static fields are filled in textual order by calling FT_IMAGE_TAG; the NONE tag is
		/// zero.
		/// </summary>
		public static FT_Int
			FT_GLYPH_FORMAT_NONE = FT_IMAGE_TAG( '\x00', '\x00', '\x00', '\x00' ),

			FT_GLYPH_FORMAT_COMPOSITE = FT_IMAGE_TAG( 'c', 'o', 'm', 'p' ),
			FT_GLYPH_FORMAT_BITMAP    = FT_IMAGE_TAG( 'b', 'i', 't', 's' ),
			FT_GLYPH_FORMAT_OUTLINE   = FT_IMAGE_TAG( 'o', 'u', 't', 'l' ),
			FT_GLYPH_FORMAT_PLOTTER   = FT_IMAGE_TAG( 'p', 'l', 'o', 't' );
		
		/// <summary>
		/// Packs four characters into one value, first character in the highest byte; each char is
		/// cast to byte, keeping its low 8 bits. Example: 'o','u','t','l' gives 0x6F*16777216 +
		/// 0x75*65536 + 0x74*256 + 0x6C = 0x6F75746C.
		/// </summary>
		public static FT_Int FT_IMAGE_TAG(char b3, char b2, char b1, char b0) {
			return (FT_Int) ( (byte) b3 * 16777216
							+ (byte) b2 *    65536
							+ (byte) b1 *      256
							+ (byte) b0 *        1 );
		}
			
		/// <summary>
		/// Values compared against the int results of the imports; zero means success.
		/// </summary>
		public static int
			Err_Invalid_Pixel_Size = 0x17,
			Err_Ok = 0x00;
		
		/// <summary>
		/// Each flag test is true when the bitwise AND of face_flags with the flag is nonzero.
		/// </summary>
		public static bool FT_IS_FIXED_SIZES( FT_Face face ) {
			return !((face.face_flags & (long)FT_FACE_FLAGS.FT_FACE_FLAG_FIXED_SIZES) == 0L);
		}
		public static bool FT_IS_FIXED_WIDTH( FT_Face face ) {
			return !((face.face_flags & (long)FT_FACE_FLAGS.FT_FACE_FLAG_FIXED_WIDTH) == 0L);
		}
		public static bool FT_IS_SCALABLE( FT_Face face ) {
			return !((face.face_flags & (long)FT_FACE_FLAGS.FT_FACE_FLAG_SCALABLE) == 0L);
		}
		public static bool FT_HAS_KERNING( FT_Face face ) {
			return !((face.face_flags & (long)FT_FACE_FLAGS.FT_FACE_FLAG_KERNING) == 0L);
		}
		
		/// <summary>
		/// On success writes a new library handle into lib, which every later call that takes a
		/// library needs.
		/// </summary>
		[DllImport( LIB, EntryPoint = "FT_Init_FreeType", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern int
		Init_FreeType(
							out IntPtr lib );
		
		[DllImport( LIB, EntryPoint = "FT_Done_FreeType", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern int
		Done_FreeType(
							IntPtr lib );
		
		/// <summary>
		/// The index picks one face inside a font file that holds several; the new handle comes
		/// back through face.
		/// </summary>
		[DllImport( LIB, EntryPoint = "FT_New_Face", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern int
		New_Face(
							IntPtr lib,
							string fname,
							int index,
							out IntPtr face );
		
		[DllImport( LIB, EntryPoint = "FT_Done_Face", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern int
		Done_Face(
							IntPtr face );
		
		/// <summary>
		/// Sizes are in 26.6 fixed point and resolutions in dots per inch, so 12 points at 72 dpi
		/// is passed as 12*64 = 768.
		/// </summary>
		[DllImport( LIB, EntryPoint = "FT_Set_Char_Size", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern int
		Set_Char_Size(
							IntPtr face,
							FT_F26Dot6 width,
							FT_F26Dot6 height,
							FT_UInt horz_resolution,
							FT_UInt vert_resolution );
		
		/// <summary>
		/// Sets the size directly in pixels; zero for one dimension makes FreeType use the other.
		/// </summary>
		[DllImport( LIB, EntryPoint = "FT_Set_Pixel_Sizes", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern int
		Set_Pixel_Sizes(
							IntPtr face,        /* target face object */
							FT_UInt pixelWidth,     
							FT_UInt pixelHeight );
		
		/// <summary>
		/// Returns the glyph index for a character code, with 0 meaning the face has no glyph for
		/// it.
		/// </summary>
		[DllImport( LIB, EntryPoint = "FT_Get_Char_Index", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern uint
		Get_Char_Index(
							IntPtr face,
							FT_ULong charCode );
		
		/// <summary>
		/// Looks up the character's glyph and loads it into the face's glyph slot in one call;
		/// flags come from FT_LOAD.
		/// </summary>
		[DllImport( LIB, EntryPoint = "FT_Load_Char", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern int
		Load_Char(
							IntPtr face,
							FT_ULong charCode,
							FT_Int32 loadFlags );
		
		/// <summary>
		/// Writes the kerning between two glyph indices into the out vector; it only carries values
		/// for faces where FT_HAS_KERNING is true.
		/// </summary>
		[DllImport( LIB, EntryPoint = "FT_Get_Kerning", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern int
		Get_Kerning(
							IntPtr face,
							FT_UInt firstGlyph,
							FT_UInt secondGlyph,
							FT_UInt kernMode,
							out FT_Vector kerning );
		
		/// <summary>
		/// Copies the slot's glyph into a separate glyph object that must later be freed with
		/// Done_Glyph.
		/// </summary>
		[DllImport( LIB, EntryPoint = "FT_Get_Glyph", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern int
		Get_Glyph(
							IntPtr glyphRec, // FT_GlyphSlot is a pointer
							out IntPtr glyph);
		
		
		[DllImport( LIB, EntryPoint = "FT_Load_Glyph", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern int
		Load_Glyph(
							IntPtr face,
							FT_UInt index,
							FT_LOAD_TYPES flags );
		
		/// <summary>
		/// Converts the glyph to a bitmap glyph, shifting it by origin first.
		/// </summary>
		[DllImport( LIB, EntryPoint = "FT_Glyph_To_Bitmap", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern int
		Glyph_To_Bitmap(
							out IntPtr glyph,  //FT_Glyph*  
							FT_RENDER_MODES renderMode,
							ref FT_Vector origin,
							FT_Bool destroy );
		
		
		/// <summary>
		/// Strengths are FT_Pos values in 26.6 fixed point, so 64 widens by one pixel.
		/// </summary>
		[DllImport( LIB, EntryPoint = "FT_Bitmap_Embolden", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern int
		Bitmap_Embolden(
							IntPtr library,
							ref FT_Bitmap bitmap,
							FT_Pos xStrength,
							FT_Pos yStrength );
		
		/// <summary>
		/// Frees a glyph made by Get_Glyph, Glyph_To_Bitmap or Glyph_Stroke; it returns no error
		/// code.
		/// </summary>
		[DllImport( LIB, EntryPoint = "FT_Done_Glyph", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern void
		Done_Glyph( IntPtr glyph ); // pointer to FT_Glyph
		
		/// <summary>
		/// A stroker is made with Stroker_New, configured with Stroker_Set, applied with
		/// Glyph_Stroke and freed with Stroker_Done.
		/// </summary>
		[DllImport( LIB, EntryPoint = "FT_Stroker_New", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern int
		Stroker_New(
							IntPtr library,
							out IntPtr stroker );
		
		[DllImport( LIB, EntryPoint = "FT_Stroker_Done", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern int
		  Stroker_Done(
								IntPtr stroker );
		
		[DllImport( LIB, EntryPoint = "FT_Stroker_Set", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern int
		Stroker_Set(
							IntPtr stroker,
							FT_Fixed radius,
							FT_Stroker_LineCap line_cap,
							FT_Stroker_LineJoin line_join,
							FT_Fixed miter_limit );
		
		/// <summary>
		/// The glyph handle is replaced in place by the stroked glyph, as in Glyph_To_Bitmap; with
		/// destroy set, the old glyph is freed by the library.
		/// </summary>
		[DllImport( LIB, EntryPoint = "FT_Glyph_Stroke", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
		public static extern int
		Glyph_Stroke(
							ref IntPtr glyph, //FT_Glyph*
							IntPtr stroker,
							FT_Bool destroy );
	}
}
