/*
 * Lets the user choose which projects to keep when the plan is downgraded, and reports that choice
 * through Selected. The adapter lists the view model's ProjectData with check boxes and toggles
 * IsSelected on tap, unless the view model reports that the maximum is already selected. It
 * reports each outcome through ItemSelected, so the fragment can refresh the save button's count
 * or push an error. The save menu action opens ConfirmDowngradeDialog; only on confirmation are
 * the selected ids collected and emitted with ToBasic. SetSaveText skips while the menu's button
 * is still null, so both SetupView and OnCreateOptionsMenu call it.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using MessagePack;
using AndroidX.Fragment.App;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using AndroidX.Annotations;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views.Controls;

namespace Garvivik.Client.Droid.Views
{
    public class ProjectToHoldSelectionFragment :
        ViewModelFragmentBase<ProjectToHoldSelectionFragment.Args, ProjectToHoldSelectionViewModel>
    {
        /// <summary>
        /// ToBasic picks the basic or free wording of the confirmation dialog and is passed back
        /// unchanged in Selected.
        /// </summary>
        public new class Args : FragmentArgs<ProjectToHoldSelectionFragment>
        {
            public Args(bool toBasic)
            {
                ToBasic = toBasic;
            }

            [Key(0)]
            public bool ToBasic { get; set; }
        }

        /// <summary>
        /// Outcome of a tap: either the selection changed, or a new selection was refused because
        /// the maximum was reached.
        /// </summary>
        private enum ItemSelectedResult
        {
            Select,
            IsMaxError
        }

        private class Adapter : ViewModelRecyclerViewAdapter<ProjectToHoldSelectionViewModel>
        {
            public IObservable<ItemSelectedResult> ItemSelected => _itemSelected.AsObservable();
            private readonly Subject<ItemSelectedResult> _itemSelected = new Subject<ItemSelectedResult>();

            protected override bool ReloadOnPrepared => true;

            public Adapter(ILifecycleOwner owner, ProjectToHoldSelectionViewModel viewModel) : base(owner, viewModel)
            {
            }

            public override int ItemCount => ViewModel.ProjectData.Count;

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var itemView = new OneLineWithCountAndCheckBoxListItem(parent.Context);
                var viewHolder = RecyclerViewViewHolder.FromView(this, itemView);

                // A negative AdapterPosition means the holder is no longer bound to an item, so
                // the tap is ignored. Deselecting is always allowed, and only selecting a new item
                // is checked against IsSelectedMax.
                itemView.Click += (sender, e) =>
                {
                    if (viewHolder.AdapterPosition < 0) return;
                    // 選択上限チェック
                    var data = GetItemFromPosition(viewHolder.AdapterPosition);
                    if (data.IsSelected == false && ViewModel.IsSelectedMax())
                    {
                        _itemSelected.OnNext(ItemSelectedResult.IsMaxError);
                        return;
                    }
                    data.IsSelected = !data.IsSelected;
                    NotifyItemChanged(viewHolder.AdapterPosition);
                    _itemSelected.OnNext(ItemSelectedResult.Select);
                };
                
                itemView.Icon = parent.Context.GetDrawable(Resource.Drawable.ic_library);

                // The title uses the theme's main color while the item is activated and gray
                // otherwise; OnBindViewHolder sets Activated from IsSelected, so selected rows are
                // highlighted.
                itemView.TitleColors = new Android.Content.Res.ColorStateList(
                    new int[][]
                    {
                        new int[] { Android.Resource.Attribute.StateActivated },
                        new int[] { -Android.Resource.Attribute.StateActivated },
                    }, new int[]
                {
                    parent.Context.GetGarvivikTheme().MainColor.ToInt32(),
                    KnownColors.Gray.ToAndroidColor()
                });
                return viewHolder;
            }

            private ProjectToHoldSelectionViewModel.ProjectSelectView GetItemFromPosition(int adapterPosition)
            {
                return ViewModel.ProjectData[adapterPosition];
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var listItem = (OneLineWithCountAndCheckBoxListItem)holder.ItemView;

                var item = GetItemFromPosition(position);
                listItem.IconTintList = Android.Content.Res.ColorStateList.ValueOf(item.IconColor);
                listItem.Title = item.Name;
                // The unfinished task count is hidden when it is zero, although the text is still
                // set.
                listItem.CountTextVisibility = item.UnfinishedTaskCount > 0 ? ViewStates.Visible : ViewStates.Gone;
                listItem.CountText = item.UnfinishedTaskCount.ToString();
                listItem.Checked = item.IsSelected;
                listItem.Activated = item.IsSelected;
                
            }
        }

        private Adapter _adapter;
        /// <summary>
        /// Emits once per confirmed save, with the ToBasic argument and the ids of the selected
        /// projects.
        /// </summary>
        public IObservable<(bool isToBasic, ClientProjectId[] projectIds)> Selected => _selected.AsObservable();
        private readonly Subject<(bool isToBasic, ClientProjectId[] projectIds)> _selected =
            new Subject<(bool isToBasic, ClientProjectId[] projectIds)>();

        protected override bool RequireReloadOnResumed => true;

        protected override int LayoutResource => Resource.Layout.fragment_project_to_hold_selection;

        protected override bool RequireApplicationStarted => true;

        [StringRes]
        public int TitleResourceId { get; } = Resource.String.runner_project_to_hold_selection_title;

        public ProjectToHoldSelectionFragment()
        {
            OnCreateAsObservable
                .SubscribeWeakWithLogging(_ =>
                {
                    // Set on create so the fragment's options menu, which holds the save button,
                    // gets built.
                    HasOptionsMenu = true;
                })
                .AddTo(LifetimeCleanable);

            OnViewCreatedAsObservable
                .SubscribeWeakWithLogging(_ =>
                {
                    // A new adapter is built for each created view, and its subscription is tied
                    // to ViewCleanable, so it ends with that view.
                    _adapter = new Adapter(ViewLifecycleOwner, ViewModel);

                    _adapter.ItemSelected.SubscribeWeakWithLogging(x =>
                    {
                        switch (x)
                        {
                            case ItemSelectedResult.Select:
                                SetSaveText();
                                break;
                            case ItemSelectedResult.IsMaxError:
                                GarvivikApplication.Current.GarvivikNotification.PushCritical(GetString(Resource.String.runner_withdraw_critical_select_max));
                                break;
                            default:
                                // Both enum values are handled, so this throws only for a value
                                // outside the enum.
                                throw new ArgumentOutOfRangeException(nameof(x), x, null);
                        }
                    }).AddTo(ViewCleanable);
                })
                .AddTo(LifetimeCleanable);

            RegisterMenuAction(Resource.Id.save_button, _ =>
            {
                // Saving does not emit right away; it first asks for confirmation through the
                // dialog below.
                ConfirmDowngradeDialog.Create(ViewModel, TypedArguments.ToBasic).ShowAsync(this).Forget();
            });

            this.RegisterOnViewResult<ConfirmDowngradeDialog.Result>(
                dialogResult => {
                    if (dialogResult.IsCanceled)
                    {
                        // キャンセルボタンの処理
                        return;
                    }
                    // The ids keep ProjectData's order, and the array is empty when nothing is
                    // selected.
                    var projectIds = ViewModel.ProjectData
                        .Where(x => x.IsSelected)
                        .Select(x => x.Id)
                        .ToArray();
                    _selected.OnNext((TypedArguments.ToBasic, projectIds));
                });
        }

        protected override ProjectToHoldSelectionViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            => new ProjectToHoldSelectionViewModel(lifecycle);

        protected override void InitializeViewModel(ProjectToHoldSelectionViewModel viewModel, Args args)
        {
            viewModel.InitializeAsync().Forget();
        }

        protected override void SetupView(ProjectToHoldSelectionViewModel viewModel, View view)
        {
            var listView = view.FindById<RecyclerView>(Resource.Id.project_list_view);
            listView.SetLayoutManager(new LinearLayoutManager(view.Context, LinearLayoutManager.Vertical, false));
            listView.SetAdapter(_adapter);

            SetSaveText();
        }

        private void SetSaveText()
        {
            // The button exists only after OnCreateOptionsMenu has run, and stays null if the menu
            // item has no such button.
            if (_saveButton == null)
            {
                return;
            }
            var selectedProjectCount = ViewModel.ProjectData.Count(x => x.IsSelected);
            // For example, with three projects selected the button reads the save label followed
            // by "(3個)".
            _saveButton.Text = string.Format("{0}({1}個)", GetString(Resource.String.runner_project_to_hold_selection_save), selectedProjectCount);
        }
        
        private Button _saveButton;
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.project_selection_menu, menu);

            menu.SetActionViewItemSelected(this);
            // The save button is the Button1 view inside the save item's action view; any missing
            // link in the chain leaves it null.
            _saveButton = menu.FindItem(Resource.Id.save_button)?.ActionView?.FindViewById<Button>(Android.Resource.Id.Button1);
            SetSaveText();
        }

        /// <summary>
        /// When CanMoreSelect is true, this shows the general confirmation with the cancel label;
        /// otherwise it shows the basic or free wording, chosen by isToBasic, with the next label.
        /// The dialog's own Result type tells the fragment's handler apart from other dialogs.
        /// </summary>
        public class ConfirmDowngradeDialog : OkCancelDialog
        {
            public static ConfirmDowngradeDialog Create(ProjectToHoldSelectionViewModel viewModel, bool isToBasic)
            {
                if (viewModel.CanMoreSelect())
                {
                    return Create<ConfirmDowngradeDialog, Result>(
                        Android.App.Application.Context.GetString(Resource.String.runner_withdraw_modal_confirmationbeforedowngrade_heading),
                        Android.App.Application.Context.GetString(Resource.String.runner_withdraw_modal_confirmationbeforedowngrade_description),
                        Android.App.Application.Context.GetString(Resource.String.runner_withdraw_modal_confirmationbeforedowngrade_cancel));
                }

                return Create<ConfirmDowngradeDialog, Result>(
                    Android.App.Application.Context.GetString(
                        isToBasic
                            ? Resource.String.runner_withdraw_modal_confirmationonlyonedowngrade_heading_basic
                            : Resource.String.runner_withdraw_modal_confirmationonlyonedowngrade_heading_free),
                    Android.App.Application.Context.GetString(
                        isToBasic
                            ? Resource.String.runner_withdraw_modal_confirmationonlyonedowngrade_description_basic
                            : Resource.String.runner_withdraw_modal_confirmationonlyonedowngrade_description_free),
                    Android.App.Application.Context.GetString(Resource.String.runner_withdraw_modal_confirmationbeforedowngrade_next));
            }

            public new class Result : AnonymousResult
            {
            }
        }
    }
}
