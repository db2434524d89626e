/*
 * Loads a scalable font file through FreeType, rasterizes its glyphs into OpenGL texture pages,
 * and draws strings as textured quads in a pixel-aligned orthographic projection. Each page
 * belongs to one combination of pixel size, bold flag and outline thickness. DrawString picks the
 * page for the request, or builds it with LoadInitialCharacterRange, which rasterizes character
 * codes 0 to 255 into one bitmap and uploads it once. Codes without an entry yet are compiled on
 * demand by CompileCharacter into a small scratch bitmap and copied into the page texture, with
 * FindGlyphRect packing the glyph rectangles into fixed-height rows. Pen positions are kept in
 * 26.6 fixed point, and the quads are collected in the shared GlFontTextureMapping and drawn by
 * its Play method, so a current OpenGL context is needed for drawing and disposal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using FreeTypeWrap;
using OpenTK.Graphics.OpenGL;
using GlUtil;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace SfmlFreeType
{
    public partial class FtFontFace : IDisposable
    {
        /// <summary>
        /// Besides choosing which codes are preloaded, this value sizes the first page texture
        /// (eight rows of cells) and is passed to every new page.
        /// </summary>
        private static ushort INITIAL_CHARACTER_RANGE = 256; // Characters [0, 255] will be pre-loaded on font creation.
        /// <summary>
        /// One pixel of spacing used in the texture size, in the row packing of FindGlyphRect and
        /// around the scratch bitmap DrawString uses for late glyphs.
        /// </summary>
        private static int TEXTURE_TILE_PADDING = 1;

        /// <summary>
        /// Set by Dispose so the native handles and textures are released only once.
        /// </summary>
        private bool _disposed = false;

        // Direct FreeType:
        private IntPtr _libPtr = IntPtr.Zero;
        /// <summary>
        /// Face handle from New_Face; every size, glyph and kerning call passes it.
        /// </summary>
        private IntPtr _facePtr = IntPtr.Zero;
        /// <summary>
        /// Managed copy of the native face record, marshalled once in the constructor; the public
        /// metric properties read this copy and report empty or zero while it is null.
        /// </summary>
        private FT_Face? _ftFaceN = null;
        private IntPtr _strokerPtr = IntPtr.Zero;
        /// <summary>
        /// Keyed by ToPageIndex, so each size, bold and outline combination has its own glyph table
        /// and texture.
        /// </summary>
        private GlyphPageTable _pages = new GlyphPageTable();
        /// <summary>
        /// One draw command is shared by all DrawString calls; each call resets its quad buffer and
        /// texture id before drawing.
        /// </summary>
        private GlFontTextureMapping _fontTextureMapping = new GlFontTextureMapping();

        /// <summary>
        /// Set only after the face has been opened and found scalable.
        /// </summary>
        public string FontFilePath { get; private set; }
        /// <summary>
        /// Taken from FT_FACE_FLAG_HORIZONTAL; a missing flag only logs a warning.
        /// </summary>
        public bool SupportHorzText { get; private set; }
        /// <summary>
        /// Taken from FT_FACE_FLAG_FIXED_WIDTH.
        /// </summary>
        public bool Monospace { get; private set; }

        private LayoutDirection _txtOrientation = LayoutDirection.Horizontal;

        /// <summary>
        /// Decides whether DrawString advances the pen along x or along y; quads are placed the
        /// same way in both directions.
        /// </summary>
        public LayoutDirection TextOrientation { get { return _txtOrientation; } set { _txtOrientation = value; } }

        // generic information
        public string FamilyName => _ftFaceN != null ? _ftFaceN.Value.family_name : String.Empty;
        public string StyleName => _ftFaceN != null ? _ftFaceN.Value.style_name : String.Empty;
        /// <summary>
        /// These are the face's raw values in font units, not pixels, narrowed to Int16.
        /// </summary>
        public Int16 Ascender => _ftFaceN != null ? (Int16)_ftFaceN.Value.ascender : (Int16)0;
        public Int16 Descender => _ftFaceN != null ? (Int16)_ftFaceN.Value.descender : (Int16)0;
        public Int16 LineHeight => _ftFaceN != null ? (Int16)_ftFaceN.Value.height : (Int16)0;
        /// <summary>
        /// Total extent above and below the baseline in font units, e.g. ascender 1854 and
        /// descender -434 give 2288.
        /// </summary>
        public Int16 GlyphHeight => _ftFaceN != null ? (Int16)((Int16)_ftFaceN.Value.ascender - (Int16)_ftFaceN.Value.descender) : (Int16)0;


        public static uint PixelToPoint72DPI(uint sizeInPt) => (sizeInPt);
        /// <summary>
        /// Scales by 0.75 and adds 0.49 before the cast truncates, e.g. 16 gives 12.49, which
        /// becomes 12.
        /// </summary>
        public static uint PixelToPoint96DPI(uint sizeInPt) => (uint)((float)sizeInPt * 0.75f + 0.49f);

        public static uint PointToPixel72DPI(uint sizeInPt) => (sizeInPt);
        /// <summary>
        /// Divides by 0.75 with the same rounding, e.g. 12 gives 16.49, which becomes 16, and 13
        /// gives 17.82, which becomes 17.
        /// </summary>
        public static uint PointToPixel96DPI(uint sizeInPt) => (uint)((float)sizeInPt / 0.75f + 0.49f);

        /// <summary>
        /// Keeps callers from creating a face without a font path.
        /// </summary>
        private FtFontFace() { } // no default constructor

        // Loads a font file from path.
        //
        public FtFontFace(string fontFilePath)
        {
            // The process must have 8-byte pointers; a 4-byte process gets its own message, and
            // any other size falls through to the second message.
            if(IntPtr.Size != 8)
            {
                if(IntPtr.Size == 4)
                {
                    Console.WriteLine("Wrong compilation options! Do not use 'X11_64' on 32 bit OS! Or wrong assembly attached. Use 32 bit assembly!");
                    throw new System.DataMisalignedException("Wrong compilation options! Do not use 'X11_64' on 32 bit OS! Or wrong assembly attached. Use 32 bit assembly!");
                }
                Console.WriteLine("Wrong compilation options! Use 'X11_64' on 64 bit OS! Or wrong assembly attached. Use 64 bit assembly!");
                throw new System.DataMisalignedException("Wrong compilation options! Use 'X11_64' on 64 bit OS! Or wrong assembly attached. Use 64 bit assembly!");
            }
            // Rejects null, empty and whitespace-only paths before touching the file system.
            if (String.IsNullOrWhiteSpace(fontFilePath) || String.IsNullOrEmpty(fontFilePath.Trim()))
            {
                Console.WriteLine("The 'fontFilePath' must not be an empty string!");
                throw new System.ArgumentOutOfRangeException("The 'fontFilePath' must not be an empty string!");
            }
            if (!File.Exists(fontFilePath))
            {
                Console.WriteLine("The 'fontFilePath' must point to an existing font file!");
                throw new System.ArgumentOutOfRangeException("The 'fontFilePath' must point to an existing font file!");
            }

            // The library handle is written to _libPtr; on failure the exception carries only the
            // FT_Library type name.
            int err = FT.Init_FreeType(out _libPtr);
            if (err != FT.Err_Ok)
            {
                Console.WriteLine("FreeType library 'libfreetype.so' can not be initialized!");
                throw new System.TypeLoadException(typeof(FT_Library).Name);
            }

            // Face index 0 is the first face in the file; on failure the library is released
            // before throwing.
            int err2 = FT.New_Face(_libPtr, fontFilePath, 0, out _facePtr);
            if (err2 != FT.Err_Ok)
            {
                FT.Done_FreeType(_libPtr);
                Console.WriteLine("Font can not be initialized fom '" + fontFilePath + "'!");
                throw new System.TypeLoadException(typeof(FT_Face).Name);
            }

            // Copied once here; later reads of face fields use this snapshot.
            _ftFaceN = (FT_Face)Marshal.PtrToStructure(_facePtr, typeof(FT_Face));

            // Bitmap-only faces are rejected, so every face that gets past the constructor has
            // scalable outlines.
            if ((_ftFaceN.Value.face_flags & (int)FT_FACE_FLAGS.FT_FACE_FLAG_SCALABLE) != (int)FT_FACE_FLAGS.FT_FACE_FLAG_SCALABLE)
            {
                FT.Done_FreeType(_libPtr);
                Console.WriteLine("Font, initialized fom '" + fontFilePath + "' must be scalable!");
                throw new System.ArgumentException("Font, initialized fom '" + fontFilePath + "' is not scalable!");
            }

            FontFilePath = fontFilePath;

            // A face without horizontal metrics stays usable; only the flag and the warning record
            // the problem.
            if ((_ftFaceN.Value.face_flags & (int)FT_FACE_FLAGS.FT_FACE_FLAG_HORIZONTAL) != (int)FT_FACE_FLAGS.FT_FACE_FLAG_HORIZONTAL)
            {
                Console.WriteLine("WARNING! The font, initialized fom '" + fontFilePath + "' is not suitable for horizontal text layout.");
                SupportHorzText = false;
            }
            else
            {
                SupportHorzText = true;
            }

            if ((_ftFaceN.Value.face_flags & (int)FT_FACE_FLAGS.FT_FACE_FLAG_FIXED_WIDTH) != (int)FT_FACE_FLAGS.FT_FACE_FLAG_FIXED_WIDTH)
                Monospace = false;
            else
                Monospace = true;
        }

        // Dispose()
        //
        public void Dispose()
        {
            // Finalization is suppressed because the managed call has already released everything.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false only the flag is set. The face is released before the library that
        /// owns it, and the page textures are deleted afterwards, which needs the GL context.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                if (_strokerPtr != IntPtr.Zero)
                    FT.Stroker_Done(_strokerPtr);

                if (_facePtr != IntPtr.Zero)
                    FT.Done_Face(_facePtr);

                if (_libPtr != IntPtr.Zero)
                    FT.Done_FreeType(_libPtr);

                // Page entries stay in _pages; only their textures and glyph tables are released.
                foreach (FtFontPage page in _pages.Values)
                {
                    page.Texture.DeletePhysicalTexture();
                    page.Glyphs.Clear();
                }
            }

            _disposed = true;
        }

        // Creates the glyph page for the requested size and style (if missing) and renders the initial character range into its texture.
        //
        private void LoadInitialCharacterRange(uint characterSizeInPPEm, bool bold, uint outlineThickness)
        {
            // Set_Char_Size takes 26.6 values, so the shift by 6 multiplies by 64 (16 becomes 1024
            // at 96 dpi). The Set_Pixel_Sizes call that follows sets the size again, so the face
            // ends up at exactly characterSizeInPPEm pixels per em.
            FT.Set_Char_Size(_facePtr, (characterSizeInPPEm << 6), (characterSizeInPPEm << 6), 96, 96);
            FT.Set_Pixel_Sizes(_facePtr, characterSizeInPPEm, characterSizeInPPEm);

            // Glyphs are always stored in and looked up from the page for this exact key.
            ulong pageIndex = ToPageIndex(characterSizeInPPEm, bold, outlineThickness);

            if (!_pages.ContainsKey(pageIndex))
            {
                // Vertical extents come from the face bounding box scaled to the em size and
                // rounded away from zero by 0.49. For example, yMax 1900, yMin -500,
                // max_advance_height 2300 and size 16 give 13.71, which becomes 13, and -3.97,
                // which truncates to -3, so the line height is 16.
                short vertAscender = (short)((float)_ftFaceN.Value.bbox.yMax / (float)_ftFaceN.Value.max_advance_height * (float)characterSizeInPPEm + 0.49f);
                short vertDescender = (short)((float)_ftFaceN.Value.bbox.yMin / (float)_ftFaceN.Value.max_advance_height * (float)characterSizeInPPEm - 0.49f);
                short vertLineHeight = (short)(vertAscender - vertDescender);

                // The same scaling on the horizontal bounding box extents gives the page's column
                // width.
                short horzAscender = (short)((float)_ftFaceN.Value.bbox.xMax / (float)_ftFaceN.Value.max_advance_width * (float)characterSizeInPPEm + 0.49f);
                short horzDescender = (short)((float)_ftFaceN.Value.bbox.xMin / (float)_ftFaceN.Value.max_advance_width * (float)characterSizeInPPEm - 0.49f);
                short horzColumnWidth = (short)(horzAscender - horzDescender);

                FtFontPage page = new FtFontPage(characterSizeInPPEm, vertAscender, vertDescender, vertLineHeight,
                        horzAscender, horzDescender, horzColumnWidth, TEXTURE_TILE_PADDING, INITIAL_CHARACTER_RANGE);


                // The multiplication happens before the division by 8. With column width 16 and
                // line height 16 the width is 17*263/8+1 = 559 and the height is 17*8+1 = 137.
                int textureWidth = (TEXTURE_TILE_PADDING + horzColumnWidth) * (INITIAL_CHARACTER_RANGE + 7) / 8 + TEXTURE_TILE_PADDING;
                int textureHeight = (TEXTURE_TILE_PADDING + vertLineHeight) * 8 + TEXTURE_TILE_PADDING;

                page.Texture = new FtTexture(textureWidth, textureHeight); // new random access storage for physical texture data
                // BGRA with unsigned bytes matches the B, G, R, A byte order that Format32bppArgb
                // bitmaps use in memory, so the locked bitmap can be uploaded as it is.
                page.Texture.SetPixelFormat(PixelInternalFormat.Rgba, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte); // set pixel format for physical texture data

                // The page is registered before any glyph is compiled, because CompileCharacter
                // and FindGlyphRect work on it.
                _pages.Add(pageIndex, page);
            }

            FtFontPage fontPage = _pages[pageIndex];


            // One bitmap the size of the whole page texture receives every preloaded glyph, so the
            // texture is uploaded in a single call.
            Bitmap totalPageBitmap = new Bitmap(fontPage.Texture.PhysicalWidth, fontPage.Texture.PhysicalHeight, PixelFormat.Format32bppArgb);
            BitmapData totalPageBitmapData = totalPageBitmap.LockBits(new Rectangle(0, 0, totalPageBitmap.Width, totalPageBitmap.Height),
                                                       ImageLockMode.ReadWrite, 
                                                       totalPageBitmap.PixelFormat);


            // Preloading passes suppressPageTextureRenewal through CompileCharacter, so a glyph
            // that does not fit gets an empty rectangle and is not drawn, and the page is never
            // enlarged here.
            for (ushort chIndx = 0; chIndx < INITIAL_CHARACTER_RANGE; chIndx++)
            {
                // Compile all glyph page characters into the appropriate page texture bitmap
                CompileCharacter(fontPage, chIndx, characterSizeInPPEm, bold, outlineThickness, totalPageBitmapData, null);
            }

            // Texturing on unit 0 is switched on only around the upload and switched off again
            // right after it.
            GL.Enable(EnableCap.Texture2D);
            GL.ActiveTexture(TextureUnit.Texture0);

            GL.Hint(HintTarget.PerspectiveCorrectionHint, HintMode.Nicest);
            // Scan0 is valid only while the bits are locked, so the upload has to happen before
            // UnlockBits below.
            fontPage.Texture.CreateAndBindPhysicalTexture(totalPageBitmapData.Scan0);

            GL.Disable(EnableCap.Texture2D);

            if (totalPageBitmap != null)
            {
                totalPageBitmap.UnlockBits(totalPageBitmapData);
                totalPageBitmap.Dispose();
            }
        }


        /// <summary>
        /// Loads one glyph, reserves its rectangle in the page with texture growth switched off,
        /// stores the resulting geometry in page.Glyphs, and copies its grayscale pixels into
        /// whichever target is given. In the page bitmap they go to the excerpt position; in the
        /// scratch bitmap they go to the bitmap's left edge. The stored geometry is also returned.
        /// </summary>
        private unsafe FtGlyphGeometry CompileCharacter(FtFontPage page, ushort charCode, uint characterSizeInPPEm, bool bold, uint outlineThickness, BitmapData allGlyphsBitmapData, BitmapData singleGlyphBitmapData)
        {
            CGlyphMetrics cGlyphMetrics; // metrics of current character - scaled proper
            System.Drawing.Rectangle glyphDimensions; // tightly wrapping bounding box around pixels to render for this character
            byte[] pixelData; // stores grayscale values only!

            LoadGlyph(charCode, characterSizeInPPEm, bold, outlineThickness, out cGlyphMetrics, out glyphDimensions, out pixelData);

            // A zero-sized rectangle at the padding origin means nothing to draw; DrawString then
            // treats the glyph as empty and advances the pen by half an em.
            Rectangle textureExcerpt = new Rectangle(TEXTURE_TILE_PADDING, TEXTURE_TILE_PADDING, 0, 0);
            if (glyphDimensions.Width > 0 && glyphDimensions.Height > 0)
            {
                textureExcerpt = FindGlyphRect(page, true, glyphDimensions.Width, glyphDimensions.Height, TEXTURE_TILE_PADDING);
            }
            FtGlyphGeometry newGlyphGeometry = new FtGlyphGeometry(textureExcerpt, cGlyphMetrics);
            // The entry is stored before the early return, so a glyph without pixels gets a
            // non-null entry and is not loaded again on later draws.
            page.Glyphs[charCode] = newGlyphGeometry;

            // Early OUT, if nothing to draw:
            if (glyphDimensions.Width <= 0 || glyphDimensions.Height <= 0) return newGlyphGeometry;

            //Render--
            int pageBottomPadding = Math.Max(0, page.VertAscender - glyphDimensions.Y);
            // Rows are shifted down by the page ascender minus glyphDimensions.Y, clamped at 0,
            // e.g. VertAscender 13 and Y 9 start the glyph 4 rows lower. The excerpt has the
            // glyph's own size, so every copied pixel comes from pixelData.
            if (allGlyphsBitmapData != null)
            {
                if (pixelData != null)
                {
                    for (int y2 = 0; y2 < newGlyphGeometry.TextureExcerpt.Height; ++y2)
                    {
                        int sourceOffset = y2 * glyphDimensions.Width;
                        // Each pixel is four bytes, so X is shifted by 2. For example, stride 2236
                        // (559 pixels), excerpt X 18 and Y 1, y2 0 and a shift of 4 give 5*2236+72
                        // = 11252.
                        int destinationOffset = ((newGlyphGeometry.TextureExcerpt.Y + y2 + pageBottomPadding) * allGlyphsBitmapData.Stride) + (newGlyphGeometry.TextureExcerpt.X << 2);
                        for (int x2 = 0; x2 < newGlyphGeometry.TextureExcerpt.Width; ++x2)
                        {
                            byte pixelVal = 0;
                            if (x2 < glyphDimensions.Width)
                            {
                                if (y2 >= 0 && y2 < glyphDimensions.Height)
                                    pixelVal = pixelData[sourceOffset + x2];
                                // Else: Write black value.
                            }
                            // Else: Write black value.

                            byte* pDest = (byte*)allGlyphsBitmapData.Scan0 + destinationOffset + (x2 << 2);

                            // Writing the coverage into all four channels makes alpha carry the
                            // shape, so SrcAlpha blending in Play controls opacity by coverage.
                            pDest[0] = pixelVal; // B
                            pDest[1] = pixelVal; // G 
                            pDest[2] = pixelVal; // R - render all channels equally always!
                            pDest[3] = pixelVal; // A
                        }
                    }
                }
            }
            if (singleGlyphBitmapData != null)
            {
                if (pixelData != null)
                {
                    for (int y2 = 0; y2 < newGlyphGeometry.TextureExcerpt.Height; ++y2)
                    {
                        int sourceOffset = y2 * glyphDimensions.Width;
                        // The scratch bitmap holds a single glyph, so only the vertical shift is
                        // applied and there is no excerpt offset.
                        int destinationOffset = ((y2 + pageBottomPadding) * singleGlyphBitmapData.Stride);
                        for (int x2 = 0; x2 < newGlyphGeometry.TextureExcerpt.Width; ++x2)
                        {
                            byte pixelVal = 0;
                            if (x2 < glyphDimensions.Width)
                            {
                                if (y2 >= 0 && y2 < glyphDimensions.Height)
                                    pixelVal = pixelData[sourceOffset + x2];
                                // Else: Write black value.
                            }
                            // Else: Write black value.

                            byte* pDest = (byte*)singleGlyphBitmapData.Scan0 + destinationOffset + (x2 << 2);

                            pDest[0] = pixelVal; // B
                            pDest[1] = pixelVal; // G 
                            pDest[2] = pixelVal; // R - render all channels equally always!
                            pDest[3] = pixelVal; // A
                        }
                    }
                }
            }
            return newGlyphGeometry;
        }

        /// <summary>
        /// Returns a zero vector when either code is 0, when the face has no kerning table or when
        /// the size cannot be set. Otherwise it maps both codes to glyph indices and returns the
        /// FT_KERNING_DEFAULT distance in 26.6 units, which DrawString adds directly to its pen
        /// position.
        /// </summary>
        private FT_Vector GetKerning(uint charCode1, uint charCode2, uint characterSizeInPPEm)
        {
            if (charCode1 == 0 || charCode2 == 0)
            {
                return new FT_Vector(); 
            }

            if (_ftFaceN != null && FT.FT_HAS_KERNING(_ftFaceN.Value) && SetCurrentSize(characterSizeInPPEm))
            {
                uint index1 = FT.Get_Char_Index(_facePtr, charCode1);
                uint index2 = FT.Get_Char_Index(_facePtr, charCode2);

                FT_Vector kVector;
                FT.Get_Kerning(_facePtr, index1, index2, (uint)FT_Kerning_Mode.FT_KERNING_DEFAULT, out kVector);

                if (!FT.FT_IS_SCALABLE(_ftFaceN.Value))
                {
                    kVector.x = 0;
                    kVector.y = 0;
                }
                return kVector;
            }

            return new FT_Vector();
        }

        /// <summary>
        /// Calls Set_Pixel_Sizes only when the requested ppem differs from x_ppem in the face
        /// snapshot; a width of 0 tells FreeType to use the height for both. Returns true when the
        /// size already matched or was set without error.
        /// </summary>
        private bool SetCurrentSize(uint characterSizeInPPEm)
        {
            if (_facePtr == IntPtr.Zero || !_ftFaceN.HasValue) return false;

            uint charSize = (uint)_ftFaceN.Value.size.metrics.x_ppem;
            if (charSize != characterSizeInPPEm)
            {
                int err = FT.Set_Pixel_Sizes(_facePtr, 0, characterSizeInPPEm);
                // Only a bitmap face that rejects the size gets its available strike heights
                // listed; the result is false in either case.
                if (err == FT.Err_Invalid_Pixel_Size)
                {
                    if (!FT.FT_IS_SCALABLE(_ftFaceN.Value))
                    {
                        Console.WriteLine("Failed to set bitmap font size to " + characterSizeInPPEm + "!");
                        string str = "";
                        int numOfSizes = _ftFaceN.Value.num_fixed_sizes;
                        if (numOfSizes != 0)
                        {
                            int itemptrSize = Marshal.SizeOf(typeof(FT_Bitmap_Size));
                            FT_Bitmap_Size[] availableSizes = new FT_Bitmap_Size[numOfSizes];
                            for (int i = 0; i < numOfSizes; ++i)
                            {
                                // Each FT_Bitmap_Size entry is read at the array start plus i
                                // times the struct size.
                                availableSizes[i] = (FT_Bitmap_Size)Marshal.PtrToStructure(new IntPtr(((IntPtr)_ftFaceN.Value.available_sizes).ToInt32() + (i * itemptrSize)), typeof(FT_Bitmap_Size));
                                str += availableSizes[i].height + " ";
                            }
                        }
                        Console.WriteLine("Available sizes are: " + str);
                    }
                }
                return err == FT.Err_Ok;
            }
            else
            {
                return true;
            }
        }

        // Searches a rectangle of a certain size in a certain page texture.
        // If not found, the page texture is enlarged until there is enough space for a new rectangle to fit in
        // or a defined maximum limt is reached.
        
        // Returns: 
        //  System.Drawing.Rectangle texturePositionAndDimensions;
        //
        // Note: The texture position and size are padded by 1 pixel on all sides 
        // to avoid artifacts at the borders. Please respect this padding and discard the border
        // pixels on all geometrical calculations and texture movements.
        private System.Drawing.Rectangle FindGlyphRect(FtFontPage page, bool suppressPageTextureRenewal, int requestedWidth, int requestedHeight, int padding)
        {
            // Adjust requested size with padding
            int newFontRowHeight = page.LineHeight + padding + padding;
            // Every row of a page has the same height, the page line height plus padding on both
            // sides, e.g. 16+1+1 = 18; the requested height is not checked against it.
            FtTextureRow row = null;

            // The loop does not stop at the first match, so the last row with enough remaining
            // width wins. For example, width 559, consumed 540 and a glyph of 10 fit, because 11
            // is not more than 18.
            for (int rowIdx = 0; rowIdx < page.Rows.Count; ++rowIdx)
            {
                FtTextureRow itRow = page.Rows[rowIdx];

                if (padding + requestedWidth > page.Texture.PhysicalWidth - itRow.ConsumedWidth - padding)
                    continue; // texture doesn't fit in row

                row = itRow;
            }

            // Create a new row if page texture bottom is far from now (not availale yet)
            if (row == null && page.NextRowY + newFontRowHeight <= page.Texture.PhysicalHeight)
            {
                // A new row is added only while it still fits in the current texture height.
                // NextRowY advances by the row height minus one padding, so neighbouring rows
                // share one padding line, e.g. 0 to 17 for an 18-pixel row.
                page.Rows.Add(new FtTextureRow(page.NextRowY, newFontRowHeight));
                page.NextRowY += (newFontRowHeight - padding);
                row = page.Rows[page.Rows.Count - 1];
                row.ConsumedWidth = 0;
            }

            // If there is no more space, try to enlarge the page texture if this action is not blocked by the caller
            if (row == null)
            {
                // When growth is not allowed, the result is the same zero-sized rectangle as for
                // an empty glyph.
                if (suppressPageTextureRenewal)
                {
                    Console.WriteLine("Failed to add a new character to the font: the page texture size is not allowed to enlarge.");
                    return new System.Drawing.Rectangle(padding, padding, 0, 0);
                }

                // Enlarge until there is enough space for a new character to fit in
                while (page.NextRowY + newFontRowHeight >= page.Texture.PhysicalHeight
                    || (requestedWidth + padding + padding) >= page.Texture.PhysicalWidth)
                {
                    // Only the height is doubled, e.g. 137 to 274 to 548. Each copy replaces
                    // page.Texture, and the loop ends either when both conditions are met or at
                    // the maximum size branch.
                    int cur_w = page.Texture.PhysicalWidth;
                    int cur_h = page.Texture.PhysicalHeight;

                    // FtTexture.GetMaximumSize caps the doubled height; reaching it returns a
                    // zero-sized rectangle.
                    if (cur_h * 2 <= FtTexture.GetMaximumSize())
                    {                        
                        page.Texture = page.Texture.Copy(cur_w, cur_h * 2, 0, 0);
                    }
                    else
                    {
                        Console.WriteLine("Failed to add a new character to the font: the maximum texture size has been reached.");
                        return new System.Drawing.Rectangle(padding, padding, 0, 0);
                    }
                }

                // Same row append as above, now on the enlarged texture.
                page.Rows.Add(new FtTextureRow(page.NextRowY, newFontRowHeight));
                page.NextRowY += (newFontRowHeight - padding);
                row = page.Rows[page.Rows.Count - 1];
                row.ConsumedWidth = 0;
            }

            // and finally find the wanted geometry rect within the new page texture
            int startX = row.ConsumedWidth;
            // X starts at the previous consumed width, and the padding column follows the glyph.
            // For example, widths 8 and 9 are placed at X 0 and X 9, with the gap at X 8 and 19
            // consumed.
            row.ConsumedWidth += (padding + requestedWidth);
            return new System.Drawing.Rectangle(startX, row.Top + padding, requestedWidth, requestedHeight);
        }


        // utility
        private ulong ToPageIndex(uint characterSizeInPPEm, bool bold, uint outlineThickness)
        {
            // Outline thickness goes in the upper 32 bits, bold in bit 31 and the size in the low
            // bits, e.g. size 16, bold, outline 1 gives 0x180000010. DrawString limits the size to
            // 4 to 72, so it never reaches the bold bit.
            return (((ulong)outlineThickness) << 32) | (((bold) ? 0x80000000ul : 0ul) | characterSizeInPPEm);
        }


        /// <summary>
        /// Draws the text starting at the given pixel position and returns its extent in pixels:
        /// the widest line and one em of height per line. The size must be in range and the page
        /// must exist or be creatable; glyphs missing from the page are compiled along the way, and
        /// all quads are drawn together at the end.
        /// </summary>
        public Size DrawString(string text, uint characterSizeInPPEm, bool bold, int startX, int startY, bool applyKerning = false, bool shrink = false)
        {
            Size drawSize = new Size(0, 0);

            // Out-of-range sizes draw nothing and return 0 by 0.
            if (characterSizeInPPEm < 4 || characterSizeInPPEm > 72)
            {
                Console.WriteLine("The 'characterSizeInPPEm' must be >= 4 and <= 72!");
                return drawSize; // early out!
            }

            // setup required characterSizeInPPEm - - -

            uint outlineThickness = 1; // we don't need an outline thickness
            // The outline value set on the line above becomes part of the key, so these pages are
            // separate from pages with any other outline.
            ulong searchPageIdx = ToPageIndex(characterSizeInPPEm, bold, outlineThickness);

            FtFontPage page = null;
            // check, if required FtFontPage is *not* available yet (first use of character size) - if so, load now
            if (!_pages.TryGetValue(searchPageIdx, out page))
            {
                // The page is built only on first use of this key; if it is still missing
                // afterwards the call throws.
                LoadInitialCharacterRange(characterSizeInPPEm, bold, outlineThickness);
                if (!_pages.ContainsKey(searchPageIdx))
                    throw new ArgumentOutOfRangeException("characterSizeInPPEm", "No glyph data available for font size " + characterSizeInPPEm + "px.");

                page = _pages[searchPageIdx];
            }
            // Back-up
            float texWidth = (float)page.Texture.PhysicalWidth;
            // Texture coordinates below are divided by these two values, read once before the
            // loop.
            float texHeight = (float)page.Texture.PhysicalHeight;
            // The shift by 6 multiplies by 64 for 26.6 units, e.g. startX 10 becomes 640.
            int x = startX << 6;
            int y = startY << 6;
            // One line advance is one em, e.g. size 16 gives 1024 units, which is 16 px.
            int newLineDist = (int)characterSizeInPPEm << 6;

            // Control characters in utf-16
            ushort ctrlLF = 0x000A;
            ushort ctrlCR = 0x000D;

            // Just a few.
            float spaceDY = (float)(page.LineHeight + TEXTURE_TILE_PADDING) / (float)texHeight;

            // The actual rendering takes place here.

            try
            {
                // The quad buffer gets one slot per UTF-16 unit, and each unit pushes at most one
                // quad, so Push cannot overflow. Control characters and empty glyphs leave their
                // slots unused.
                _fontTextureMapping.TextureId = page.Texture.Id;
                _fontTextureMapping.MultiQuad.Resize(text.Length);

                for (int c = 0; c < text.Length; ++c)
                {
                    // Indexing the string yields UTF-16 units, so a surrogate pair is handled as
                    // two separate codes.
                    ushort charCode = text[c];

                    if (charCode == ctrlLF)
                    {
                        // The drawn extent is taken from the line before it resets, measured from
                        // the start. drawSize is gathered in 26.6 units and returned in pixels.
                        drawSize.Width = Math.Max(drawSize.Width, x - (startX << 6));
                        // A line feed adds one line to the height and moves the pen down; a
                        // carriage return only resets x.
                        drawSize.Height += newLineDist;
                        x = startX << 6;
                        y += newLineDist;
                        continue; //goto next char, return "line feed" is ignored
                    }
                    else if (charCode == ctrlCR)
                    {
                        drawSize.Width = Math.Max(drawSize.Width, x - (startX << 6));
                        x = startX << 6;
                        continue; //goto next char, return "carriage return" is ignored
                    }

                    // A null entry means this code has not been compiled for this page yet.
                    FtGlyphGeometry gg = page.Glyphs[charCode];

                    // CompileCharacter if this character is not available
                    if (gg == null)
                    {
                        // The scratch bitmap is one cell plus padding on each side, e.g. 18 by 18
                        // for a 16 by 16 cell.
                        Bitmap physBitmap = new Bitmap(page.ColumnWidth + (2 * TEXTURE_TILE_PADDING), page.LineHeight + (2 * TEXTURE_TILE_PADDING), PixelFormat.Format32bppArgb);
                        BitmapData physBitmapData = physBitmap.LockBits(new Rectangle(0, 0, physBitmap.Width, physBitmap.Height),
                                                                    ImageLockMode.ReadWrite,
                                                                    physBitmap.PixelFormat);
                        // Only the scratch target is passed, so the pixels land at the scratch
                        // bitmap's left edge and the page bitmap is not touched.
                        gg = CompileCharacter(page, charCode, characterSizeInPPEm, bold, outlineThickness, null, physBitmapData);

                        if (gg != null && gg.TextureExcerpt.Width != 0 && gg.TextureExcerpt.Height != 0)
                        {
                            // Uploads the scratch bitmap, including padding and empty area, at the
                            // excerpt origin, cut to the texture's edge; its rows are read at the
                            // scratch bitmap's full stride. Pixels beyond the glyph size are
                            // overwritten in the page texture as well.
                            GL.PixelStore(PixelStoreParameter.UnpackRowLength, physBitmapData.Width);
                            // The uploaded size is clamped at the texture edge, e.g. excerpt X 550
                            // in a 559-wide texture limits an 18-pixel scratch width to 9.
                            page.Texture.UpdateRegion(physBitmapData.Scan0, Math.Min(physBitmapData.Width, page.Texture.PhysicalWidth - gg.TextureExcerpt.X), Math.Min(physBitmapData.Height, page.Texture.PhysicalHeight - gg.TextureExcerpt.Y), gg.TextureExcerpt.X, gg.TextureExcerpt.Y);
                            GL.PixelStore(PixelStoreParameter.UnpackRowLength, 0);
                            page.Glyphs[charCode] = gg;  // insert compiled glyph in list
                        }

                        if (physBitmap != null)
                        {
                            physBitmap.UnlockBits(physBitmapData);
                            physBitmap.Dispose();
                        }
                    }

                    // Check, if there is something to render. (Missing charcode, control char, or no pixels for character)
                    if (gg == null || (gg.TextureExcerpt.Width == 0 || gg.TextureExcerpt.Height == 0))
                    {
                        // add and "empty" char
                        if (TextOrientation == LayoutDirection.Horizontal)
                            x += (newLineDist >> 1);
                        else
                            y += (newLineDist >> 1);

                        continue; //goto next char
                    }

                    // Texture coordinates are the excerpt's pixel origin divided by the texture
                    // size, e.g. X 18 of 559 gives about 0.032.
                    float u1 = (float)gg.TextureExcerpt.X / texWidth;
                    float v1 = (float)gg.TextureExcerpt.Y / texHeight;

                    // The texture span is the glyph's width and a full line, matching the em-high
                    // quad below, in either layout.
                    float u2 = u1 + (float)(gg.TextureExcerpt.Width) / texWidth;
                    // spaceDY is the line height plus one padding over the texture height, e.g.
                    // 17/137, about 0.124.
                    float v2 = v1 + spaceDY;

                    // A zero metric width falls back to one em in vertical layout and half an em in
                    // horizontal layout, in 26.6 units (<< 6 is 1 px, << 5 is half).
                    int glyphWidth = (gg.Metrics26Dot6.Width == 0) ? ((TextOrientation == LayoutDirection.Vertical) ? (int)characterSizeInPPEm << 6 : (int)characterSizeInPPEm << 5) : gg.Metrics26Dot6.Width;

                    // The quad is placed and sized as in horizontal layout in either layout, and
                    // the shift by 6 converts back to whole pixels for the quad corners.
                    long x1 = (x + gg.Metrics26Dot6.HorzBearingX) >> 6;
                    // The pen and bearing are added in 26.6 units, and the shift by 6 truncates to
                    // whole pixels, e.g. 640+64 gives 11 and y 1024 gives 16.
                    long y1 = y >> 6;

                    // The quad is the glyph width in whole pixels (560 units become 8) and exactly
                    // one em high.
                    long x2 = x1 + (glyphWidth >> 6);
                    long y2 = y1 + characterSizeInPPEm;

                    // Resize must have been called earlier in this call, because the buffer arrays
                    // are created there.
                    _fontTextureMapping.MultiQuad.Push(u1, v1, u2, v2, x1, y1, x2, y2);

                    if (applyKerning)
                    {
                        FT_Vector kernPair = new FT_Vector();
                        // Kerning uses the previous UTF-16 unit, which can be a line break or
                        // another control code.
                        if (c > 0)
                            kernPair = GetKerning(text[c - 1], charCode, characterSizeInPPEm);
                        if (shrink)
                        {
                            // Shrinking subtracts a twelfth of the advance with integer division,
                            // e.g. 576 becomes 576 - 48 = 528, plus the kerning offset.
                            if (TextOrientation == LayoutDirection.Horizontal) x += gg.Metrics26Dot6.HorzAdvance + (int)kernPair.x - (gg.Metrics26Dot6.HorzAdvance / 12); else y += gg.Metrics26Dot6.VertAdvance + (int)kernPair.y - (gg.Metrics26Dot6.VertAdvance / 12);
                        }
                        else
                        {
                            if (TextOrientation == LayoutDirection.Horizontal) x += gg.Metrics26Dot6.HorzAdvance + (int)kernPair.x; else y += gg.Metrics26Dot6.VertAdvance + (int)kernPair.y;
                        }
                    }
                    else
                    {
                        if (shrink)
                        {
                            if (TextOrientation == LayoutDirection.Horizontal) x += gg.Metrics26Dot6.HorzAdvance - (gg.Metrics26Dot6.HorzAdvance / 12); else y += gg.Metrics26Dot6.VertAdvance - (gg.Metrics26Dot6.VertAdvance / 12);
                        }
                        else
                        {
                            if (TextOrientation == LayoutDirection.Horizontal) x += gg.Metrics26Dot6.HorzAdvance; else y += gg.Metrics26Dot6.VertAdvance;
                        }
                    }
                }
                // The last line is measured here as well, so "ab\ncd" at size 16 gives two lines,
                // a height of 2048 units.
                drawSize.Width = Math.Max(drawSize.Width, x - (startX << 6));
                drawSize.Height += newLineDist;

                // Make it play!
                _fontTextureMapping.Play();

            }
            catch (Exception e)
            {
                // The exception is logged and then rethrown as it is.
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
                throw;
            }
            // The shift back to pixels truncates, e.g. 1023 units give 15 px.
            return new Size(drawSize.Width >> 6, drawSize.Height >> 6);
        }

        /// <summary>
        /// Holds the texture id and the quad buffer for one string, and draws the quads with
        /// blending and texturing in a top-left origin pixel projection, restoring both matrices
        /// afterwards.
        /// </summary>
        public class GlFontTextureMapping : GlCommand
        {
            private int _texture_id;
            private HelperMultiQuadFL _multiQuad;

            public GlFontTextureMapping()
            {
                MultiQuad = new HelperMultiQuadFL();
            }

            public int TextureId { get => _texture_id; set => _texture_id = value; }
            public HelperMultiQuadFL MultiQuad { get => _multiQuad; private set => _multiQuad = value; }

            public void Play()
            {
                // Id 0 is treated as not set, so Play refuses to draw without a page texture.
                if (TextureId == 0)
                    throw new System.NotSupportedException("Texture id not set.");

                // Set views and proj - - -
                GL.PushAttrib(AttribMask.TransformBit);  // get some needed values first
                // With viewport 0, 0, 800, 600 the projection spans x from 0 to 800 and y from 0
                // at the top to 600 at the bottom, so quad coordinates are window pixels.
                int[] viewport = new int[4];
                GL.GetInteger(GetPName.Viewport, viewport);

                // view port
                GL.MatrixMode(MatrixMode.Projection); // load projection matrix onto view
                GL.PushMatrix();
                GL.LoadIdentity();
                GL.Ortho(viewport[0], viewport[2], viewport[3], viewport[1], -1, 1);
                // TransformBit includes the matrix mode, so popping it restores the previous mode
                // while the pushed projection matrix stays in place.
                GL.PopAttrib();

                // An identity modelview means the quad corners are used directly as pixel
                // positions.
                GL.MatrixMode(MatrixMode.Modelview);
                GL.PushMatrix();
                GL.LoadIdentity();


                GL.Enable(EnableCap.Blend);
                // Standard alpha blending; since colour and alpha carry the same coverage, glyph
                // edges fade out smoothly.
                GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
                GL.Enable(EnableCap.Texture2D);
                GL.BindTexture(TextureTarget.Texture2D, TextureId);
                // Linear filtering is set on the bound texture at every draw.
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);

                // MultiQuad.Play issues four vertices per quad, so it has to run between Begin and
                // End with Quads.
                GL.Begin(PrimitiveType.Quads);
                MultiQuad.Play(); // this is the "render" button in the preload step - finally
                GL.End();



                // Texturing and blending are switched off afterwards, whatever state they were in
                // before.
                GL.Disable(EnableCap.Texture2D);
                GL.Disable(EnableCap.Blend);


                // get-back old state - - -
                GL.PopMatrix();
                // The modelview matrix is popped first while it is current; the projection pop is
                // wrapped in an attribute push so the matrix mode returns to its earlier value.
                GL.PushAttrib(AttribMask.TransformBit);
                GL.MatrixMode(MatrixMode.Projection);
                GL.PopMatrix();
                GL.PopAttrib();
            }
        }

        /// <summary>
        /// Stores quads as parallel arrays with a fill count: Resize sets the capacity and empties
        /// the buffer, Push appends one quad, and Play issues the stored quads.
        /// </summary>
        public class HelperMultiQuadFL : GlCommand
        {
            // channel X and Y
            private int used = 0;
            /// <summary>
            /// Corner 1 holds the top-left texture coordinates and corner 2 the bottom-right ones.
            /// </summary>
            private float[] _s1;
            private float[] _t1;
            private float[] _s2;
            private float[] _t2;

            // cell X and Y
            private long[] _x1;
            /// <summary>
            /// Screen corners in pixels, with 1 at the top left and 2 at the bottom right.
            /// </summary>
            private long[] _y1;
            private long[] _x2;
            private long[] _y2;

            public HelperMultiQuadFL()
            {

            }

            public void Resize(int size)
            {
                // The count is always reset, but the arrays are rebuilt only when the size
                // changes, so strings of the same length reuse them; old entries past the count
                // are never drawn.
                used = 0;
                if (_s1 != null && _s1.Length == size)
                    return;

                _s1 = new float[size];
                _t1 = new float[size];
                _s2 = new float[size];
                _t2 = new float[size];

                _x1 = new long[size];
                _y1 = new long[size];
                _x2 = new long[size];
                _y2 = new long[size];
            }

            public void Push(float s1, float t1, float s2, float t2, long x1, long y1, long x2, long y2)
            {
                // Pushing beyond the size given to Resize throws instead of growing the arrays.
                if (used >= _s1.Length)
                    throw new OverflowException();

                _s1[used] = s1;
                _t1[used] = t1;
                _s2[used] = s2;
                _t2[used] = t2;

                _x1[used] = x1;
                _y1[used] = y1;
                _x2[used] = x2;
                _y2[used] = y2;
                used++;
            }

            public void Play()
            {
                // Vertices go bottom-left, bottom-right, top-right, top-left. Since larger y is
                // lower on screen and t1 belongs to the bitmap's upper rows, the glyph appears
                // upright.
                for (int i = 0; (i < used); i++)
                {
                    GL.TexCoord2(_s1[i], _t2[i]);
                    GL.Vertex2((float)_x1[i], (float)_y2[i]);

                    GL.TexCoord2(_s2[i], _t2[i]);
                    GL.Vertex2((float)_x2[i], (float)_y2[i]);

                    GL.TexCoord2(_s2[i], _t1[i]);
                    GL.Vertex2((float)_x2[i], (float)_y1[i]);

                    GL.TexCoord2(_s1[i], _t1[i]);
                    GL.Vertex2((float)_x1[i], (float)_y1[i]);
                }
            }
        }

        /// <summary>
        /// Names the dictionary type of page index to page used for _pages.
        /// </summary>
        private class GlyphPageTable : Dictionary<ulong, FtFontPage> { }

        /// <summary>
        /// Selects whether DrawString advances the pen horizontally or vertically.
        /// </summary>
        public enum LayoutDirection
        {
            Horizontal, Vertical
        };
    }
}
