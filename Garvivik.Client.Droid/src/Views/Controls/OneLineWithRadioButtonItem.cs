/*
 * A one-line row with a radio button, found under the framework selectedIcon ID, whose Checked
 * state and CheckedChange event pass through to that button. A row click reaches the button only
 * while ClickToToggle is true, so callers can turn it off and handle selection themselves.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using AndroidX.Annotations;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Themes;
using Attribute = Android.Resource.Attribute;
using RadioButton = Android.Widget.RadioButton;
using Style = Android.Resource.Style;

namespace Garvivik.Client.Droid.Views.Controls
{
    [global::Android.Runtime.Register ("jp/co/garvivik/views/controls/OneLineWithRadioButtonItem")]
    public class OneLineWithRadioButtonItem : OneLineListItem
    {
        [LayoutRes]
        protected override int LayoutResource => 2131492964;

        protected RadioButton RadioButtonView { get; }

        public bool Checked
        {
            get => RadioButtonView.Checked;
            set => RadioButtonView.Checked = value;
        }

        /// <summary>
        /// Read on each click, so changing it after construction takes effect on the next tap.
        /// </summary>
        public bool ClickToToggle { get; set; } = true;

        public event EventHandler<RadioButton.CheckedChangeEventArgs> CheckedChange
        {
            add => RadioButtonView.CheckedChange += value;
            remove => RadioButtonView.CheckedChange -= value;
        }

        public OneLineWithRadioButtonItem(Context context) : this(context, null) { }

        public OneLineWithRadioButtonItem(Context context, IAttributeSet attrs) : this(context, attrs, 2130969209) { }

        public OneLineWithRadioButtonItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr) : this(context, attrs, defStyleAttr, 2131820805) { }

        public OneLineWithRadioButtonItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr, [StyleRes] int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            RadioButtonView = this.FindById<RadioButton>(Android.Resource.Id.SelectedIcon);

            Click += (sender, e) =>
            {
                if(ClickToToggle)
                {
                    // A radio button that is already checked stays checked when clicked, so
                    // tapping a selected row again doesn't clear it.
                    RadioButtonView.PerformClick();
                }
            };
        }
    }
}
