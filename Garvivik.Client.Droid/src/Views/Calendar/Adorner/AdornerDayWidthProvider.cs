/*
 * Splits a pixel width into seven integer column widths whose sum equals the total, then maps
 * between x positions and columns. The constructor builds the width table once. GetIndex walks
 * that table to find the column under a point, and GetLeftAndWidth sums it to place a column. Both
 * read the same table, which is never modified after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Droid.Views.Calendar.Adorner
{
    public class AdornerDayWidthProvider
    {
        private readonly int _totalWidth;

        /// <summary>
        /// Maps column index 0 to 6 to its width in pixels; it is filled once in the constructor.
        /// </summary>
        private readonly IReadOnlyDictionary<int, int> _widthByIndex;

        public AdornerDayWidthProvider(int totalWidth)
        {
            _totalWidth = totalWidth;

            // Integer division leaves up to six spare pixels, which are handed out one each to
            // columns in a symmetric pattern. Each case adds exactly remainder extra pixels, so
            // the seven widths sum to totalWidth. For example, 100 gives dayWidth 14 and remainder
            // 2, so columns 0 and 6 get 15: 15 + 5×14 + 15 = 100.
            var dayWidth = totalWidth / 7;
            var remainder = totalWidth % 7;
            var dictionary = new Dictionary<int, int>();
            switch (remainder)
            {
                case 0:
                    dictionary[0] = dayWidth;
                    dictionary[1] = dayWidth;
                    dictionary[2] = dayWidth;
                    dictionary[3] = dayWidth;
                    dictionary[4] = dayWidth;
                    dictionary[5] = dayWidth;
                    dictionary[6] = dayWidth;
                    break;
                case 1:
                    dictionary[0] = dayWidth;
                    dictionary[1] = dayWidth;
                    dictionary[2] = dayWidth;
                    dictionary[3] = dayWidth + 1;
                    dictionary[4] = dayWidth;
                    dictionary[5] = dayWidth;
                    dictionary[6] = dayWidth;
                    break;
                case 2:
                    dictionary[0] = dayWidth + 1;
                    dictionary[1] = dayWidth;
                    dictionary[2] = dayWidth;
                    dictionary[3] = dayWidth;
                    dictionary[4] = dayWidth;
                    dictionary[5] = dayWidth;
                    dictionary[6] = dayWidth + 1;
                    break;
                case 3:
                    dictionary[0] = dayWidth;
                    dictionary[1] = dayWidth + 1;
                    dictionary[2] = dayWidth;
                    dictionary[3] = dayWidth + 1;
                    dictionary[4] = dayWidth;
                    dictionary[5] = dayWidth + 1;
                    dictionary[6] = dayWidth;
                    break;
                case 4:
                    dictionary[0] = dayWidth + 1;
                    dictionary[1] = dayWidth;
                    dictionary[2] = dayWidth + 1;
                    dictionary[3] = dayWidth;
                    dictionary[4] = dayWidth + 1;
                    dictionary[5] = dayWidth;
                    dictionary[6] = dayWidth + 1;
                    break;
                case 5:
                    dictionary[0] = dayWidth;
                    dictionary[1] = dayWidth + 1;
                    dictionary[2] = dayWidth + 1;
                    dictionary[3] = dayWidth + 1;
                    dictionary[4] = dayWidth + 1;
                    dictionary[5] = dayWidth + 1;
                    dictionary[6] = dayWidth;
                    break;
                case 6:
                    dictionary[0] = dayWidth + 1;
                    dictionary[1] = dayWidth + 1;
                    dictionary[2] = dayWidth + 1;
                    dictionary[3] = dayWidth;
                    dictionary[4] = dayWidth + 1;
                    dictionary[5] = dayWidth + 1;
                    dictionary[6] = dayWidth + 1;
                    break;
            }

            _widthByIndex = dictionary;
        }

        /// <summary>
        /// Subtracts column widths from left to right until the position goes negative; that column
        /// contains the point. With widths 15, 14, 14 and so on, a position of 30 leaves 15, then
        /// 1, then -13, giving index 2. A negative position yields 0, and a position at or past the
        /// total width falls through to the last column.
        /// </summary>
        public int GetIndex(int positionX)
        {
            for (var i = 0; i < _widthByIndex.Count; i++)
            {
                positionX -= _widthByIndex[i];
                if (positionX < 0)
                {
                    return i;
                }
            }

            return _widthByIndex.Count - 1;
        }

        public (int left, int width) GetLeftAndWidth(int index)
        {
            // Only indices 0 to 6 exist in the table; anything else throws.
            if (index < 0)
            {
                throw new ArgumentException();
            }

            if (index >= _widthByIndex.Count)
            {
                throw new ArgumentException();
            }

            // Column 6 is placed from the right edge and the others by summing the widths before
            // them. Because the widths sum to the total, both give the same left offset; for
            // example, column 6 of a 100-pixel width starts at 85.
            switch (index)
            {
                case 0:
                    return (0, _widthByIndex[0]);
                case 6:
                    return (_totalWidth - _widthByIndex[6], _widthByIndex[6]);
                default:
                    var left = 0;
                    for (int i = 0; i < index; i++)
                    {
                        left += _widthByIndex[i];
                    }
                    return (left, _widthByIndex[index]);
            }
        }
    }
}
