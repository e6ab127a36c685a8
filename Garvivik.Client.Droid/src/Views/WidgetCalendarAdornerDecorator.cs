/*
 * Draws a calendar widget onto an Android Canvas: the day grid with date numbers, the weekday row,
 * divider lines, event bands, stamp images and overflow-count badges, plus the header background
 * and header title. SizeProvider turns dimension resources and the layout size into pixel
 * geometry, and its GetDayRect maps a column and row to a cell rectangle for every drawing step.
 * WidgetAdornerBandParameter supplies band sizes and per-color paints to BandRenderer.
 * OnDrawCalender paints its layers in a fixed order, so later layers cover earlier ones. Paints
 * and loaded bitmaps are kept in dictionaries and reused for the life of the decorator.
 * GetPreferredWidth measures sample strings laid out the same way the header methods lay out the
 * real text.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Widget;
using AndroidX.AppCompat.View;
using Garvivik;
using Garvivik.Client.Data;
using Garvivik.Client.Droid.Graphics;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Stamps;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Logics;
using Garvivik.Shared.Media;
using Garvivik.Client.Droid.Views.Calendar.Adorner;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Holds one SizeProvider and one band parameter set, both fixed at construction, so a
    /// layout-size change needs a new decorator. The header methods and OnDrawCalender may be
    /// called separately, each on its own canvas.
    /// </summary>
    public class WidgetCalendarAdornerDecorator
    {
        /// <summary>
        /// Suffix drawn after the month number in the weekly header, and measured under the same
        /// size and style in GetPreferredWidth.
        /// </summary>
        private const string MonthText = "月";
        /// <summary>
        /// Suffix drawn after the day number in the weekly header.
        /// </summary>
        private const string DayText = "日";
        private readonly SizeProvider _sizeProvider;
        private readonly WidgetAdornerBandParameter _bandParameters;

        /// <summary>
        /// Fill for cells before the first day or after the last day of the shown range.
        /// </summary>
        private readonly Paint _otherMonthPaint = new Paint
        {
            Color = KnownColors.LightGray.ToAndroidColor(),
        };

        /// <summary>
        /// Date-number paints keyed by Android color. Each entry is built once by GetPaint at the
        /// day text size and then shared by every later draw.
        /// </summary>
        private readonly ConcurrentDictionary<Android.Graphics.Color, TextPaint> _textPaints
            = new ConcurrentDictionary<Android.Graphics.Color, TextPaint>();

        /// <summary>
        /// Default text settings taken from a TextView on the application context. It is only ever
        /// copied into new paints, never drawn with or changed.
        /// </summary>
        private readonly TextPaint _originalTextPaint = new TextView(Android.App.Application.Context).Paint;

        /// <summary>
        /// Math.Round(25.5) rounds half to even, giving 26 of 255, so today's cell gets a faint
        /// wash of the theme's main color.
        /// </summary>
        private readonly Paint _todayCellBackPaint = new Paint
        {
            Color = GarvivikApplication.Current.Theme.Current.MainColor.ToAndroidColor(),
            Alpha = (int)Math.Round(25.5),
        };

        /// <summary>
        /// Box behind today's date number, so the number stays readable on top of the tinted cell.
        /// </summary>
        private readonly Paint _todayTextBackPaint = new Paint
        {
            Color = GarvivikApplication.Current.Theme.Current.ControlColor.Background.ToAndroidColor(),
        };

        private readonly Paint _calendarDivider = new Paint { Color = KnownColors.Gray.ToAndroidColor() };
        /// <summary>
        /// Stamp image loads keyed by stamp id, so each distinct stamp is loaded once per
        /// decorator.
        /// </summary>
        private readonly ConcurrentDictionary<StampId, ValueTask<Bitmap>> _loadedStampImages = new ();
        /// <summary>
        /// Count badge bitmaps keyed by the overflow number shown on them.
        /// </summary>
        private readonly ConcurrentDictionary<int, Task<Bitmap>> _loadedCountImages = new ();

        public WidgetCalendarAdornerDecorator(SizeProvider sizeProvider, WidgetAdornerBandParameter bandParameter)
        {
            _sizeProvider = sizeProvider;
            _bandParameters = bandParameter;
        }

        /// <summary>
        /// Layers are painted bottom to top: white background and out-of-range shading, date
        /// numbers, then weekday labels and grid lines, bands, stamps and finally count badges.
        /// Reordering the calls changes which layer covers which.
        /// </summary>
        public async Task OnDrawCalender(Canvas canvas, Context context, WidgetCalendarBaseViewModel vm)
        {
            // Worked once and shared with DrawScheduleCount, so the badge counts exactly the bands
            // hidden by the step filter. For example, a 79px cell, 20px offset and 14px bands give
            // (79 - 20) / 14 = 4 visible steps.
            var maxBandStep = _bandParameters.GetMaxBandSteps(_sizeProvider.BaseDayHeightSize);
            DrawBackGround(canvas, vm);
            // Today is read once per draw from the application clock as a UserDate and compared
            // with each cell's date.
            DrawDate(canvas, GarvivikApplication.Current.Clock.Now().UserDate, vm);
            DrawCalendarBase(canvas, vm);
            DrawBand(canvas, vm, maxBandStep);
            await DrawStamp(canvas, vm);
            await DrawScheduleCount(canvas, vm, maxBandStep, context);
        }

        /// <summary>
        /// Fills the calendar area white, then shades leading and trailing cells that lie outside
        /// vm.FirstDay..vm.LastDay.
        /// </summary>
        private void DrawBackGround(Canvas canvas, WidgetCalendarBaseViewModel vm)
        {
            var firstDay = vm.FirstDay;
            var lastDay = vm.LastDay;
            // Covers only rows from the top down to CalendarHeight. The header is drawn on its own
            // canvas by OnDrawCalenderHeaderBackground.
            var backgroundPaint = new Paint { Color = KnownColors.White.ToAndroidColor() };
            canvas.DrawRect(0, 0, canvas.Width, _sizeProvider.CalendarHeight, backgroundPaint);

            // Leading cells: if the first week starts on Sunday the 28th and FirstDay is Wednesday
            // the 1st, the difference is 3, and the end column is 3 - 1 = 2, so columns 0 to 2 of
            // row 0 are shaded.
            if (firstDay != vm.FirstWeek[0])
            {
                var rect = _sizeProvider.GetWeekCellsRect(0, firstDay - vm.FirstWeek[0] - 1, 0);
                var renderer = new RectRenderer(rect, _otherMonthPaint);
                renderer.Render(canvas);
            }

            // Trailing cells: if LastDay falls in column 4, the shading runs from column 5 to 6 in
            // the last row. The row index is the week-number difference from the first week.
            if (lastDay != vm.LastWeek[6])
            {
                var rect = _sizeProvider.GetWeekCellsRect(
                    lastDay - vm.LastWeek[0] + 1,
                    6,
                    vm.LastWeek.WeekNumber - vm.FirstWeek.WeekNumber);
                var renderer = new RectRenderer(rect, _otherMonthPaint);
                renderer.Render(canvas);
            }
        }

        /// <summary>
        /// Walks every week from FirstWeek to LastWeek inclusive and every column, drawing each
        /// date's number and, when enabled, the rokuyo name at the cell's right edge.
        /// </summary>
        private void DrawDate(Canvas canvas, UserDate today, WidgetCalendarBaseViewModel vm)
        {
            // A fresh paint at the base text size, used only for rokuyo names. Date numbers use
            // the cached per-color paints from GetPaint.
            var textPaint = this.GetTextPaint(KnownColors.LightBlack.ToAndroidColor(), _sizeProvider.CalendarItemTextSizeBase);

            for (var week = vm.FirstWeek; week <= vm.LastWeek; week = week.Add(1))
            {
                // The row index is relative to the first shown week, so the first week is row 0.
                var weekNumber = week.WeekNumber - vm.FirstWeek.WeekNumber;

                for (var weekDayIdx = 0; weekDayIdx < 7; weekDayIdx++)
                {
                    var date = week[weekDayIdx];
                    var targetRect = _sizeProvider.GetDayRect(weekDayIdx, weekNumber);
                    var location = new AdornerLocation(
                        targetRect.Left + _sizeProvider.CalendarItemTextMargin,
                        targetRect.Top + _sizeProvider.CalendarItemTextMargin);
                    // Built before the today check because its measured Width and Height size
                    // today's text box.
                    var dateRenderer = new SingleLineTextRenderer(
                        date.Day.ToString(),
                        location,
                        GetPaint(date, date == today),
                        true,
                        clippingWidth: null);

                    // Both today backgrounds must be drawn before dateRenderer.Render, or they
                    // would cover the number.
                    if (date == today)
                    {
                        var backgroundRenderer = new RectRenderer(targetRect, _todayCellBackPaint);
                        backgroundRenderer.Render(canvas);

                        // The box starts at the cell's top-left corner and is the text size plus
                        // the margin on each side, so it frames the number placed at margin
                        // offsets.
                        var todayBackgroundRenderer = new RectRenderer(
                            new AdornerRect(
                                targetRect.Left,
                                targetRect.Top,
                                dateRenderer.Width + _sizeProvider.CalendarItemTextMargin * 2,
                                dateRenderer.Height + _sizeProvider.CalendarItemTextMargin * 2),
                            _todayTextBackPaint);
                        todayBackgroundRenderer.Render(canvas);
                    }

                    dateRenderer.Render(canvas);

                    // GetRokuyoOrNull may return null for a date. Then nothing is drawn in that
                    // corner.
                    if (vm.NeedRokuyo)
                    {
                        var rokuyo = JapaneseCalendarHelper.GetRokuyoOrNull(date);
                        if (rokuyo != null)
                        {
                            var rokuyoName = rokuyo.Value.ToName();
                            var rokuyoNameWidth = (int)textPaint.MeasureText(rokuyoName);
                            // Right-aligned: the measured width plus the margin is taken off the
                            // cell's right edge. Example: right 200, width 30, margin 4 gives x =
                            // 166.
                            var rokuyoLocation = new AdornerLocation(
                                targetRect.Right - rokuyoNameWidth - _sizeProvider.CalendarItemTextMargin,
                                targetRect.Top + _sizeProvider.CalendarItemTextMargin);
                            var renderer = new SingleLineTextRenderer(rokuyoName, rokuyoLocation, textPaint, true, null);
                            renderer.Render(canvas);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the weekday labels in the band above row 0, then one horizontal line at the top of
        /// each row and six vertical lines between the seven columns.
        /// </summary>
        private void DrawCalendarBase(Canvas canvas, WidgetCalendarBaseViewModel vm)
        {
            // A fresh, uncached paint is needed because its color is changed for every column
            // below.
            var textPaint = GetTextPaint(KnownColors.LightBlack.ToAndroidColor(), _sizeProvider.CalendarItemTextSizeWeek);
            textPaint.SetTypeface(Typeface.Create(Typeface.Default, TypefaceStyle.Bold));

            for (var weekDayIdx = 0; weekDayIdx < 7; weekDayIdx++)
            {
                // Labels come from the first shown week's dates, so the column order follows the
                // view model's starting weekday.
                var date = vm.FirstWeek[weekDayIdx];
                var targetRect = _sizeProvider.GetDayRect(weekDayIdx, 0);
                var text = date.DayOfWeek.ToShortName();
                textPaint.Color = date.DayOfWeek.GetAndroidColor();
                var fontMetrics = textPaint.GetFontMetrics();
                var textWidth = (int)textPaint.MeasureText(text);
                var x = targetRect.Left + (targetRect.Width - textWidth) / 2;
                // Ascent is negative, so (height - descent - ascent) / 2 sets the baseline to
                // center the glyph box vertically in the weekday band.
                var y = _sizeProvider.WeekTextTop + (_sizeProvider.WeekHeight - fontMetrics.Descent - fontMetrics.Ascent) / 2;
                canvas.DrawText(text, x, y, textPaint);
            }

            var dateRect = _sizeProvider.GetDayRect(0, 0);

            for (var monthWeekIdx = 0; monthWeekIdx < _sizeProvider.DisplayRowCount; monthWeekIdx++)
            {
                // Each row owns one divider pixel above it. With CalendarTop 40 and 79px cells,
                // lines fall at y = 40, 120, 200 and so on, each just above a row whose cells
                // start at 41, 121, 201.
                var y = (dateRect.Top - 1) + _sizeProvider.BaseDayHeightSize * monthWeekIdx + monthWeekIdx;
                canvas.DrawLine(0, y, canvas.Width, y, _calendarDivider);
            }

            // Starts at column 1 because no line is drawn left of column 0. Each line sits in the
            // one-pixel gap that GetTargetCellLeft leaves before a column.
            for (var weekDayIdx = 1; weekDayIdx < 7; weekDayIdx++)
            {
                var targetRect = _sizeProvider.GetDayRect(weekDayIdx, 0);
                canvas.DrawLine(
                    targetRect.Left - 1,
                    _sizeProvider.CalendarTop,
                    targetRect.Left - 1,
                    _sizeProvider.CalendarHeight,
                    _calendarDivider);
            }
        }

        /// <summary>
        /// Draws each shown row's bands from vm.CalendarTerm, skipping bands whose step would fall
        /// below the cell's bottom.
        /// </summary>
        private void DrawBand(Canvas canvas, WidgetCalendarBaseViewModel vm, int maxBandStep)
        {
            for (var monthWeekIdx = 0; monthWeekIdx < _sizeProvider.DisplayRowCount; monthWeekIdx++)
            {
                var week = vm.FirstWeek.Add(monthWeekIdx);
                // CalendarTerm is looked up by the week number of each shown row.
                var term = vm.CalendarTerm[week.WeekNumber];

                // Steps at or past maxBandStep do not fit in the cell and are left for the count
                // badge. Sorting by start date, then step, fixes the paint order when bands
                // overlap.
                var bands = term.Bands
                    .Where(x => x.Step < maxBandStep)
                    .OrderBy(x => x.Start.Date)
                    .ThenBy(x => x.Step)
                    .ToArray();

                foreach (var band in bands)
                {
                    // The day difference from the week's first date gives the column, 0 to 6, for
                    // dates inside this row's week.
                    var startRect = _sizeProvider.GetDayRect(band.Start.Date - week.Term[0], monthWeekIdx);
                    var endRect = _sizeProvider.GetDayRect(band.End.Date - week.Term[0], monthWeekIdx);

                    // Step 0 sits directly below the offset. With top 201, offset 20, band height
                    // 14 and step 2, the band runs from 249 to 262, since bottom is inclusive (top
                    // + height - 1).
                    var top = startRect.Top
                              + _bandParameters.DayRectToFirstBandOffset
                              + _bandParameters.BandHeight * band.Step;
                    var bottom = top + _bandParameters.BandHeight - 1;
                    var left = startRect.Left;
                    var right = endRect.Right;
                    BandRenderer renderer = BandRenderer.Create(
                        band,
                        AdornerRect.FromLTRB(left, top, right, bottom),
                        _bandParameters);
                    renderer.Render(canvas);
                }
            }
        }

        /// <summary>
        /// Draws every stamp from every term, waiting for each image in turn. Stamps whose image
        /// comes back null are skipped.
        /// </summary>
        private async Task DrawStamp(Canvas canvas, WidgetCalendarBaseViewModel vm)
        {
            var stamps = vm.CalendarTerm.SelectMany(x => x.Value.Stamps);

            foreach (var stamp in stamps)
            {
                var image = await GetStampImageLoader(stamp.StampId);
                if (image != null)
                {
                    // The stamp's own week is found with the view model's starting weekday, so its
                    // row and column follow from its date alone and not from the term that holds
                    // it.
                    var targetWeek = stamp.OriginDate.ToWeek(vm.DayOfWeek);
                    var targetWeekNumber = targetWeek.WeekNumber - vm.FirstWeek.WeekNumber;

                    var targetRect = _sizeProvider.GetDayRect(stamp.OriginDate - targetWeek.Term.Start, targetWeekNumber);
                    // The stamp is centered on the relative point inside the cell. For example, a
                    // 24px stamp at point (140, 220) covers 128..152 by 208..232.
                    var location = GetStampLocation(targetRect, stamp.Position);
                    var stampRect = new AdornerRect(
                        location.X - _sizeProvider.StampSize / 2,
                        location.Y - _sizeProvider.StampSize / 2,
                        _sizeProvider.StampSize,
                        _sizeProvider.StampSize);
                    var renderer = new BitmapRenderer(image, stampRect, false, false);
                    renderer.Render(canvas);
                }
            }
        }

        /// <summary>
        /// For each day with more events than visible band steps, draws a badge in the cell's
        /// bottom-right corner showing how many are hidden.
        /// </summary>
        private async Task DrawScheduleCount(Canvas canvas, WidgetCalendarBaseViewModel vm, int maxBandStep, Context context)
        {
            var firstDay = vm.FirstWeek.BeginningDayOfWeek;

            foreach (var (date, count) in vm.EventCounts)
            {
                // Counts that fit in the visible steps need no badge.
                if (count <= maxBandStep)
                {
                    continue;
                }

                var dayDiff = (date - firstDay);
                // The day offset from the first shown day gives column and row. For example, 16
                // days in gives column 16 % 7 = 2 and row 16 / 7 = 2.
                var dayRect = _sizeProvider.GetDayRect(dayDiff % 7, dayDiff / 7);

                // Shows the hidden amount: 7 events with 4 visible steps gives a badge of 3.
                var image = await GetCountImageLoader(context, count - maxBandStep);
                var rect = new AdornerRect(
                    dayRect.Right - _sizeProvider.CountSize,
                    dayRect.Bottom - _sizeProvider.CountSize,
                    _sizeProvider.CountSize,
                    _sizeProvider.CountSize);

                var renderer = new BitmapRenderer(image, rect, false, false);
                renderer.Render(canvas);
            }
        }

        /// <summary>
        /// Starts the image load for a stamp id once and caches the returned ValueTask, so later
        /// calls for the same id get the stored load.
        /// </summary>
        private ValueTask<Bitmap> GetStampImageLoader(StampId stampId)
        {
            return _loadedStampImages.GetOrAdd(
                stampId,
                async x =>
                {
                    var image = await StampHelper.LoadImageAsync(new GarvivikStamp(x), StampUsage.WidgetMonthlyCalendar, null);
                    return image;
                });
        }

        /// <summary>
        /// Builds a count badge bitmap on the thread pool and caches it per count. Values 1 to 9
        /// have their own drawable, and any other value uses the over-10 shape.
        /// </summary>
        private Task<Bitmap> GetCountImageLoader(Context context, int count)
        {
            return _loadedCountImages.GetOrAdd(
                count,
                x => Task.Run(() =>
                {
                    var imageRes = x switch
                    {
                        1 => Resource.Drawable.shape_calendar_event_count_1,
                        2 => Resource.Drawable.shape_calendar_event_count_2,
                        3 => Resource.Drawable.shape_calendar_event_count_3,
                        4 => Resource.Drawable.shape_calendar_event_count_4,
                        5 => Resource.Drawable.shape_calendar_event_count_5,
                        6 => Resource.Drawable.shape_calendar_event_count_6,
                        7 => Resource.Drawable.shape_calendar_event_count_7,
                        8 => Resource.Drawable.shape_calendar_event_count_8,
                        9 => Resource.Drawable.shape_calendar_event_count_9,
                        _ => Resource.Drawable.shape_calendar_event_count_over_10,
                    };

                    var drawable = context.GetDrawable(imageRes);
                    // Bounds must be set before ToBitmap so the badge comes out as a CountSize
                    // square that matches the rectangle DrawScheduleCount draws into.
                    drawable.SetBounds(0, 0, _sizeProvider.CountSize, _sizeProvider.CountSize);
                    return drawable.ToBitmap();
                }));
        }

        /// <summary>
        /// Returns a new paint each call, copied from the default TextView paint with the given
        /// color and size, so callers may change it without affecting other paints.
        /// </summary>
        private TextPaint GetTextPaint(Android.Graphics.Color color, int textSize)
        {
            var textPaint = new TextPaint();
            textPaint.Set(_originalTextPaint);
            textPaint.Color = color;
            textPaint.TextSize = textSize;

            return textPaint;
        }

        /// <summary>
        /// Today's number uses the theme's control foreground color so it shows on the
        /// control-background box. Other dates use the date's own color.
        /// </summary>
        private TextPaint GetPaint(UserDate date, bool isToday)
        {
            var color = isToday
                ? GarvivikApplication.Current.Theme.Current.ControlColor.Foreground.ToAndroidColor()
                : date.GetAndroidColor();

            // Cached only by color, so every date paint shares the single day text size.
            return _textPaints.GetOrAdd(color, x => GetTextPaint(x, _sizeProvider.CalendarItemTextSizeDay));
        }

        /// <summary>
        /// Paints the header area. With a background image it clips to a shape with rounded top
        /// corners and lays down the color, tiled image and corner images; without one it draws a
        /// plain round rectangle.
        /// </summary>
        public void OnDrawCalenderHeaderBackground(Canvas canvas, Context context, WidgetCalendarBaseViewModel vm)
        {
            // Scale factor from the theme's action bar height to this canvas's height. For
            // example, a 168px canvas against a 112px action bar gives 1.5. If the attribute does
            // not resolve, 0.5 is used.
            double GetHeaderImageRatio()
            {
                var outValue = new Android.Util.TypedValue();
                var theme = new ContextThemeWrapper(context, Resource.Style.WidgetCalendarTheme).Theme;
                var success = theme.ResolveAttribute(Resource.Attribute.actionBarSize, outValue, true);
                if (!success)
                {
                    return 0.5;
                }

                var actionBarHeight = context.Resources.GetDimensionPixelSize(outValue.ResourceId);
                return (double)canvas.Height / actionBarHeight;
            }

            // Scales a bitmap's canvas-density size by the ratio and truncates it to whole pixels.
            System.Drawing.Size GetNewSize(double ratio, Bitmap bitmap)
            {
                var scaledHeight = bitmap.GetScaledHeight(canvas) * ratio;
                var scaledWidth = bitmap.GetScaledWidth(canvas) * ratio;
                return new System.Drawing.Size((int)scaledWidth, (int)scaledHeight);
            }

            if (vm.HasBackgroundImage)
            {
                var headerBitmapRatio = GetHeaderImageRatio();
                var path = new Path();
                // Radii come in pairs for top-left, top-right, bottom-right and bottom-left, so
                // only the two top corners are rounded.
                path.AddRoundRect(
                    new RectF(0, 0, canvas.Width, canvas.Height),
                    new float[]
                    {
                        _sizeProvider.HeaderFrameArcSize,
                        _sizeProvider.HeaderFrameArcSize,
                        _sizeProvider.HeaderFrameArcSize,
                        _sizeProvider.HeaderFrameArcSize,
                        0,
                        0,
                        0,
                        0,
                    },
                    Path.Direction.Cw);
                path.Close();
                // The clip is set before any image is drawn, so bitmaps reaching into the top
                // corners are cut to the rounded shape.
                canvas.ClipPath(path);

                var backgroundBitmap = vm.BackgroundBitmap.Resize(
                    GetNewSize(headerBitmapRatio, vm.BackgroundBitmap),
                    ImageResizeMode.FitInside);

                var paint = new Paint { AntiAlias = true };
                // Repeat on x tiles the image across the full width. Clamp on y stretches the edge
                // pixels when the drawn height differs.
                paint.SetShader(new BitmapShader(backgroundBitmap, Shader.TileMode.Repeat, Shader.TileMode.Clamp));

                // The translation pins the tiled image to the canvas bottom. Restore undoes it
                // before the corner images are placed in untranslated coordinates.
                canvas.Save();
                canvas.Translate(0, canvas.Height - backgroundBitmap.GetScaledHeight(canvas));
                // Runs after the translate, but DrawColor fills the whole clip, so the background
                // color shows wherever the image does not reach.
                canvas.DrawColor(vm.BackgroundColor);
                canvas.DrawRect(0, 0, canvas.Width, backgroundBitmap.GetScaledHeight(canvas), paint);
                canvas.Restore();

                var imagePaint = new Paint();

                var leftBitmap = vm.BackgroundLeftBitmap;
                // The left and right images are optional and are drawn bottom-aligned in their
                // corners, on top of the tiled background.
                if (leftBitmap != null)
                {
                    var left = leftBitmap.Resize(
                        GetNewSize(headerBitmapRatio, leftBitmap),
                        ImageResizeMode.FitInside);
                    canvas.DrawBitmap(
                        left,
                        0,
                        canvas.Height - left.GetScaledHeight(canvas),
                        imagePaint);
                }

                var rightBitmap = vm.BackgroundRightBitmap;
                if (rightBitmap != null)
                {
                    var right = rightBitmap.Resize(
                        GetNewSize(headerBitmapRatio, rightBitmap),
                        ImageResizeMode.FitInside);
                    canvas.DrawBitmap(
                        right,
                        canvas.Width - right.GetScaledWidth(canvas),
                        canvas.Height - right.GetScaledHeight(canvas),
                        imagePaint);
                }
            }
            else
            {
                // The bottom is extended by the arc size so the lower rounded corners fall below
                // the canvas and only the top corners show rounded.
                canvas.DrawRoundRect(
                    0,
                    0,
                    canvas.Width,
                    canvas.Height + _sizeProvider.HeaderFrameArcSize,
                    _sizeProvider.HeaderFrameArcSize,
                    _sizeProvider.HeaderFrameArcSize,
                    new Paint() { Color = vm.BackgroundColor });
                // Limits later drawing on this canvas to its bounds.
                canvas.ClipRect(0, 0, canvas.Width, canvas.Height);
            }
        }

        /// <summary>
        /// Picks the monthly or weekly overload by the runtime type. Any other view model type
        /// throws NotSupportedException.
        /// </summary>
        public void OnDrawCalenderHeader(Canvas canvas, WidgetCalendarBaseViewModel vm)
        {
            switch (vm)
            {
                case WidgetMonthlyCalendarViewModel monthlyVM:
                    OnDrawCalenderHeader(canvas, monthlyVM);
                    break;

                case WidgetWeeklyCalendarViewModel weeklyVM:
                    OnDrawCalenderHeader(canvas, weeklyVM);
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Estimates the header width with sample strings in the same sizes, styles and margin
        /// counts that the matching OnDrawCalenderHeader overload uses. It throws for unknown view
        /// model types.
        /// </summary>
        public int GetPreferredWidth(WidgetCalendarBaseViewModel vm)
        {
            switch (vm)
            {
                case WidgetMonthlyCalendarViewModel monthlyVM:
                {
                    var originalPaint = _originalTextPaint;
                    var paint = new TextPaint();
                    paint.Set(originalPaint);

                    // "88" stands in for a two-digit month number, and "8888" below for a
                    // four-digit year.
                    var monthWidth = this.MeasureText(
                        "88",
                        _sizeProvider.HeaderTextLarge,
                        TypefaceStyle.Bold,
                        paint);
                    var monthTextWidth = this.MeasureText(
                        WidgetHelper.GetEnglishMonthName(1),
                        _sizeProvider.HeaderTextSmall,
                        TypefaceStyle.Normal,
                        paint);
                    var yearWidth = this.MeasureText(
                        "8888",
                        _sizeProvider.HeaderTextSmall,
                        TypefaceStyle.Bold,
                        paint);

                    // Four margins, as in the monthly header: three after the month number and one
                    // after the month name.
                    return monthWidth + monthTextWidth + yearWidth + _sizeProvider.HeaderTextMargin * 4;
                }

                case WidgetWeeklyCalendarViewModel weeklyVM:
                {
                    var originalPaint = _originalTextPaint;
                    var paint = new TextPaint();
                    paint.Set(originalPaint);

                    var monthTextWidth = this.MeasureText(
                        MonthText,
                        _sizeProvider.HeaderTextSmall,
                        TypefaceStyle.Normal,
                        paint);
                    var dayTextWidth = this.MeasureText(
                        DayText,
                        _sizeProvider.HeaderTextSmall,
                        TypefaceStyle.Normal,
                        paint);
                    var yearWidth = this.MeasureText(
                        "8888",
                        _sizeProvider.HeaderTextSmall,
                        TypefaceStyle.Normal,
                        paint);
                    var monthWidth = this.MeasureText(
                        "88",
                        _sizeProvider.HeaderTextMedium,
                        TypefaceStyle.Bold,
                        paint);
                    var dayWidth = this.MeasureText(
                        "88",
                        _sizeProvider.HeaderTextMedium,
                        TypefaceStyle.Bold,
                        paint);
                    var dayOfWeekTextWidth = this.MeasureText(
                        $"({DayOfWeek.Sunday.ToShortName()})",
                        _sizeProvider.HeaderTextSmall,
                        TypefaceStyle.Normal,
                        paint);

                    // Seven margins, as in the weekly header: 1 after the year, 2 after the month,
                    // 1 after the month suffix, 2 after the day and 1 after the day suffix.
                    return yearWidth + monthWidth + monthTextWidth + dayWidth + dayTextWidth + dayOfWeekTextWidth
                           + _sizeProvider.HeaderTextMargin * 7;
                }
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Centers "month number, English month name, year" across the canvas, measuring all three
        /// first so the total width is known before drawing.
        /// </summary>
        public void OnDrawCalenderHeader(Canvas canvas, WidgetMonthlyCalendarViewModel vm)
        {
            var textColor = vm.FontColor;
            var originalPaint = _originalTextPaint;
            // A private copy of the default text paint. MeasureText and DrawText both change its
            // size and typeface on each call.
            var paint = new TextPaint();
            paint.Set(originalPaint);

            var monthText = WidgetHelper.GetEnglishMonthName(vm.TargetMonth.Month);
            var monthNumberText = vm.TargetMonth.Month.ToString();
            var yearText = vm.TargetMonth.Year.ToString();

            var monthWidth = this.MeasureText(
                monthNumberText,
                _sizeProvider.HeaderTextLarge,
                TypefaceStyle.Bold,
                paint);
            var monthTextWidth = this.MeasureText(
                monthText,
                _sizeProvider.HeaderTextSmall,
                TypefaceStyle.Normal,
                paint);
            var yearWidth = this.MeasureText(
                yearText,
                _sizeProvider.HeaderTextSmall,
                TypefaceStyle.Bold,
                paint);

            var totalWidth = monthWidth + monthTextWidth + yearWidth + _sizeProvider.HeaderTextMargin * 4;
            // If the text is wider than the canvas, this goes negative and the text starts left of
            // the edge.
            var currentX = (canvas.Width - totalWidth) / 2;

            // The local draw functions read currentX when called, so each advance must come
            // between the draws, in this order.
            DrawMonthNumber();
            currentX += monthWidth + _sizeProvider.HeaderTextMargin * 3;

            DrawMonthText();
            currentX += monthTextWidth + _sizeProvider.HeaderTextMargin;

            DrawYear();

            void DrawMonthNumber()
            {
                DrawText(
                    monthNumberText,
                    textColor,
                    _sizeProvider.HeaderTextLarge,
                    TypefaceStyle.Bold,
                    currentX,
                    _sizeProvider.HeaderHeight);
            }

            void DrawMonthText()
            {
                DrawText(
                    monthText,
                    textColor,
                    _sizeProvider.HeaderTextSmall,
                    TypefaceStyle.Normal,
                    currentX,
                    _sizeProvider.HeaderHeight - _sizeProvider.HeaderSmallTextMarginBottom);
            }

            // Year and month name share the small-text baseline, raised by
            // HeaderSmallTextMarginBottom above the large number's baseline.
            void DrawYear()
            {
                DrawText(
                    yearText,
                    textColor,
                    _sizeProvider.HeaderTextSmall,
                    TypefaceStyle.Bold,
                    currentX,
                    _sizeProvider.HeaderHeight - _sizeProvider.HeaderSmallTextMarginBottom);
            }

            // Sets size, color and typeface on the shared paint before every draw, since an
            // earlier measure or draw may have changed them.
            void DrawText(string text, Android.Graphics.Color color, int fontSize, TypefaceStyle style, int x, int y)
            {
                paint.TextSize = fontSize;
                paint.Color = color;
                paint.SetTypeface(Typeface.Create(Typeface.Default, style));
                var fontMetrics = paint.GetFontMetrics();
                // Lifting the baseline by (Bottom - Leading) puts the text's lowest extent on y,
                // so y works as a bottom line for every font size.
                canvas.DrawText(text, x, y - (fontMetrics.Bottom - fontMetrics.Leading), paint);
            }
        }

        /// <summary>
        /// Centers "year, month number with suffix, day number with suffix, (weekday)" using the
        /// same measure-then-advance pattern as the monthly header.
        /// </summary>
        public void OnDrawCalenderHeader(Canvas canvas, WidgetWeeklyCalendarViewModel vm)
        {
            var textColor = vm.FontColor;
            var originalPaint = _originalTextPaint;
            var paint = new TextPaint();
            paint.Set(originalPaint);

            var yearText = vm.TargetDate.Year.ToString();
            var monthNumberText = vm.TargetDate.Month.ToString();
            var dayText = vm.TargetDate.Day.ToString();
            // Weekday short name in parentheses, matching the sample that GetPreferredWidth
            // measures.
            var dayOfWeekText = $"({vm.TargetDate.DayOfWeek.ToShortName()})";

            var yearWidth = this.MeasureText(
                yearText,
                _sizeProvider.HeaderTextSmall,
                TypefaceStyle.Normal,
                paint);
            var monthWidth = this.MeasureText(
                monthNumberText,
                _sizeProvider.HeaderTextMedium,
                TypefaceStyle.Bold,
                paint);
            var monthTextWidth = this.MeasureText(
                MonthText,
                _sizeProvider.HeaderTextSmall,
                TypefaceStyle.Normal,
                paint);
            var dayWidth = this.MeasureText(
                dayText,
                _sizeProvider.HeaderTextMedium,
                TypefaceStyle.Bold,
                paint);
            var dayTextWidth = this.MeasureText(
                DayText,
                _sizeProvider.HeaderTextSmall,
                TypefaceStyle.Normal,
                paint);
            var dayOfWeekTextWidth = this.MeasureText(
                dayOfWeekText,
                _sizeProvider.HeaderTextSmall,
                TypefaceStyle.Normal,
                paint);

            // The seven margins must match the advances below, or the line would not be centered.
            var totalWidth = yearWidth + monthWidth + monthTextWidth + dayWidth + dayTextWidth + dayOfWeekTextWidth
                             + _sizeProvider.HeaderTextMargin * 7;
            var currentX = (canvas.Width - totalWidth) / 2;

            // Each draw uses the current currentX, and the line after it moves past that piece
            // plus its margin.
            DrawYear();
            currentX += yearWidth + _sizeProvider.HeaderTextMargin;

            DrawMonthNumber();
            currentX += monthWidth + _sizeProvider.HeaderTextMargin * 2;

            DrawMonthText();
            currentX += monthTextWidth + _sizeProvider.HeaderTextMargin;

            DrawDayNumber();
            currentX += dayWidth + _sizeProvider.HeaderTextMargin * 2;

            DrawDayText();
            currentX += dayTextWidth + _sizeProvider.HeaderTextMargin;

            DrawDayOfWeek();

            // Year is drawn Normal here, unlike the monthly header's Bold year. The width above is
            // measured Normal too.
            void DrawYear()
            {
                DrawText(
                    yearText,
                    textColor,
                    _sizeProvider.HeaderTextSmall,
                    TypefaceStyle.Normal,
                    currentX,
                    _sizeProvider.HeaderHeight - _sizeProvider.HeaderSmallTextMarginBottom);
            }

            void DrawMonthNumber()
            {
                DrawText(
                    monthNumberText,
                    textColor,
                    _sizeProvider.HeaderTextMedium,
                    TypefaceStyle.Bold,
                    currentX,
                    _sizeProvider.HeaderHeight);
            }

            void DrawMonthText()
            {
                DrawText(
                    MonthText,
                    textColor,
                    _sizeProvider.HeaderTextSmall,
                    TypefaceStyle.Normal,
                    currentX,
                    _sizeProvider.HeaderHeight - _sizeProvider.HeaderSmallTextMarginBottom);
            }

            // The day number is drawn at the medium size, the same size its width was measured
            // at.
            void DrawDayNumber()
            {
                DrawText(
                    dayText,
                    textColor,
                    _sizeProvider.HeaderTextMedium,
                    TypefaceStyle.Bold,
                    currentX,
                    _sizeProvider.HeaderHeight);
            }

            void DrawDayText()
            {
                DrawText(
                    DayText,
                    textColor,
                    _sizeProvider.HeaderTextSmall,
                    TypefaceStyle.Normal,
                    currentX,
                    _sizeProvider.HeaderHeight - _sizeProvider.HeaderSmallTextMarginBottom);
            }

            void DrawDayOfWeek()
            {
                DrawText(
                    dayOfWeekText,
                    textColor,
                    _sizeProvider.HeaderTextSmall,
                    TypefaceStyle.Normal,
                    currentX,
                    _sizeProvider.HeaderHeight - _sizeProvider.HeaderSmallTextMarginBottom);
            }

            // Same drawing helper as in the monthly overload. It sets every paint property on each
            // call because the measure calls changed them.
            void DrawText(string text, Android.Graphics.Color color, int fontSize, TypefaceStyle style, int x, int y)
            {
                paint.TextSize = fontSize;
                paint.Color = color;
                paint.SetTypeface(Typeface.Create(Typeface.Default, style));
                var fontMetrics = paint.GetFontMetrics();
                canvas.DrawText(text, x, y - (fontMetrics.Bottom - fontMetrics.Leading), paint);
            }
        }

        /// <summary>
        /// Changes the given paint's size and typeface as a side effect, then returns the width
        /// truncated to whole pixels.
        /// </summary>
        private int MeasureText(string text, int fontSize, TypefaceStyle style, Paint p)
        {
            p.TextSize = fontSize;
            p.SetTypeface(Typeface.Create(Typeface.Default, style));
            var result = (int)p.MeasureText(text);
            return result;
        }

        /// <summary>
        /// Position X and Y are fractions of the cell. With rect X 100, width 80 and X 0.5 the
        /// offset is 40, giving 140. With height 79 and Y 0.25 the offset is floor(19.75) = 19.
        /// </summary>
        internal static AdornerLocation GetStampLocation(AdornerRect rect, StampPosition position)
        {
            var offsetX = (int)Math.Floor(rect.Width * position.X);
            var offsetY = (int)Math.Floor(rect.Height * position.Y);
            return new AdornerLocation(rect.X + offsetX, rect.Y + offsetY);
        }

        /// <summary>
        /// Pixel geometry for one widget size. Cells are laid out in columns with a one-pixel gap
        /// before each column after the first, and in rows with a one-pixel divider above each row.
        /// </summary>
        public class SizeProvider
        {
            private readonly AdornerDayWidthProvider _dayWidthProvider;
            private readonly bool _hasHeader;
            private readonly int _headerHeight;
            private readonly int _headerSmallHeight;
            public int BaseDayHeightSize { get; }
            /// <summary>
            /// With _hasHeader false the small header height is used, which gives the day rows more
            /// room in BaseDayHeightSize.
            /// </summary>
            public int HeaderHeight => _hasHeader ? _headerHeight : _headerSmallHeight;
            public int HeaderFrameArcSize { get; }
            public int HeaderTextLarge { get; }
            public int HeaderTextMedium { get; }
            public int HeaderTextSmall { get; }
            public int HeaderTextMargin { get; }
            public int HeaderSmallTextMarginBottom { get; }
            public int HeaderButtonSize { get; }
            private int LayoutHeight { get; }
            public int WeekHeight { get; }
            /// <summary>
            /// The weekday label band starts at the top of the calendar canvas, and rows start
            /// right below it.
            /// </summary>
            public int WeekTextTop => 0;
            public int CalendarTop => WeekHeight;
            public int CalendarItemTextSizeBase { get; }
            public int CalendarItemTextSizeDay { get; }
            public int CalendarItemTextSizeWeek { get; }
            public int CalendarItemTextMargin { get; }
            public int StampSize { get; }
            public int CountSize { get; }
            public int DisplayRowCount { get; }
            public int CalendarHeight { get; }

            /// <summary>
            /// Reads every size from dimension resources in pixels, then derives the cell width and
            /// height from the given layout size.
            /// </summary>
            public SizeProvider(Context context, bool hasHeader, int layoutWidth, int layoutHeight, int displayRowCount)
            {
                _hasHeader = hasHeader;
                LayoutHeight = layoutHeight;
                DisplayRowCount = displayRowCount;

                _headerHeight = context.Resources.GetDimensionPixelSize(Resource.Dimension.widget_calendar_header_height);
                _headerSmallHeight =
                    context.Resources.GetDimensionPixelSize(Resource.Dimension.widget_calendar_header_small_height);
                HeaderFrameArcSize = context.Resources.GetDimensionPixelSize(
                    Resource.Dimension.widget_calendar_header_background_round_radius);
                HeaderTextLarge = context.Resources.GetDimensionPixelSize(
                    Resource.Dimension.widget_calendar_header_text_large);
                HeaderTextMedium = context.Resources.GetDimensionPixelSize(
                    Resource.Dimension.widget_calendar_header_text_medium);
                HeaderTextSmall = context.Resources.GetDimensionPixelSize(
                    Resource.Dimension.widget_calendar_header_text_small);
                HeaderTextMargin = context.Resources.GetDimensionPixelSize(
                    Resource.Dimension.widget_calendar_header_text_margin);
                HeaderSmallTextMarginBottom = context.Resources.GetDimensionPixelSize(
                    Resource.Dimension.widget_calendar_header_text_small_margin_bottom);
                HeaderButtonSize = context.Resources.GetDimensionPixelSize(
                    Resource.Dimension.widget_calendar_header_button_size);
                WeekHeight = context.Resources.GetDimensionPixelSize(
                    Resource.Dimension.widget_calendar_week_height);
                CalendarItemTextSizeBase = context.Resources.GetDimensionPixelSize(
                    Resource.Dimension.widget_calendar_date_text_base);
                CalendarItemTextSizeDay = context.Resources.GetDimensionPixelSize(
                    Resource.Dimension.widget_calendar_date_text_day);
                CalendarItemTextSizeWeek = context.Resources.GetDimensionPixelSize(
                    Resource.Dimension.widget_calendar_date_text_week);
                CalendarItemTextMargin = context.Resources.GetDimensionPixelSize(
                    Resource.Dimension.widget_calendar_date_text_margin);
                StampSize = context.Resources.GetDimensionPixelSize(
                    Resource.Dimension.widget_calendar_stamp_size);
                CountSize = context.Resources.GetDimensionPixelSize(
                    Resource.Dimension.widget_calendar_band_count_size);

                // Six pixels are kept for the six divider gaps between seven columns, and the rest
                // is split among the columns.
                _dayWidthProvider = new AdornerDayWidthProvider(layoutWidth - 6);
                // Each row also loses one divider pixel. Example: height 600, header 80, weekday
                // band 40, 6 rows gives (600 - 80 - 40 - 6) / 6 = 79.
                BaseDayHeightSize = (LayoutHeight - HeaderHeight - CalendarTop - displayRowCount) / displayRowCount;
                // Continuing the example, 79 * 6 + 6 + 40 = 520: the rows, their dividers and the
                // weekday band.
                CalendarHeight = BaseDayHeightSize * DisplayRowCount + DisplayRowCount + WeekHeight;
            }

            /// <summary>
            /// One rectangle spanning from the start column's left edge to the end column's right
            /// edge within a single row.
            /// </summary>
            public AdornerRect GetWeekCellsRect(int startWeekDayIdx, int endWeekDayIdx, int monthWeekIdx)
            {
                var endRect = GetDayRect(endWeekDayIdx, monthWeekIdx);
                var (startLeft, _) = GetTargetCellLeft(startWeekDayIdx);
                return AdornerRect.FromLTRB(startLeft, endRect.Top, endRect.Right, endRect.Bottom);
            }

            public AdornerRect GetDayRect(int weekDayIdx, int monthWeekIdx)
            {
                // The +1 skips the divider above the row. With CalendarTop 40 and 79px cells, row
                // 2 starts at 40 + 158 + 2 + 1 = 201.
                var top = this.CalendarTop + this.BaseDayHeightSize * monthWeekIdx + monthWeekIdx + 1;
                var (left, width) = GetTargetCellLeft(weekDayIdx);
                return AdornerRect.FromLTRB(left, top, left + width, top + this.BaseDayHeightSize);
            }

            private (int left, int width) GetTargetCellLeft(int weekDayIdx)
            {
                var (left, width) = _dayWidthProvider.GetLeftAndWidth(weekDayIdx);
                // Adding the column index shifts each column right by one pixel per preceding
                // divider.
                return (left + weekDayIdx, width);
            }
        }

        /// <summary>
        /// Band geometry and paint supply for BandRenderer, built from dimension resources, the
        /// checkbox drawables and the CalendarBandText style.
        /// </summary>
        public class WidgetAdornerBandParameter : IAdornerBandParameters
        {
            private readonly TextPaint _originalTextPaint;

            public int BandHeight { get; }
            public int DayRectToFirstBandOffset { get; }
            public AdornerMargin ScheduleTextMarginToRect { get; }
            public AdornerMargin TaskTextMarginToRect { get; }
            public AdornerMargin BackgroundMarginToRect { get; }
            public int BackgroundCornerRadius { get; }
            public AdornerMargin UnderlineMarginToRect { get; }
            public AdornerLocation TaskCheckTranslate { get; }
            public Bitmap CheckOnBitmap { get; }
            public Bitmap CheckOffBitmap { get; }

            /// <summary>
            /// Paint caches keyed by Android color, filled on first request and reused afterwards.
            /// </summary>
            private readonly Dictionary<Android.Graphics.Color, TextPaint> _textPaintsByColor = new ();
            private readonly Dictionary<Android.Graphics.Color, Paint> _paintsByColor = new ();
            private readonly Dictionary<Android.Graphics.Color, Paint> _checkPaintsByColor = new ();

            public WidgetAdornerBandParameter(Context context, SizeProvider sizeProvider)
            {
                DayRectToFirstBandOffset = context.Resources.GetDimensionPixelSize(
                    Resource.Dimension
                        .widget_calendar_day_rect_to_band_offset);
                BackgroundMarginToRect = new AdornerMargin(
                    context.Resources.GetDimensionPixelSize(Resource.Dimension.widget_calendar_band_rect_margin_left),
                    context.Resources.GetDimensionPixelSize(Resource.Dimension.widget_calendar_band_rect_margin_top));
                ScheduleTextMarginToRect = new AdornerMargin(
                    context.Resources.GetDimensionPixelSize(Resource.Dimension.widget_calendar_text_margin_left),
                    context.Resources.GetDimensionPixelSize(Resource.Dimension.widget_calendar_text_margin_top));
                BackgroundCornerRadius = context.Resources.GetDimensionPixelSize(
                    Resource.Dimension.widget_calendar_band_rect_corner_radius);

                // The TextView exists only to pick up the band text style. Its paint becomes the
                // template for band text paints.
                var textView = new TextView(context);
                BandHeight = context.Resources.GetDimensionPixelSize(Resource.Dimension.widget_calendar_band_height);
                CheckOnBitmap = context.GetDrawable(Resource.Drawable.shape_calendar_checkbox_on).ToBitmap();
                CheckOffBitmap = context.GetDrawable(Resource.Drawable.shape_calendar_checkbox).ToBitmap();

                textView.SetTextAppearance(Resource.Style.CalendarBandText);
                var checkBoxMarginLeft = context.Resources.GetDimensionPixelSize(Resource.Dimension.widget_calendar_checkbox_margin_left);
                var checkBoxMarginRight = context.Resources.GetDimensionPixelSize(Resource.Dimension.widget_calendar_checkbox_margin_right);
                // The checkbox size is the on-state bitmap's size at display density, and it sets
                // the task text's left margin.
                var checkBoxSize = new AdornerSize(
                    CheckOnBitmap.GetScaledWidth(context.Resources.DisplayMetrics),
                    CheckOnBitmap.GetScaledHeight(context.Resources.DisplayMetrics));
                // Task text starts after the checkbox and its two margins. The other three sides
                // match schedule text.
                TaskTextMarginToRect = new AdornerMargin(
                    left: checkBoxMarginLeft + checkBoxSize.Width + checkBoxMarginRight,
                    top: ScheduleTextMarginToRect.Top,
                    right: ScheduleTextMarginToRect.Right,
                    bottom: ScheduleTextMarginToRect.Bottom
                );
                // Centers the checkbox vertically in the band. For example, a 14px band with a
                // 10px checkbox gives a 2px offset.
                TaskCheckTranslate = new AdornerLocation(checkBoxMarginLeft, (BandHeight - checkBoxSize.Height) / 2);

                var underlineMarginLeft =
                    context.Resources.GetDimensionPixelSize(Resource.Dimension.widget_calendar_underline_margin_left);
                var underlineHeight =
                    context.Resources.GetDimensionPixelSize(Resource.Dimension.widget_calendar_underline_height);
                var underlineMarginRight =
                    context.Resources.GetDimensionPixelSize(Resource.Dimension.widget_calendar_underline_margin_right);

                // The underline's top offset counts back from the band height by the underline
                // height and underlineMarginLeft.
                UnderlineMarginToRect = new AdornerMargin(
                    underlineMarginLeft,
                    BandHeight - underlineHeight - underlineMarginLeft,
                    underlineMarginRight,
                    underlineHeight
                );

                // Read after SetTextAppearance so copied paints inherit the band text style.
                _originalTextPaint = textView.Paint;
            }

            /// <summary>
            /// How many band steps fit below the first-band offset in a cell. The result is clamped
            /// to 0 for cells shorter than the offset.
            /// </summary>
            public int GetMaxBandSteps(int cellHeight)
            {
                var height = cellHeight - DayRectToFirstBandOffset;
                return Math.Max(height / BandHeight, 0);
            }

            public TextPaint GetTextPaint(Garvivik.Shared.Media.Color color)
            {
                // Copies the styled band paint once per color and reuses that copy for later
                // requests of the same color.
                return _textPaintsByColor.GetOrAdd(
                    color.ToAndroidColor(),
                    x =>
                    {
                        var p = new TextPaint();
                        p.Set(_originalTextPaint);
                        p.Color = x;
                        return p;
                    });
            }

            public Paint GetFillPaint(Garvivik.Shared.Media.Color color)
            {
                return _paintsByColor.GetOrAdd(
                    color.ToAndroidColor(),
                    x =>
                    {
                        var p = new Paint { Color = x };
                        return p;
                    });
            }

            /// <summary>
            /// The SrcIn color filter tints a bitmap drawn with this paint: pixels take the given
            /// color and keep their own alpha, which recolors the checkbox shapes.
            /// </summary>
            public Paint GetCheckPaint(Garvivik.Shared.Media.Color color)
            {
                return _checkPaintsByColor.GetOrAdd(
                    color.ToAndroidColor(),
                    x =>
                    {
                        var p = new Paint();
                        p.SetColorFilter(new PorterDuffColorFilter(color.ToAndroidColor(), PorterDuff.Mode.SrcIn));
                        return p;
                    });
            }
        }
    }
}
