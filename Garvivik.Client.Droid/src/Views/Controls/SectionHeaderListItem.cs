/*
 * A list section header that inflates a title view and exposes its text. When it is created in
 * code without attributes, it forces any layout params assigned later to match the parent's width,
 * because no XML width is given.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views.Controls
{
    public class SectionHeaderListItem : FrameLayout
    {
        private int? _overrideLayoutWidth;

        protected TextView TitleView { get; }

        public override ViewGroup.LayoutParams LayoutParameters
        {
            get => base.LayoutParameters;
            set
            {
                // The passed params object itself is changed before it is stored, and null passes
                // through unchanged.
                if (_overrideLayoutWidth.HasValue && value != null) value.Width = _overrideLayoutWidth.Value;
                base.LayoutParameters = value;
            }
        }

        public String Title
        {
            // Null text reads as an empty string.
            get => TitleView.Text ?? "";
            set => TitleView.Text = value;
        }

        public SectionHeaderListItem(Context context) : this(context, null)
        {
        }

        public SectionHeaderListItem(Context context, IAttributeSet? attrs)
            : this(context, attrs, Resource.Attribute.listSectionHeaderStyle)
        {
        }

        public SectionHeaderListItem(Context context, IAttributeSet? attrs, [AttrRes] int defStyleAttr)
            : this(context, attrs, defStyleAttr, Resource.Style.Widget_GarvivikTheme_ListSectionHeader)
        {
        }

        public SectionHeaderListItem(Context context, IAttributeSet? attrs,
            [AttrRes] int defStyleAttr, [StyleRes] int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            // view
            LayoutInflater.From(context).Inflate(Resource.Layout.section_header_list_item_view, this, true);

            // Only instances built in code set the override; XML-inflated ones keep their declared
            // width.
            if (attrs == null)
                _overrideLayoutWidth = ViewGroup.LayoutParams.MatchParent;

            TitleView = this.FindById<TextView>(Android.Resource.Id.Title);
        }

        public void SetTitle([StringRes] int resId)
        {
            TitleView.SetText(resId);
        }
    }
}
