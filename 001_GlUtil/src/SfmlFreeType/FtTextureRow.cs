/*
 * One row of the font page texture, given by its top y and its height, with ConsumedWidth starting
 * at zero; all three have public setters.
 */
namespace SfmlFreeType {
	public class FtTextureRow {
		private int _consumedWidth;
		private int _top;
		private int _height;

		private FtTextureRow () {}

		public FtTextureRow (int rowTop, int rowHeight) {
			ConsumedWidth = 0;
			Top = rowTop;
			Height = rowHeight;
		}
	
		public int ConsumedWidth { get { return _consumedWidth; }
			set { _consumedWidth = value; }
		}

		public int Top { get { return _top; }
			set { _top = value; }
		}

		public int Height { get { return _height; }
			set { _height = value; }
		}
	}
}
