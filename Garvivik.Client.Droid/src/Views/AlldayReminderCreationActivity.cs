/*
 * Runs an Android screen where the user sets a time and picks one date from the view model's
 * SelectableDates for an all-day reminder, then returns the choice to the caller as margin
 * minutes. InitializeViewModel starts the view model's asynchronous initialisation without waiting
 * for it. SetupView binds a radio-button list to SelectableDates and pushes each Time value into
 * the SingleTime control. Tapping a row marks that date's item as selected. The save menu action
 * waits until Prepared reports true before it finishes with Ok and ViewModel.GetMarginMinutes().
 * Back and up navigation both finish with Canceled and no margin.
 */
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared;
using MessagePack;
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// 終日リマインダー作成画面
    /// </summary>
    [Android.App.Activity(Label = "@string/view_common_reminder_creation", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AlldayReminderCreationActivity : ViewModelActivityBase<AlldayReminderCreationActivity.Args, AlldayReminderCreationViewModel>
    {
        /// <summary>
        /// アダプター
        /// </summary>
        Adapter _adapter;

        /// <summary>
        /// Time picker control found in OnViewCreated; it stays null until then, which is why the
        /// Time subscription in SetupView calls it through a null check.
        /// </summary>
        private SingleTime _singleTime;

        protected override bool RequireApplicationStarted => true;

        protected override ToolbarType ToolbarType => ToolbarType.Close;

        protected override bool RequireReloadOnResumed => false;

        /// <summary>
        /// レイアウトリソースを取得
        /// </summary>
        /// <value>
        /// レイアウトリソース
        /// </value>
        protected override int LayoutResource => Resource.Layout.alldayReminderCreation;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlldayReminderCreationActivity"/> class.
        /// </summary>
        public AlldayReminderCreationActivity()
        {
            // The save action is registered in the constructor so it is in place before the
            // toolbar menu is inflated.
            RegisterMenuAction(
                    Resource.Id.saveAction,
                    async _ =>
                    {
                        // Holds the save until Prepared yields true, so GetMarginMinutes is not
                        // read from a view model that has not reported itself ready; if Prepared
                        // never yields true, the activity stays open.
                        await ViewModel.Prepared.FirstAsync(x => x);

                        // 指定した時間を取得する
                        FinishWithResult(new Result() { Result = Android.App.Result.Ok, MarginMinutes = ViewModel.GetMarginMinutes() });
                    }
                );
        }

        /// <summary>
        /// ViewModelを作成する
        /// </summary>
        /// <param name="lifecycle"></param>
        /// <returns></returns>
        protected override AlldayReminderCreationViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            => new AlldayReminderCreationViewModel(lifecycle);

        /// <summary>
        /// 初期化引数を元にViewModelを初期化する
        /// </summary>
        /// <param name="viewModel">初期化するViewModel</param>
        /// <param name="args">初期化引数</param>
        protected override void InitializeViewModel(AlldayReminderCreationViewModel viewModel, Args args)
        {
            // Initialisation runs fire-and-forget; the save handler's wait on Prepared is what
            // covers the time before it completes.
            viewModel.InitializeAsync().Forget();
        }

        /// <summary>
        /// ビュー生成完了イベントハンドラ
        /// </summary>
        protected override void OnViewCreated()
        {
            // コントロールの取得
            this._singleTime = FindViewById<Controls.SingleTime>(Resource.Id.SingleTime);
            // Gives the picker the view model's Time together with its label resource; the
            // control's display is also refreshed from Time in SetupView.
            this._singleTime.SetupPicker(this, Resource.String.view_common_reminder, this.ViewModel.Time);
        }

        /// <summary>
        /// 画面セットアップ
        /// </summary>
        /// <param name="viewModel">ViewModel</param>
        protected override void SetupView(AlldayReminderCreationViewModel viewModel)
        {
            // コントロールの取得
            var recyclerView = FindViewById<RecyclerView>(Resource.Id.RecyclerView);

            // レコードビューにアダプター割りあて
            _adapter = new Adapter(ViewLifecycleOwner, viewModel);
            // One list row per SelectableDates entry, drawn by the nested Adapter.
            recyclerView.SetAdapter(_adapter);
            // A vertical, non-reversed list, so rows appear in the same order as SelectableDates.
            recyclerView.SetLayoutManager(new LinearLayoutManager(recyclerView.Context, LinearLayoutManager.Vertical, false));

            // The subscription is added to SetupViewCleanable, so it is released together with the
            // rest of this view setup.
            viewModel.Time.SubscribeWeakWithLogging(x =>
                {
                    this._singleTime?.Update(x);
                }).AddTo(SetupViewCleanable);
        }

        /// <summary>
        /// オプションメニュー生成イベントハンドラ
        /// </summary>
        /// <param name="menu">メニュー</param>
        /// <returns>結果</returns>
        public override bool OnCreateOptionsMenu(Android.Views.IMenu? menu)
        {
            // The toolbar gets the save menu and forwards action-view taps to this activity.
            MenuInflater.Inflate(Resource.Menu.toolbar_with_save, menu);
            menu?.SetActionViewItemSelected(this);

            // The save button lives inside the menu item's action view; each step is null-checked
            // because the menu, the item or its action view may be missing.
            var view = menu?.FindItem(Resource.Id.saveAction)?.ActionView?.FindViewById(Android.Resource.Id.Button1);
            if (view != null)
            {
                view.Enabled = true;
            }

            // The base result decides whether the menu is shown.
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// 戻るメニューのフックポイント
        /// </summary>
        /// <returns><c>false</c> 親画面への戻りを実施。<c>true</c>を返すと親画面に戻らない</returns>
        public override bool OnSupportNavigateUp()
        {
            // Up navigation goes through the same cancel path as the back button; returning true
            // stops the default parent navigation.
            OnBackPressed();
            return true;
        }

        /// <summary>
        /// 戻る　ボタンを押下時
        /// </summary>
        public override void OnBackPressed()
        {
            // Finishes without setting MarginMinutes, so the caller receives a Canceled result
            // whose margin is null.
            FinishWithResult(new Result() { Result = Android.App.Result.Canceled });
        }

        /// <summary>
        /// 画面遷移引数
        /// </summary>
        public class Args : ActivityArgs<AlldayReminderCreationActivity>
        {
        }

        /// <summary>
        /// 終日リマインダー作成画面結果
        /// </summary>
        [MessagePackObject()]
        public class Result : ViewResult
        {
            /// <summary>
            /// 通知日数
            /// </summary>
            /// <value>
            /// The margin minutes.
            /// </value>
            [Key(0)]
            public MarginMinutes? MarginMinutes { get; set; }
        }

        /// <summary>
        /// Shows each selectable date as a one-line row with a radio button whose checked state
        /// follows that item's IsSelected.
        /// </summary>
        private class Adapter : ViewModelRecyclerViewAdapter<AlldayReminderCreationViewModel>
        {
            public override int ItemCount => ViewModel.SelectableDates.Count;

            public Adapter(ILifecycleOwner owner, AlldayReminderCreationViewModel viewModel) : base(owner, viewModel)
            {
            }

            /// <summary>
            /// The item id is the position itself.
            /// </summary>
            public override long GetItemId(int position) => position;

            public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType)
            {
                var itemView = new OneLineWithRadioButtonItem(parent.Context);
                var holder = new ViewHolder(this, itemView);
                itemView.Click += (sender, e) =>
                {
                    // A holder that is not bound to a row reports a negative position; without
                    // this guard the list lookup below would go out of range.
                    if (holder.AdapterPosition < 0)
                        return;
                    var item = ViewModel.SelectableDates[holder.AdapterPosition];
                    // This only sets the tapped item to true; this handler never clears the other
                    // rows.
                    item.IsSelected.Value = true;
                };
                return holder;
            }

            public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
            {
                var value = ViewModel.SelectableDates[position];
                var typedHolder = (ViewHolder)holder;
                // The row title is the date formatted by ReminderHelper, and the icon is hidden.
                typedHolder.ItemView.Title = Garvivik.Client.Logics.Procedures.Reminder.ReminderHelper.ToDateString(value.Date);
                typedHolder.ItemView.IconVisibility = Android.Views.ViewStates.Gone;
                // The initial check state is set directly; the subscription below keeps it in step
                // with later changes.
                typedHolder.ItemView.Checked = value.IsSelected.Value;
                // Assigning to the SerialDisposable disposes the previous subscription, so a
                // recycled holder stops following the date it showed before.
                typedHolder.SelectionDisposable.Disposable = value.IsSelected
                    .SubscribeWeakWithLogging(x =>
                    {
                        typedHolder.ItemView.Checked = x;
                    });
            }

            private class ViewHolder : RecyclerViewViewHolder<OneLineWithRadioButtonItem>
            {
                public ViewHolder(ILifecycleOwner owner, OneLineWithRadioButtonItem itemView) : base(owner, itemView)
                {
                }

                /// <summary>
                /// Holds the current IsSelected subscription for this holder; it is replaced on
                /// every bind.
                /// </summary>
                public System.Reactive.Disposables.SerialDisposable SelectionDisposable { get; } = new System.Reactive.Disposables.SerialDisposable();
            }
        }
    }
}
