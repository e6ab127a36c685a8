/*
 * Hosts a TimeKeyboard control and passes its complete, unconfigured and time-selection actions on
 * to the fragment's listeners. Args carries two flags that reach the view model through
 * InitializeViewModel. SetupView turns those flags into button visibility, and the click handlers
 * check the same flags again before raising the fragment's events. The constructor rewires the
 * control each time a view is created, so every recreated view gets fresh handlers.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Views;
using AndroidX.Lifecycle;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    public class TimeKeyboardFragment :
        ViewModelFragmentBase<TimeKeyboardFragment.Args, TimeKeyboardViewModel>
    {
        /// <summary>
        /// Both properties carry MessagePack Key indices, so their order is fixed by those numbers;
        /// the parameterless Create enables both buttons.
        /// </summary>
        public class Args : FragmentArgs<TimeKeyboardFragment>
        {
            /// <summary>完了を表示するかどうか</summary>
            [Key(0)]
            public bool CanComplete { get; set; }
            /// <summary>未設定を表示するかどうか</summary>
            [Key(1)]
            public bool CanChooseUnconfigured { get; set; }
            
            public static Args Create() =>
                new Args
                {
                    CanComplete = true,
                    CanChooseUnconfigured = true
                };
            
            public static Args Create(bool canComplete, bool canChooseUnconfigured) =>
                new Args
                {
                    CanComplete = canComplete,
                    CanChooseUnconfigured = canChooseUnconfigured,
                };
        }
        
        /// <summary>
        /// Raised only while ViewModel.CanComplete is true, even if the control's button is
        /// clicked.
        /// </summary>
        public event EventHandler OnCompleteClick;
        /// <summary>
        /// Raised only while ViewModel.CanChooseUnconfigured is true.
        /// </summary>
        public event EventHandler OnUnconfiguredClick;
        
        /// <summary>
        /// The subject lives as long as the fragment, so subscribers to TimeSelected keep their
        /// subscription when the view is destroyed and rebuilt.
        /// </summary>
        private readonly Subject<string> _timeSelected = new Subject<string>();

        /// <summary>選択された時刻</summary>
        public IObservable<string> TimeSelected => _timeSelected.AsObservable();
        
        protected override int LayoutResource => Resource.Layout.fragment_time_keyboard;

        protected override bool RequireApplicationStarted { get; } = false;

        public TimeKeyboardFragment()
        {
            // This subscription is tied to LifetimeCleanable, but the forward from the control's
            // TimeSelected is tied to ViewCleanable and ends with each view.
            OnViewCreatedAsObservable
                .SubscribeWeakWithLogging(args =>
                {
                    var view = args.View.FindById<TimeKeyboard>(Resource.Id.time_keyboard);
                    view.OnCompleteClick += (s, e) =>
                    {
                        // The flag is read at click time, not when the handler is attached, so
                        // later view model values decide whether the event fires.
                        if (ViewModel.CanComplete)
                        {
                            OnCompleteClick?.Invoke(s, e);
                        }
                    };
                    view.OnUnconfiguredClick += (s, e) =>
                    {
                        if (ViewModel.CanChooseUnconfigured)
                        {
                            OnUnconfiguredClick?.Invoke(s, e);
                        }
                    };
                    view.TimeSelected
                        .SubscribeWeak(x => _timeSelected.OnNext(x))
                        .AddTo(ViewCleanable);
                })
                .AddTo(LifetimeCleanable);
        }


        protected override TimeKeyboardViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new TimeKeyboardViewModel(lifecycle);
        }

        protected override void InitializeViewModel(TimeKeyboardViewModel viewModel, Args args)
        {
            // InitializeAsync is started without being awaited, and any result it produces is
            // discarded here.
            viewModel.InitializeAsync(args.CanComplete, args.CanChooseUnconfigured).Forget();
        }

        protected override void SetupView(TimeKeyboardViewModel viewModel, View view)
        {
            var timeKeyboard = view.FindById<TimeKeyboard>(Resource.Id.time_keyboard);
            // ToViewState maps each boolean flag onto the control's visibility state for the
            // complete and unconfigured buttons.
            timeKeyboard.CompleteViewVisibility =
                viewModel.CanComplete.ToViewState();
            timeKeyboard.UnconfiguredViewVisibility =
                viewModel.CanChooseUnconfigured.ToViewState();
        }
    }
}
