/*
 * Immutable pair of an optional selected date and a drawer visibility, changed only by building
 * new values through the With methods.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
	public readonly partial struct DrawerState
	{
		public static DrawerState Hidden = new DrawerState(default, DrawerVisibility.Hidden);
		public UserDate? SelectedDate { get; }
		public DrawerVisibility Visibility { get; }
		public DrawerState(UserDate? selectedDate, DrawerVisibility visibility)
		{
			this.SelectedDate = selectedDate;
			this.Visibility = visibility;
		}
		/// <summary>
		/// Selecting a date opens a hidden drawer. Clearing the date, or selecting one while
		/// visibility is not Hidden, keeps the current visibility.
		/// </summary>
		public DrawerState WithSelectedDate(UserDate? newSelectedDate) => new DrawerState(newSelectedDate, newSelectedDate.HasValue && this.Visibility == DrawerVisibility.Hidden ? DrawerVisibility.Shown : this.Visibility);
		public DrawerState WithVisibility(DrawerVisibility newVisibility) => new DrawerState(this.SelectedDate, newVisibility);
		public override string ToString() => $"({this.SelectedDate}, {this.Visibility})";
	}
}
