/*
 * A list item that adds a description line to the one-line item and supplies its own two-line
 * layout through LayoutResource. The description's text, colors and compound drawables are
 * forwarded to the Text1 view, and setting Description also changes that view's visibility.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/TwoLineListItem")]
    public class TwoLineListItem : OneLineListItem
    {
        protected override int LayoutResource => Resource.Layout.two_line_list_item_view;

        protected TextView DescriptionView { get; }

        public string Description
        {
            // Null text reads as an empty string.
            get => DescriptionView.Text ?? "";
            set
            {
                DescriptionView.Text = value;
                // Visibility is derived from whether value is non-empty, so null and the empty
                // string give the same state.
                DescriptionView.Visibility = (!string.IsNullOrEmpty(value)).ToViewState();
            }
        }

        public ColorStateList DescriptionColors
        {
            // Null-forgiving, so callers get the TextView's current colors without a null check.
            get => DescriptionView.TextColors!;
            set => DescriptionView.SetTextColor(value);
        }

        public ColorStateList DescriptionCompoundDrawableTintList
        {
            get => DescriptionView.CompoundDrawableTintList!;
            set => DescriptionView.CompoundDrawableTintList = value;
        }

        public TwoLineListItem(Context context) : this(context, null)
        {
        }

        public TwoLineListItem(Context context, IAttributeSet? attrs) : this(context, attrs, Resource.Attribute.twoLineListItemStyle)
        {
        }

        public TwoLineListItem(Context context, IAttributeSet? attrs, [AttrRes] int defStyleAttr)
            : this(context, attrs, defStyleAttr, Resource.Style.Widget_GarvivikTheme_TwoLineListItem)
        {
        }

        public TwoLineListItem(Context context,
            IAttributeSet? attrs, [AttrRes] int defStyleAttr, [StyleRes] int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            // view
            DescriptionView = this.FindById<TextView>(Android.Resource.Id.Text1);
        }

        public void SetDescriptionText([StringRes] int resId)
        {
            // Unlike the Description setter, this leaves visibility untouched, so a line hidden by
            // an empty Description stays hidden.
            DescriptionView.SetText(resId);
        }

        public void SetDescriptionColor(Color color)
        {
            DescriptionView.SetTextColor(color);
        }

        /// <summary>
        /// Drawables are placed at start and end, which follow the layout direction, and are sized
        /// to their intrinsic bounds.
        /// </summary>
        public void SetDescriptionCompoundDrawablesRelativeWithIntrinsicBounds(Drawable? start, Drawable? top, Drawable? end, Drawable? bottom)
        {
            DescriptionView.SetCompoundDrawablesRelativeWithIntrinsicBounds(start, top, end, bottom);
        }

        /// <summary>
        /// Resource-id overload, where Android treats 0 as no drawable on that side.
        /// </summary>
        public void SetDescriptionCompoundDrawablesRelativeWithIntrinsicBounds([DrawableRes] int start, [DrawableRes] int top, [DrawableRes] int end, [DrawableRes] int bottom)
        {
            DescriptionView.SetCompoundDrawablesRelativeWithIntrinsicBounds(start, top, end, bottom);
        }
    }
}
