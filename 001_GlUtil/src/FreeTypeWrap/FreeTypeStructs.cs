using System;

namespace FreeTypeWrap
{
    /// <summary>
    /// These structs mirror FreeType's C layouts for marshaling. Field order and types must match
    /// the native library, so fields must not be reordered, added or removed.
    /// </summary>
    public struct FT_BBox {
        public FT_Pos xMin, yMin;
        public FT_Pos xMax, yMax;
    }
    public struct FT_Bitmap {
        public FT_UInt rows;
        public FT_UInt width;
        /// <summary>
        /// pitch is the number of bytes per row and is negative for bottom-up bitmaps. Row r starts
        /// at buffer + r * pitch.
        /// </summary>
        public FT_Int pitch;
        public IntPtr buffer;
        public FT_UShort num_grays;
        public FT_Byte pixel_mode;
        public FT_Byte palette_mode;
        public IntPtr palette;
    }
    public struct FT_BitmapGlyph {
        public FT_GlyphRec root;
        public FT_Int left;
        public FT_Int top;
        public FT_Bitmap bitmap;
    }

    public struct FT_Bitmap_Size {
        public FT_Short height;
        public FT_Short width;
        public FT_Pos size;
        public FT_Pos x_ppem;
        public FT_Pos y_ppem;
    }
    public enum FT_FACE_FLAGS {
        /// <summary>
        /// These are bit flags tested with a bitwise AND, and one face may set several of them.
        /// </summary>
        FT_FACE_FLAG_SCALABLE = 1 << 0, // Scalable use FT_SetPixelSizes()
                                        // instead of FT_SetCharSize().
        FT_FACE_FLAG_FIXED_SIZES = 1 << 1, // Face contains embedded bitmaps.
        FT_FACE_FLAG_FIXED_WIDTH = 1 << 2, // Face contains fixed-width
        // characters (like Courier,
        // Lucido, MonoType, etc.).
        FT_FACE_FLAG_SFNT = 1 << 3, // Face uses the SFNT storage scheme.
        FT_FACE_FLAG_HORIZONTAL = 1 << 4, // Face supports horizontal
        // metrics (this is the case for
        // all SFNT fonts).
        FT_FACE_FLAG_VERTICAL = 1 << 5, // Face supports vertical metrics.
        FT_FACE_FLAG_KERNING = 1 << 6, // Face contains kerning information.
        FT_FACE_FLAG_FAST_GLYPHS = 1 << 7, // Do not supported.
        FT_FACE_FLAG_MULTIPLE_MASTERS = 1 << 8, // Face contains multiple
        // masters.
        FT_FACE_FLAG_GLYPH_NAMES = 1 << 9, // Face contains glyph names.
        FT_FACE_FLAG_EXTERNAL_STREAM = 1 << 10, // Use an external stream

        FT_FACE_FLAG_HINTER = 1 << 11, // The face contains an
        // auto-hinter, and the
        // library contains the
        // hinter module used by
        // the auto-hinter.
        FT_FACE_FLAG_CID_KEYED = 1 << 12, // Face contains a CID->glyph
        // mapping table and is, to
        // all intents and purposes, a
        // CID-keyed font.
        FT_FACE_FLAG_TRICKY = 1 << 13, // Some glyphs have tricky
        FT_FACE_FLAG_COLOR = 1 << 14 // Face contains color glyphs.
    }
    public struct FT_Generic {
        public IntPtr data;
        public IntPtr finalizer;
    }
    public struct FT_GlyphClass {
        public FT_Long size;
        public FT_Glyph_Format format;
        public IntPtr init;
        public IntPtr done;
        public IntPtr copy;
        public IntPtr transform;
        public IntPtr bbox;
        public IntPtr prepare;
    }
    public struct FT_GlyphRec {
        public IntPtr library;
        public IntPtr clazz;
        public FT_Int format;
        public FT_Vector advance;
    }
    public struct FT_GlyphSlotRec {
        public IntPtr library;
        public IntPtr face;
        public IntPtr next;
        public FT_UInt reserved;
        public FT_Generic generic;
        public FT_Glyph_Metrics metrics;
        public FT_Fixed linearHoriAdvance;
        public FT_Fixed linearVertAdvance;
        public FT_Vector advance;
        public FT_Glyph_Format format;
        public FT_Bitmap bitmap;
        public FT_Int bitmap_left;
        // this is what we need for positioning, see http://www.freetype.org/freetype2/docs/tutorial/step2.html#section-4
        public FT_Int bitmap_top;
        public FT_Outline outline;
        public FT_UInt num_subglyphs;
        public IntPtr subglyphs;
        public IntPtr control_data;
        public FT_Long control_len;
        public FT_Pos lsb_delta;
        public FT_Pos rsb_delta;
        public IntPtr other;
        public IntPtr intern;
    }

    public enum FT_Glyph_Format {
        FT_GLYPH_FORMAT_NONE = 0,
        /// <summary>
        /// Each tag packs four characters with the first in the top byte, so 'b','i','t','s'
        /// becomes the bytes 0x62 0x69 0x74 0x73. The values must equal FreeType's own tags.
        /// </summary>
        FT_GLYPH_FORMAT_COMPOSITE = ('c' << 24 | 'o' << 16 | 'm' << 8 | 'p'),
        FT_GLYPH_FORMAT_BITMAP = ('b' << 24 | 'i' << 16 | 't' << 8 | 's'),
        FT_GLYPH_FORMAT_OUTLINE = ('o' << 24 | 'u' << 16 | 't' << 8 | 'l'),
        FT_GLYPH_FORMAT_PLOTTER = ('p' << 24 | 'l' << 16 | 'o' << 8 | 't')
    }

