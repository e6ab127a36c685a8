/*
 * Shows a modal progress dialog whose message depends on a ProgressKind, with dots that cycle
 * every 200 ms and a frame animation. Callers show it through Show or ShowAsync and get back an
 * IDisposable whose disposal dismisses the dialog on the UI thread. Dismissal is coupled to
 * _isRunning, which OnResume sets and OnPause clears, so a close request only acts while the
 * dialog is resumed and the fragment state is not saved. The dots timer is created in BuildDialog
 * and stopped in OnDestroyView.
 */
using AndroidX.AppCompat.App;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using MessagePack;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// 進捗インジケータダイアログ
    /// </summary>
    public class ProgressIndicatorDialog : GarvivikDialogBase<ProgressIndicatorDialog.Args, ProgressIndicatorDialog.Result>
    {
        /// <summary>
        /// 実行中プロパティ
        /// </summary>
        private readonly ReactiveProperty<bool> _isRunning = new ReactiveProperty<bool>(false);

        /// <summary>
        /// Subscription driving the dots text; created in BuildDialog and disposed in
        /// OnDestroyView.
        /// </summary>
        private IDisposable? _animationDisposable;

        /// <summary>
        /// 進捗表示の種類
        /// </summary>
        public enum ProgressKind
        {
            /// <summary>
            /// ログイン
            /// </summary>
            Login,

            /// <summary>
            /// 初回起動
            /// </summary>
            FirstRun,

            /// <summary>
            /// 購入
            /// </summary>
            Purchase,

            /// <summary>
            /// 無線通信中
            /// </summary>
            Communicating,

            /// <summary>
            /// 削除中
            /// </summary>
            Removing,
        }

        /// <summary>
        /// 画面遷移引数
        /// </summary>
        [MessagePackObject()]
        [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
        public sealed class Args : DialogArgs<Result>
        {
            /// <summary>
            /// Serialized under MessagePack key 4 when the arguments are packed into the fragment's
            /// bundle.
            /// </summary>
            [Key(4)]
            public ProgressKind Kind { get; set; }
        }

        /// <summary>
        /// 生成メソッド
        /// </summary>
        /// <param name="kind">表示する情報の内容</param>
        /// <returns>ダイアログ</returns>
        public static ProgressIndicatorDialog Create(ProgressKind kind)
        {
            // The kind travels in the Arguments bundle rather than a field, so BuildDialog can
            // read it again if the fragment is recreated.
            var args = new Args()
            {
                Kind = kind,
            };

            return new ProgressIndicatorDialog()
            {
                Arguments = args.ToBundle<Result>(),
            };
        }

        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        /// <param name="activity">アクティビティ</param>
        /// <returns>ダイアログ</returns>
        public async Task<IDisposable> ShowAsync(AppCompatActivity activity)
        {
            // ダイアログを表示するとき、共通エラー処理で非表示にしたいため透過タスク用のタスク完了補足を行っているが、
            // 表示のメソッドに渡して処理を実行することは多いので、Task<IDisposable>の不透明タスクの型に変換して上位に提供している
            await base.ShowAsync(activity);
            // The returned handle closes the dialog through the UI dispatcher, so it can be
            // disposed from any thread.
            return Disposable.Create(() =>
            {
                UIDispatcher.DispatchAndForget(() => DismissIfShown(), false);
            });
        }

        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        /// <param name="fragment">フラグメント</param>
        /// <returns>ダイアログ</returns>
        public async Task<IDisposable> ShowAsync(AndroidX.Fragment.App.Fragment fragment)
        {
            // ダイアログを表示するとき、共通エラー処理で非表示にしたいため透過タスク用のタスク完了補足を行っているが、
            // 表示のメソッドに渡して処理を実行することは多いので、Task<IDisposable>の不透明タスクの型に変換して上位に提供している
            await base.ShowAsync(fragment);
            return Disposable.Create(() =>
            {
                UIDispatcher.DispatchAndForget(() => DismissIfShown(), false);
            });
        }

        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        /// <param name="activity">アクティビティ</param>
        /// <returns>ダイアログ</returns>
        public IDisposable Show(AppCompatActivity activity)
        {
            // 表示のメソッドに渡して処理を実行することは多いので、Task<IDisposable>の不透明タスクの型に変換して上位に提供している
            base.ShowAsync(activity).Forget();
            // The handle is returned without waiting for the dialog to appear; an early dispose is
            // held back by DismissIfShown until _isRunning turns true.
            return Disposable.Create(() =>
            {
                UIDispatcher.DispatchAndForget(() => DismissIfShown(), false);
            });
        }

        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        /// <param name="activity">アクティビティ</param>
        /// <returns>ダイアログ</returns>
        public IDisposable Show(AndroidX.Fragment.App.Fragment activity)
        {
            // 表示のメソッドに渡して処理を実行することは多いので、Task<IDisposable>の不透明タスクの型に変換して上位に提供している
            base.ShowAsync(activity).Forget();
            // Same as the activity overload, but the dialog is shown from a fragment.
            return Disposable.Create(() =>
            {
                UIDispatcher.DispatchAndForget(() => DismissIfShown(), false);
            });
        }

        /// <summary>
        /// 表示されていれば閉じる
        /// </summary>
        private void DismissIfShown()
        {
            // The fragment manager refuses a dismiss after the state has been saved, so the
            // request is dropped and the dialog stays up.
            if (IsStateSaved)
            {
                return;
            }

            // Dismissal is tied to _isRunning being true, which OnResume sets. The subscription
            // lives in LifetimeCleanable, so it can fire again on a later resume.
            this._isRunning.Where(x => x).SubscribeWeakWithLogging(_ =>
                {
                    // The state may have been saved between the request and the time the value
                    // arrives, so it is checked again here.
                    if (IsStateSaved)
                    {
                        return;
                    }

                    Dismiss();
                }).AddTo(LifetimeCleanable);
        }

        /// <summary>
        /// ダイアログ生成
        /// </summary>
        /// <param name="builder">ビルダー</param>
        /// <param name="args">画面遷移引数</param>
        protected override void BuildDialog(AlertDialog.Builder builder, Args args)
        {
            // Title and message are cleared so that only the custom progress layout is shown.
            builder.SetTitle((string?)null);
            builder.SetMessage((string?)null);

            var view = Android.Views.LayoutInflater.From(Context).Inflate(Resource.Layout.progress_indicator, null);
            var text = view.FindById<Android.Widget.TextView>(Resource.Id.message_text);
            text.Text = GetInformativeText(args.Kind);

            var dots = view.FindById<Android.Widget.TextView>(Resource.Id.dots_text);
            // The Select index counts ticks from 0, and the modulo turns them into 1, 2, 3 dots in
            // a loop: tick 0 gives ".", tick 2 gives "..." and tick 3 gives "." again.
            _animationDisposable = Observable.Interval(TimeSpan.FromMilliseconds(200))
                .Select((_, i) => i)
                .SubscribeWeakWithLogging(x =>
                {
                    // The interval fires off the UI thread, so the TextView is updated through the
                    // dispatcher.
                    UIDispatcher.DispatchAndForget(() => dots.Text = new string('.', (x % 3) + 1), false);
                });

            var img = view.FindById<Android.Widget.ImageView>(Resource.Id.progress_image);
            // The cast expects the image's drawable to be an AnimationDrawable; the animation is
            // started before the view is attached to the builder.
            var animation = (Android.Graphics.Drawables.AnimationDrawable)img.Drawable;
            animation.Start();
            builder.SetView(view);
        }

        /// <summary>
        /// ビュー再開時処理
        /// </summary>
        public override void OnResume()
        {
            // After the base resume, the window width is set to dialogWidth while the height is
            // kept, and _isRunning turning true releases any pending dismissal.
            base.OnResume();

            // ダイアログのサイズを変更する
            Dialog.Window.SetLayout(Resources.GetDimensionPixelOffsetOrDefault(Resource.Dimension.dialogWidth), Dialog.Window.Attributes.Height);

            // ダイアログの表示状態にする
            _isRunning.Value = true;
        }

        /// <summary>
        /// ビュー休止時の処理
        /// </summary>
        public override void OnPause()
        {
            // While the dialog is paused, close requests wait until the next resume.
            base.OnPause();

            // ダイアログの非表示状態にする
            _isRunning.Value = false;
        }

        /// <summary>
        /// ビュー破棄時の処理
        /// </summary>
        public override void OnDestroyView()
        {
            // Stops the dots timer before the view goes away, so the interval no longer writes
            // into a TextView that is being destroyed.
            _animationDisposable?.Dispose();

            base.OnDestroyView();
        }

        /// <summary>
        /// 表示する情報の内容テキストを取る
        /// </summary>
        /// <param name="kind">種類</param>
        /// <returns>表示する文章</returns>
        /// <exception cref="ArgumentOutOfRangeException">表示する情報の内容</exception>
        private string GetInformativeText(ProgressKind kind)
        {
            // Maps each kind to its string resource; a value outside the enum, for example one
            // read back from a bundle, throws ArgumentOutOfRangeException.
            switch (kind)
            {
                case ProgressKind.Login:
                    return GetString(Resource.String.progressIndicatorLogin);
                case ProgressKind.FirstRun:
                    return GetString(Resource.String.progressIndicatorFirstRun);
                case ProgressKind.Purchase:
                    return GetString(Resource.String.progressIndicatorPurchase);
                case ProgressKind.Communicating:
                    return GetString(Resource.String.progressIndicatorCommunicating);
                case ProgressKind.Removing:
                    return GetString(Resource.String.progressIndicatorRemoving);
                default:
                    throw new ArgumentOutOfRangeException(nameof(kind), kind, null);
            }
        }

        /// <summary>
        /// 終了結果
        /// </summary>
        [MessagePackObject()]
        public class Result : DialogResult
        {
        }
    }
}
