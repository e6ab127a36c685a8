using System.Threading.Tasks;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    /// <summary>
    /// This interface represents menu row or table view cell.
    /// It can be touched as a "button".
    /// </summary>
    public interface IListViewItem
    {
        /// <summary>
        /// IsClickable is fixed, while Enabled can change over time.
        /// </summary>
        bool IsClickable { get; }
        bool HasDivider { get; }

        IReadOnlyReactiveProperty<bool> IsVisible { get; }
        IReadOnlyReactiveProperty<bool> Enabled { get; }

        /// <summary>
        /// Picks the row layout. Rows with different layouts need different values.
        /// </summary>
        int ViewType { get; }

        /// <summary>
        /// Run when the row is tapped.
        /// </summary>
        Task OnClick();
    }
}
