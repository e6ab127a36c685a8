/*
 * Draws each day's rokuyo name in the top-right corner of its calendar cell, one month at a time.
 * Prepare and DrawMonth both build one MonthlyRokuyoRenderer per month into a concurrent cache, so
 * drawing reuses prepared renderers until ClearCache empties it. Each monthly renderer combines
 * one RokuyoRenderer per day, or an empty renderer for days without a rokuyo. When RenderNode is
 * enabled, the monthly renderer is wrapped with the month's grid rect, and cell positions are made
 * relative to the month's top-left. A single RokuyoParameters is shared by all renderers and
 * caches text widths and colored paints. The ShowRokuyo preference gates all of this work and
 * signals a layout change when toggled.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using Garvivik.Shared.Media;
using Color = Android.Graphics.Color;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// 六曜を描画する。
    /// </summary>
    public class RokuyoAdornerLayer : MonthlyAdornerLayerBase
    {
        /// <summary>
        /// 六曜情報がキャッシュされます。
        /// </summary>
        private readonly ConcurrentDictionary<UserMonth, RokuyoAdornerLayer.MonthlyRokuyoRenderer> _renderersCache = new ConcurrentDictionary<UserMonth, RokuyoAdornerLayer.MonthlyRokuyoRenderer>();

        /// <summary>
        /// When set, every other month gets the faded paint; when null, isAnotherMonth is always
        /// false and every month uses the full color.
        /// </summary>
        private readonly Nullable<UserMonth> _targetMonth;

        private readonly RokuyoAdornerLayer.RokuyoParameters _parameters;

        /// <summary>
        /// <see cref="DrawMonth(Canvas,ImmutableSortedSet{UserMonth})"/> では、六曜の描画を行うかどうか。
        /// このプロパティを可変にすることで、設定中の変更に対処します。
        /// </summary>
        private bool _requireDraw;

        public RokuyoAdornerLayer([NotNull] ICalendarAdornerLayerSurface layerSurface, [NotNull] IAdornerSizeProvider sizeProvider, [CanBeNull] UserMonth? targetMonth, int drawingExtraMonth, int preparingExtraMonths, int updateWeekOffset)
            : base(layerSurface, sizeProvider, drawingExtraMonth, preparingExtraMonths, updateWeekOffset)
        {
            _targetMonth = targetMonth;

            _parameters = new RokuyoParameters(sizeProvider);

            // The flag is read once here; later changes reach it through the subscription in
            // RegisterListenersCore.
            _requireDraw = GarvivikApplication.Current.UserContext.UserPreference.ShowRokuyo.Value;
        }

        protected override IDisposable RegisterListenersCore()
        {
            // The handler stores the new flag and then signals a layout change to the base class,
            // so Prepare and DrawMonth see the updated value.
            return GarvivikApplication.Current.UserContext.UserPreference.ShowRokuyo
                .SkipLatestValueOnSubscribe()
                .SubscribeWeakOnOriginalThread(showRokuyo =>
                {
                    _requireDraw = showRokuyo;
                    OnLayoutChanged();
                });
        }

        protected override void ClearCache()
        {
            // Cached renderers bake in cell rects and the head day of week from when they were
            // built, so clearing is what makes them rebuild with current sizes and settings.
            _renderersCache.Clear();
        }

        protected override void Prepare([NotNull] ImmutableSortedSet<UserMonth> months)
        {
            // When hidden, nothing is cached; if the preference is turned on later, DrawMonth
            // builds missing renderers on demand.
            if (!_requireDraw)
            {
                return;
            }

            var headDayOfWeek = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek();

            // 六曜情報を先読みしておく。
            foreach (var month in months)
            {
                // GetOrAdd keeps an existing renderer for a month, so overlapping month sets
                // across repeated Prepare calls build each month only once.
                _renderersCache.GetOrAdd(month, x => new MonthlyRokuyoRenderer(x, _targetMonth != null && _targetMonth.Value != month, headDayOfWeek, SizeProvider, _parameters, RenderNodeEnabled));
            }
        }

        protected override void DrawMonth([NotNull] Canvas canvas, [NotNull] ImmutableSortedSet<UserMonth> months)
        {
            if (!_requireDraw)
            {
                return;
            }

            var headDayOfWeek = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek();

            // 六曜は月単位のキャッシュ
            foreach (var month in months)
            {
                // Uses the same factory as Prepare, so a month that was never prepared is built
                // here on the draw path instead.
                var renderer = _renderersCache.GetOrAdd(month, x => new MonthlyRokuyoRenderer(x, _targetMonth != null && _targetMonth.Value != month, headDayOfWeek, SizeProvider, _parameters, RenderNodeEnabled));
                renderer.Render(canvas);
            }
        }

        /// <summary>
        /// 月単位でキャッシュされるレンダラーです。
        /// <see cref="RenderNode"/> が有効(Android 10 以降でのみ有効) の場合は RenderNode として、キャッシュします。
        /// </summary>
        private class MonthlyRokuyoRenderer : IRenderer
        {
            private readonly IRenderer _renderer;

            /// <param name="month">表示期間</param>
            /// <param name="isAnotherMonth"><paramref name="month"/> が カレンダー の対象月 以外 かどうか。</param>
            /// <param name="headDayOfWeek">表示月の行頭に表示する曜日</param>
            /// <param name="sizeProvider">座標計算の Helper</param>
            /// <param name="parameters">描画用のキャッシュ</param>
            public MonthlyRokuyoRenderer(UserMonth month, bool isAnotherMonth, DayOfWeek headDayOfWeek, IAdornerSizeProvider sizeProvider, RokuyoAdornerLayer.RokuyoParameters parameters, bool renderNodeEnabled)
            {
                // The flag comes from the layer surface; CalendarAdornerLayerRenderNode always
                // reports true.
                if (renderNodeEnabled)
                {
                    // 月ビューの大きさ
                    var rect = getSize(month, headDayOfWeek, sizeProvider);
                    // getRenderers subtracts this offset from each cell. For example, a cell at
                    // (300, 500) in a month whose top-left is (0, 480) is drawn at (300, 20).
                    var offset = new AdornerLocation(rect.Left, rect.Top);

                    // RenderNode の中の描画は、RenderNode の座標を考慮する必要があるので、画面全体を基準にして描画位置を計算しつつ、
                    // 月の左上で位置が決まるように、補正しつつ描画する。
                    var renderers = getRenderers(offset, month, isAnotherMonth, sizeProvider, parameters);

                    var renderer = new CompositeRenderer(renderers);
                    _renderer = RenderNodeRenderer.Create(renderer, rect);
                }
                else
                {
                    // With a zero offset, cell coordinates stay relative to the whole surface,
                    // because drawing goes straight onto the layer canvas.
                    var renderers = getRenderers(AdornerLocation.Zero, month, isAnotherMonth, sizeProvider, parameters);
                    _renderer = new CompositeRenderer(renderers);
                }
            }

            /// <summary>
            /// The horizontal extent comes from the first week only, from its first cell to its
            /// seventh. The vertical extent runs from that first cell's top down to the bottom of
            /// the month's last date.
            /// </summary>
            static AdornerRect getSize(UserMonth month, DayOfWeek headDayOfWeek, IAdornerSizeProvider sizeProvider)
            {
                var firstWeek = month.FirstDate.ToWeek(headDayOfWeek);

                var day = sizeProvider.GetRect(firstWeek.BeginningDayOfWeek);

                var top = day.Top;

                var left = day.Left;

                var bottom = sizeProvider.GetRect(month.LastDate).Bottom;

                // Index 6 is the seventh day of the first week, which gives the rightmost column.
                var lastDate = firstWeek[6];
                var right = sizeProvider.GetRect(lastDate).Right;

                // 月全体の描画範囲
                return AdornerRect.FromLTRB(left, top, right, bottom);
            }

            /// <summary>
            /// Returns an array parallel to month.Term, where entry i renders Term[i], so its
            /// length equals the number of days in the month.
            /// </summary>
            static IReadOnlyList<IRenderer> getRenderers(AdornerLocation offset, UserMonth month, bool isAnotherMonth, IAdornerSizeProvider sizeProvider, RokuyoAdornerLayer.RokuyoParameters parameters)
            {
                var days = month.Term;

                var result = new IRenderer[days.Count];
                var index = 0;

                while (index < month.Term.Count)
                {
                    var date = month.Term[index];
                    var dayRect = sizeProvider.GetRect(date);

                    // Dates without a rokuyo get EmptyRenderer, so the array never holds null when
                    // the composite renders it.
                    var rokuyo = JapaneseCalendarHelper.GetRokuyoOrNull(date);
                    if (rokuyo == null)
                    {
                        result[index] = EmptyRenderer.Instance;
                    }
                    else
                    {
                        // 月全体を基準とした座標に切り替える。
                        var renderingRect = new AdornerRect(dayRect.Left - offset.X, dayRect.Top - offset.Y, dayRect.Width, dayRect.Height);

                        result[index] = new RokuyoAdornerLayer.RokuyoRenderer(rokuyo.Value, isAnotherMonth, renderingRect, parameters);
                    }

                    index += 1;
                }
                
                return result;
            }
            
            public void Render(Canvas canvas) => _renderer.Render(canvas);
        }

        /// <summary>
        /// 日単位で描画する。
        /// </summary>
        private class RokuyoRenderer : IRenderer
        {
            private readonly IRenderer _renderer;

            /// <summary>
            /// The text is right-aligned inside the cell. For example, with cell right 400, text
            /// width 40 and horizontal margin 4, x is 356; with cell top 500 and vertical margin 3,
            /// y is 503.
            /// </summary>
            public RokuyoRenderer(Rokuyo rokuyo, bool isAnotherMonth, AdornerRect rect, RokuyoParameters parameters)
            {
                var rokuyoText = rokuyo.ToName();
                // The width is measured with the template paint, and the colored paints copy its
                // style, so the measurement matches what is drawn.
                var width = parameters.GetWidth(rokuyo);

                // 右寄せにして、水平・垂直マージンを取る。
                var adornerLocation = new AdornerLocation(rect.Right - width - parameters.HorizontalMargin, rect.Top + parameters.VerticalMargin);
                _renderer = new SingleLineTextRenderer(rokuyoText, adornerLocation, parameters.GetDateTextPaint(isAnotherMonth), true, null);
            }

            public void Render(Canvas canvas) => _renderer.Render(canvas);
        }

        /// <summary>
        /// One instance is shared by every month renderer of a layer, and its caches are concurrent
        /// dictionaries like the layer's renderer cache.
        /// </summary>
        private class RokuyoParameters
        {
            /// <summary>
            /// 六曜の水平マージン
            /// </summary>
            public int HorizontalMargin { get; }

            /// <summary>
            /// 六曜の垂直マージン
            ///
            /// 六曜の文字の前後に間を開けたいので、独立しています
            /// </summary>
            public int VerticalMargin { get; }

            /// <summary>
            /// 六曜の文字幅は、不変なので、キャッシュします。
            /// </summary>
            private readonly ConcurrentDictionary<Rokuyo, int> _rokuyoWidthCache = new ConcurrentDictionary<Rokuyo, int>();

            /// <summary>
            /// Text のスタイルを再利用するために元とする TextPaint
            /// </summary>
            private readonly TextPaint _originalTextPaint;

            /// <summary>
            /// 今月分と先月・来月分の色を切り替えるために、色ごとに TextPaint を作成して、キャッシュしておく。
            /// </summary>
            private readonly ConcurrentDictionary<Color, TextPaint> _textPaintsByColor = new ConcurrentDictionary<Color, TextPaint>();

            public RokuyoParameters(IAdornerSizeProvider sizeProvider)
            {
                // Context は ApplicationContext を使用する。Activity の context だと Activity を保持してしまう。
                // Context.LayoutInflater 等を通して UI に触れないので、ApplicationContext を使用しても良さそう。
                var textView = new TextView(Application.Context);
                textView.SetTextAppearance(Resource.Style.CalendarDateValueSmall); // 再利用するために、一度貼り付ける必要がある。

                // The TextView's paint, carrying the applied text appearance, serves as the
                // template for measuring widths and for copying into colored paints.
                _originalTextPaint = textView.Paint;

                // Both margins are resolved to pixels once, here, and reused for every day cell.
                HorizontalMargin = sizeProvider.ResolveDimensionPixelSize(Resource.Dimension.calendar_rokuyo_horizontal_margin);
                VerticalMargin = sizeProvider.ResolveDimensionPixelSize(Resource.Dimension.calendar_rokuyo_vertical_margin);
            }

            public int GetWidth(Rokuyo rokuyo)
            {
                // The width is measured once per rokuyo value; the factory uses the rokuyo
                // argument, which equals the key x.
                return _rokuyoWidthCache.GetOrAdd(rokuyo, x =>
                {
                    // Only Width is needed from this renderer, so it is placed at zero.
                    var renderer = new SingleLineTextRenderer(rokuyo.ToName(), AdornerLocation.Zero, _originalTextPaint, true, null);
                    return renderer.Width;
                });
            }

            public TextPaint GetDateTextPaint(bool isAnotherMonth)
            {
                // Only two colors arise: full LightBlack for the target month and LightBlack with
                // alpha 0.4 for other months. The dictionary therefore holds at most two paints.
                var color = isAnotherMonth
                    ? KnownColors.LightBlack.ToAndroidColor().SetAlpha(0.4f)
                    : KnownColors.LightBlack.ToAndroidColor();

                return _textPaintsByColor.GetOrAdd(color, x =>
                {
                    var paint = new TextPaint();
                    // Set copies the template's attributes, so assigning Color below changes only
                    // this copy and leaves the shared template untouched.
                    paint.Set(_originalTextPaint);
                    paint.Color = x;

                    return paint;
                });
            }
        }
    }
}
