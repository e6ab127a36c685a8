/*
 * A FrameLayout that inflates the schedule row layout into itself, looks up its child views once,
 * and exposes properties that read and write those views directly. The Location and
 * AttributesFormatted setters also set their view's visibility from whether the value is empty.
 * SetAttributes builds a line of tinted icons sized to the attribute text, then sets both
 * AttributesFormatted and Location. When built from code without XML attributes, the
 * LayoutParameters override forces the width to MatchParent.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared;

using ICharSequence = Java.Lang.ICharSequence;

namespace Garvivik.Client.Droid.Views {
    public class DayDetailScheduleListItem : FrameLayout {

        protected View ContainerView { get; }

        protected ImageView IconView { get; }

        protected TextView TitleView { get; }

        protected TextView DescriptionView { get; }

        protected TextView StartsAtView { get; }

        protected TextView EndsAtView { get; }

        protected TextView LocationView { get; }

        protected TextView AttributesView { get; }

        protected View ReorderArea { get; }

        /// <summary>
        /// Set only when no XML attributes were given; while set, every LayoutParameters assignment
        /// has its width replaced before reaching the base.
        /// </summary>
        private int? _overrideLayoutWidth;

        public override ViewGroup.LayoutParams LayoutParameters {
            get => base.LayoutParameters;
            set {
                // A null value is passed through untouched, since there is no width to override.
                if (_overrideLayoutWidth.HasValue && value != null) {
                    value.Width = _overrideLayoutWidth.Value;
                }
                base.LayoutParameters = value;
            }
        }

        public string Title {
            // These getters return "" rather than null, so callers can use the result without a
            // null check.
            get => TitleView.Text ?? "";
            set => TitleView.Text = value;
        }

        public Drawable Icon {
            get => IconView.Drawable;
            set => IconView.SetImageDrawable(value);
        }

        public ColorStateList IconTintList {
            get => IconView.ImageTintList;
            set => IconView.ImageTintList = value;
        }

        public string Description {
            get => DescriptionView.Text ?? "";
            set => DescriptionView.Text = value;
        }

        public string StartsAt {
            get => StartsAtView.Text ?? "";
            set => StartsAtView.Text = value;
        }

        public string EndsAt {
            get => EndsAtView.Text ?? "";
            set => EndsAtView.Text = value;
        }

        public string Location {
            get => LocationView.Text ?? "";
            set {
                LocationView.Text = value;
                // Visibility follows whether value is non-empty, as mapped by
                // ViewHelper.ToViewState, so a blank location takes the view's hidden state.
                LocationView.Visibility = ViewHelper.ToViewState(!string.IsNullOrEmpty(value));
            }
        }

        public ICharSequence AttributesFormatted {
            get {
                ICharSequence result = AttributesView.TextFormatted;
                // An empty Java string stands in for null, so callers can call Length() on the
                // result directly.
                if (result == null) result = new Java.Lang.String("");
                return result;
            }
            set {
                AttributesView.TextFormatted = value;
                AttributesView.Visibility = ViewHelper.ToViewState(value.Length() > 0);
            }
        }

        public DayDetailScheduleListItem(Context context) : this(context, null) { }
        /// <summary>
        /// Each shorter constructor fills in the default style attribute and then the default style
        /// resource before reaching the full one.
        /// </summary>
        public DayDetailScheduleListItem(Context context, IAttributeSet attrs) : this(context, attrs, Resource.Attribute.schedule_listitemStyle) { }
        public DayDetailScheduleListItem(Context context, IAttributeSet attrs, [AndroidX.Annotations.AttrRes] int defStyleAttr) : this(context, attrs, defStyleAttr, Resource.Style.Garvivik_Widget_Schedule_ListItem) { }
        public DayDetailScheduleListItem(Context context, IAttributeSet attrs, [AndroidX.Annotations.AttrRes] int defStyleAttr, [AndroidX.Annotations.StyleRes] int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) {
            // Passing this as root attaches the inflated children to this frame, which the
            // FindById lookups below depend on.
            Inflate(context, Resource.Layout.list_item_schedule, this);
            if (attrs == null) {
                // If the width is set in xml, LayoutParameters will not be the original value.
                _overrideLayoutWidth = LayoutParams.MatchParent;
            }
            // These lookups must come after Inflate, or the views would not exist yet.
            ContainerView = this.FindById<View>(Resource.Id.ScheduleContainer);
            IconView = this.FindById<ImageView>(Resource.Id.ScheduleIcon);
            TitleView = this.FindById<TextView>(Resource.Id.ScheduleTitle);
            DescriptionView = this.FindById<TextView>(Resource.Id.ScheduleDescription);
            StartsAtView = this.FindById<TextView>(Resource.Id.ScheduleStartsAt);
            EndsAtView = this.FindById<TextView>(Resource.Id.ScheduleEndsAt);
            LocationView = this.FindById<TextView>(Resource.Id.ScheduleLocation);
            AttributesView = this.FindById<TextView>(Resource.Id.ScheduleAttributes);
            ReorderArea = this.FindById<View>(Resource.Id.ScheduleReorderArea);
        }

        public void SetIconResource([AndroidX.Annotations.DrawableRes] int resId) {
            IconView.SetImageResource(resId);
        }

        public void SetAttributes(bool hasReminder, string location) {
            var span = new SpannableStringBuilder();
            if (hasReminder) {
                // Mutate gives this drawable its own state, so the bounds and tint set below do
                // not leak into other users of the same resource.
                var drawable = Context.GetDrawable(Resource.Drawable.ic_schedule_reminder).Mutate();
                // ViewHelper.Fit gets the icon's intrinsic size and the attribute text size in
                // pixels, truncated to int; its result becomes the drawable bounds.
                var scaled = ViewHelper.Fit(new Size(drawable.IntrinsicWidth, drawable.IntrinsicHeight), (int)AttributesView.TextSize);
                drawable.SetBounds(0, 0, scaled.Width, scaled.Height);
                drawable.SetTintList(AttributesView.TextColors);
                // The image span covers the single space, so the icon is drawn in place of that
                // character; ExclusiveExclusive keeps later appended text out of the span.
                span.Append(" ", new VerticalCenterImageSpan(drawable, null), SpanTypes.ExclusiveExclusive);
            }
            if (!string.IsNullOrEmpty(location)) {
                // A separating space is added only after a reminder icon, so both icons give three
                // characters: icon, space, icon.
                if (span.Length() > 0) span.Append(" ");
                var drawable = Context.GetDrawable(Resource.Drawable.ic_location_small_16dp).Mutate();
                var scaled = ViewHelper.Fit(new Size(drawable.IntrinsicWidth, drawable.IntrinsicHeight), (int)AttributesView.TextSize);
                drawable.SetBounds(0, 0, scaled.Width, scaled.Height);
                drawable.SetTintList(AttributesView.TextColors);
                span.Append(" ", new VerticalCenterImageSpan(drawable, null), SpanTypes.ExclusiveExclusive);
            }
            // Converts the builder into an immutable SpannedString before handing it to the view.
            AttributesFormatted = SpannedString.ValueOf(span);
            // Location is set too, so the location text shows or hides together with its icon.
            Location = location;
        }
    }

}
