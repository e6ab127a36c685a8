/*
 * One calendar event cell: a FrameLayout holding an inflated content frame, a title TextView and
 * an optional task check-mark icon. Callers set the public properties and then call Update. Update
 * picks the text style and background, clips the title to the preferred area, and places the icon
 * over a placeholder space at the start of the title. The vertical placement of title and icon
 * depends on the content frame's height. AdjustVerticalPosition therefore runs from Update and
 * also from a subscription that fires whenever the frame's height changes; Cleanup disposes that
 * subscription. Touches go to a GestureDetector whose listener republishes single taps and long
 * presses on SingleTapUp and LongPress.
 */
using System;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Java.Lang;
using System.Reactive;

namespace Garvivik.Client.Droid.Views.Controls
{
    /// <summary>
    /// カレンダーイベントの各セル。
    /// </summary>
    [global::Android.Runtime.Register("jp/co/garvivik/views/controls/CalendarItemCell")]
    public class CalendarItemCell : FrameLayout, ICleanable
    {
        /// <summary>
        /// タスクタイトル種別。
        /// </summary>
        public enum TitleIconType
        {
            /// <summary>アイコンなし。</summary>
            None,

            /// <summary>チェック済み。</summary>
            TaskChecked,

            /// <summary>未チェック。</summary>
            TaskUnchecked,
        }

        #region Public Properties

        /// <summary>
        /// 表示内容。
        /// </summary>
        public string Title { get; set; } = "";

        /// <summary>
        /// セルの色。
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// セル文字の色。
        /// </summary>
        private Color TextColor => Appearance == CalendarEventAppearance.BackgroundColored ? KnownColors.White : Color;

        /// <summary>
        /// サイズ。
        /// </summary>
        public CalendarBandSize Size { get; set; }

        /// <summary>
        /// 表示様式。
        /// </summary>
        public CalendarEventAppearance Appearance { get; set; }

        /// <summary>
        /// タイトル左側アイコン画像の種類。
        /// </summary>
        public TitleIconType TitleIcon { get; set; }

        /// <summary>
        /// 単一行に表示するか。
        /// </summary>
        public bool IsSingleLine { get; set; }

        /// <summary>
        /// 下線を表示するか。
        /// </summary>
        public bool ShowUnderline { get; set; }

        /// <summary>
        /// 全日帯の高さ。
        /// </summary>
        /// <remarks>
        /// 全日帯で一行表示ならセル高さをこれにする。
        /// </remarks>
        public int? AlldayBandHeight => IsSingleLine ? GetAlldayBandHeight(Size) : (int?)null;

        /// <summary>
        /// シングルタップ操作。
        /// </summary>
        public IObservable<MotionEvent> SingleTapUp => _singleTapUp;

        /// <summary>
        /// 長押し操作。
        /// </summary>
        public IObservable<MotionEvent> LongPress => _longPress;

        #endregion

        #region Contructors

        /// <summary>
        /// 初期化。
        /// </summary>
        public CalendarItemCell(Context context) : this(context, null)
        {
        }

        /// <summary>
        /// 初期化。
        /// </summary>
        public CalendarItemCell(Context context, IAttributeSet attrs) : this(context, attrs, Resource.Attribute.CalendarItemCellStyle)
        {
        }

        /// <summary>
        /// 初期化。
        /// </summary>
        public CalendarItemCell(Context context, IAttributeSet attrs, [global::AndroidX.Annotations.AttrRes] int defStyleAttr) : this(context, attrs, defStyleAttr, Resource.Style.CalendarItemCell)
        {
        }

        /// <summary>
        /// 初期化。
        /// </summary>
        public CalendarItemCell(Context context, IAttributeSet attrs, [global::AndroidX.Annotations.AttrRes] int defStyleAttr, [global::AndroidX.Annotations.StyleRes] int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            LayoutInflater.From(context).Inflate(Resource.Layout.viewCalendarItemOther, this, true);

            _gestureDetector = new GestureDetector(Context, new GestureListener(this));

            _contentView = this.FindById<LayoutNotificationFrameLayout>(Resource.Id.contentView);
            _titleView = this.FindById<TextView>(Resource.Id.titleView);
            _checkMarkView = this.FindById<ImageView>(Resource.Id.checkMarkView);

            // The band size starts from the user preference; callers may overwrite Size before
            // calling Update.
            Size = GarvivikApplication.Current.UserContext.UserClientPreference.CalendarBandSize.Value;

            // Null rects are skipped and only real height changes get through, so title and icon
            // are repositioned once per new height, not on every layout pass.
            _contentViewListener = _contentView.CurrentRect
                .Where(x => x != null)
                .Select(x => x.Height())
                .DistinctUntilChanged()
                .SubscribeWeakWithLogging(x => AdjustVerticalPosition(x));
        }

