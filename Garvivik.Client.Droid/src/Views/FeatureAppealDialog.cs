/*
 * Builds and runs a reusable promotion dialog that shows an optional header image, a title, a
 * message and two buttons, then reports the user's choice. Create packs every display value and a
 * caller-supplied parameter into a MessagePack Args object stored in the fragment's Arguments
 * bundle. BuildDialog later reads that Args to fill a custom inflated layout, and OnDialogResult
 * reads the same bundle back. Button clicks and cancellation all end in OnDialogResult, which may
 * send a tracking event, sets an AnonymousResult carrying the parameter, and dismisses. The
 * non-generic subclass passes Unit.Default for callers that have no parameter.
 */
using System;
using System.Reactive;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.AppCompat.App;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking.View;
using MessagePack;
using JetBrains.Annotations;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// 機能利用促進ダイアログ基底クラス
    /// </summary>
    /// <typeparam name="TParameter">アクション時の結果通知に渡すパラメータの型</typeparam>
    // ReSharper disable once AbstractTypeNotAbstract
    public abstract class FeatureAppealDialog<TParameter> : GarvivikDialogBase<FeatureAppealDialog<TParameter>.Args,
                                                                          FeatureAppealDialog<TParameter>.AnonymousResult>
    {
        /// <summary>
        /// トラッキングイベントの種別。
        /// </summary>
        protected abstract string TrackingEventType { get; }

        public static TDialog Create<TDialog>(TParameter parameter,
                                              [DrawableRes] int headerDrawableId, string title, string message,
                                              string positiveButtonTitle, string negativeButtonTitle = null, bool cancelable = true)
            where TDialog : FeatureAppealDialog<TParameter>, new()
        {
            // Uses AnonymousResult as the result type, so callers without a custom result subclass
            // get the plain one.
            return Create<TDialog, AnonymousResult>(parameter, headerDrawableId, title, message, positiveButtonTitle, negativeButtonTitle, cancelable);
        }

        public static TDialog Create<TDialog, TResult>(TParameter parameter, 
                                                       [DrawableRes] int headerDrawableId, string title, string message, string positiveButtonTitle,
                                                       string negativeButtonTitle = null, bool cancelable = true)
            where TDialog : FeatureAppealDialog<TParameter>, new()
            where TResult : AnonymousResult, new()
        {
            // デフォルトの negativeButtonTitle を補完。
            negativeButtonTitle ??= Application.Context.Resources.GetString(Resource.String.dialog_option_not_now);

            // Title, Message and Cancelable are not declared in the nested Args, so they come from
            // the DialogArgs base; the rest use keys 4 to 7 below.
            var dialogArgs = new Args
                             {
                                 HeaderDrawableId = headerDrawableId,
                                 Title = title,
                                 Message = message,
                                 Cancelable = cancelable,
                                 PositiveButtonTitle = positiveButtonTitle,
                                 NegativeButtonTitle = negativeButtonTitle,
                                 Parameter = parameter,
                             };

            // Dialogs must be made through this method because OnDialogResult reads Args back from
            // this bundle.
            return new TDialog
                   {
                       Arguments = dialogArgs.ToBundle<TResult>(),
                   };
        }

        /// <summary>
        /// ダイアログのレイアウト
        /// </summary>
        [LayoutRes]
        protected virtual int LayoutResource => Resource.Layout.feature_appeal;

        /// <summary>
        /// ダイアログの背景を外側固定の矩形でマスクする Outline Provider
        /// </summary>
        private class HeaderImageOutlineProvider : ViewOutlineProvider
        {
            public override void GetOutline(View view, Outline outline)
            {
                if (view is null)
                {
                    return;
                }
                if (outline is null)
                {
                    return;
                }
                // Rounds the corners with a 6dp radius but extends the rectangle 6dp below the
                // view, so the bottom corners fall outside the view. Only the top corners show as
                // rounded. For example, if DipToPixels(6) gives 12 on a 300x200 view, the rect is
                // (0,0,300,212) with radius 12.
                var extendsPx = ViewHelper.DipToPixels(6);
                outline.SetRoundRect(0, 0, view.Width, (int)(view.Height + extendsPx), extendsPx);
            }
        }

        /// <summary>
        /// Sealed, so subclasses change the look only through LayoutResource; that layout must
        /// contain the five view ids looked up here.
        /// </summary>
        protected sealed override void BuildDialog(AlertDialog.Builder builder, Args args)
        {
            // Clears the builder's own title and message so that only the inflated layout shows
            // them.
            builder.SetTitle((string?)null);
            builder.SetMessage((string?)null);

            var view = LayoutInflater.From(RequireContext()).Inflate(LayoutResource, null);

            var headerImageView = view.FindById<ImageView>(Resource.Id.HeaderImageView);
            // A drawable id of 0 means no header, and the image view is removed from the layout.
            if (args.HeaderDrawableId == 0)
            {
                headerImageView.Visibility = ViewStates.Gone;
            }
            else
            {
                headerImageView.SetImageResource(args.HeaderDrawableId);
                // 上部は丸めて下部は延長して正方形になるように clip
                headerImageView.OutlineProvider = new HeaderImageOutlineProvider();
                headerImageView.ClipToOutline = true;
            }

            var titleView = view.FindById<TextView>(Resource.Id.TitleView);
            titleView.Text = args.Title;

            var messageView = view.FindById<TextView>(Resource.Id.MessageView);
            messageView.Text = args.Message;

            var positiveButtonView = view.FindById<TextView>(Resource.Id.PositiveButtonView);
            positiveButtonView.Text = args.PositiveButtonTitle;
            // The positive button reports IsCanceled false and the negative button reports true.
            positiveButtonView.Click += (s, e) => OnDialogResult(false);

            var negativeButtonView = view.FindById<TextView>(Resource.Id.NegativeButtonView);
            negativeButtonView.Text = args.NegativeButtonTitle;
            negativeButtonView.Click += (s, e) => OnDialogResult(true);

            builder.SetView(view);
        }

        protected override void OnDialogCreated(AlertDialog dialog, Args args)
        {
            base.OnDialogCreated(dialog, args);
            // Taps outside the dialog do not dismiss it; cancellation can still arrive through
            // OnCancel.
            dialog.SetCanceledOnTouchOutside(false);
            // A transparent window background lets the layout's own shape and the clipped header
            // edges show instead of the default dialog frame.
            dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
        }

        /// <summary>
        /// Any cancel is treated the same as the negative button, so callers always receive a
        /// result.
        /// </summary>
        public sealed override void OnCancel(IDialogInterface dialog)
        {
            // キャンセル時の処理
            OnDialogResult(true);
        }

        /// <summary>
        /// OnClick 時の処理
        /// </summary>
        /// <param name="isCanceled">ユーザが Negative を押したら true</param>
        protected virtual void OnDialogResult(bool isCanceled)
        {
            // The parameter passed to Create travels through the Arguments bundle and is copied
            // into the result here.
            var args = FragmentArgs.FromArgument<Args>(Arguments);
            var result = new AnonymousResult
            {
                IsCanceled = isCanceled,
                Parameter = args.Parameter,
            };

            // 機能利用促進 Result トラッキングイベント
            if (!string.IsNullOrEmpty(TrackingEventType))
            {
                // No event is sent when TrackingEventType is null or empty; the flag is true only
                // for the positive button.
                PlatformGarvivikApplication.Current.AnalyticsTracker.TrackEvent(new AppealContentAppeared(TrackingEventType, !isCanceled));
            }

            // The result is set before Dismiss so it is in place when the dialog closes.
            SetResult(result);
            Dismiss();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Sizes the window to the header image's intrinsic width. When no image was set, as
            // with a header id of 0, Drawable is null and the feature_appeal_width dimension is
            // used; the height is left unchanged.
            var image = Dialog.FindViewById<ImageView>(Resource.Id.HeaderImageView);
            Dialog.Window.SetLayout(image.Drawable?.IntrinsicWidth ?? Resources.GetDimensionPixelSizeOrDefault(Resource.Dimension.feature_appeal_width), Dialog.Window.Attributes.Height);
        }


        /// <summary>
        /// ダイアログの匿名引数
        /// </summary>
        [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
        [MessagePackObject]
        public sealed class Args : DialogArgs<AnonymousResult>
        {
            /// <summary>
            /// Keys are part of the serialized bundle format, so changing them alters how the
            /// stored arguments are read back.
            /// </summary>
            [Key(4)]
            [DrawableRes]
            public int HeaderDrawableId { get; set; }

            [Key(5)]
            public string PositiveButtonTitle { get; set; }

            [Key(6)]
            public string NegativeButtonTitle { get; set; }

            [Key(7)]
            public TParameter Parameter { get; set; }
        }

        /// <summary>
        /// ダイアログの匿名結果
        /// </summary>
        [MessagePackObject]
        public class AnonymousResult : DialogResult
        {
            /// <summary>
            /// ユーザが Negative を押したら true
            /// </summary>
            [Key(0)]
            public bool IsCanceled { get; set; }

            /// <summary>
            /// アクション時の結果通知に渡すパラメータ
            /// </summary>
            [Key(1)]
            public TParameter Parameter { get; set; }
        }
    }

    /// <summary>
    /// パラメータ渡しが不要な機能利用促進ダイアログの基底クラス
    /// </summary>
    // ReSharper disable once AbstractTypeNotAbstract
    public abstract class FeatureAppealDialog : FeatureAppealDialog<Unit>
    {
        /// <summary>
        /// Adds overloads without a parameter; both forward Unit.Default to the generic Create.
        /// </summary>
        public static TDialog Create<TDialog>([DrawableRes] int headerDrawableId, string title, string message,
                                              string positiveButtonTitle, string negativeButtonTitle = null, bool cancelable = true)
            where TDialog : FeatureAppealDialog, new()
        {
            return Create<TDialog, AnonymousResult>(headerDrawableId, title, message, positiveButtonTitle, negativeButtonTitle, cancelable);
        }

        public static TDialog Create<TDialog, TResult>([DrawableRes] int headerDrawableId, string title, string message,
                                                       string positiveButtonTitle, string negativeButtonTitle = null, bool cancelable = true)
            where TDialog : FeatureAppealDialog, new()
            where TResult : AnonymousResult, new()
        {
            return Create<TDialog, TResult>(Unit.Default, headerDrawableId, title, message, positiveButtonTitle, negativeButtonTitle, cancelable);
        }
    }
}
