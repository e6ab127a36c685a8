/*
 * A horizontal list row that inflates its own child layout of an icon, a title and an indicator
 * inside a frame, and exposes those children only through pass-through properties, an event and
 * setters. The constructors chain down to the four-argument one, filling in the button-bar style
 * attribute and the icon text-button style when the caller gives none. A row built from code
 * without attributes forces any layout parameters assigned to it later to match the parent's
 * width.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using System;
using Google.Android.Material.Button;
using Google.Android.Material.Checkbox;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
    public class CalendarItemSourceListItem : LinearLayout
    {
        protected ImageView IconView { get; }
        protected TextView TitleView { get; }
        protected FrameLayout IndicatorAreaView { get; }
        protected ImageView IndicatorView { get; }

        /// <summary>
        /// Set only in the constructor and only when attrs is null, so rows inflated from XML keep
        /// the width their layout declares.
        /// </summary>
        private int? _overrideLayoutWidth = null;
        public override ViewGroup.LayoutParams LayoutParameters 
        {
            get => base.LayoutParameters;
            // With the override holding MatchParent, parameters assigned with Width 120 reach the
            // base with Width MatchParent; a null value passes through unchanged.
            set
            {
                // xmlで定義できる範囲でリストによってwidthを変更したいケースがあったため、このような実装となっている
                if(_overrideLayoutWidth != null && value != null)
                {
                    value.Width = _overrideLayoutWidth.Value;
                }
                base.LayoutParameters = value;
            }
        }

        public string Title
        {
            // Returns an empty string instead of null, so callers can compare or concatenate the
            // title without a null check.
            get => TitleView.Text ?? "";
            set => TitleView.Text = value;
        }
        public ColorStateList IconTintList
        {
            get => IconView.ImageTintList;
            set => IconView.ImageTintList = value;
        }
        public ColorStateList IndicatorTintList
        {
            get => IndicatorView.ImageTintList;
            set => IndicatorView.ImageTintList = value;
        }
        /// <summary>
        /// Handlers attach to the frame around the indicator rather than the indicator image, so a
        /// touch anywhere in that frame reaches them.
        /// </summary>
        public event EventHandler<View.TouchEventArgs> IndicatorTouch
        {
            add { IndicatorAreaView.Touch += value; }
            remove { IndicatorAreaView.Touch -= value; }
        }

        public CalendarItemSourceListItem(Context context) : this(context, null) { }
        public CalendarItemSourceListItem(Context context, IAttributeSet attrs) : this(context, attrs, Resource.Attribute.buttonBarButtonStyle) { }

        public CalendarItemSourceListItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr)
            : this(context, attrs, defStyleAttr, Resource.Style.Widget_MaterialComponents_Button_TextButton_Icon) { }

        public CalendarItemSourceListItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr, [StyleRes] int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            // Inflating with this row as root attaches the layout's children directly to it, which
            // is why the FindById lookups below succeed; they must run after this call.
            View.Inflate(context, Resource.Layout.view_calendar_item_source_list_item, this);

            if (attrs == null)
            {
                _overrideLayoutWidth = LayoutParams.MatchParent;
            }

            IconView = this.FindById<ImageView>(Resource.Id.imageView_icon);
            TitleView = this.FindById<TextView>(Resource.Id.textView_title);
            IndicatorAreaView = this.FindById<FrameLayout>(Resource.Id.frame_indicator);
            IndicatorView = this.FindById<ImageView>(Resource.Id.imageView_indicator);
        }

        public void SetIconResource([DrawableRes] int resId) => IconView.SetImageResource(resId);
        public void SetIconScaleType(ImageView.ScaleType scaleType) => IconView.SetScaleType(scaleType);

        public void SetIndicatorResource([DrawableRes] int resId) => IndicatorView.SetImageResource(resId);
        /// <summary>
        /// Visibility is applied to the frame, so hiding removes both the indicator image and its
        /// touch area.
        /// </summary>
        public void SetIndicatorVisibility(ViewStates visibility) => IndicatorAreaView.Visibility = visibility;
    }
}
