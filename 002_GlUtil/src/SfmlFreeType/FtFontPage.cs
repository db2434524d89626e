/*
 * Holds the metrics, glyph table, texture and row layout of one font page used to pack glyph
 * images into a texture. FtFontPage starts with one FtTextureRow at the top and records in
 * NextRowY where the next row may begin, while each FtTextureRow tracks how much of its width is
 * already used.
 */
namespace SfmlFreeType
{
    using System;
    using System.Collections.Generic;
    using OpenTK.Graphics.OpenGL;
    using GlUtil;

    public class FtFontPage
    {
        private FtFontPage() { /* not available */ }

        public FtFontPage(
            UInt32 characterSize, Int16 vertAscender, Int16 vertDescender, Int16 lineHeight,
            Int16 horzAscender, Int16 horzDescender, Int16 columnWidth,
            Int32 tilePadding, UInt64 initialGlyphTableCharacterRange)
        {
            CharacterSize = characterSize;
            VertAscender = vertAscender;
            VertDescender = vertDescender;
            LineHeight = lineHeight;
            HorzAscender = horzAscender;
            HorzDescender = horzDescender;
            ColumnWidth = columnWidth;
            Glyphs = new FtGlyphTable(initialGlyphTableCharacterRange);

            Rows = new List<FtTextureRow>();
            Rows.Add(new FtTextureRow(0, lineHeight));
            // The next row starts below the first one plus padding: with lineHeight 20 and
            // tilePadding 2 it begins at y 22.
            NextRowY = lineHeight + tilePadding;
        }

        public FtGlyphTable Glyphs
        {
            get; private set;
        }
        /// <summary>
        /// The constructor does not set it, so it stays null until something in the same assembly
        /// assigns it.
        /// </summary>
        public FtTexture Texture
        {
            get; internal set;
        }
        public Int32 NextRowY
        {
            get; internal set;
        }
        public List<FtTextureRow> Rows
        {
            get; private set;
        }
        public UInt32 CharacterSize
        {
            get; private set;
        }
        public Int16 HorzAscender
        {
            get; private set;
        }
        public Int16 HorzDescender
        {
            get; private set;
        }
        public Int16 VertAscender
        {
            get; private set;
        }
        public Int16 VertDescender
        {
            get; private set;
        }
        public Int16 LineHeight
        {
            get; private set;
        }
        public Int16 ColumnWidth
        {
            get; private set;
        }
        public Int16 GlyphWidth
        {
            // Ascender minus descender, for example 12 − (−4) = 16 when the descender is negative;
            // the result is narrowed back to Int16.
            get { return (Int16)(HorzAscender - HorzDescender); }
        }
        public Int16 GlyphHeight
        {
            get { return (Int16)(VertAscender - VertDescender); }
        }
    } // FtFontPage

    public class FtTextureRow
    {
        private FtTextureRow() { /* not available */ }

        public FtTextureRow(Int32 rowTop, Int32 rowHeight)
        {
            // A new row starts empty; ConsumedWidth is the horizontal space already taken in it.
            ConsumedWidth = 0;
            Top = rowTop;
            Height = rowHeight;
        }

        public Int32 ConsumedWidth { get; set; }
        public Int32 Top { get; set; }
        public Int32 Height { get; set; }
    } // FtTextureRow
} // namespace SfmlFreeType
