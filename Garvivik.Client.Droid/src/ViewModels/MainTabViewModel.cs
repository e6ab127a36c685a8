/*
 * Tracks which main tab is selected and whether the miscellaneous tab shows a "new" icon. Only the
 * selected tab is saved to state. Each preparation sets the tab and then subscribes again to
 * application update notifications. On each notification, the icon flag is recomputed from the
 * update count and from whether the settings button should be promoted.
 */
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class MainTabViewModel : MessagePackViewModelBase<MainTabViewModel.SerializableData>
    {
        /// <summary>
        /// Holds the current update-notification subscription. Assigning a new one disposes the
        /// previous one, so repeated preparations never stack handlers. Because it is added to
        /// Disposables, it also ends when the view model is disposed.
        /// </summary>
        private readonly SerialDisposable _newIconListener;
        public ReactiveProperty<MainTabContentKind> SelectedContentKind { get; } = new ReactiveProperty<MainTabContentKind>(MainTabContentKind.Calendar);
        public IReadOnlyReactiveProperty<bool> HasMiscellaneousNewIcon => _hasMiscellaneousNewIcon;
        /// <summary>
        /// Is kept in a field only so the icon computation can read it back. Nothing outside the
        /// subscription handler sets it.
        /// </summary>
        private readonly ReactiveProperty<bool> _shouldPromoteSettingsButton = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<bool> _hasMiscellaneousNewIcon = new ReactiveProperty<bool>();

        public MainTabViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
            _newIconListener = new SerialDisposable().AddTo(Disposables);
        }

        public Task InitializeAsync(MainTabContentKind selectedContentKind)
        {
            return PrepareAsync(new SerializableData
            {
                SelectedContentKind = selectedContentKind
            });
        }

        protected override SerializableData GetSerializableData()
        {
            return new SerializableData
            {
                SelectedContentKind = SelectedContentKind.Value
            };
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            return ProfilerHelper.Run(() =>
            {
                using (var s = ProfilerSession?.CreateChildSession(nameof(PrepareCoreAsync), PlatformProfilerCategory.CustomViewLifecycle))
                {
                    using (s?.Profile(nameof(SelectedContentKind), ProfilerCategory.Logics))
                    {
                        SelectedContentKind.Value = data.SelectedContentKind;
                    }

                    using (s?.Profile(nameof(HasMiscellaneousNewIcon), ProfilerCategory.Logics))
                    {
                        // Replaces any earlier subscription. The icon value is computed only when
                        // an update is published, not at the moment of subscribing.
                        _newIconListener.Disposable = GarvivikApplication.Current.UpdateNotification.Updates
                            .SubscribeWeakOnOriginalThread(x =>
                            {
                                _shouldPromoteSettingsButton.Value = new Miscellaneous().ShouldPromoteSettingsButton();
                                // For example, zero pending updates with no settings promotion
                                // gives false, while three updates, or zero updates with
                                // promotion, gives true.
                                _hasMiscellaneousNewIcon.Value = x.Count > 0 || _shouldPromoteSettingsButton.Value;
                            });
                    }
                }
            }, ProfilerSession);
        }

        [MessagePackObject]
        public class SerializableData
        {
            /// <summary>
            /// MessagePack stores this field under integer key 0. Changing the key or its type
            /// would stop previously saved bundles from deserializing into this class.
            /// </summary>
            [Key(0)]
            public MainTabContentKind SelectedContentKind { get; set; }
        }
    }
}
