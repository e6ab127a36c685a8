/*
 * Turns diary records into one flat list for a sectioned view, with a month header in front of the
 * diaries of each month. Both CreateItems overloads reduce their inputs to (diary, images) pairs
 * and pass them to CreateItemsCore. Each entry carries its position in its section, so a view can
 * style first items differently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Diary;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Droid.ViewModels
{
    /// <summary>
    /// Items for the list, told apart by Type so an adapter can pick a layout without type checks.
    /// </summary>
    public abstract class DiaryListViewItem
    {
        public enum ItemType
        {
            Diary,
            MonthSection
        }

        public abstract ItemType Type { get; }

        public class Diary: DiaryListViewItem
        {
            private readonly DiaryData _data;
            /// <summary>
            /// Zero-based position of this diary among the diaries of its month, set by
            /// CreateItemsCore.
            /// </summary>
            private readonly int _indexInSection;

            public override ItemType Type => ItemType.Diary;

            public ClientDiaryId Id => _data.DiaryId;

            public UserDate Date => _data.Date;

            public string Body => _data.Body;

            public IReadOnlyList<AttachmentFileListItem> Images { get; }

            public bool IsFirstItemInSection => _indexInSection == 0;

            public Diary(DiaryData data, IReadOnlyList<AttachmentFileListItem> images, int indexInSection)
            {
                _data = data;
                Images = images;
                _indexInSection = indexInSection;
            }
        }

        public class MonthSection: DiaryListViewItem
        {
            /// <summary>
            /// Zero-based position of this month among all sections; only the first header reports
            /// IsFirstItem.
            /// </summary>
            private readonly int _sectionIndex;

            public override ItemType Type => ItemType.MonthSection;

            public UserMonth Month { get; }

            public bool IsFirstItem => _sectionIndex == 0;

            public MonthSection(UserMonth month, int sectionIndex)
            {
                _sectionIndex = sectionIndex;
                Month = month;
            }
        }
        
        public static IReadOnlyList<DiaryListViewItem> CreateItems(IEnumerable<DiaryListItem> items) => CreateItemsCore(items.Select(x => (x.Diary, x.Images)));

        public static IReadOnlyList<DiaryListViewItem> CreateItems(IEnumerable<DiarySearchItem> items) => CreateItemsCore(items.Select(x => (x.Diary, x.Images)));

        /// <summary>
        /// GroupBy collects all diaries of a month into one group, even when they are not adjacent
        /// in the input, and orders groups by the first diary of each month. Each group becomes its
        /// header followed by its diaries. For example, three diaries in one month and one in the
        /// next give header, three diaries, header, one diary: six items, with indexInSection 0 to
        /// 2 and then 0. Empty input gives an empty array.
        /// </summary>
        private static IReadOnlyList<DiaryListViewItem> CreateItemsCore(IEnumerable<(DiaryData, IReadOnlyList<AttachmentFileListItem>)> items)
            => items
                .GroupBy(x => new UserMonth(x.Item1.Date.Year, x.Item1.Date.Month))
                .SelectMany((group, sectionIndex) => group
                    .Select((item, indexInSection) => new Diary(item.Item1, item.Item2, indexInSection))
                    .OfType<DiaryListViewItem>()
                    .StartWith(new MonthSection(group.Key, sectionIndex))
                )
                .ToArray();
    }
}
