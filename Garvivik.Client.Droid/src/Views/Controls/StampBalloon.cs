/*
 * Draws a speech balloon with two tappable texts attached to a stamp, placed above or below the
 * stamp and kept inside the parent's bounds. Show computes the translation and the pointer
 * position, builds the outline path and invalidates the view. OnDraw then paints the cached path
 * twice: a white fill with a shadow, and a border stroke in the given colour. Until Show runs the
 * path is null and nothing is drawn. Show reads BalloonArea's laid-out size, so placement is only
 * correct after layout.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared.Media;
using Path = Android.Graphics.Path;
using Color = Android.Graphics.Color;

namespace Garvivik.Client.Droid.Views.Controls
{
    /// <summary>
    /// Stamp に連結して表示される下向きの吹き出し型メッセージの View です。
    /// 吹き出しにはテキストを２つ表示できます。
    /// </summary>
    [Register("jp/co/garvivik/views/controls/StampBalloon")]
    [UsedImplicitly]
    public sealed class StampBalloon : FrameLayout
    {
        public StampBalloon(Context context) : this(context, null) { }
        /// <summary>
        /// Every shorter constructor chains to the four-argument one, with the tap-hint balloon
        /// style as the default.
        /// </summary>
        public StampBalloon(Context context, IAttributeSet attrs) : this(context, attrs, Resource.Style.garvivik_StampAreaEditTapHintBalloon) { }
        public StampBalloon(Context context, IAttributeSet attrs, int defStyleAttr) :
            this(context, attrs, defStyleAttr, Resource.Style.garvivik_StampAreaEditTapHintBalloon)
        {
        }

        public StampBalloon(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) :
            base(context, attrs, defStyleAttr, defStyleRes)
        {
            LayoutInflater.From(Context).Inflate(Resource.Layout.StampBalloonView, this, true);
            // FrameLayout skips OnDraw by default; clearing this flag lets the custom outline
            // draw.
            SetWillNotDraw(false);

            _balloonCenterYFromStamp = Resources.GetDimensionPixelSize(Resource.Dimension.stampBalloonCenterYFromStamp);
            _balloonViewSideMargin = Resources.GetDimensionPixelSize(Resource.Dimension.stampBalloonViewSideMargin);
            _triangleSize = Resources.GetDimensionPixelSize(Resource.Dimension.stampBalloonTriangleSize);
            _cornerRadius = Resources.GetDimensionPixelSize(Resource.Dimension.stampBalloonCornerRadius);
            _borderWidth = Resources.GetDimensionPixelSize(Resource.Dimension.stampBalloonBorderWidth);
            var radius = Resources.GetDimensionPixelSize(Resource.Dimension.stampBalloonShadowRadius);
            // The shadow colour is black at 40% alpha.
            var shadowColor = KnownColors.Black.ToAndroidColor().SetAlpha(0.4f);

            BalloonArea = this.FindById<View>(Resource.Id.balloonArea);
            LeftText = this.FindById<TextView>(Resource.Id.balloonLeftText);
            RightText = this.FindById<TextView>(Resource.Id.balloonRightText);

            LeftText.Click += (_, __) => _leftButtonClicked.OnNext(Unit.Default);
            RightText.Click += (_, __) => _rightButtonClicked.OnNext(Unit.Default);

            _backgroundPaint = new Paint { Color = Color.White };
            _backgroundPaint.SetStyle(Paint.Style.Fill);
            // The shadow has zero offset, so it spreads evenly around the fill.
            _backgroundPaint.SetShadowLayer(radius, 0, 0, shadowColor);

            _borderPaint = new Paint
            {
                StrokeWidth = _borderWidth,
                AntiAlias = true,
            };
            _borderPaint.SetStyle(Paint.Style.Stroke);

            // Below API 28, hardware rendering does not draw SetShadowLayer on shapes, so software
            // rendering is used on those versions.
            if ((int)Build.VERSION.SdkInt < 28)
                SetLayerType(LayerType.Software, _backgroundPaint);
        }

        public IObservable<Unit> LeftButtonClicked => _leftButtonClicked;

        public IObservable<Unit> RightButtonClicked => _rightButtonClicked;

        /// <summary>
        /// 吹き出しの表示位置を調整して、表示します。
        /// </summary>
        /// <param name="stampPoint">吹き出しに連結されたスタンプの画面座標位置</param>
        /// <param name="canvasBounds">吹き出しを表示させる親 View の範囲</param>
        /// <param name="borderColor">吹き出しの枠線の色。通常は吹き出しに連結されたスタンプの色を指定してください。</param>
        public void Show(bool isEdit, Point stampPoint, Android.Graphics.Rect canvasBounds, Color borderColor)
        {
            // The balloon starts centred horizontally on the stamp, with its centre raised above
            // the stamp by the centre offset.
            var showPointX = stampPoint.X;
            var showPointY = stampPoint.Y - _balloonCenterYFromStamp;

            // スタンプ位置にスタンプの丁度高さ分の height を足した場合に親 View からはみ出すかどうか
            var showBelowPoint = true;

            // はみ出る場合は表示位置を上にずらす
            const double topMargin = 0.35;
            // If the top 35% of the balloon's height would cross the parent's top, the balloon
            // flips below the stamp; adding twice the offset mirrors its centre to the other side.
            // Example: stamp Y 100, offset 60, height 100 gives 40 - 35 = 5, which is below a top
            // bound of 10, so the centre moves to 160.
            if (showPointY - BalloonArea.Height * topMargin < canvasBounds.Top)
            {
                showBelowPoint = false;
                showPointY += _balloonCenterYFromStamp * 2;
            }

            // 本来表示される左端座標
            var originalBalloonLeft = showPointX - BalloonArea.Width / 2;
            // 本来表示される右端座標
            var originalBalloonRight = originalBalloonLeft + BalloonArea.Width;

            // 吹き出しを表示する際には親 View との間に指定分のマージンを取る。

            // 名前が「SideMargin」になっている通り、これは左右それぞれの余白のこと。

            if (originalBalloonLeft - _balloonViewSideMargin < canvasBounds.Left)
            {
                // The centre is placed so the left edge sits one side margin from x = 0. Example:
                // margin 16 and width 200 give a centre of 116 and a left edge of 16.
                showPointX = _balloonViewSideMargin + BalloonArea.Width / 2; // 左はみ出る場合はguard条件の右端に表示させる
            }
            else if (canvasBounds.Right < originalBalloonRight + _balloonViewSideMargin)
            {
                // The centre is placed so the right edge sits one side margin inside
                // canvasBounds.Right. Example: right 1080, margin 16 and width 200 give a centre
                // of 964 and a right edge of 1064.
                showPointX = canvasBounds.Right - _balloonViewSideMargin - BalloonArea.Width / 2; // 右はみ出る場合はguard条件の左端に表示させる
            }

            var balloonLeft = showPointX - BalloonArea.Width / 2;
            // The pointer still aims at the stamp after clamping. Its X is taken relative to the
            // balloon's left edge as a fraction of the width. Example: stamp X 40, left 16 and
            // width 200 give 24 / 200 = 0.12.
            var balloonTriangleCenterX = stampPoint.X - balloonLeft;
            var balloonTriangleCenterRatio = (double)balloonTriangleCenterX / BalloonArea.Width;

            // The pointer faces down when the balloon sits above the stamp (showBelowPoint true).
            _path = GetPath(showBelowPoint, balloonTriangleCenterRatio);
            _borderPaint.Color = borderColor;
            TranslationX = balloonLeft;
            // TranslationY is the balloon's top edge: its centre minus half its height.
            TranslationY = showPointY - BalloonArea.Height / 2;
            // The left text reads tap-to-edit or tap-to-delete depending on isEdit; the right text
            // keeps its inflated content.
            LeftText.Text = isEdit ? Context.GetString(Resource.String.stampArea_tapToEdit) : Context.GetString(Resource.String.stampArea_tapToDelete);
            // Forces OnDraw to run again with the new path and border colour.
            Invalidate();
            Visibility = ViewStates.Visible;
        }

        public void Hide()
        {
            // Only hides the view; the cached path, colours and texts stay until the next Show.
            Visibility = ViewStates.Invisible;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            if (canvas == null)
                return;

            if (_path == null)
                return;

            var restoreTo = canvas.Save();
            // The path is built in BalloonArea's coordinates, so the canvas is first shifted to
            // that child's position; RestoreToCount undoes the shift.
            canvas.Translate(BalloonArea.Left, BalloonArea.Top);

            // The fill is drawn first so the border stroke lies on top of it.
            canvas.DrawPath(_path, _backgroundPaint);
            canvas.DrawPath(_path, _borderPaint);

            canvas.RestoreToCount(restoreTo);
        }

        private readonly Subject<Unit> _leftButtonClicked = new Subject<Unit>();
        private readonly Subject<Unit> _rightButtonClicked = new Subject<Unit>();

        private View BalloonArea { get; }
        private TextView LeftText { get; }
        private TextView RightText { get; }

        /// <summary>
        /// 振り返りのスタンプに連結する形で表示されるメッセージの吹き出しの高さの半分 + 吹き出しとスタンプの間隔
        /// </summary>
        private readonly int _balloonCenterYFromStamp;

        /// <summary>
        /// 吹き出しと Canvas との横マージン
        /// </summary>
        private readonly int _balloonViewSideMargin;

        /// <summary>
        /// 吹き出し上下小さい三角形の高さ
        /// </summary>
        private readonly int _triangleSize;

        /// <summary>
        /// Radius of the rounded corners and width of the border stroke in pixels; the border width
        /// also shrinks the path and the body's bottom edge.
        /// </summary>
        private readonly int _cornerRadius;
        private readonly int _borderWidth;
        private readonly Paint _backgroundPaint;
        private readonly Paint _borderPaint;
        /// <summary>
        /// Outline built by the most recent Show; while it is null, OnDraw draws nothing.
        /// </summary>
        private Path _path;

        /// <summary>
        /// Builds a rounded rectangle whose top edge is at _triangleSize and whose bottom edge is
        /// at the area height minus the triangle and the border. A triangular pointer sits on the
        /// bottom edge (downward) or the top edge (upward). Each corner is a quadratic curve that
        /// uses the square corner as its control point.
        /// </summary>
        private Path GetPath(bool isDownwardTriangle, double preferredTriangleCenterXRatio)
        {
            var height = _triangleSize;
            var width = BalloonArea.Width;
            var bottom = BalloonArea.Height - _triangleSize - _borderWidth;
            Point tl = new Point(_cornerRadius, height);
            Point tr = new Point(width - _cornerRadius, height);
            Point rt = new Point(width, height + _cornerRadius);
            Point rb = new Point(width, bottom - _cornerRadius);
            Point br = new Point(width - _cornerRadius, bottom);
            Point bl = new Point(_cornerRadius, bottom);
            Point lb = new Point(0, bottom - _cornerRadius);
            Point lt = new Point(0, height + _cornerRadius);
            Point ltC = new Point(0, height);
            Point trC = new Point(width, height);
            Point rbC = new Point(width, bottom);
            Point blC = new Point(0, bottom);

            Point begin, a, b;
            const double widthToTriangleCenterRatioMax = 0.95;
            const double widthToTriangleCenterRatioMin = 0.05;
            // The pointer ratio is clamped to the range 0.05 to 0.95, which keeps the pointer away
            // from the far ends of the edge.
            var ratio = Math.Max(
                Math.Min(preferredTriangleCenterXRatio, widthToTriangleCenterRatioMax),
                widthToTriangleCenterRatioMin);
            if (isDownwardTriangle)
            {
                // tr.X + tl.X equals the full width, because the corner insets cancel out.
                // Example: width 200 and ratio 0.12 give a pointer centre of 24, an apex below the
                // body, and a base half-width of _triangleSize / 2.
                var bottomTriangleCenterX = (int)Math.Floor((tr.X + tl.X) * ratio);
                begin = new Point(bottomTriangleCenterX, bottom + _triangleSize);
                a = new Point(bottomTriangleCenterX - _triangleSize / 2, bottom);
                b = new Point(bottomTriangleCenterX + _triangleSize / 2, bottom);
            }
            else
            {
                // br.X + bl.X also equals the width; the apex sits at y = 0, directly above the
                // body's top edge.
                var topTriangleCenterX = (int)Math.Floor((br.X + bl.X) * ratio);
                begin = new Point(topTriangleCenterX, height - _triangleSize);
                a = new Point(topTriangleCenterX - _triangleSize / 2, height);
                b = new Point(topTriangleCenterX + _triangleSize / 2, height);
            }

            // The path runs clockwise on screen from the top-left corner. The pointer's three
            // points are inserted on the top edge before the top-right corner, or on the bottom
            // edge after the bottom-right corner.
            Path p = new Path();
            p.MoveTo(tl.X, tl.Y);

            if (!isDownwardTriangle)
            {
                p.LineTo(a.X, a.Y);
                p.LineTo(begin.X, begin.Y);
                p.LineTo(b.X, b.Y);
            }

            p.LineTo(tr.X, tr.Y);
            p.QuadTo(trC.X, trC.Y, rt.X, rt.Y);

            p.LineTo(rb.X, rb.Y);
            p.QuadTo(rbC.X, rbC.Y, br.X, br.Y);

            if (isDownwardTriangle)
            {
                p.LineTo(b.X, b.Y);
                p.LineTo(begin.X, begin.Y);
                p.LineTo(a.X, a.Y);
            }

            p.LineTo(bl.X, bl.Y);
            p.QuadTo(blC.X, blC.Y, lb.X, lb.Y);

            p.LineTo(lt.X, lt.Y);
            p.QuadTo(ltC.X, ltC.Y, tl.X, tl.Y);

            // Scales the whole path about its top-left origin by (width - border) / width, which
            // moves the right edge in by exactly one border width. Example: width 200 and border 4
            // give 0.98, putting the right edge at 196.
            var borderScale = (float)(width - _borderWidth) / width;
            var matrix = new Android.Graphics.Matrix();
            matrix.PreScale(borderScale, borderScale);
            p.Transform(matrix);
            return p;
        }
    }
}
