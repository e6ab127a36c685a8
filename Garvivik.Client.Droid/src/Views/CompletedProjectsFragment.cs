/*
 * Declares the completed-projects tab fragment. It needs a started application, shows the
 * home-as-up button, inflates its own layout and takes its title from the services-view resources.
 */
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views;

public partial class CompletedProjectsFragment : MainTabContentFragment<CompletedProjectsFragment.Args, CompletedProjectsViewModel>
{
    public class Args : FragmentArgs<CompletedProjectsFragment>
    {
    }

    private RecyclerView? _recyclerView;
    private View? _emptyView;

    protected override bool RequireApplicationStarted => true;

    /// <summary>
    /// Passing 2 picks the plural form of the title, and a missing resource entry becomes an empty
    /// string before it is pluralized.
    /// </summary>
    public override string Title => (ResourcesProvider.ServicesView.CompletedProjects?.Title ?? string.Empty).Pluralize(2);

    public override bool DisplayHomeAsUp => true;

    protected override int LayoutResource => Resource.Layout.fragment_completed_projects;
}
