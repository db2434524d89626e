/*
 * Maps ushort character codes to glyph geometry. Codes below the constructor's range use a fixed
 * array, and higher codes use a dictionary. With a range of 256, 65 is stored in the array and
 * 0x4E2D in the dictionary. A missing entry reads as null.
 */
using System.Collections.Generic;

namespace SfmlFreeType {
    public class FtGlyphTable {
        /// <summary>
        /// Private so that no instance can exist without both stores allocated.
        /// </summary>
        private FtGlyphTable() {
        }

        public FtGlyphTable(ushort initialCharacterRange) {
            _initialData = new FtGlyphGeometry[initialCharacterRange];
            _moreData = new Dictionary<ushort, FtGlyphGeometry>();
        }

        /// <summary>
        /// Clear keeps the array's length and only nulls its slots.
        /// </summary>
        public void Clear()
        {
            for(int i=0; i<_initialData.Length; ++i)
                _initialData[i] = null;
            _moreData.Clear();
        }

        public FtGlyphGeometry this[ushort index] {
            get {
                if(index < _initialData.LongLength) return _initialData[index];
                FtGlyphGeometry result;
                if(_moreData.TryGetValue(index, out result))
                    return result;
                // Both an unset array slot and an absent dictionary key return null, so callers
                // cannot tell the two cases apart.
                return null;
            }
            set {
                if(index < _initialData.LongLength) _initialData[index] = value;
                else _moreData[index] = value;
            }
        }

        private FtGlyphGeometry[] _initialData;
        private Dictionary<ushort, FtGlyphGeometry> _moreData;
    }
}
