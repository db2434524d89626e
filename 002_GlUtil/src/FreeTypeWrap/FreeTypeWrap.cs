/*
 * Managed declarations that mirror FreeType's C structures, enums and one native function, so data
 * can be passed to and read from the native library through platform invoke. Each struct lists its
 * fields in the same order as its native counterpart, and native pointers are held as nint so the
 * marshaller copies the address and never follows it. Flag enums give each option its own bit so
 * values combine with bitwise OR, while mode enums are plain sequential codes. Structs that embed
 * others, such as the glyph slot holding metrics, bitmap and outline, rely on those inner layouts
 * matching too.
 */
namespace FreeTypeWrap
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// C# lays out a struct with no StructLayout attribute sequentially by default, so the field
    /// order here still fixes the native offsets.
    /// </summary>
    public struct FT_Bitmap_Size
    {
      public FT_Short  height;
      public FT_Short  width;

      public FT_Pos  size;

      public FT_Pos  x_ppem;
      public FT_Pos  y_ppem;
    }

    public enum FT_STYLE_FLAGS : Int32
    {
        /// <summary>
        /// Bit flags: a face that is both italic and bold reads as 1 | 2 = 3, so test with a mask
        /// rather than with equality.
        /// </summary>
        FT_STYLE_FLAG_ITALIC = (1 << 0),
        FT_STYLE_FLAG_BOLD = (1 << 1),
    } // FT_STYLE_FLAGS

    public enum FT_FACE_FLAGS : Int32
    {
        /// <summary>
        /// Each flag takes its own bit from 0 to 14, so one value can carry any mix; for example
        /// scalable plus kerning is 1 | 64 = 65.
        /// </summary>
        FT_FACE_FLAG_SCALABLE = ( 1 <<  0 ),
        FT_FACE_FLAG_FIXED_SIZES = ( 1 <<  1 ),
        FT_FACE_FLAG_FIXED_WIDTH = ( 1 <<  2 ),
        FT_FACE_FLAG_SFNT = ( 1 <<  3 ),
        FT_FACE_FLAG_HORIZONTAL = ( 1 <<  4 ),
        FT_FACE_FLAG_VERTICAL = ( 1 <<  5 ),
        FT_FACE_FLAG_KERNING = ( 1 <<  6 ),
        FT_FACE_FLAG_FAST_GLYPHS = ( 1 <<  7 ),
        FT_FACE_FLAG_MULTIPLE_MASTERS = ( 1 <<  8 ),
        FT_FACE_FLAG_GLYPH_NAMES = ( 1 <<  9 ),
        FT_FACE_FLAG_EXTERNAL_STREAM = ( 1 << 10 ),
        FT_FACE_FLAG_HINTER = ( 1 << 11 ),
        FT_FACE_FLAG_CID_KEYED = ( 1 << 12 ),
        FT_FACE_FLAG_TRICKY = ( 1 << 13 ),
        FT_FACE_FLAG_COLOR = ( 1 << 14 ),
    } // FT_FACE_FLAGS

    public enum FT_RENDER_MODES : Int32
    {
        FT_RENDER_MODE_NORMAL = 0,
        FT_RENDER_MODE_LIGHT = 1,
        FT_RENDER_MODE_MONO = 2,
        FT_RENDER_MODE_LCD = 3,
        FT_RENDER_MODE_LCD_V = 4,

        /// <summary>
        /// Not a mode but one past the last real one, so it equals the count of modes above it.
        /// </summary>
        FT_RENDER_MODE_MAX = 5,
    } // FT_RENDER_MODES

    public enum FT_Kerning_Mode : Int32
    {
        FT_KERNING_DEFAULT = 0,
        FT_KERNING_UNFITTED = 1,
        FT_KERNING_UNSCALED = 2,
    } // FT_Kerning_Mode

    public enum FT_Stroker_LineCap : Int32
    {
        FT_STROKER_LINECAP_BUTT = 0,
        FT_STROKER_LINECAP_ROUND = 1,
        FT_STROKER_LINECAP_SQUARE = 2,
    } // FT_Stroker_LineCap

    public enum FT_Stroker_LineJoin : Int32
    {
        FT_STROKER_LINEJOIN_ROUND = 0,
        FT_STROKER_LINEJOIN_BEVEL = 1,
        FT_STROKER_LINEJOIN_MITER_VARIABLE = 2,
        /// <summary>
        /// MITER and MITER_VARIABLE share the value 2, so code that reads the value back cannot
        /// tell which name was used.
        /// </summary>
        FT_STROKER_LINEJOIN_MITER = FT_STROKER_LINEJOIN_MITER_VARIABLE,
        FT_STROKER_LINEJOIN_MITER_FIXED = 3,
    } // FT_Stroker_LineJoin

    public enum FT_LOAD_TYPES : Int32
    {
        FT_LOAD_DEFAULT = 0x0,
        FT_LOAD_NO_SCALE = ( 1 << 0 ),
    } // FT_LOAD_TYPES

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_ListRec
    {
        public nint    head;  // FT_ListNode
        public nint    tail;  // FT_ListNode
    }

    public enum FT_Glyph_Format : Int32
    {
        FT_GLYPH_FORMAT_NONE = 0,

        /// <summary>
        /// Each tag packs four characters into one Int32 with the first character in the top byte,
        /// so the value compares equal to the native four-character code.
        /// </summary>
        FT_GLYPH_FORMAT_COMPOSITE = ('c'<<24|'o'<<16|'m'<<8|'p'),
        FT_GLYPH_FORMAT_BITMAP = ('b'<<24|'i'<<16|'t'<<8|'s'),
        FT_GLYPH_FORMAT_OUTLINE = ('o'<<24|'u'<<16|'t'<<8|'l'),
        FT_GLYPH_FORMAT_PLOTTER = ('p'<<24|'l'<<16|'o'<<8|'t'),
    } // FT_Glyph_Format

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_Generic
    {
      public nint  data;
      public nint  finalizer;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_Glyph_Metrics
    {
      public FT_Pos  width;
      public FT_Pos  height;

      public FT_Pos  horiBearingX;
      public FT_Pos  horiBearingY;
      public FT_Pos  horiAdvance;

      public FT_Pos  vertBearingX;
      public FT_Pos  vertBearingY;
      public FT_Pos  vertAdvance;
    }

    /// <summary>
    /// The sequence must match the native glyph slot exactly; adding, removing or reordering any
    /// field shifts the offset of every field after it, including metrics, bitmap and outline.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FT_GlyphSlotRec
    {
      public nint  library;  // FT_Library
      public nint  face;     // FT_Face
      public nint  next;     // FT_GlyphSlot
      public FT_UInt    reserved;       /* retained for binary compatibility */
      public FT_Generic  generic;

      public FT_Glyph_Metrics  metrics;
      public FT_Fixed          linearHoriAdvance;
      public FT_Fixed          linearVertAdvance;
      public FT_Vector         advance;

      public FT_Glyph_Format   format;

      public FT_Bitmap  bitmap;
      public FT_Int    bitmap_left;
      public FT_Int    bitmap_top;

      public FT_Outline  outline;

      public FT_UInt    num_subglyphs;    // unsigned
      public nint       subglyphs;        // FT_SubGlyph

public nint control_data;
    public FT_Long        control_len;
    public FT_Pos         lsb_delta;
    public FT_Pos         rsb_delta;

    public nint           other;
    public nint  intern;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_GlyphRec
    {
      public nint   library;            // FT_Library
      public nint   clazz;              // const FT_Glyph_Class*
      public FT_Int    format;           // FT_Glyph_Format
      public FT_Vector advance;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_OutlineGlyphRec
    {
      /// <summary>
      /// root comes first, so the start of an outline glyph is also a valid FT_GlyphRec and the
      /// same pointer can be read as either; the bitmap glyph below follows the same rule.
      /// </summary>
      public FT_GlyphRec  root;
      public FT_Outline  outline;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_BitmapGlyph
    {
      public FT_GlyphRec  root;
      public FT_Int left;
      public FT_Int top;
      public FT_Bitmap bitmap;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_Bitmap
    {
      public FT_UInt  rows;
      public FT_UInt  width;
      /// <summary>
      /// Signed, unlike rows and width, so a negative pitch from the native side is kept rather
      /// than wrapped to a large unsigned number.
      /// </summary>
      public FT_Int   pitch;
      public nint  buffer;
      public FT_UShort  num_grays;
      public FT_Byte    pixel_mode;
      public FT_Byte    palette_mode;
      public nint  palette;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_BBox
    {
      public FT_Pos  xMin;
      public FT_Pos  yMin;
      public FT_Pos  xMax;
      public FT_Pos  yMax;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_Size_Metrics
    {
      public FT_UShort  x_ppem;      /* horizontal pixels per EM               */
      public FT_UShort  y_ppem;      /* vertical pixels per EM                 */

      public FT_Fixed   x_scale;     /* scaling values used to convert font    */
      public FT_Fixed   y_scale;     /* units to 26.6 fractional pixels        */

      /// <summary>
      /// A 26.6 value of 640 is 640 / 64 = 10 pixels; the low six bits hold the fraction, so
      /// shifting right by 6 gives whole pixels.
      /// </summary>
      public FT_Pos     ascender;    /* ascender in 26.6 frac. pixels          */
      public FT_Pos     descender;   /* descender in 26.6 frac. pixels         */
      public FT_Pos     height;      /* text height in 26.6 frac. pixels       */
      public FT_Pos     max_advance; /* max horizontal advance, in 26.6 pixels */
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_GlyphClass
    {
      public FT_Long  size;
      public FT_Glyph_Format  format;
      /// <summary>
      /// Callback addresses are kept as raw nint; managed code cannot call them without first
      /// turning them into a delegate.
      /// </summary>
      public nint  init; // FT_Glyph_Init_func
      public nint  done; // FT_Glyph_Done_func
      public nint  copy; // FT_Glyph_Copy_func
      public nint  transform; // FT_Glyph_Transform_func
      public nint  bbox; // FT_Glyph_BBox_func
      public nint  prepare; // FT_Glyph_Prepare_func
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_StrokeBorderRec
    {
      /// <summary>
      /// These fields have no access modifier, so they are private: managed code can hold this
      /// struct for its size and layout but cannot read its contents.
      /// </summary>
      FT_UInt    num_points;
      FT_UInt    max_points;
      nint /* FT_Vector* */ points;
      nint /* FT_Byte* */ tags;
      FT_Bool    movable;
      FT_Int     start;      /* index of current sub-path start point */
      nint /* FT_Memory */ memory;
      FT_Bool    valid;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_StrokerRec
    {
      /// <summary>
      /// Private fields as in the border struct; the two embedded borders make this struct's size
      /// depend on that struct's layout.
      /// </summary>
      FT_Angle            angle_in;
      FT_Angle            angle_out;
      FT_Vector           center;
      FT_Fixed            line_length;
      FT_Bool             first_point;
      FT_Bool             subpath_open;
      FT_Angle            subpath_angle;
      FT_Vector           subpath_start;
      FT_Fixed            subpath_line_length;
      FT_Bool             handle_wide_strokes;
      FT_Stroker_LineCap   line_cap;
      FT_Stroker_LineJoin  line_join;
      FT_Stroker_LineJoin  line_join_saved;
      FT_Fixed            miter_limit;
      FT_Fixed            radius;
      FT_StrokeBorderRec  border1;
      FT_StrokeBorderRec  border2;
      FT_Library          library;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_SizeRec
    {
      public nint   face; // FT_Face
      public FT_Generic generic;
      public FT_Size_Metrics metrics;
      public nint  intern; // FT_Size_Internal
    }

    /// <summary>
    /// Holder for the native FT_Outline_Embolden entry point; the struct has no fields and serves
    /// only to scope the import.
    /// </summary>
    public struct Outline
    {
        /// <summary>
        /// Binds to libfreetype.so with the C calling convention. The outline is passed in as a raw
        /// address, and the int result is FreeType's error code, which is zero on success.
        /// </summary>
        [DllImport("libfreetype.so", SetLastError=false,
            ExactSpelling=false, PreserveSig=true,
            CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl
        )]
        [global::System.Security.SuppressUnmanagedCodeSecurity()]
        public static extern int FT_Outline_Embolden (nint/* FT_Outline */ outline, FT_Pos strength);
    }
}
