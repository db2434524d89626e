/*
 * Holds the state for one character size of a glyph texture: the glyph table, the texture, the
 * list of texture rows and the metrics for that size. The constructor starts with a single row at
 * the top and sets NextRowY past it. Texture and NextRowY can be changed only by code in the same
 * assembly.
 */
using System.Collections.Generic;

namespace SfmlFreeType {
	public class FtFontPage {
		private FtGlyphTable _glyphTable;
		private FtTexture _texture;
		private int _nextRowY;
		private List<FtTextureRow> _rows;
		private uint _characterSize;
		private short _horzAscender;
		private short _horzDescender;
		private short _vertAscender;
		private short _vertDescender;
		private short _lineHeight;
		private short _columnWidth;

		private FtFontPage () {}

		/// <summary>
		/// Parameters come in the order vertical ascender, vertical descender, line height,
		/// horizontal ascender, horizontal descender, column width; all of these are short, so a
		/// swapped argument still compiles.
		/// </summary>
		public FtFontPage (uint characterSize, short vertAscender, short vertDescender, 
			short lineHeight, short horzAscender, short horzDescender, short columnWidth, 
			int tilePadding, ushort initialGlyphTableCharacterRange) {

			CharacterSize = characterSize;
			VertAscender = vertAscender;
			VertDescender = vertDescender;
			LineHeight = lineHeight;
			HorzAscender = horzAscender;
			HorzDescender = horzDescender;
			ColumnWidth = columnWidth;
			Glyphs = new FtGlyphTable (initialGlyphTableCharacterRange);
			Rows = new List<FtTextureRow> ();
			// With lineHeight 20 and tilePadding 2, the first row spans y 0 to 19 and NextRowY
			// becomes 22, leaving a padding gap before the next row.
			Rows.Add (new FtTextureRow (0, lineHeight));
			NextRowY = lineHeight + tilePadding;
		} 

		public FtGlyphTable Glyphs { get { return _glyphTable; } private set { _glyphTable = value; } }
		///<summary>raw opengl texture (new object) for sfml usage</summary>
		public FtTexture Texture { get { return _texture; } internal set { _texture = value; } }
		public int NextRowY { get { return _nextRowY; } internal set { _nextRowY = value; } }
		public List<FtTextureRow> Rows { get { return _rows; } private set { _rows = value; } }
		public uint CharacterSize { get { return _characterSize; } private set { _characterSize = value; } }
		public short HorzAscender { get { return _horzAscender; } private set { _horzAscender = value; } }
		public short HorzDescender { get { return _horzDescender; } private set { _horzDescender = value; } }
		public short VertAscender { get { return _vertAscender; } private set { _vertAscender = value; } }
		public short VertDescender { get { return _vertDescender; } private set { _vertDescender = value; } }
		public short LineHeight { get { return _lineHeight; } private set { _lineHeight = value; } }
		public short ColumnWidth { get { return _columnWidth; } private set { _columnWidth = value; } }
		/// <summary>
		/// The difference is computed in int and cast back to short, which wraps without error if
		/// the span exceeds 32767.
		/// </summary>
		public short GlyphWidth { get { return (short)(HorzAscender - HorzDescender); } }
		public short GlyphHeight { get { return (short)(VertAscender - VertDescender); } }
	}
}
