/*
 * A FrameLayout button that inflates its content layout, reports clicks of the inner clickable
 * view as an observable, and draws a white rounded rectangle with a soft shadow behind that view.
 * Show and Hide compare against the intended state in _targetVisibility rather than the live
 * Visibility, so repeated calls during a fade are ignored. Either call can fade over 200 ms; the
 * animation listener then applies the final Visibility and re-enables clicks. Show can arm a
 * 3-second timer that calls Hide(true). Hide, or a Show without auto-hide, replaces that timer
 * through the SerialDisposable, which disposes the previous one.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using Garvivik.Shared.Media;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Garvivik.Client.Droid.Views.Controls
{
    /// <summary>
    /// 今日までズームボタン。
    /// </summary>
    [global::Android.Runtime.Register("jp/co/garvivik/views/controls/BackToToday")]
    public class BackToToday : FrameLayout
    {
        #region Public Properties

        /// <summary>
        /// Emits Unit each time the inner clickable view is clicked.
        /// </summary>
        public IObservable<Unit> ClickAdObservable => _click;

        #endregion

        #region Private Fields

        /// <summary>
        /// 本体ビュー。
        /// </summary>
        private View _clickableView;

        /// <summary>
        /// 背景の塗りつぶし矩形。
        /// </summary>
        private Paint _fillPaint;

        /// <summary>
        /// 表示可視性一時退避先。
        /// </summary>
        private ViewStates _targetVisibility;

        /// <summary>
        /// 指定時間経過後に非表示化を実行するループ制御。
        /// </summary>
        private readonly SerialDisposable _autoHideListener = new SerialDisposable();

        /// <summary>
        /// ボタン押下操作を管理するインスタンス。
        /// </summary>
        private readonly Subject<Unit> _click = new Subject<Unit>();

        #endregion

        #region Constructors

        /// <summary>
        /// 初期化。
        /// </summary>
        /// <param name="javaReference"></param>
        /// <param name="transfer"></param>
        protected BackToToday(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            // The JNI handle constructor also runs Initialize, so an instance created from a Java
            // reference inflates and wires up its content too.
            Initialize();
        }

        /// <summary>
        /// 初期化。
        /// </summary>
        /// <param name="context"></param>
        public BackToToday(Context context) : this(context, null)
        { }

        /// <summary>
        /// 初期化。
        /// </summary>
        /// <param name="context"></param>
        /// <param name="attrs"></param>
        public BackToToday(Context context, IAttributeSet attrs) : this(context, attrs, Resource.Style.BackToToday)
        {
        }

        /// <summary>
        /// 初期化。
        /// </summary>
        /// <param name="context"></param>
        /// <param name="attrs"></param>
        /// <param name="defStyleAttr"></param>
        public BackToToday(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 初期化。
        /// </summary>
        private void Initialize()
        {
            // Passing true attaches the inflated children to this FrameLayout, which is what lets
            // FindById on the next line find clickableView.
            LayoutInflater.From(Context).Inflate(Resource.Layout.viewBackToToday, this, true);

            _clickableView = this.FindById<View>(Resource.Id.clickableView);
            _clickableView.Click += (s, e) => _click.OnNext(Unit.Default);
            // Seeds the tracked state from the current Visibility so the first Show or Hide
            // compares against the real starting state.
            _targetVisibility = Visibility;

            // Shadow blur radius of 2 dip, converted to pixels for SetShadowLayer.
            var radius = ViewHelper.DipToPixels(2f);

            // A zero offset spreads the shadow evenly on all sides of the rectangle instead of
            // casting it in one direction.
            var shadowPosX = 0;
            var shadowPosY = 0;
            // Black at 40% alpha gives a soft grey shadow.
            var shadowColor = KnownColors.Black.ToAndroidColor().SetAlpha(0.4f);

            var fillColor = KnownColors.White.ToAndroidColor();

            //背景色設定
            _fillPaint = new Paint();
            _fillPaint.SetStyle(Paint.Style.Fill);
            _fillPaint.Color = fillColor;
            _fillPaint.SetShadowLayer(radius, shadowPosX, shadowPosY, shadowColor);
            _fillPaint.AntiAlias = true;

            // Apiバージョンが28より小さいとき、LayerTypeをSoftwareにして、ShadowLayerスタイルを背景に追加
            if ((int)Build.VERSION.SdkInt < 28)
            {
                // The software layer is given the fill paint, so the shadow layer is drawn on the
                // older platforms as well.
                SetLayerType(LayerType.Software, _fillPaint);
            }

            // ViewGroups skip OnDraw by default, so the rounded background would never be painted
            // without clearing this flag.
            SetWillNotDraw(false);
        }

        /// <summary>
        /// 表示します。
        /// </summary>
        public void Show(bool animated, bool hidesAutomatically)
        {
            // The timer is set or cleared before the early return, so calling Show on a button
            // that is already visible still restarts or cancels the countdown. For example,
            // Show(false, true) at 0 s and again at 2 s hides the button at 5 s.
            if (hidesAutomatically)
            {
                // Assigning a new value disposes the earlier timer subscription, so only the
                // latest Show's countdown can fire.
                _autoHideListener.Disposable = Observable
                    .Timer(TimeSpan.FromSeconds(3))
                    .SubscribeWeakWithLogging(_ => Hide(true));
            }
            else
            {
                _autoHideListener.Disposable = null;
            }

            // 表示
            if (_targetVisibility == ViewStates.Visible)
            {
                return;
            }
            _targetVisibility = ViewStates.Visible;

            if (animated)
            {
                Animate(ViewStates.Visible);
            }
            else
            {
                // Stops any running fade before the state is set directly below, so the fade does
                // not go on changing Alpha afterwards.
                ViewCompat.Animate(this).Cancel();
                Visibility = ViewStates.Visible;
                Alpha = 1f;
                // Fades turn off clicks in OnAnimationStart, so the immediate path must turn them
                // back on itself.
                _clickableView.Clickable = true;
            }
        }

        /// <summary>
        /// 非表示にします。
        /// </summary>
        public void Hide(bool animated)
        {
            // 既に非表示ならアニメーション要求されても無視
            if (_targetVisibility != ViewStates.Visible)
            {
                return;
            }
            _targetVisibility = ViewStates.Invisible;

            // 非表示指定外し
            _autoHideListener.Disposable = null;

            if (animated)
            {
                Animate(ViewStates.Invisible);
            }
            else
            {
                // Alpha and clickability are left as they are here; a later immediate Show resets
                // both.
                Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// 描画。
        /// </summary>
        /// <param name="canvas"></param>
        protected override void OnDraw(Canvas canvas)
        {
            if (canvas is null)
            {
                return;
            }

            // Save and RestoreToCount keep the translation below from carrying over into
            // base.OnDraw.
            var state = canvas.Save();
            // Moves the origin to the clickable child's top-left corner, so a rectangle from (0,0)
            // to its width and height covers exactly that child. The shadow spills into the space
            // around it.
            canvas.Translate(_clickableView.Left, _clickableView.Top);
            // The corner radius is read from a dimension resource on every draw.
            var radius = Resources.GetDimensionPixelSize(Resource.Dimension.backToToday_radius);
            canvas.DrawRoundRect(0, 0, _clickableView.Width, _clickableView.Height, radius, radius, _fillPaint);
            canvas.RestoreToCount(state);

            base.OnDraw(canvas);
        }

        /// <summary>
        /// 表示アニメーション。
        /// </summary>
        /// <param name="endVisibility"></param>
        private void Animate(ViewStates endVisibility)
        {
            // Fades alpha to 1 for show and to 0 for hide. The starting alpha and the final
            // Visibility are set by the listener.
            ViewCompat.Animate(this)
                .SetDuration(200)
                .Alpha(endVisibility == ViewStates.Visible ? 1f : 0f)
                .SetInterpolator(new Android.Views.Animations.AccelerateDecelerateInterpolator())
                .SetListener(new AnimationListener(endVisibility, _clickableView))
                .Start();
        }

        #endregion

        #region Public Classes

        /// <summary>
        /// アニメーションリスナ
        /// </summary>
        private class AnimationListener : Java.Lang.Object, IViewPropertyAnimatorListener
        {
            /// <summary>
            /// アニメーション完了時の表示状態
            /// </summary>
            private readonly ViewStates _endVisibility;

            /// <summary>
            /// クリック抑制用ビュー
            /// </summary>
            private readonly View _clickableView;

            /// <summary>
            /// 初期化。
            /// </summary>
            public AnimationListener(ViewStates endVisibility, View clickableView)
            {
                // Stores the target state taken when the animation started, so the end handler
                // applies that state even if a later call has changed the control's field.
                _endVisibility = endVisibility;
                _clickableView = clickableView;
            }

            /// <summary>
            /// 取り消し時。
            /// </summary>
            public void OnAnimationCancel(View view)
            {
            }

            /// <summary>
            /// 終了時。
            /// </summary>
            public void OnAnimationEnd(View view)
            {
                // For a fade-out, this makes the view Invisible once alpha has reached 0.
                view.Visibility = _endVisibility;
                if (_endVisibility == ViewStates.Visible)
                {
                    // Clicks come back only after a show completes; a hidden view stays
                    // unclickable.
                    _clickableView.Clickable = true;
                }
            }

            /// <summary>
            /// 開始時。
            /// </summary>
            public void OnAnimationStart(View view)
            {
                // Made visible even for a fade-out so the fade can be seen. Clicks are off for the
                // whole fade in either direction.
                view.Visibility = ViewStates.Visible;
                _clickableView.Clickable = false;
                // Forces the starting alpha to the opposite end, so each fade runs the full range,
                // 0 to 1 or 1 to 0, even if a previous fade stopped partway.
                view.Alpha = _endVisibility == ViewStates.Visible ? 0.0f : 1.0f;
            }
        }

        #endregion
    }
}
