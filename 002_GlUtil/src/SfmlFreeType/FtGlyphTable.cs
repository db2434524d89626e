/*
 * Maps a ulong key to glyph geometry, keeping keys below the initial range in a fixed array and
 * larger keys in a dictionary. At and Set route by the same bound, and Clear empties both stores
 * while keeping the array's length.
 */
namespace SfmlFreeType
{
    using System.Collections.Generic;

    public class FtGlyphTable
    {
        private FtGlyphGeometry[] _initialData;
        private Dictionary<ulong, FtGlyphGeometry> _moreData;

        /// <summary>
        /// Blocks building a table from outside without its two stores.
        /// </summary>
        private FtGlyphTable() {}
        public FtGlyphTable(ulong initialCharacterRange)
        {
            _initialData = new FtGlyphGeometry[initialCharacterRange];
            _moreData = new Dictionary<ulong, FtGlyphGeometry>();
        }
        public void Clear()
        {
            for (int i = 0; i < _initialData.Length; i++)
            {
                _initialData[i] = null;
            }
            _moreData.Clear();
        }
        public FtGlyphGeometry At(ulong index)
        {
            // With a range of 256, key 65 reads array slot 65 and key 300 goes to the dictionary;
            // an empty slot and an absent key both give null.
            if (index < (ulong)_initialData.LongLength)
            {
                return _initialData[index];
            }

            FtGlyphGeometry ret;
            if (_moreData.TryGetValue(index, out ret))
            {
                return ret;
            }

            return null;
        }
        public void Set(ulong index, FtGlyphGeometry data)
        {
            if (index < (ulong)_initialData.LongLength)
            {
                _initialData[index] = data;
            }
            else
            {
                // A null here is still stored as an entry, unlike an array slot where null simply
                // marks it empty.
                _moreData[index] = data;
            }
        }
    }
}