        #endregion

        #region Private Fields

        /// <summary>タイトル差し引きサイズ</summary>
        private static readonly Lazy<int> _titleAreaWidthDiff = new Lazy<int>(() =>
        {
            // Computed once per process from application resources: the title's left and right
            // margins plus the icon width and the icon-to-title gap. For example, 4 + 4 + 12 + 2 =
            // 22 px means a PreferredWidth of 100 leaves 78 px for the label.
            var resources = Android.App.Application.Context.Resources;

            var left = resources.GetDimensionPixelSize(Resource.Dimension.calendarItemCell_titleLeft);
            var right = resources.GetDimensionPixelSize(Resource.Dimension.calendarItemCell_titleRight);
            var iconWidth = resources.GetDimensionPixelSize(Resource.Dimension.calendarItemCell_checkMarkWidth);
            var iconToLabel = resources.GetDimensionPixelSize(Resource.Dimension.calendarItemCell_checkMarkToTitleLeft);

            return left + right + iconWidth + iconToLabel;
        });

        /// <summary>
        /// On API 28 and later this is a weight-600 variant of the default typeface. On older
        /// platforms it stays null, and the font from the text appearance is kept.
        /// </summary>
        private static readonly Android.Graphics.Typeface _typeface = (int)Android.OS.Build.VERSION.SdkInt >= 28 ? Android.Graphics.Typeface.Create(Android.Graphics.Typeface.Default, 600, false) : null;
        /// <summary>タイトル差し引きサイズ</summary>
        private static readonly Lazy<int> _titleAreaHeightDiff = new Lazy<int>(() =>
        {
            // The top and bottom title margins are subtracted from PreferredHeight to get the
            // height available for clipping.
            var resources = Android.App.Application.Context.Resources;

            var top = resources.GetDimensionPixelSize(Resource.Dimension.calendarItemCell_titleTop);
            var bottom = resources.GetDimensionPixelSize(Resource.Dimension.calendarItemCell_titleBottom);

            return top + bottom;
        });

        /// <summary>既定の文字上余白</summary>
        private const int _defaultTitleTopMargin = 0;

        /// <summary>常駐紐付けの仕組み。</summary>
        private readonly IDisposable _contentViewListener;

        /// <summary>タップ・長押し感知。</summary>
        private readonly GestureDetector _gestureDetector;

        /// <summary>コンテンツ表示。</summary>
        private readonly LayoutNotificationFrameLayout _contentView;

        /// <summary>タイトル表示。</summary>
        private readonly TextView _titleView;

        /// <summary>マーク表示。</summary>
        private readonly ImageView _checkMarkView;

        /// <summary>シングルタップ操作の管理者。</summary>
        private readonly ISubject<MotionEvent> _singleTapUp = new Subject<MotionEvent>();

        /// <summary>長押し操作の管理者。</summary>
        private readonly ISubject<MotionEvent> _longPress = new Subject<MotionEvent>();

        #endregion

        #region Public Methods

        /// <summary>
        /// リソースの開放。
        /// </summary>
        public void Cleanup()
        {
            _contentViewListener.Dispose();
        }

        /// <summary>
        /// イベントのハンドリング。
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            // The detector sees every event first. Because the listener's OnDown returns true, the
            // detector claims the down event, so this cell keeps receiving the rest of the
            // gesture.
            return _gestureDetector.OnTouchEvent(e) || base.OnTouchEvent(e);
        }

        /// <summary>
        /// 全日帯の高さを取得します。
        /// </summary>
        public static int GetAlldayBandHeight(CalendarBandSize? size = null)
        {
            var resources = Android.App.Application.Context.Resources;

            // Large maps to x100, Medium to x50 and ExtraLarge to x200. Small and any other value
            // fall back to x25. A null size uses the user preference.
            var resouceId = (size ?? GarvivikApplication.Current.UserContext.UserClientPreference.CalendarBandSize.Value) switch
            {
                CalendarBandSize.Large => Resource.Dimension.calendarAllBandHeight_x100,
                CalendarBandSize.Medium => Resource.Dimension.calendarAllBandHeight_x50,
                CalendarBandSize.ExtraLarge => Resource.Dimension.calendarAllBandHeight_x200,
                _ => Resource.Dimension.calendarAllBandHeight_x25
            };
            return resources.GetDimensionPixelSize(resouceId);
        }

