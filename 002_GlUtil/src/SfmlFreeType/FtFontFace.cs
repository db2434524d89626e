using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

using OpenTK.Graphics.OpenGL;
using GlUtil;

namespace SfmlFreeType
{
  public partial class FtFontFace : IDisposable
  {
    #region Members

    private bool _disposed;
    private FreeTypeWrap.FT_Face? _ftFaceN = null;
    private IntPtr _libPtr = IntPtr.Zero;
    private IntPtr _facePtr = IntPtr.Zero;
    private IntPtr _strokerPtr = IntPtr.Zero;

    private class GlyphPageTable : Dictionary<ulong, FtFontPage> { }
    private GlyphPageTable _pages = new GlyphPageTable();
    private GlFontTextureMapping _fontTextureMapping = new GlFontTextureMapping();

    private static readonly ulong INITIAL_CHARACTER_RANGE = 256;
    private static readonly int TEXTURE_TILE_PADDING = 1;
    #endregion

    #region Constructors
    /// <summary>
    /// Do not call this constructor beyond than this class!
    /// </summary>
    private FtFontFace ()
    {
    }

    public FtFontFace(string fontFilePath)
    {
      // Only a 64-bit process is accepted; the native structures are marshalled with a 64-bit
      // layout.
      if (IntPtr.Size != 8)
      {
        if (IntPtr.Size == 4)
        {
          Console.WriteLine("Wrong compilation options! Do not use 'X11_64' on 32 bit OS! Or wrong assembly attached. Use 32 bit assembly!");
          throw new DataMisalignedException("Wrong compilation options! Do not use 'X11_64' on 32 bit OS! Or wrong assembly attached. Use 32 bit assembly!");
        }
        else
        {
          Console.WriteLine("Wrong compilation options! Use 'X11_64' on 64 bit OS! Or wrong assembly attached. Use 64 bit assembly!");
          throw new DataMisalignedException("Wrong compilation options! Use 'X11_64' on 64 bit OS! Or wrong assembly attached. Use 64 bit assembly!");
        }
      }

      // A null, empty or whitespace-only path is rejected before the file check.
      if(string.IsNullOrWhiteSpace(fontFilePath) || string.IsNullOrEmpty(fontFilePath.Trim()))
      {
        Console.WriteLine("The 'fontFilePath' must not be an empty string!");
        throw new System.ArgumentOutOfRangeException("The 'fontFilePath' must not be an empty string!");
      }

      if(!File.Exists(fontFilePath))
      {
        Console.WriteLine("The 'fontFilePath' must point to an existing font file!");
        throw new System.ArgumentOutOfRangeException("The 'fontFilePath' must point to an existing font file!");
      }

      // init freetype
      if (FreeTypeWrap.FT.Init_FreeType(out this._libPtr) != FreeTypeWrap.FT.Err_Ok)
      {
        Console.WriteLine("FreeType library 'libfreetype.so' can not be initialized!");
        throw new TypeLoadException(typeof(FreeTypeWrap.FT_Library).Name);
      }

      // load face
      if (FreeTypeWrap.FT.New_Face(this._libPtr, fontFilePath, 0, out this._facePtr) != FreeTypeWrap.FT.Err_Ok)
      {
        // Once the library is initialised, every later failure must release it here, because
        // Dispose never runs for an object whose constructor threw.
        FreeTypeWrap.FT.Done_FreeType(this._libPtr);
        Console.WriteLine("Font can not be initialized fom '" + fontFilePath + "'!");
        throw new TypeLoadException(typeof(FreeTypeWrap.FT_Face).Name);
      }

      // parse font data
      this._ftFaceN = (FreeTypeWrap.FT_Face)Marshal.PtrToStructure(this._facePtr, typeof(FreeTypeWrap.FT_Face));

      // scalable
      if (((long)this._ftFaceN.Value.face_flags & (int)FreeTypeWrap.FT_FACE_FLAGS.FT_FACE_FLAG_SCALABLE) != (int)FreeTypeWrap.FT_FACE_FLAGS.FT_FACE_FLAG_SCALABLE)
      {
        FreeTypeWrap.FT.Done_FreeType(this._libPtr);
        Console.WriteLine("Font, initialized fom '" + fontFilePath + "' must be scalable!");
        throw new ArgumentException("Font, initialized fom '" + fontFilePath + "' is not scalable!");
      }

      this.FontFilePath = fontFilePath;

      // horizontal
      if (((long)this._ftFaceN.Value.face_flags & (int)FreeTypeWrap.FT_FACE_FLAGS.FT_FACE_FLAG_HORIZONTAL) != (int)FreeTypeWrap.FT_FACE_FLAGS.FT_FACE_FLAG_HORIZONTAL)
      {
        Console.WriteLine("WARNING! The font, initialized fom '" + fontFilePath + "' is not suitable for horizontal text layout.");
        this.SupportHorzText = false;
      }
      else
      {
        this.SupportHorzText = true;
      }
      
      // fixed width
      if (((long)this._ftFaceN.Value.face_flags & (int)FreeTypeWrap.FT_FACE_FLAGS.FT_FACE_FLAG_FIXED_WIDTH) != (int)FreeTypeWrap.FT_FACE_FLAGS.FT_FACE_FLAG_FIXED_WIDTH)
      {
        this.Monospace = false;
      }
      else
      {
        this.Monospace = true;
      }
    }
    #endregion

