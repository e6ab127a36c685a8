/*
 * Immutable pairing of a stamp with the way it was selected.
 */
using Garvivik.Client.Logics.Domains.Calendar;

namespace Garvivik.Client.Droid.ViewModels
{
	public readonly struct SelectedStamp
	{
		public Stamp Stamp { get; }
		public StampSelectionType SelectionType { get; }
		public SelectedStamp(Stamp stamp, StampSelectionType selectionType)
		{
			this.Stamp = stamp;
			this.SelectionType = selectionType;
		}
	}
}
