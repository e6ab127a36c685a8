/*
 * Shows a dialog that offers the ad-removal purchase and returns the user's choice along with the
 * commodity data. Create packs the commodity's ids and price into serialized Args, records an
 * analytics event and returns the fragment. BuildDialog replaces the standard alert content with a
 * custom layout. That layout has a rounded header image and a positive button whose label and
 * price are drawn by a custom drawable. Both buttons and a cancel call go through OnDialogResult,
 * which rebuilds Args from the fragment arguments, copies the commodity fields into a Result, sets
 * it and dismisses. OnResume sizes the window to the header image's width.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking.View;
using static Garvivik.Client.Logics.Procedures.Miscellaneous.AdRemoval;
using Garvivik.Client.Themes;
using MessagePack;
using Garvivik.Shared;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Object = Java.Lang.Object;

namespace Garvivik.Client.Droid.Views
{

    public class RemoveAdDialog : GarvivikDialogBase<RemoveAdDialog.Args, RemoveAdDialog.Result>
    {
        public static RemoveAdDialog Create(CommodityInfo commodityInfo)
        {
            var app = Application.Context;
            var args = new Args
            {
                Title                 = app.GetString(Resource.String.util_remove_ad_title),
                Message               = app.GetString(Resource.String.util_remove_ad_text),
                Cancelable            = true,
                AdRemovalCommodityId = commodityInfo.AdRemovalCommodityId,
                BillingProductId      = commodityInfo.BillingProductId,
                Price                 = commodityInfo.Price,
            };

            // ビジネス指標 | 広告非表示オプション表示回数
            GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new ShopItem(commodityInfo.BillingProductId.UnsafeGetValue()));

            // The args are stored as the fragment's argument bundle, so OnDialogResult can read
            // them back even after the fragment is recreated.
            return new RemoveAdDialog { Arguments = args.ToBundle<Result>()};
        }
        protected sealed override void BuildDialog(AlertDialog.Builder builder, Args args)
        {
            // Clearing the builder's title and message keeps the alert from drawing its own
            // header; the text is shown by the layout's views instead.
            builder.SetTitle((string?)null);
            builder.SetMessage((string?)null);

            var content = LayoutInflater.From(RequireContext()).Inflate(Resource.Layout.util_remove_ad, null);

            // ダイアログヘッダー
            var headerImage = content.FindById<ImageView>(Resource.Id.util_remove_ad_header);
            headerImage.SetImageResource(Resource.Drawable.util_remove_ad);
            // The outline provider together with ClipToOutline gives the header image rounded
            // corners.
            headerImage.OutlineProvider = new HeaderImageOutlineProvider();
            headerImage.ClipToOutline   = true;

            // 内容部分
            content.FindById<TextView>(Resource.Id.util_remove_ad_title)  .Text = args.Title;
            content.FindById<TextView>(Resource.Id.util_remove_ad_message).Text = args.Message;

            // 同意ボタン
            var positiveButton = content.FindById<TextView>(Resource.Id.util_remove_ad_positive_button);
            positiveButton.Foreground = new PositiveButtonDrawable(
                ThemeHelper.GetGarvivikTheme(builder.Context),
                builder.Context.GetString(Resource.String.util_remove_ad_description),
                args.Price
            );
            // The positive button reports IsCanceled false and the negative one true; both dismiss
            // the dialog.
            positiveButton.Click += (s, e) => OnDialogResult(false);

            // 拒否ボタン
            var negativeButton = content.FindById<TextView>(Resource.Id.util_remove_ad_negative_button);
            negativeButton.Text = builder.Context.GetString(Resource.String.util_remove_ad_cancel);
            negativeButton.Click += (s, e) => OnDialogResult(true);

            builder.SetView(content);
        }
        protected override void OnDialogCreated(AlertDialog dialog, Args args)
        {
            base.OnDialogCreated(dialog, args);

            // Touching outside does not close the dialog, so it ends only through a button or a
            // cancel such as the back key.
            dialog.SetCanceledOnTouchOutside(false);

            // A transparent window background lets the custom layout's own shape show instead of
            // the default dialog frame.
            dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
        }
        /// <inheritdoc />
        public sealed override void OnCancel(IDialogInterface dialog)
        {
            // A cancel is reported the same way as the negative button, so the caller always
            // receives a Result.
            OnDialogResult(true);
        }
        private void OnDialogResult(bool isCanceled)
        {
            // The values are read from Arguments rather than from fields, which keeps them
            // available after recreation.
            var args = FragmentArgs.FromArgument<Args>(Arguments);

            var result = new Result
            {
                IsCanceled = isCanceled,
                AdRemovalCommodityId = args.AdRemovalCommodityId,
                BillingProductId     = args.BillingProductId,
                Price                = args.Price,
            };

            SetResult(result);
            Dismiss();
        }
        /// <inheritdoc />
        public override void OnResume()
        {
            base.OnResume();
            var imageView = Dialog.FindViewById<ImageView>(Resource.Id.util_remove_ad_header);
            // The width is set to the header drawable's intrinsic pixel width, so the dialog is
            // exactly as wide as the image; the height is left as it was.
            Dialog.Window.SetLayout(imageView.Drawable.IntrinsicWidth, Dialog.Window.Attributes.Height);
        }

        [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
        [MessagePackObject]
        public sealed class Args : DialogArgs<Result>
        {
            /// <summary>
            /// These three values are serialized under keys 4 to 6 and copied unchanged into the
            /// Result.
            /// </summary>
            [Key(4)]  public AdRemovalCommodityId AdRemovalCommodityId { get; set; }
            [Key(5)]  public BillingProductId     BillingProductId      { get; set; }
            [Key(6)]  public string                Price                 { get; set; }
        }
        [MessagePackObject]
        public class Result : DialogResult
        {
            /// <summary>
            /// The Result carries the commodity id, product id and price, so the receiver can start
            /// a purchase from the result alone.
            /// </summary>
            [Key(0)]  public bool                 IsCanceled           { get; set; }
            [Key(1)]  public AdRemovalCommodityId AdRemovalCommodityId { get; set; }
            [Key(2)]  public BillingProductId     BillingProductId     { get; set; }
            [Key(3)]  public string               Price                { get; set; }
        }
        private class HeaderImageOutlineProvider : ViewOutlineProvider
        {
            /// <inheritdoc />
            public override void GetOutline(View? view, Outline? outline)
            {
                // Without a view there is no size to work from, so the outline is left as it is.
                if (view == null) return;

                var p = ViewHelper.DipToPixels(6);
                // The rectangle reaches p pixels past the bottom, so only the top corners are
                // rounded; for example, with a 300 px high view and p of 18, the rect spans 0 to
                // 318 and the bottom corners fall outside the view.
                outline?.SetRoundRect(0, 0, view.Width, (int)(view.Height + p), p);
            }
        }
        /// <summary>
        /// Draws two centred lines over the positive button: the description and, below it, the
        /// price.
        /// </summary>
        private class PositiveButtonDrawable : Drawable
        {
            private readonly string _positiveString;
            private readonly string _price;
            private readonly Paint  _positiveStringPaint;
            private readonly Paint  _pricePaint;

            /// <inheritdoc />
            public override int Opacity => 100;

            public PositiveButtonDrawable(IGarvivikTheme theme, string positiveString, string price)
            {
                _positiveString = positiveString;
                _price          = price;
                // Both paints use the theme's control foreground colour; the description uses 17
                // sp and the price 13 sp.
                _positiveStringPaint = new Paint
                {
                    Color     = theme.ControlColor.Foreground.ToAndroidColor(),
                    TextSize  = ViewHelper.SpToPixels(17),
                    AntiAlias = true,
                    TextAlign = Paint.Align.Center,
                };
                _positiveStringPaint.SetStyle(Paint.Style.Fill);

                _pricePaint = new Paint
                {
                    Color     = theme.ControlColor.Foreground.ToAndroidColor(),
                    TextSize  = ViewHelper.SpToPixels(13),
                    AntiAlias = true,
                    TextAlign = Paint.Align.Center,
                };
                _pricePaint.SetStyle(Paint.Style.Fill);
            }
            /// <inheritdoc />
            public override void Draw(Canvas canvas)
            {
                {
                    var p = ViewHelper.DipToPixels(4);
                    // ty is the top of the two-line block, centred vertically and then raised
                    // another 4 dp; with a height of 150, sizes of 51 and 39 and p of 12, ty = 75
                    // - 51 - 12 = 12.
                    var ty = (canvas.Height / 2f) - ((_positiveStringPaint.TextSize + _pricePaint.TextSize + p) / 2) - ViewHelper.DipToPixels(4);

                    DrawText(_positiveString, _positiveStringPaint, ty);
                    // The price line starts one description height plus the gap lower; in the
                    // example above that is 12 + 51 + 12 = 75.
                    DrawText(_price, _pricePaint, ty + _positiveStringPaint.TextSize + p);
                }

                void DrawText(string str, Paint paint, float ty)
                {
                    // Center alignment at half the width centres each line horizontally, and
                    // adding TextSize turns the top ty into a baseline, for example 12 + 51 = 63
                    // for the description.
                    canvas.DrawText(str, canvas.Width / 2f, ty + paint.TextSize, paint);
                }
            }
            /// <inheritdoc />
            public override void SetAlpha(int alpha)
            {
            }
            /// <inheritdoc />
            public override void SetColorFilter(ColorFilter? colorFilter)
            {
            }
        }
    }
}
