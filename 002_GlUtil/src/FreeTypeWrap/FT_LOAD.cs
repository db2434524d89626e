/*
 * Load flags for Load_Char and Load_Glyph, combined with bitwise OR. Each flag is one bit, with
 * bits 16 to 19 kept for a render target that FT_LOAD_TARGET builds from a render mode.
 */
namespace FreeTypeWrap {
	public class FT_LOAD{
		/// <summary>
		/// DEFAULT is zero, so OR-ing it changes nothing; no flag here uses bits 8 or 14.
		/// </summary>
		public static FT_Int32
			FT_LOAD_DEFAULT	               = (FT_Int32) 0,
			FT_LOAD_NO_SCALE               = (FT_Int32)( 1u << 0 ),
			FT_LOAD_NO_HINTING             = (FT_Int32)( 1u << 1 ),
			FT_LOAD_RENDER                 = (FT_Int32)( 1u << 2 ),
			FT_LOAD_NO_BITMAP              = (FT_Int32)( 1u << 3 ),
			FT_LOAD_VERTICAL_LAYOUT        = (FT_Int32)( 1u << 4 ),
			FT_LOAD_FORCE_AUTOHINT         = (FT_Int32)( 1u << 5 ),
			FT_LOAD_CROP_BITMAP            = (FT_Int32)( 1u << 6 ),
			FT_LOAD_PEDANTIC               = (FT_Int32)( 1u << 7 ),
			FT_LOAD_IGNORE_GLOBAL_ADVANCE_WIDTH
										   = (FT_Int32)( 1u << 9 ),
			FT_LOAD_NO_RECURSE             = (FT_Int32)( 1u << 10 ),
			FT_LOAD_IGNORE_TRANSFORM       = (FT_Int32)( 1u << 11 ),
			FT_LOAD_MONOCHROME             = (FT_Int32)( 1u << 12 ),
			FT_LOAD_LINEAR_DESIGN          = (FT_Int32)( 1u << 13 ),
			FT_LOAD_NO_AUTOHINT            = (FT_Int32)( 1u << 15 ),
			/* Bits 16-19 are used by `FT_LOAD_TARGET_' */
			FT_LOAD_COLOR                  = (FT_Int32)( 1u << 20 ),
			FT_LOAD_COMPUTE_METRICS        = (FT_Int32)( 1u << 21 ),
			FT_LOAD_BITMAP_METRICS_ONLY    = (FT_Int32)( 1u << 22 );
		
		/// <summary>
		/// Masks the mode to four bits and moves it into bits 16 to 19. Example: mode 2 gives 2
		/// &lt;&lt; 16 = 0x20000, and mode 17 becomes 17 &amp; 15 = 1, giving 0x10000.
		/// </summary>
		public static FT_Int32 FT_LOAD_TARGET(int x) {
			return (FT_Int32)((x & 15) << 16);
		}
		
		// These need to be CALCULATED, cannot be defined as constants
		public static FT_Int32
			FT_LOAD_TARGET_NORMAL   = FT_LOAD_TARGET((int)FT_RENDER_MODES.FT_RENDER_MODE_NORMAL),
			FT_LOAD_TARGET_LIGHT    = FT_LOAD_TARGET((int)FT_RENDER_MODES.FT_RENDER_MODE_LIGHT),
			FT_LOAD_TARGET_MONO     = FT_LOAD_TARGET((int)FT_RENDER_MODES.FT_RENDER_MODE_MONO),
			FT_LOAD_TARGET_LCD      = FT_LOAD_TARGET((int)FT_RENDER_MODES.FT_RENDER_MODE_LCD),
			FT_LOAD_TARGET_LCD_V    = FT_LOAD_TARGET((int)FT_RENDER_MODES.FT_RENDER_MODE_LCD_V);
	}
}
