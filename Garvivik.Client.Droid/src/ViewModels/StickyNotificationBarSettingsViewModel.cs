/*
 * Backs the sticky notification bar settings screen, keeping two flags in step with
 * StickyNotificationBar: whether its service is enabled and whether the bar is visible.
 * Preparation subscribes a listener that turns the visibility flag into a localized label, then
 * loads both flags. The setters write to StickyNotificationBar first and read visibility back, so
 * the exposed value is what the bar reports rather than what was requested. Each method finishes
 * synchronously and returns a completed task.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Notifications;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.ViewModels
{
    public class StickyNotificationBarSettingsViewModel : MessagePackViewModelBase<Unit>
    {
        private readonly ReactiveProperty<bool> _serviceEnabled = new ReactiveProperty<bool>();
        public IReadOnlyReactiveProperty<bool> ServiceEnabled => _serviceEnabled;
        
        /// <summary>
        /// Holds the current visibility subscription; assigning a new one disposes the previous
        /// one, so repeated preparation does not stack listeners.
        /// </summary>
        private readonly SerialDisposable              _stickyNotificationBarVisibilityListener = new SerialDisposable();
        private readonly ReactiveProperty<bool>        _stickyNotificationBarVisibility         = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<string>      _stickyNotificationBarVisibilityString   = new ReactiveProperty<string>("");
        public IReadOnlyReactiveProperty<bool>         StickyNotificationBarVisibility { get => _stickyNotificationBarVisibility; }
        public IReadOnlyReactiveProperty<string>       StickyNotificationBarVisibilityString { get => _stickyNotificationBarVisibilityString; }

        // ステータスバーに表示するかどうか
        
        public StickyNotificationBarSettingsViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
            // The listener and both visibility properties are released together with the view
            // model.
            Disposables.Add(_stickyNotificationBarVisibilityListener);
            Disposables.Add(_stickyNotificationBarVisibility);
            Disposables.Add(_stickyNotificationBarVisibilityString);
        }

        protected override Unit GetSerializableData()
        {
            return default(Unit);
        }

        public Task InitializeAsync()
        {
            return PrepareAsync(default(Unit));
        }
        
        protected override Task PrepareCoreAsync(Unit a)
        {
            // The listener is attached before the flags are loaded, so the visibility set just
            // below is turned into label text.
            _stickyNotificationBarVisibilityListener.Disposable = _stickyNotificationBarVisibility.SubscribeWeak(x =>
            {
                // True maps to the visible resource string and false to the hidden one.
                _stickyNotificationBarVisibilityString.Value = GetResourceString(x ? Resource.String.notification_setting_sticky_notification_bar_visible : Resource.String.notification_setting_sticky_notification_bar_hidden);
            });

            _serviceEnabled.Value = StickyNotificationBar.ServiceEnabled;
            // The flag takes what RefreshVisibility returns, so it shows the bar's reported state.
            _stickyNotificationBarVisibility.Value = StickyNotificationBar.Instance.RefreshVisibility();

            return Task.CompletedTask;
        }
        
        public Task SetServiceEnabledAsync(bool enabled)
        {
            // After the service setting changes, visibility is read back rather than left at its
            // earlier value.
            StickyNotificationBar.SetServiceEnabled(enabled);
            _serviceEnabled.Value = enabled;
            _stickyNotificationBarVisibility.Value = StickyNotificationBar.Instance.RefreshVisibility();

            return Task.CompletedTask;
        }
        
        /// <summary>
        /// The visibility flag takes whatever RefreshVisibility returns, which may differ from the
        /// requested value, while starting or stopping the service still follows the requested
        /// value.
        /// </summary>
        public Task SetStickyNotificationBarVisibilityAsync(bool visible)
        {
            // 表示設定を保存
            StickyNotificationBar.Instance.SetVisibility(visible);
            // 表示状態を取得
            _stickyNotificationBarVisibility.Value = StickyNotificationBar.Instance.RefreshVisibility();
            
            // サービスを開始・終了
            if (visible)
                StickyNotificationBar.Instance.StartOrUpdateService(StickyNotificationBar.Args.Default);
            else
                StickyNotificationBar.Instance.StopService();

            // All the work above has already run on the caller's thread before this completed task
            // is returned.
            return Task.CompletedTask;
        }
    }
}