        /// <summary>
        /// 優先する幅。
        /// </summary>
        public int? PreferredWidth { get; set; }

        /// <summary>
        /// 優先する高さ。
        /// </summary>
        public int? PreferredHeight { get; set; }

        /// <summary>
        /// 表示内容を変更します。
        /// </summary>
        public void Update()
        {
            //アイコン画像の決定
            var iconResourceId = TitleIcon switch
            {
                TitleIconType.TaskChecked => Size switch
                {
                    CalendarBandSize.Small => Resource.Drawable.ic_calendarTaskCheckedSmall,
                    CalendarBandSize.Medium => Resource.Drawable.ic_calendarTaskCheckedMedium,
                    _ => Resource.Drawable.ic_calendarTaskCheckedLarge
                },
                TitleIconType.TaskUnchecked => Size switch
                {
                    CalendarBandSize.Small => Resource.Drawable.ic_calendarTaskUncheckedSmall,
                    CalendarBandSize.Medium => Resource.Drawable.ic_calendarTaskUncheckedMedium,
                    _ => Resource.Drawable.ic_calendarTaskUncheckedLarge
                },
                _ => 0
            };

            //アイコン画像用のスペース
            var prefix = iconResourceId != 0 ? "\u3000" : "";

            //織り込み文字置き換え
            var title = prefix + Title.Replace(' ', '\u00A0');

            //大きさを変更
            _titleView.SetTextAppearance(Size switch
           {
               CalendarBandSize.Large => Resource.Style.CalendarItemCell_Title,
               CalendarBandSize.Medium => Resource.Style.CalendarItemCell_Title_S,
               CalendarBandSize.ExtraLarge => Resource.Style.CalendarItemCell_Title_L,
               _ => Resource.Style.CalendarItemCell_Title_XS
           });
            if (_typeface != null)
            {
                _titleView.Typeface = _typeface;
            }

            _titleView.SetSingleLine(IsSingleLine);

            // Nullable arithmetic: a null PreferredWidth gives a null labelWidth. The visibility
            // check and clipping are then skipped, and the title keeps its previous visibility.
            int? labelWidth = PreferredWidth - _titleAreaWidthDiff.Value;
            if (labelWidth is int width)
            {
                // The label must be at least one text size wide. Anything narrower hides the
                // title, which also keeps the icon hidden below.
                if (width >= _titleView.TextSize)
                {
                    _titleView.Visibility = ViewStates.Visible;
                    // A null PreferredHeight becomes int.MaxValue, so clipping is then limited by
                    // width only.
                    int labelHeight = (PreferredHeight - _titleAreaHeightDiff.Value) ?? int.MaxValue;
                    if (!IsSingleLine)
                    {
                        // Only multi-line titles are clipped here; single-line titles are left to
                        // the single-line TextView setting.
                        title = TextClipper.ClipPixel(title, width, labelHeight, _titleView.LineSpacingMultiplier, _titleView.Paint);
                    }
                }
                else
                {
                    _titleView.Visibility = ViewStates.Gone;
                }
            }

            // The icon is shown only when an icon was chosen, the title is visible and the text is
            // non-empty.
            if (iconResourceId != 0 && _titleView.Visibility == ViewStates.Visible && !string.IsNullOrEmpty(title))
            {
                // Inserts U+2060 (word joiner) after the leading ideographic space, so a line
                // break cannot separate the icon placeholder from the first character.
                title = title.Insert(1, '\u2060'.ToString());
                _titleView.Text = title;

                var iconDrawable = Context.GetDrawable(iconResourceId);
                _checkMarkView.SetImageDrawable(iconDrawable);
                _checkMarkView.ImageTintList = TextColor.ToColorStateList();
                _checkMarkView.Visibility = ViewStates.Visible;

                var titleParams = (FrameLayout.LayoutParams)_titleView.LayoutParameters;
                var paint = _titleView.Paint;
                // Measures the first two characters, the placeholder space and the joiner, to find
                // the slot the icon sits over.
                var labelFirstWidth = paint.MeasureText(title, 0, 2);

                // Centres the icon over that slot and offsets it by the title's left margin. For
                // example, a 24 px slot, a 16 px icon and an 8 px margin give 12 - 8 + 8 = 12.
                var left = (int)labelFirstWidth / 2 - iconDrawable.IntrinsicWidth / 2 + titleParams.LeftMargin;
                var iconParams = (FrameLayout.LayoutParams)_checkMarkView.LayoutParameters;
                iconParams.LeftMargin = left;
                _checkMarkView.LayoutParameters = iconParams;
            }
            else
            {
                _titleView.Text = title;
                _checkMarkView.Visibility = ViewStates.Gone;
            }

            // If the frame already has a rect, the cell is repositioned now, because the
            // subscription fires only when the height changes and the text or icon may have
            // changed without one.
            if (_contentView.CurrentRect.HasValue)
            {
                AdjustVerticalPosition(_contentView.CurrentRect.Value.Height());
            }

            // TextColored uses the underline drawable, or no background (0) when ShowUnderline is
            // false. Every other appearance uses the two-tone background.
            _contentView.SetBackgroundResource(Appearance switch
          {
              CalendarEventAppearance.TextColored => ShowUnderline ? Resource.Drawable.bg_calendarMonoUnderline : 0,
              _ => Resource.Drawable.bg_calendarTwoTone
          });
            // The background is tinted with Color. The text and icon use white on a coloured
            // background and Color otherwise.
            _contentView.BackgroundTintList = Color.ToColorStateList();
            _titleView.SetTextColor(TextColor.ToAndroidColor());
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 上下表示位置の調整。
        /// </summary>
        /// <param name="contentViewHeight"></param>
        private void AdjustVerticalPosition(int contentViewHeight)
        {
            // A zero height means the frame has not been laid out yet, so there is nothing to
            // centre against.
            if (contentViewHeight == 0)
            {
                return;
            }

            var paint = _titleView.Paint;
            var fm = paint.GetFontMetricsInt();
            // Ascent is negative, so this difference is the full ascent-to-descent span of one
            // line. For example, descent 7 and ascent -26 give 33.
            var descent = fm.Descent - fm.Ascent;
            // Top lies at or above Ascent, so this gap is zero or positive. For example, top -30
            // and ascent -26 give 4.
            var core = (float)(fm.Ascent - fm.Top);

            // A single-line title gets a negative top margin of that gap, here -4, which pulls the
            // glyphs up by the unused space above the ascent.
            var labelHeight = IsSingleLine ? (int)(-core) : _defaultTitleTopMargin;
            var labelParams = (FrameLayout.LayoutParams)_titleView.LayoutParameters;
            // LayoutParameters is reassigned only when the margin actually changes, because
            // assigning requests a new layout.
            if (labelParams.TopMargin != labelHeight)
            {
                labelParams.TopMargin = labelHeight;
                _titleView.LayoutParameters = labelParams;
            }

            if (_checkMarkView.Visibility == ViewStates.Visible)
            {
                var iconHeight = _checkMarkView.Drawable.IntrinsicHeight;
                // Single-line: the icon is centred in the frame; a 40 px frame and a 16 px icon
                // give 12. Multi-line: it is centred on the first line's span shifted by the gap;
                // 33/2 - 8 + 4 = 12.
                var top = IsSingleLine ? contentViewHeight / 2 - iconHeight / 2 : descent / 2 - iconHeight / 2 + (int)core;

                var iconParams = (FrameLayout.LayoutParams)_checkMarkView.LayoutParameters;
                if (iconParams.TopMargin != top)
                {
                    iconParams.TopMargin = top;
                    _checkMarkView.LayoutParameters = iconParams;
                }
            }
        }

        #endregion

        #region

        /// <summary>
        /// カレンダーセルのジェスチャリスナー。
        /// </summary>
        private class GestureListener : GestureDetector.SimpleOnGestureListener
        {
            #region Private Fields

            /// <summary>対象。</summary>
            private readonly CalendarItemCell _target;

            #endregion

            #region Constructors

            /// <summary>
            /// 初期化。
            /// </summary>
            public GestureListener(CalendarItemCell target)
            {
                _target = target;
            }

            #endregion

            #region Public Overrides

            /// <summary>
            /// Returning true here is required for the detector to keep tracking the gesture and
            /// later report taps and long presses.
            /// </summary>
            public override bool OnDown(MotionEvent e)
            {
                return true;
            }

            /// <summary>
            /// A null event is still reported as consumed but is not published.
            /// </summary>
            public override bool OnSingleTapUp(MotionEvent e)
            {
                if (e is null)
                {
                    return true;
                }
                _target._singleTapUp.OnNext(e);
                return true;
            }

            /// <summary>
            /// Publishes the press to LongPress subscribers; a null event is dropped.
            /// </summary>
            public override void OnLongPress(MotionEvent e)
            {
                if (e == null)
                {
                    return;
                }
                _target._longPress.OnNext(e);
            }

            #endregion
        }

        #endregion
    }
}