    #region IDisposable Members

    public void Dispose()
    {
      // see <http://www.codeproject.com/Articles/15360/Implementing-IDisposable-and-the-Dispose-Pattern-P>
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (this._disposed)
        return;

      if (disposing)
      {
        // The stroker is released before the face, and the face before the library that owns it.
        if (this._strokerPtr != IntPtr.Zero)
        {
          FreeTypeWrap.FT.Stroker_Done(this._strokerPtr);
        }
        if (this._facePtr != IntPtr.Zero)
        {
          FreeTypeWrap.FT.Done_Face(this._facePtr);
        }
        if (this._libPtr != IntPtr.Zero)
        {
          FreeTypeWrap.FT.Done_FreeType(this._libPtr);
        }

        // Page textures are GL objects, so disposing must run on a thread with the GL context
        // current.
        foreach (FtFontPage page in _pages.Values)
        {
          page.Texture.DeletePhysicalTexture();
          page.Glyphs.Clear();
        }
      }

      this._disposed = true;
    }

    #endregion

    #region Enums

    /// <summary>
    /// Specifies, how the charaters of the string are ordered. 
    /// Ordered vertially this means, that the string has a hight of sum([char_0(advY FT_Face->glyph->advanced.y), ..., char_n(advY FT_Face->glyph->advanced.y)]) and a width of max([char_0(advX FT_Face->glyph->advanced.x), ..., char_n(advX FT_Face->glyph->advanced.x)]).
    /// Ordered horizontally this means, that the string has a width of sum([char_0(advX FT_Face->glyph->advanced.x), ..., char_n(advX FT_Face->glyph->advanced.x)]) and a heigt of max([char_0(advY FT_Face->glyph->advanced.y), ..., char_n(advY FT_Face->glyph->advanced.y)]).
    /// </summary>
    public enum LayoutDirection
    {
      Horizontal = 0,
      Vertical
    }

    #endregion

    #region Properties
    public string FontFilePath { get; private set; }

    /// <summary>
    /// Wether this font object supports to render horizontal text data or not.
    /// </summary>
    public bool SupportHorzText { get; private set; }

    /// <summary>
    /// Wether this font object renders every character within a string always using the same hoirzontal extent or not.
    /// </summary>
    public bool Monospace { get; private set; }

    /// <summary>
    /// Gets or sets the orientation of the next string that is drawn.
    /// </summary>
    public LayoutDirection TextOrientation { get; set; }

    /// <summary>
    /// Gets the family name of the loaded font, see FreeType doxygen Face handling API.
    /// </summary>
    public string FamilyName
    {
      get
      {
        return this._ftFaceN.HasValue ? this._ftFaceN.Value.family_name : string.Empty;
      }
    }

    /// <summary>
    /// Gets the style name of the loaded font, see FreeType doxygen Face handling API.
    /// </summary>
    public string StyleName
    {
      get
      {
        return this._ftFaceN.HasValue ? this._ftFaceN.Value.style_name : string.Empty;
      }
    }

    /// <summary>
    /// Font metrics, unscaled, see FreeType doxygen Scalable glyph metrics API.
    /// </summary>
    public short Ascender
    {
      get
      {
        return (short)(this._ftFaceN.HasValue ? this._ftFaceN.Value.ascender : (FreeTypeWrap.FT_Short)0);
      }
    }

    /// <summary>
    /// Font metrics, unscaled, see FreeType doxygen Scalable glyph metrics API.
    /// </summary>
    public short Descender
    {
      get
      {
        return (short)(this._ftFaceN.HasValue ? this._ftFaceN.Value.descender : (FreeTypeWrap.FT_Short)0);
      }
    }

    /// <summary>
    /// Font metrics, unscaled, see FreeType doxygen Scalable glyph metrics API.
    /// </summary>
    public short LineHeight
    {
      get
      {
        return (short)(this._ftFaceN.HasValue ? this._ftFaceN.Value.height : (FreeTypeWrap.FT_Short)0);
      }
    }

