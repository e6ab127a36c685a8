/*
 * A count row that also carries a publicly exposed check box, together with a Checked
 * pass-through. Its layout override must hold every view the base constructors look up, namely the
 * icon, the title and the count text, plus the check box. Unlike OneLineWithCheckBoxItem, this
 * class forwards no row clicks to the box and applies no theme tint to it.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.Annotations;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Themes;
using Attribute = Android.Resource.Attribute;
using Color = Android.Graphics.Color;
using Style = Android.Resource.Style;

namespace Garvivik.Client.Droid.Views.Controls
{
    [global::Android.Runtime.Register ("jp/co/garvivik/views/controls/OneLineWithCountAndCheckBoxListItem")]
    public class OneLineWithCountAndCheckBoxListItem : OneLineWithCountListItem
    {
        public CheckBox CheckBoxView { get; }
        
        public bool Checked
        {
            get => CheckBoxView.Checked;
            set => CheckBoxView.Checked = value;
        }

        [LayoutRes]
        protected override int LayoutResource => 2131492963;

        public OneLineWithCountAndCheckBoxListItem(Context context) : this(context, null) { }

        public OneLineWithCountAndCheckBoxListItem(Context context, IAttributeSet attrs) : this(context, attrs, 2130969209) { }

        public OneLineWithCountAndCheckBoxListItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr) : this(context, attrs, defStyleAttr, 2131820805) { }

        public OneLineWithCountAndCheckBoxListItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr, [StyleRes] int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) 
        {
            // Looked up only after both base constructors have run, so the box is not available to
            // them.
            CheckBoxView = this.FindById<CheckBox>(Android.Resource.Id.Checkbox);
        }
    }
}
