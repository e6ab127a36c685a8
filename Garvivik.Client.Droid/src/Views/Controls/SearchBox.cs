/*
 * Looks like a search field: the inflated layout's button shows the hint text, and a tap on it is
 * forwarded to the SearchBox's own click handling. Style attributes supply the hint and whether
 * the look follows the theme. Each time the view becomes visible, its background tint and
 * elevation are recomputed from the platform theme.
 */
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using Garvivik.Client.Droid.Packaging;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Themes;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/SearchBox")]
    public class SearchBox : RelativeLayout
    {
        private readonly Button _hintView;

        public string Hint
        {
            // Null button text reads as an empty string.
            get => _hintView.Text ?? "";
            set => _hintView.Text = value;
        }

        [Register(".ctor", "(Landroid/content/Context;)V", "")]
        public SearchBox(Context context) : this(context, null)
        {
        }

        /// <summary>
        /// Falls back to searchBoxStyle and then the SearchBox widget style, so unstyled inflation
        /// still gets defaults.
        /// </summary>
        public SearchBox(Context context, IAttributeSet attrs) : this(context, attrs, Resource.Attribute.searchBoxStyle)
        {
        }

        public SearchBox(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr)
            : this(context, attrs, defStyleAttr, Resource.Style.Widget_GarvivikTheme_SearchBox)
        {
        }

        public bool AdjustAppearanceByTheme { get; set; } = true;

        public SearchBox(
            Context context, IAttributeSet? attrs,
            [AttrRes] int defStyleAttr, [StyleRes] int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            // view
            LayoutInflater.From(context).Inflate(Resource.Layout.search_box_view, this, true);
            _hintView = this.FindById<Button>(Android.Resource.Id.Button1);

            // attrs
            var a = context.ObtainStyledAttributes(
                attrs, Resource.Styleable.SearchBox,
                defStyleAttr, defStyleRes);

            Hint = a.GetString(Resource.Styleable.SearchBox_android_hint);
            AdjustAppearanceByTheme = a.GetBoolean(
                Resource.Styleable.SearchBox_adjustAppearanceByTheme,
                true);

            // The TypedArray must be recycled after reading; the values it held were already read
            // into Hint and AdjustAppearanceByTheme.
            a.Recycle();

            // event listener
            this.FindById<View>(Android.Resource.Id.Button1).Click += (_, _) => PerformClick();
        }

        protected override void OnVisibilityChanged(View changedView, ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);

            if (visibility != ViewStates.Visible) return;

            var garvivikTheme = Context.GetPlatformGarvivikTheme();

            // With no platform theme, the previous tint and elevation stay in place.
            if (garvivikTheme == null) return;

            // The light look applies when theme adjustment is off, or when the navigation bar
            // background reports IsHigh and the theme has no background image. For example,
            // adjustment on with a background image present gives the white, raised look.
            var isLightBackground =
                !AdjustAppearanceByTheme ||
                (garvivikTheme.NavigationBar.Background.IsHigh() &&
                 garvivikTheme.LoadImage(ThemeImageResourceName.background) is null);

            _hintView.BackgroundTintList = (isLightBackground
                ? Color.FromRgba(0xEF, 0xEF, 0xEF, 0xE5)
                : Color.FromRgba(0xFF, 0xFF, 0xFF, 0xE5)).ToColorStateList();

            // The light look sits flat, while the white look is raised by 2dp converted to pixels.
            _hintView.Elevation = isLightBackground ? 0f : 2f.DipToPixels();
        }
    }
}