    /// <summary>
    /// Font metrics, unscaled, see FreeType doxygen Scalable glyph metrics API.
    /// </summary>
    public short GlyphHeight
    {
      get
      {
        return this._ftFaceN.HasValue ? (short)((short)this._ftFaceN.Value.ascender - (short)this._ftFaceN.Value.descender) : (short)0;
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Converts a font size in PPEm (Pixel Per Em) to points for 72 DPI (Dots Per Inch).
    /// </summary>
    /// <param name="sizeInPt">The size in PPEm you want to convert to pt.</param>
    public static uint PixelToPoint72DPI(uint sizeInPt)
    {
      return sizeInPt;
    }

    /// <summary>
    /// Converts a font size in PPEm (Pixel Per Em) to points for 96 DPI (Dots Per Inch).
    /// </summary>
    /// <param name="sizeInPt">The size in PPEm you want to convert to pt.</param>
    public static uint PixelToPoint96DPI(uint sizeInPt)
    {
      // At 96 DPI one pixel is 0.75 pt, and adding 0.49 rounds the result to nearest: 16 px gives
      // 12 pt.
      return (uint)(sizeInPt * 0.75F + 0.49F);
    }

    /// <summary>
    /// Converts a font size in points (pt) to PPEm (Pixel Per Em) for 72 DPI (Dots Per Inch).
    /// </summary>
    /// <param name="sizeInPt">The size of point you want to convert to PPEm.</param>
    public static uint PointToPixel72DPI(uint sizeInPt)
    {
      return sizeInPt;
    }

    /// <summary>
    /// Converts a font size in points (pt) to PPEm (Pixel Per Em) for 96 DPI (Dots Per Inch).
    /// </summary>
    /// <param name="sizeInPt">The size of point you want to convert to PPEm.</param>
    public static uint PointToPixel96DPI(uint sizeInPt)
    {
      // 12 pt divided by 0.75 gives 16 px; adding 0.49 rounds to nearest.
      return (uint)(sizeInPt / 0.75F + 0.49F);
    }
    
    /// <summary>
    /// Compiles the characters [0..INITIAL_CHARACTER_RANGE) into the page texture of the given size, boldness and outline thickness.
    /// </summary>
    private void LoadInitialCharacterRange(uint characterSizeInPPEm, bool bold, uint outlineThickness)
    {
      // The char size is passed in 26.6 units (size shifted left by 6); the pixel-size call after
      // it then sets the nominal size straight to the PPEm value.
      FreeTypeWrap.FT.Set_Char_Size(_facePtr, (FreeTypeWrap.FT_F26Dot6)(long)(characterSizeInPPEm << 6), (FreeTypeWrap.FT_F26Dot6)(long)(characterSizeInPPEm << 6), (FreeTypeWrap.FT_UInt)96u, (FreeTypeWrap.FT_UInt)96u);
      FreeTypeWrap.FT.Set_Pixel_Sizes(_facePtr, (FreeTypeWrap.FT_UInt)characterSizeInPPEm, (FreeTypeWrap.FT_UInt)characterSizeInPPEm);

      ulong pageKey = ToPageIndex(characterSizeInPPEm, bold, outlineThickness);

      if (!this._pages.ContainsKey(pageKey))
      {
        // Ascender and descender in pixels are scaled from the font bounding box relative to the
        // maximum advance, rounded away from zero with 0.49. For example yMax 1900, max height
        // 2400 and 16 PPEm give about 13 px.
        short vertAscenderInPx = (short)(((float)(long)this._ftFaceN.Value.bbox.yMax / (float)(short)this._ftFaceN.Value.max_advance_height) * (float)characterSizeInPPEm + 0.49F);
        short vertDescenderInPx = (short)(((float)(long)this._ftFaceN.Value.bbox.yMin / (float)(short)this._ftFaceN.Value.max_advance_height) * (float)characterSizeInPPEm - 0.49F);
        short lineHeightInPx = (short)(vertAscenderInPx - vertDescenderInPx);

        short horzAscenderInPx = (short)(((float)(long)this._ftFaceN.Value.bbox.xMax / (float)(short)this._ftFaceN.Value.max_advance_width) * (float)characterSizeInPPEm + 0.49F);
        short horzDescenderInPx = (short)(((float)(long)this._ftFaceN.Value.bbox.xMin / (float)(short)this._ftFaceN.Value.max_advance_width) * (float)characterSizeInPPEm - 0.49F);
        short columnWidthInPx = (short)(horzAscenderInPx - horzDescenderInPx);

        FtFontPage page = new FtFontPage(characterSizeInPPEm, vertAscenderInPx, vertDescenderInPx, lineHeightInPx, horzAscenderInPx, horzDescenderInPx, columnWidthInPx, TEXTURE_TILE_PADDING, INITIAL_CHARACTER_RANGE);

        // The page holds the initial range as 8 rows of (range + 7) / 8 cells, each cell one
        // column wide plus padding. For 256 characters, width 12 and padding 1, that is 13 * 32 +
        // 1 = 417 px.
        int texWidth = (TEXTURE_TILE_PADDING + columnWidthInPx) * (int)(INITIAL_CHARACTER_RANGE + 7) / 8 + TEXTURE_TILE_PADDING;
        int texHeight = (TEXTURE_TILE_PADDING + lineHeightInPx) * 8 + TEXTURE_TILE_PADDING;

        page.Texture = new FtTexture(texWidth, texHeight);
        page.Texture.SetPixelFormat(PixelInternalFormat.Rgba, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte);

        _pages.Add(pageKey, page);
      }

      FtFontPage fontPage = this._pages[pageKey];

      // The whole page is drawn into one 32-bit bitmap and uploaded in one go once every glyph of
      // the range is compiled.
      Bitmap allGlyphsBitmap = new Bitmap(fontPage.Texture.PhysicalWidth, fontPage.Texture.PhysicalHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
      BitmapData allGlyphsBitmapData = allGlyphsBitmap.LockBits(new Rectangle(0, 0, allGlyphsBitmap.Width, allGlyphsBitmap.Height), ImageLockMode.ReadWrite, allGlyphsBitmap.PixelFormat);

      for (ulong i = 0; i < INITIAL_CHARACTER_RANGE; ++i)
      {
        this.CompileCharacter(fontPage, i, characterSizeInPPEm, bold, outlineThickness, allGlyphsBitmapData, null);
      }

      OpenTK.Graphics.OpenGL.GL.Enable(EnableCap.Texture2D);
      OpenTK.Graphics.OpenGL.GL.ActiveTexture(TextureUnit.Texture0);
      OpenTK.Graphics.OpenGL.GL.Hint(HintTarget.PerspectiveCorrectionHint, HintMode.Nicest);

      fontPage.Texture.CreateAndBindPhysicalTexture(allGlyphsBitmapData.Scan0);

      OpenTK.Graphics.OpenGL.GL.Disable(EnableCap.Texture2D);

      // The bitmap is unlocked only after the upload, because the texture reads straight from the
      // locked Scan0 memory.
      if (allGlyphsBitmap != null)
      {
        allGlyphsBitmap.UnlockBits(allGlyphsBitmapData);
        allGlyphsBitmap.Dispose();
      }
    }

    private FtGlyphGeometry CompileCharacter(FtFontPage page, ulong charCode, uint characterSizeInPPEm, bool bold, uint outlineThickness, BitmapData allGlyphsBitmapData, BitmapData singleGlyphBitmapData)
    {
      CGlyphMetrics metrics26Dot6;
      Rectangle geomRect;
      byte[] imageData = null;

      // The metrics come back in 26.6 units while geomRect and imageData are in whole pixels.
      LoadGlyph(charCode, characterSizeInPPEm, bold, outlineThickness, out metrics26Dot6, out geomRect, out imageData);

      // An empty glyph keeps a zero-sized rectangle at the padding corner, so it takes no room in
      // the texture.
      Rectangle recForCharInTexturePx = new Rectangle(TEXTURE_TILE_PADDING, TEXTURE_TILE_PADDING, 0, 0);
      if (geomRect.Width > 0 && geomRect.Height > 0)
      {
        recForCharInTexturePx = this.FindGlyphRect(page, true, geomRect.Width, geomRect.Height, TEXTURE_TILE_PADDING);
      }

      var gg = new FtGlyphGeometry(recForCharInTexturePx, metrics26Dot6);
      page.Glyphs.Set(charCode, gg);

      if (geomRect.Width <= 0 || geomRect.Height <= 0)
        return gg;

      // Glyphs whose top sits below the page ascender are moved down so that all glyphs in a row
      // share one baseline.
      int intPixelsToBeAddedVert = Math.Max(0, page.VertAscender - geomRect.Y);

      if (allGlyphsBitmapData != null && imageData != null)
      {
        for (int y = 0; y < gg.TextureExcerpt.Height; ++y)
        {
          int rowData = y * geomRect.Width;
          // Each pixel takes 4 bytes in the 32bpp bitmap, hence X shifted left by 2.
          int rowBitmap = (gg.TextureExcerpt.Y + y + intPixelsToBeAddedVert) * allGlyphsBitmapData.Stride + (gg.TextureExcerpt.X << 2);

          for (int x = 0; x < gg.TextureExcerpt.Width; ++x)
          {
            byte value = 0;

            if (x < geomRect.Width && y >= 0 && y < geomRect.Height)
            {
              value = imageData[rowData + x];
            }
            unsafe
            {
              // The same coverage byte is written to all four channels, so the glyph shows as
              // white with alpha equal to coverage, matching the source-alpha blending used when
              // drawing.
              byte* pAddress = (byte*)(allGlyphsBitmapData.Scan0) + rowBitmap + (x << 2);

              *pAddress = value;
              *(pAddress + 1) = value;
              *(pAddress + 2) = value;
              *(pAddress + 3) = value;
            }
          }
        }
      }

      if (singleGlyphBitmapData != null && imageData != null)
      {
        for (int y = 0; y < gg.TextureExcerpt.Height; ++y)
        {
          int rowData = y * geomRect.Width;
          // The single-glyph bitmap starts at its own origin, so only the vertical offset goes
          // into the row address.
          int rowBitmap = (y + intPixelsToBeAddedVert) * singleGlyphBitmapData.Stride;

          for (int x = 0; x < gg.TextureExcerpt.Width; ++x)
          {
            byte value = 0;

            if (x < geomRect.Width && y >= 0 && y < geomRect.Height)
            {
              value = imageData[rowData + x];
            }
            unsafe
            {
              byte* pAddress = (byte*)(singleGlyphBitmapData.Scan0) + rowBitmap + (x << 2);
              *pAddress = value;
              *(pAddress + 1) = value;
              *(pAddress + 2) = value;
              *(pAddress + 3) = value;
            }
          }
        }
      }

      return gg;
    }

    private FreeTypeWrap.FT_Vector GetKerning(uint charCode1, uint charCode2, uint characterSizeInPPEm)
    {
      // Character code 0 on either side yields a zero kerning vector.
      if (charCode1 == 0 || charCode2 == 0)
      {
        return new FreeTypeWrap.FT_Vector();
      }

      if (this._ftFaceN.HasValue && FreeTypeWrap.FT.FT_HAS_KERNING(this._ftFaceN.Value) && this.SetCurrentSize((FreeTypeWrap.FT_UInt)characterSizeInPPEm))
      {
        uint index_left_glyph = FreeTypeWrap.FT.Get_Char_Index(this._facePtr, (FreeTypeWrap.FT_ULong)(ulong)charCode1);
        uint index_right_glyph = FreeTypeWrap.FT.Get_Char_Index(this._facePtr, (FreeTypeWrap.FT_ULong)(ulong)charCode2);

        FreeTypeWrap.FT_Vector v = new FreeTypeWrap.FT_Vector();

        FreeTypeWrap.FT.Get_Kerning(this._facePtr, (FreeTypeWrap.FT_UInt)index_left_glyph, (FreeTypeWrap.FT_UInt)index_right_glyph, (uint)FreeTypeWrap.FT_Kerning_Mode.FT_KERNING_DEFAULT, out v);

        if (!FreeTypeWrap.FT.FT_IS_SCALABLE(this._ftFaceN.Value))
        {
          v.x = 0;
          v.y = 0;
        }

        return v;
      }
      else
      {
        return new FreeTypeWrap.FT_Vector();
      }
    }

    private bool SetCurrentSize(FreeTypeWrap.FT_UInt characterSizeInPPEm)
    {
      if (_facePtr == IntPtr.Zero || !this._ftFaceN.HasValue)
        return false;

      // The pixel size is set only when the face's current x PPEm differs from the one asked for.
      FreeTypeWrap.FT_UInt currentSize = (FreeTypeWrap.FT_UInt)this._ftFaceN.Value.size.metrics.x_ppem;

      if (currentSize != characterSizeInPPEm)
      {
        int result = FreeTypeWrap.FT.Set_Pixel_Sizes(this._facePtr, (FreeTypeWrap.FT_UInt)0u, characterSizeInPPEm);
        // A failed size only lists the fixed sizes for a non-scalable face; for a scalable face it
        // just returns false.
        if ((result == FreeTypeWrap.FT.Err_Invalid_Pixel_Size) && !FreeTypeWrap.FT.FT_IS_SCALABLE(this._ftFaceN.Value))
        {
          Console.WriteLine("Failed to set bitmap font size to " + characterSizeInPPEm + "!");

          string available = string.Empty;

          int availableCount = (int)this._ftFaceN.Value.num_fixed_sizes;

          if (availableCount != 0)
          {
            int structSize = Marshal.SizeOf(typeof(FreeTypeWrap.FT_Bitmap_Size));

            FreeTypeWrap.FT_Bitmap_Size[] availableSizes = new FreeTypeWrap.FT_Bitmap_Size[availableCount];

            for (int i = 0; i < availableCount; ++i)
            {
              availableSizes[i] = (FreeTypeWrap.FT_Bitmap_Size)Marshal.PtrToStructure(new IntPtr(((IntPtr)this._ftFaceN.Value.available_sizes).ToInt32() + (structSize * i)), typeof(FreeTypeWrap.FT_Bitmap_Size));
              available = available + availableSizes[i].height + " ";
            }
          }

          Console.WriteLine("Available sizes are: " + available);
        }

        return result == FreeTypeWrap.FT.Err_Ok;
      }
      else
      {
        return true;
      }
    }

    /// <summary>
    /// Finds a new position for the requested glyph bitmap in the texture,
    /// if there is no one spot left, a new row will be created and if no space is left in this row too, the
    /// texture will be resized to be the double of it's previous size.
    /// Additionally 'Texture.NextRowY' is touched and 'Texture.Rows' will be added a new Row.
    /// </summary>
    /// <param name="page">Pointer to the whole font-glyph-page-data-structure.</param>
    /// <param name="suppressPageTextureRenewal">Wether the pages texture-width and -height are replaced by the double of it's previous size(OpenGLWrapper::Texture.Width & ::Height).</param>
    /// <param name="requestedWidth">The width of the glyph-bitmap which needs a position in the texture.</param>
    /// <param name="requestedHeight">The height of the glyph-bitmap which needs a position in the texture.</param>
    /// <param name="padding">Around each texture-spot for a glyph-bitmap an empty 'padding'x'padding' area is reserved.</param>
    /// <returns>If there can be found a spot this method returns a variable of type OpenGLWrapper::IntRect of the 
    /// OpenGLWrapper::Texture, else the return-Rect is an empty rect which position is beginning from 'padding'.</returns>
    private Rectangle FindGlyphRect(FtFontPage page, bool suppressPageTextureRenewal, int requestedWidth, int requestedHeight, int padding)
    {
      // Every row is one line height tall plus padding above and below, whatever the glyph's own
      // height.
      int glyphHeightPlusPadding = page.LineHeight + padding + padding;

      FtTextureRow targetRow = null;

      // The loop does not stop at the first row that fits, so the last row with room wins.
      foreach (FtTextureRow row in page.Rows)
      {
        // A row fits when padding, the glyph width and trailing padding all fit in the width left
        // over.
        if (padding + requestedWidth > page.Texture.PhysicalWidth - row.ConsumedWidth - padding)
          continue;

        targetRow = row;
      }

      if (targetRow == null)
      {
        if (page.NextRowY + glyphHeightPlusPadding <= page.Texture.PhysicalHeight)
        {
          page.Rows.Add(new FtTextureRow(page.NextRowY, glyphHeightPlusPadding));
          // Rows advance by the height less one padding, so neighbouring rows share one padding
          // strip.
          page.NextRowY += glyphHeightPlusPadding - padding;
          targetRow = page.Rows[page.Rows.Count - 1];
          targetRow.ConsumedWidth = 0;
        }
      }

      if (targetRow == null)
      {
        // When growth is not allowed, as in every call from CompileCharacter, a full page gives a
        // zero-sized rectangle and the glyph is treated as blank.
        if (suppressPageTextureRenewal)
        {
          Console.WriteLine("Failed to add a new character to the font: the page texture size is not allowed to enlarge.");
          return new Rectangle(padding, padding, 0, 0);
        }

        // Only the height is ever doubled, so a glyph wider than the texture keeps the loop
        // running until the maximum size stops it.
        while ((page.NextRowY + glyphHeightPlusPadding >= page.Texture.PhysicalHeight) ||
               (requestedWidth + padding + padding >= page.Texture.PhysicalWidth))
        {
          int wpot = page.Texture.PhysicalWidth;
          int hpot = page.Texture.PhysicalHeight;

          if (hpot * 2 <= FtTexture.GetMaximumSize())
          {
            page.Texture = page.Texture.Copy(wpot, hpot * 2, 0, 0);
          }
          else
          {
            Console.WriteLine("Failed to add a new character to the font: the maximum texture size has been reached.");
            return new Rectangle(padding, padding, 0, 0);
          }
        }

        page.Rows.Add(new FtTextureRow(page.NextRowY, glyphHeightPlusPadding));
        page.NextRowY += glyphHeightPlusPadding - padding;
        targetRow = page.Rows[page.Rows.Count - 1];
        targetRow.ConsumedWidth = 0;
      }

      int x = targetRow.ConsumedWidth;
      // The returned x is the width consumed before this glyph; the new width adds one padding
      // plus the glyph width.
      targetRow.ConsumedWidth += padding + requestedWidth;

      return new Rectangle(x, targetRow.Top + padding, requestedWidth, requestedHeight);
    }

    private ulong ToPageIndex(uint characterSizeInPPEm, bool bold, uint outlineThickness)
    {
      // The page key packs three fields into one 64-bit value: size in the low bits, bold at bit
      // 31, outline thickness from bit 32 up. Example: size 16, bold, outline 1 gives
      // 0x1_8000_0010.
      ulong b = (bold ? 1u : 0u) << 31;
      ulong os = (ulong)outlineThickness << 32;
      ulong s = characterSizeInPPEm;

      return os | b | s;
    }

    /// <summary>
    /// Draws a given string.
    /// </summary>
    /// <param name="characterSizeInPPEm">The font size in PPEm (Pixel Per Em).</param>
    /// <param name="bold">Define if the resulting characters are to be rendered bold.</param>
    public Size DrawString(string text, uint characterSizeInPPEm, bool bold, int startX, int startY)
    {
      Size bounds = new Size(0,0);

      // Sizes are limited to 4..72 PPEm; anything outside returns an empty size and draws nothing.
      if (characterSizeInPPEm < 4 || characterSizeInPPEm > 72)
      {
          Console.WriteLine("The 'characterSizeInPPEm' must be >= 4 and <= 72!");
          return bounds;
      }

      //not supported yet
      uint outlineThickness = 1;

      ulong pageKey = ToPageIndex(characterSizeInPPEm, bold, outlineThickness);

      if (!this._pages.ContainsKey(pageKey))
      {
        this.LoadInitialCharacterRange(characterSizeInPPEm, bold, outlineThickness);
      }
      
      // If loading the page still left no entry, drawing cannot go on, so this is treated as an
      // argument error.
      if (!this._pages.ContainsKey(pageKey))
      {
        throw new ArgumentOutOfRangeException("characterSizeInPPEm", "No glyph data available for font size " + characterSizeInPPEm + "px.");
      }

      FtFontPage fontPage = this._pages[pageKey];

      int pageWidth = fontPage.Texture.PhysicalWidth;
      int pageHeight = fontPage.Texture.PhysicalHeight;
      // Pen positions are kept in 26.6 fixed point (value times 64) so that glyph advances and
      // bearings from FreeType add up without rounding; start 10 px becomes 640.
      int currentHorzPenPosFx6 = startX << 6; //26dot6 Fixed Float Format
      int currentVertPenPosFx6 = startY << 6; //26dot6 Fixed Float Format
      int sizeFx6 = ((int)characterSizeInPPEm) << 6; //26dot6 Fixed Float Format

      const uint newLineCharacter = 10; // "\n"
      const uint carriageReturnCharacter = 13; // "\r"

      float lineHeightRel = (fontPage.LineHeight + TEXTURE_TILE_PADDING) / (float)pageHeight;

      // Any failure while building or playing the quads is written to the console and thrown on
      // to the caller.
      try
      {
        this._fontTextureMapping.TextureId = fontPage.Texture.Id;
        // Only one quad per character is ever pushed, so sizing the buffer to the string length
        // means Push cannot overflow here; line breaks and blank glyphs leave slots unused.
        this._fontTextureMapping.MultiQuad.Resize(text.Length);

        for (int i = 0; i < text.Length; ++i)
        {
          uint chCode = text[i];

          if (chCode == newLineCharacter)
          {
            // Bounds are gathered from the start in 26.6 units, the same as the pen, and
            // returned in pixels.
            bounds.Width = Math.Max(bounds.Width, currentHorzPenPosFx6 - (startX << 6));
            // Each line break adds one full character size to the height, not the font's line
            // height; 16 PPEm adds 1024 in 26.6.
            bounds.Height += sizeFx6;

            currentHorzPenPosFx6 = startX << 6;
            currentVertPenPosFx6 += sizeFx6;

            continue;
          }

          if (chCode == carriageReturnCharacter)
          {
            bounds.Width = Math.Max(bounds.Width, currentHorzPenPosFx6 - (startX << 6));

            currentHorzPenPosFx6 = startX << 6;

            continue;
          }

          var geometry = fontPage.Glyphs.At(chCode);

          if (geometry == null)
          {
            // A glyph outside the initial range is drawn into its own bitmap the size of one cell
            // plus padding on both sides, and then copied into the page texture at its assigned
            // spot, cut to the texture's edge, its rows read at the bitmap's full stride.
            Bitmap bitmap = new Bitmap( (fontPage.ColumnWidth + 2 * TEXTURE_TILE_PADDING), (fontPage.LineHeight + 2 * TEXTURE_TILE_PADDING), System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);

            geometry = this.CompileCharacter(fontPage, chCode, characterSizeInPPEm, bold, outlineThickness, null, bitmapData);

            if (geometry != null && geometry.TextureExcerpt.Width != 0 && geometry.TextureExcerpt.Height != 0)
            {
              GL.PixelStore(PixelStoreParameter.UnpackRowLength, bitmapData.Width);
              fontPage.Texture.UpdateRegion(bitmapData.Scan0, Math.Min(bitmapData.Width, fontPage.Texture.PhysicalWidth - geometry.TextureExcerpt.X), Math.Min(bitmapData.Height, fontPage.Texture.PhysicalHeight - geometry.TextureExcerpt.Y), geometry.TextureExcerpt.X, geometry.TextureExcerpt.Y);
              GL.PixelStore(PixelStoreParameter.UnpackRowLength, 0);

              fontPage.Glyphs.Set(chCode, geometry);
            }

            if (bitmap != null)
            {
              bitmap.UnlockBits(bitmapData);

              bitmap.Dispose();
            }
          }

          // Glyphs with no bitmap, such as a space or one that found no texture room, draw nothing
          // and move the pen by half the size; 16 PPEm moves 8 px (512 in 26.6).
          if (geometry == null || geometry.TextureExcerpt.Width == 0 || geometry.TextureExcerpt.Height == 0)
          {
            // Advance by half the font size
            if (this.TextOrientation == LayoutDirection.Horizontal)
              currentHorzPenPosFx6 += (sizeFx6 >> 1);
            else
              currentVertPenPosFx6 += (sizeFx6 >> 1);

            continue;
          }

          float xRel1 = (geometry.TextureExcerpt.X / (float)pageWidth);
          float yRel1 = (geometry.TextureExcerpt.Y / (float)pageHeight);
          float xRel2 = xRel1 + (geometry.TextureExcerpt.Width / (float)pageWidth);
          float yRel2 = yRel1 + lineHeightRel;

          // A zero metric width falls back to half the size for horizontal text and the full size
          // for vertical text; the shift by 5 is half of the shift by 6.
          int glyphWidthFx6 = (geometry.Metrics26Dot6.Width == 0) ? (this.TextOrientation == LayoutDirection.Horizontal ? (int)characterSizeInPPEm << 5 : (int)characterSizeInPPEm << 6) : geometry.Metrics26Dot6.Width;

          // In either layout the bearing shifts the quad sideways; the vertical side always starts
          // at the pen line and spans the whole size.
          long posX1 = (currentHorzPenPosFx6 + geometry.Metrics26Dot6.HorzBearingX) >> 6;
          long posY1 = currentVertPenPosFx6 >> 6;
          long posX2 = posX1 + (glyphWidthFx6 >> 6);
          long posY2 = posY1 + characterSizeInPPEm;
          
          this._fontTextureMapping.MultiQuad.Push(xRel1, yRel1, xRel2, yRel2, posX1, posY1, posX2, posY2);
          
          // The kerning vector stays zero here, so adding it to the advance changes nothing.
          FreeTypeWrap.FT_Vector kerning = new FreeTypeWrap.FT_Vector();

          if (this.TextOrientation == LayoutDirection.Horizontal)
          {
            currentHorzPenPosFx6 += geometry.Metrics26Dot6.HorzAdvance + (int)(long)kerning.x;
          }
          else
          {
            currentVertPenPosFx6 += geometry.Metrics26Dot6.VertAdvance + (int)(long)kerning.y;
          }
        }

        bounds.Width = Math.Max(bounds.Width, currentHorzPenPosFx6 - (startX << 6));
        bounds.Height += sizeFx6;

        this._fontTextureMapping.Play();
      }
      catch (Exception e)
      {
        Console.WriteLine(e.Message);
        Console.WriteLine(e.StackTrace);
        throw;
      }

      return new Size(bounds.Width >> 6, bounds.Height >> 6);
    }
    #endregion

    #region Additional classes

    public class GlFontTextureMapping : GlCommand
    {
      public GlFontTextureMapping ()
      {
        this.MultiQuad = new HelperMultiQuadFL();
      }

      public int TextureId { get; set; }

      public HelperMultiQuadFL MultiQuad { get; private set; }

      #region GlCommand Member

      public void Play()
      {
        if (this.TextureId == 0)
          throw new NotSupportedException("Texture id not set.");

        // The transform bit is pushed so that the matrix mode switch to projection is undone
        // before the modelview setup.
        GL.PushAttrib(AttribMask.TransformBit);

        int[] v = new int[4];
        GL.GetInteger (GetPName.Viewport, v);

        GL.MatrixMode(MatrixMode.Projection);
        GL.PushMatrix();
        GL.LoadIdentity();
        // The orthographic view uses the viewport with bottom and top swapped, so y grows downward
        // in window pixels, matching the pen positions.
        GL.Ortho(v[0], v[2], v[3], v[1], -1, 1);

        GL.PopAttrib();

        GL.MatrixMode(MatrixMode.Modelview);
        GL.PushMatrix();
        GL.LoadIdentity();

        GL.Enable(EnableCap.Blend);
        GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

        GL.Enable(EnableCap.Texture2D);
        GL.BindTexture(TextureTarget.Texture2D, this.TextureId);
        GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMinFilter.Linear);
        GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
        GL.Begin(PrimitiveType.Quads);
        this.MultiQuad.Play();
        GL.End();
        GL.Disable(EnableCap.Texture2D);

        GL.Disable(EnableCap.Blend);

        GL.PopMatrix();

        // The projection matrix pushed above is popped here, and the matrix mode is restored
        // afterwards.
        GL.PushAttrib(AttribMask.TransformBit);

        GL.MatrixMode(MatrixMode.Projection);
        GL.PopMatrix();

        GL.PopAttrib();
      }

      #endregion

    }

    public class HelperMultiQuadFL : GlCommand
    {
      public HelperMultiQuadFL()
      {
      }

      public void Resize(int size)
      {
        // Resize always resets the count of used quads, and it keeps the arrays when the length is
        // unchanged.
        this.used = 0;

        if (this._s1 != null && this._s1.Length == size)
          return;

        this._s1 = new float[size];
        this._t1 = new float[size];
        this._s2 = new float[size];
        this._t2 = new float[size];

        this._x1 = new long[size];
        this._y1 = new long[size];
        this._x2 = new long[size];
        this._y2 = new long[size];
      }

      public void Push(float s1, float t1, float s2, float t2, long x1, long y1, long x2, long y2)
      {
        if (this.used >= this._s1.Length)
          throw new OverflowException();

        this._s1[used] = s1;
        this._t1[used] = t1;
        this._s2[used] = s2;
        this._t2[used] = t2;

        this._x1[used] = x1;
        this._y1[used] = y1;
        this._x2[used] = x2;
        this._y2[used] = y2;

        ++this.used;
      }

      #region GlCommand Members

      public void Play()
      {
        for (int i = 0; i < this.used; ++i)
        {
          // Texture rows are stored top-down, so the quad's lower screen edge (y2) uses t2 and its
          // upper edge (y1) uses t1.
          GL.TexCoord2(this._s1[i], this._t2[i]);
          GL.Vertex2((float)this._x1[i], (float)this._y2[i]);

          GL.TexCoord2(this._s2[i], this._t2[i]);
          GL.Vertex2((float)this._x2[i], (float)this._y2[i]);

          GL.TexCoord2(this._s2[i], this._t1[i]);
          GL.Vertex2((float)this._x2[i], (float)this._y1[i]);

          GL.TexCoord2(this._s1[i], this._t1[i]);
          GL.Vertex2((float)this._x1[i], (float)this._y1[i]);
        }
      }

      #endregion

      private float[] _s1;
      private float[] _t1;
      private float[] _s2;
      private float[] _t2;

      private long[] _x1;
      private long[] _y1;
      private long[] _x2;
      private long[] _y2;

      private int used;
    }

    #endregion

  }

}
