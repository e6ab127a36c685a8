using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
    public partial class DiaryEditViewModel
    {
        /// <summary>
        /// One page per date of the whole diary term; the selected position follows the selected
        /// date, so it is saved with it.
        /// </summary>
        partial class ByDateViewSource
        {
            public int ItemCount => _term.Count;

            /// <summary>
            /// A position outside the term throws, as the term's indexer does.
            /// </summary>
            public int SelectedPosition
            {
                get => _term.IndexOf(_selectedDate);
                set => _selectedDate = _term[value];
            }

            public DiaryEditItemViewModel.IDiaryItem this[int position] => new DiaryEditItemViewModel.DateDiaryItem(_term[position], _diarybookId, AppendBody);

            /// <summary>
            /// Only a date item of the same diary book is found; anything else gives -1.
            /// </summary>
            public int IndexOf(DiaryEditItemViewModel.IDiaryItem item)
                => item is DiaryEditItemViewModel.DateDiaryItem dateItem && dateItem.DiarybookId == _diarybookId ? _term.IndexOf(dateItem.Date) : -1;

            /// <summary>
            /// A date outside the term gives -1.
            /// </summary>
            public int IndexOf(UserDate date) => _term.IndexOf(date);
        }
    }
}