    /// <summary>
    /// After scaling these are 26.6 fixed-point pixels, so 640 means 10 px. With FT_LOAD_NO_SCALE
    /// they are font units instead.
    /// </summary>
    public struct FT_Glyph_Metrics {
        public FT_Pos width; // bbox's x size
        public FT_Pos height; // bbox's y size
        public FT_Pos horiBearingX; // left side bearing
        public FT_Pos horiBearingY; // y of bbox's top side
        public FT_Pos horiAdvance; // advance along the baseline

        public FT_Pos vertBearingX; // x of the bbox's left side
        public FT_Pos vertBearingY; // top side bearing

        public FT_Pos vertAdvance; // advance to the next line
    }
    /// <summary>
    /// The implicit values 0, 1 and 2 must match the C enum order.
    /// </summary>
    public enum FT_Kerning_Mode {
        FT_KERNING_DEFAULT = 0,
        FT_KERNING_UNFITTED,
        FT_KERNING_UNSCALED
    }

    // enum for the load flags
    //
    public enum FT_LOAD_TYPES {
        FT_LOAD_DEFAULT = 0,
        FT_LOAD_NO_SCALE = 1
    }
    public struct FT_ListRec {
        public IntPtr head;
        public IntPtr tail;
    }

    // info for when scalable vector graphic is loaded
    //
    public struct FT_OutlineGlyphRec {
        public FT_GlyphRec root;
        public FT_Outline outline;
    }

    /// <summary>
    /// The implicit values run from 0 to 5. FT_RENDER_MODE_MAX is a count, not a mode to render
    /// with.
    /// </summary>
    public enum FT_RENDER_MODES {
        FT_RENDER_MODE_NORMAL = 0,
        FT_RENDER_MODE_LIGHT,
        FT_RENDER_MODE_MONO,
        FT_RENDER_MODE_LCD,
        FT_RENDER_MODE_LCD_V,

        FT_RENDER_MODE_MAX
    }

    public enum FT_STYLE_FLAGS {
        FT_STYLE_FLAG_ITALIC = (1 << 0),
        FT_STYLE_FLAG_BOLD = (1 << 1)
    }

    public struct FT_SizeRec {
        public IntPtr face; // parent face object
        public FT_Generic generic; // generic pointer for client uses
        public FT_Size_Metrics metrics; // size metrics
        public IntPtr intern;
    }

    public struct FT_Size_Metrics {

        // ppem = “pixel per Em”, where “Em” is a typographer's term for “font unit”,

        public FT_UShort x_ppem; /* horizontal pixels per EM               */
        public FT_UShort y_ppem; /* vertical pixels per EM                 */

        /// <summary>
        /// FT_Fixed is 16.16 fixed point, where 65536 means a scale of 1.0.
        /// </summary>
        public FT_Fixed x_scale; /* two scales used to convert font units  */
        public FT_Fixed y_scale; /* to 26.6 frac. pixel coordinates.       */

        public FT_Pos ascender; /* ascender in 26.6 frac. pixels          */
        public FT_Pos descender; /* descender in 26.6 frac. pixels         */
        public FT_Pos height; /* text height in 26.6 frac. pixels       */
        public FT_Pos max_advance; /* max horizontal advance, in 26.6 pixels */
    }

    /// <summary>
    /// These fields are private and have no accessors, so they only give the struct its native size
    /// and are never read from managed code.
    /// </summary>
    public struct FT_StrokeBorderRec {
        private FT_UInt num_points;
        private FT_UInt max_points;
        private IntPtr points;
        private IntPtr tags;
        private FT_Bool movable;
        private FT_Int start;
        private IntPtr memory;
        private FT_Bool valid;
    }

    // this struct was internal to stroker...
    // see http://freetype.sourceforge.net/freetype2/docs/ft2-outline_processing.html#FT_Stroker

    public struct FT_StrokerRec {
        private FT_Angle angle_in;

        private FT_Angle angle_out;

        private FT_Vector center;

        private FT_Fixed line_length;

        private FT_Bool first_point;

        private FT_Bool subpath_open;

        private FT_Angle subpath_angle;

        private FT_Vector subpath_start;

        private FT_Fixed subpath_line_length;

        private FT_Bool handle_wide_strokes;

        private FT_Stroker_LineCap line_cap;

        private FT_Stroker_LineJoin line_join;

        private FT_Stroker_LineJoin line_join_saved;

        private FT_Fixed miter_limit;

        private FT_Fixed radius;

        // used to hold border sections
        private FT_StrokeBorderRec border1;

        private FT_StrokeBorderRec border2;

        private FT_Library library;
    }

    // line cap paramaters for Stroker Algorithm
    //
    public enum FT_Stroker_LineCap {
        FT_STROKER_LINECAP_BUTT = 0,
        FT_STROKER_LINECAP_ROUND,
        FT_STROKER_LINECAP_SQUARE,
    }

    // line join paramaters for Stroker Algorithm
    //
    public enum FT_Stroker_LineJoin {
        FT_STROKER_LINEJOIN_ROUND = 0,
        FT_STROKER_LINEJOIN_BEVEL,

        FT_STROKER_LINEJOIN_MITER_VARIABLE,
        /// <summary>
        /// MITER is an alias for MITER_VARIABLE (value 2), so MITER_FIXED gets 3.
        /// </summary>
        FT_STROKER_LINEJOIN_MITER = FT_STROKER_LINEJOIN_MITER_VARIABLE,
        FT_STROKER_LINEJOIN_MITER_FIXED,
    }
}
