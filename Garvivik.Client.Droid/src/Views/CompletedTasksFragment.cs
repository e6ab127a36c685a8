/*
 * Declares the completed-tasks tab fragment in the same shape as the completed-projects one, with
 * a material button field added beside the recycler view and empty-state view; it needs a started
 * application and shows home-as-up.
 */
using Android.Content;
using Android.Net;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Button;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views;

public partial class CompletedTasksFragment : MainTabContentFragment<CompletedTasksFragment.Args, CompletedTasksViewModel>
{
    public class Args : FragmentArgs<CompletedTasksFragment>
    {
    }

    private MaterialButton? _termSelectionButton;
    private RecyclerView? _recyclerView;
    private View? _emptyView;

    protected override bool RequireApplicationStarted => true;

    /// <summary>
    /// The count 2 selects the plural form, and a null title entry falls back to an empty string
    /// first.
    /// </summary>
    public override string Title => (ResourcesProvider.ServicesView.CompletedTasks?.Title ?? string.Empty).Pluralize(2);

    public override bool DisplayHomeAsUp => true;

    protected override int LayoutResource => Resource.Layout.fragment_completed_tasks;
}
