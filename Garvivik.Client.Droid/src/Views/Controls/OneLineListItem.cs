/*
 * A LinearLayout list row that inflates a layout holding an icon and a title, and exposes both
 * through properties that pass straight to the two inner views. At construction it builds default
 * title colors, an icon tint and a ripple background from the app theme, then reads the title,
 * icon and icon tint from XML attributes. Each time the row becomes visible again it rebuilds
 * these defaults from the current theme. It swaps in the new defaults only where the caller hasn't
 * set its own colors. Subclasses change the layout and the default colors through virtual members,
 * which the base constructor calls before any subclass constructor body runs.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.Core.Content;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Themes;
using Attribute = Android.Resource.Attribute;
using Array = System.Array;
using Drawable = Android.Graphics.Drawables.Drawable;
using String = System.String;
using Color = Android.Graphics.Color;
using ColorDrawable = Android.Graphics.Drawables.ColorDrawable;

namespace Garvivik.Client.Droid.Views.Controls
{
    [global::Android.Runtime.Register ("jp/co/garvivik/views/controls/OneLineListItem")]
    public class OneLineListItem : LinearLayout
    {
        /// <summary>
        /// Set only for rows built in code, that is with no attribute set. When present, it
        /// overwrites the width of every layout params object assigned later.
        /// </summary>
        private int? _overrideLayoutWidth;

        [LayoutRes]
        protected virtual int LayoutResource => 2131492959;

        protected ImageView IconView { get; }

        protected TextView TitleView { get; }

        public override ViewGroup.LayoutParams? LayoutParameters
        {
            get => base.LayoutParameters;
            set
            {
                // For a row created in code, a wrap-content width handed in by its parent becomes
                // match-parent here, while rows inflated from XML keep their declared width.
                if(_overrideLayoutWidth != null && value != null)
                {
                    value.Width = _overrideLayoutWidth!.Value;
                }
                base.LayoutParameters = value;
            }
        }

        public String Title
        {
            // Never returns null: an unset title reads as an empty string.
            get => TitleView.Text ?? "";
            set => TitleView.Text = value;
        }

        public ColorStateList TitleColors
        {
            get => TitleView.TextColors;
            set => TitleView.SetTextColor(value);
        }

        public ColorStateList TitleCompoundDrawableTintList
        {
            get => TitleView.CompoundDrawableTintList;
            set => TitleView.CompoundDrawableTintList = value;
        }

        public Drawable? Icon
        {
            get => IconView.Drawable;
            set => IconView.SetImageDrawable(value);
        }

        public ColorStateList? IconTintList
        {
            get => IconView.ImageTintList;
            set => IconView.ImageTintList = value;
        }

        public ViewStates IconVisibility
        {
            get => IconView.Visibility;
            set => IconView.Visibility = value;
        }

        public ColorStateList DefaultTitleColors { get; private set; }

        public ColorStateList DefaultIconTintList { get; private set; }

        public OneLineListItem(Context context) : this(context, null) { }

        public OneLineListItem(Context context, IAttributeSet attrs) : this(context, attrs, 2130969209) { }

        public OneLineListItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr) : this(context, attrs, defStyleAttr, 2131820805) { }

        public OneLineListItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr, [StyleRes] int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            // Uses the virtual LayoutResource from inside the base constructor, so a subclass
            // override runs before that subclass's constructor body and must not depend on its
            // state.
            Inflate(context, LayoutResource, this);

            var theme = ThemeHelper.GetGarvivikTheme(context);

            // The defaults are built before the inner views are looked up, so overrides of these
            // factories must not touch IconView or TitleView, which are still null here.
            DefaultTitleColors = CreateDefaultTitleColors(theme);
            DefaultIconTintList = CreateDefaultIconTintList(theme);

            if (attrs == null)
            {
                _overrideLayoutWidth = LayoutParams.MatchParent;
            }

            // The inflated layout must contain views with the framework icon1 and title IDs. The
            // tint mode makes the tint list recolor the icon drawable.
            IconView = this.FindById<ImageView>(Android.Resource.Id.Icon1);
            IconView.ImageTintMode = PorterDuff.Mode.SrcAtop;
            TitleView = this.FindById<TextView>(Android.Resource.Id.Title);

            TitleColors = DefaultTitleColors;

            Background = CreateDefaultBackground(theme);

            // Values come from the XML attributes first, then from the default style attribute and
            // style resource passed down the constructor chain. The numeric indices below are
            // positions in the OneLineListItem styleable.
            var attributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.OneLineListItem, defStyleAttr, defStyleRes);
            Title = attributes.GetString(2);
            // Without an icon attribute, the icon already set by the inflated layout is kept.
            Icon = attributes.GetDrawable(0) ?? Icon;
            // Falls back to the very DefaultIconTintList reference that ApplyThemeAppearance later
            // compares against.
            IconTintList = attributes.GetColorStateList(1) ?? DefaultIconTintList;
            // The typed array is handed back here and must not be read after this line.
            attributes.Recycle();

            // Runs once during construction, so it also replaces the background assigned a few
            // lines above.
            ApplyThemeAppearance(theme);
        }

        protected override void OnVisibilityChanged(View changedView, ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);

            // OnVisibilityChanged also fires when an ancestor changes visibility. Only a change to
            // visible refreshes the theme, so a theme change made while the row was hidden shows
            // up when it reappears.
            if(visibility != ViewStates.Visible)
            {
                return;
            }

            var theme = ThemeHelper.GetGarvivikTheme(Context);
            ApplyThemeAppearance(theme);
        }

        /// <summary>
        /// A color list still equal by reference (==) to the previous default counts as untouched
        /// and is swapped for the fresh one, while a list the caller assigned through TitleColors
        /// or IconTintList stays. The comparisons must happen before the defaults are overwritten
        /// below, since the new lists become the baseline for the next refresh.
        /// </summary>
        void ApplyThemeAppearance(IGarvivikTheme theme)
        {
            var titleColors = CreateDefaultTitleColors(theme);
            var iconTintList = CreateDefaultIconTintList(theme);

            if(TitleColors == DefaultTitleColors)
            {
                TitleColors = titleColors;
            }

            if(IconTintList == DefaultIconTintList)
            {
                IconTintList = iconTintList;
            }

            DefaultTitleColors = titleColors;
            DefaultIconTintList = iconTintList;

            // The background is rebuilt unconditionally, so a background set by a caller is
            // replaced whenever this runs.
            Background = CreateDefaultBackground(theme);
        }

        protected virtual ColorStateList CreateDefaultTitleColors(IGarvivikTheme theme)
        {
            // State specs are matched in order and the first match wins. The empty spec matches
            // any state, so it must stay last. For example, a selected or activated row gets the
            // theme's main color, and a plain row gets the fixed context color.
            return new ColorStateList(new[]
            {
                new[] { Attribute.StateSelected },
                new[] { Attribute.StateActivated },
                Array.Empty<int>()
            }, new[]
            {
                theme.MainColor.ToInt32(),
                theme.MainColor.ToInt32(),
                Context.GetColor(2131099708)
            });
        }

        protected virtual ColorStateList CreateDefaultIconTintList(IGarvivikTheme theme)
        {
            // Unlike the title colors there is no catch-all entry: only the selected and activated
            // specs are listed, both mapped to the main color.
            return new ColorStateList(new[]
            {
                new[] { Attribute.StateSelected },
                new[] { Attribute.StateActivated },
            }, new[]
            {
                theme.MainColor.ToInt32(),
                theme.MainColor.ToInt32(),
            });
        }

        protected virtual RippleDrawable CreateDefaultBackground(IGarvivikTheme theme)
        {
            var typedValue = new TypedValue();
            // Resolves a theme attribute to a resource ID, then loads that resource as the
            // ripple's color state list.
            Context.Theme.ResolveAttribute(2130968765, typedValue, true);
            var rippleColorState = ContextCompat.GetColorStateList(Context, typedValue.ResourceId);

            var stateListDrawable = new StateListDrawable();
            // Only the selected state has a drawable, so an unselected row shows no fill under the
            // ripple.
            stateListDrawable.AddState(new[] { Attribute.StateSelected }, new ColorDrawable(theme.GetHighlightBackgroundColor()));

            // An opaque mask keeps the ripple inside the row's bounds.
            var mask = new ColorDrawable(Color.White);
            return new RippleDrawable(rippleColorState!, stateListDrawable, mask);
        }

        public void SetTitle([StringRes] int resId)
        {
            TitleView.SetText(resId);
        }

        public void SetTitle(SpannableString str)
        {
            TitleView.TextFormatted = str;
        }

        public void SetTitleColor(Color color)
        {
            TitleView.SetTextColor(color);
        }

        public void SetTitleCompoundDrawablesRelativeWithIntrinsicBounds(Drawable start, Drawable top, Drawable end, Drawable bottom)
        {
            TitleView.SetCompoundDrawablesRelativeWithIntrinsicBounds(start, top, end, bottom);
        }

        public void SetTitleCompoundDrawablesRelativeWithIntrinsicBounds([DrawableRes] int start, [DrawableRes] int top, [DrawableRes] int end, [DrawableRes] int bottom)
        {
            TitleView.SetCompoundDrawablesRelativeWithIntrinsicBounds(start, top, end, bottom);
        }

        public void SetIconResource([DrawableRes] int resId)
        {
            // A resource ID of 0 clears the icon instead of loading a drawable.
            Icon = resId == 0 ? null : Context.GetDrawable(resId);
        }

        public void SetIconScaleType(ImageView.ScaleType scaleType)
        {
            IconView.SetScaleType(scaleType);
        }
    }
}
