/*
 * Collects the pixel sizes, icons and paints used to draw calendar bands, reading them from
 * Android resources once in the constructor. The user's band size preference picks the band
 * height, the check icon pair and the text appearance. The check icon's scaled size then feeds the
 * task text margin and the icon's vertical offset, so those steps must come after the switch.
 * Paints are built on demand per color and kept in three dictionaries. The text paints are copied
 * from a template taken from the chosen text appearance. Drawing code reaches all of this through
 * IAdornerBandParameters.
 */
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Android.OS;
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Widget;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Media;
using Color = Garvivik.Shared.Media.Color;

namespace Garvivik.Client.Droid.Views
{
    public class AdornerBandParameters : IAdornerBandParameters
    {
        /// <summary>
        /// Template paint taken from a TextView styled with the chosen text appearance;
        /// GetTextPaint copies it, so text size and flags come from that style.
        /// </summary>
        private readonly TextPaint _originalTextPaint;

        /// <summary>
        /// Per-color paint caches, filled through GetOrAdd; nothing in this class removes entries,
        /// so each holds one paint per distinct color requested.
        /// </summary>
        private readonly Dictionary<Color, TextPaint> _textPaintsByColor = new Dictionary<Color, TextPaint>();
        private readonly Dictionary<Color, Paint> _paintsByColor = new Dictionary<Color, Paint>();
        private readonly Dictionary<Color, Paint> _checkPaintsByColor = new Dictionary<Color, Paint>();

        /// <summary>
        /// The weight-taking Typeface.Create overload exists from API 28 (P), so 600-weight text is
        /// used there; on older devices this is null and text paints keep the appearance's own
        /// typeface.
        /// </summary>
        private static readonly Typeface? _typeface = Build.VERSION.SdkInt >= BuildVersionCodes.P
            ? Typeface.Create(Typeface.Default, 600, false)
            : null;

        /// <summary>
        /// 一つの帯の高さ（下線の高さも含む）
        /// </summary>
        public int BandHeight { get; }

        /// <summary>
        /// 日付セルの上端から最初の帯の上端までの距離
        /// </summary>
        public int DayRectToFirstBandOffset { get; }

        /// <summary>
        /// 予定テキスト領域の外マージン
        /// </summary>
        public AdornerMargin ScheduleTextMarginToRect { get; }

        /// <summary>
        /// タスクテキスト領域の外マージン
        /// </summary>
        public AdornerMargin TaskTextMarginToRect { get; }

        /// <summary>
        /// 背景領域の外マージン
        /// </summary>
        public AdornerMargin BackgroundMarginToRect { get; }

        /// <summary>
        /// 背景の角丸要素の半径
        /// </summary>
        public int BackgroundCornerRadius { get; }

        /// <summary>
        /// 下線領域の外マージン
        /// </summary>
        public AdornerMargin UnderlineMarginToRect { get; }

        /// <summary>
        /// タスクのチェックアイコンの並行移動のオフセット
        /// </summary>
        public AdornerLocation TaskCheckTranslate { get; }

        /// <summary>
        /// チェックオンアイコンのビットマップ
        /// </summary>
        public Bitmap CheckOnBitmap { get; }

        /// <summary>
        /// チェックオフアイコンのビットマップ
        /// </summary>
        public Bitmap CheckOffBitmap { get; }

        public AdornerBandParameters(Context context)
        {
            DayRectToFirstBandOffset = context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_offset);

