using System.Text.Json;
using System.Text.Json.Serialization;

using Android.Content;
using Android.Views;

using AndroidX.Core.Content;
using AndroidX.Core.Graphics;
using AndroidX.ViewPager2.Adapter;
using AndroidX.ViewPager2.Widget;

using Google.Android.Material.AppBar;
using Google.Android.Material.Tabs;

using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
	public partial class DiaryNoteFragment : MainTabContentFragment<DiaryNoteFragment.Args, EmptyViewModel>
	{
		#region DiaryNoteFragmentPageAdapter

		/// <summary>
		/// Supplies a fixed number of pages to the view pager.
		/// </summary>
		private partial class DiaryNoteFragmentPageAdapter : FragmentStateAdapter
		{
			/// <summary>
			/// Exactly two pages; a page index at or above 2 is never asked for.
			/// </summary>
			public override int ItemCount => 2;
		}

		#endregion DiaryNoteFragmentPageAdapter
	}
}