            BackgroundMarginToRect = new AdornerMargin(
                left: context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_background_margin_left),
                right: context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_background_margin_right),
                bottom: context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_background_margin_bottom),
                top: context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_background_margin_top));

            // Must be set before TaskTextMarginToRect below, which copies its right, bottom and
            // top values.
            ScheduleTextMarginToRect = new AdornerMargin(
                left: context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_schedule_text_margin_left),
                right: context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_schedule_text_margin_right),
                bottom: context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_schedule_text_margin_bottom),
                top: context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_schedule_text_margin_top));

            BackgroundCornerRadius = context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_background_corner_radius);

            // The TextView is never shown; it only resolves the text appearance style into a
            // TextPaint that becomes _originalTextPaint at the end.
            var textView = new TextView(context);
            // Large and ExtraLarge share the same check icons and differ only in band height and
            // text style; any other value throws, so construction fails and no instance exists.
            switch (GarvivikApplication.Current.UserContext.UserClientPreference.CalendarBandSize.Value)
            {
                case CalendarBandSize.Small:
                    BandHeight = context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_height_s);
                    CheckOnBitmap = context.GetDrawable(Resource.Drawable.ic_check_on_xxs)!.ToBitmap()!;
                    CheckOffBitmap = context.GetDrawable(Resource.Drawable.ic_check_off_xxs)!.ToBitmap()!;
                    textView.SetTextAppearance(Resource.Style.TextAppearance_Body2_s);
                    break;
                case CalendarBandSize.Medium:
                    BandHeight = context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_height_m);
                    CheckOnBitmap = context.GetDrawable(Resource.Drawable.ic_check_on_xs)!.ToBitmap()!;
                    CheckOffBitmap = context.GetDrawable(Resource.Drawable.ic_check_off_xs)!.ToBitmap()!;
                    textView.SetTextAppearance(Resource.Style.TextAppearance_Body2_m);
                    break;
                case CalendarBandSize.Large:
                    BandHeight = context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_height_l);
                    CheckOnBitmap = context.GetDrawable(Resource.Drawable.ic_check_on_s)!.ToBitmap()!;
                    CheckOffBitmap = context.GetDrawable(Resource.Drawable.ic_check_off_s)!.ToBitmap()!;
                    textView.SetTextAppearance(Resource.Style.TextAppearance_Body2_l);
                    break;
                case CalendarBandSize.ExtraLarge:
                    BandHeight = context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_height_xl);
                    CheckOnBitmap = context.GetDrawable(Resource.Drawable.ic_check_on_s)!.ToBitmap()!;
                    CheckOffBitmap = context.GetDrawable(Resource.Drawable.ic_check_off_s)!.ToBitmap()!;
                    textView.SetTextAppearance(Resource.Style.TextAppearance_Body2_xl);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            var taskCheckTranslateX = context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_task_check_translate_x);
            var taskCheckTextMargin = context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_task_check_text_margin);
            // Only the on icon is measured, and its density-scaled size is used for both the text
            // margin and the icon offset.
            var checkSize = new AdornerSize(
                width: CheckOnBitmap.GetScaledWidth(context.Resources.DisplayMetrics),
                height: CheckOnBitmap.GetScaledHeight(context.Resources.DisplayMetrics));

            // Task text starts to the right of the check icon: translate X + icon width + gap, for
            // example 4 + 16 + 3 = 23 px; the other sides match schedule text.
            TaskTextMarginToRect = new AdornerMargin(
                left: taskCheckTranslateX + checkSize.Width + taskCheckTextMargin,
                right: ScheduleTextMarginToRect.Right,
                bottom: ScheduleTextMarginToRect.Bottom,
                top: ScheduleTextMarginToRect.Top);

            // Centers the icon vertically in the band; for example, BandHeight 22 and icon height
            // 16 give (22 - 16) / 2 = 3. Integer division drops the half pixel on odd differences,
            // and an icon taller than the band gives a negative Y.
            TaskCheckTranslate = new AdornerLocation(taskCheckTranslateX, (BandHeight - checkSize.Height) / 2);

            var underlineMarginLeft = context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_underline_margin_left);
            var underlineMarginBottom = context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_underline_margin_bottom);

            // Top is BandHeight minus the bottom margin minus the left margin; for example, 22 - 1
            // - 2 = 19.
            UnderlineMarginToRect = new AdornerMargin(
                left: context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_underline_margin_left),
                top: BandHeight - underlineMarginBottom - underlineMarginLeft,
                right: context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_adorner_band_underline_margin_right),
                bottom: underlineMarginBottom);


            // Taken last, after SetTextAppearance in the switch has applied the style to this
            // paint.
            _originalTextPaint = textView.Paint!;
        }

        /// <summary>
        /// 与えられたセル高さに収まりうる帯の段数を取得する
        /// </summary>
        public int GetMaxBandSteps(int cellHeight)
        {
            // Space below the first band offset divided by band height, truncated. For example, a
            // cell of 100 with offset 12 and height 20 gives 88 / 20 = 4. A cell of 0 with offset
            // 30 gives -30 / 20 = -1, which Math.Max turns into 0.
            var height = cellHeight - DayRectToFirstBandOffset;
            return Math.Max(height / BandHeight, 0);
        }

        /// <summary>
        /// Copies the template with Set, so size and flags carry over, then overrides only the
        /// color and, on API 28 and later, the typeface.
        /// </summary>
        public TextPaint GetTextPaint(Color color)
            => _textPaintsByColor.GetOrAdd(color, x =>
            {
                var result = new TextPaint();
                result.Set(_originalTextPaint);
                result.Color = x.ToAndroidColor();
                if (_typeface != null)
                {
                    result.SetTypeface(_typeface);
                }
                return result;
            });

        /// <summary>
        /// Only the color is set, so the paint keeps Android's default fill style.
        /// </summary>
        public Paint GetFillPaint(Color color)
            => _paintsByColor.GetOrAdd(color, x => new Paint { Color = x.ToAndroidColor() });

        /// <summary>
        /// The SrcIn filter keeps the alpha of whatever is drawn and replaces its color, so a
        /// bitmap drawn with this paint keeps its shape but takes the given color.
        /// </summary>
        public Paint GetCheckPaint(Color color)
            => _checkPaintsByColor.GetOrAdd(color, x =>
            {
                var result = new Paint();
                result.SetColorFilter(new PorterDuffColorFilter(color.ToAndroidColor(), PorterDuff.Mode.SrcIn));
                return result;
            });
    }

    /// <summary>
    /// Read-only layout values and per-color paints consumed by band drawing code.
    /// </summary>
    public interface IAdornerBandParameters
    {
        /// <summary>
        /// 一つの帯の高さ（下線の高さも含む）
        /// </summary>
        int BandHeight { get; }

        /// <summary>
        /// 日付セルの上端から最初の帯の上端までの距離
        /// </summary>
        int DayRectToFirstBandOffset { get; }

        /// <summary>
        /// 予定テキスト領域の外マージン
        /// </summary>
        AdornerMargin ScheduleTextMarginToRect { get; }

        /// <summary>
        /// タスクテキスト領域の外マージン
        /// </summary>
        AdornerMargin TaskTextMarginToRect { get; }

        /// <summary>
        /// 背景領域の外マージン
        /// </summary>
        AdornerMargin BackgroundMarginToRect { get; }

        /// <summary>
        /// 背景の角丸要素の半径
        /// </summary>
        int BackgroundCornerRadius { get; }

        /// <summary>
        /// 下線領域の外マージン
        /// </summary>
        AdornerMargin UnderlineMarginToRect { get; }

        /// <summary>
        /// タスクのチェックアイコンの並行移動のオフセット
        /// </summary>
        AdornerLocation TaskCheckTranslate { get; }

        /// <summary>
        /// チェックオンアイコンのビットマップ
        /// </summary>
        Bitmap CheckOnBitmap { get; }

        /// <summary>
        /// チェックオフアイコンのビットマップ
        /// </summary>
        Bitmap CheckOffBitmap { get; }

        TextPaint GetTextPaint(Color color);

        Paint GetFillPaint(Color color);

        Paint GetCheckPaint(Color color);

        /// <summary>
        /// Default body with no clamp. For example, cellHeight 10, offset 100 and BandHeight 30
        /// give -90 / 30 = -3. AdornerBandParameters' own public method with this signature
        /// replaces it for that class.
        /// </summary>
        public int GetMaxBandSteps(int cellHeight)
        {
            var height = cellHeight - DayRectToFirstBandOffset;
            return height / BandHeight;
        }
    }
}
