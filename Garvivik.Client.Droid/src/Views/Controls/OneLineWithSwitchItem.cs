/*
 * A one-line row ending in a ThemeSwitch, found under the framework checkbox ID, with Checked and
 * CheckedChange passed through to the switch. Row clicks toggle the switch through PerformClick
 * while ClickToToggle is true.
 */
using System;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using AndroidX.Annotations;
using Garvivik.Client.Droid.Views.Infrastructures;
using Style = Android.Resource.Style;

namespace Garvivik.Client.Droid.Views.Controls
{
    [global::Android.Runtime.Register ("jp/co/garvivik/views/controls/OneLineWithSwitchItem")]
    public class OneLineWithSwitchItem : OneLineListItem
    {
        [LayoutRes]
        protected override int LayoutResource => 2131492965;

        protected ThemeSwitch SwitchView { get; }

        public bool Checked
        {
            get => SwitchView.Checked;
            set => SwitchView.Checked = value;
        }

        /// <summary>
        /// When false, row taps leave the switch untouched. The flag is read on every click.
        /// </summary>
        public bool ClickToToggle { get; set; } = true;

        /// <summary>
        /// Subscribers are attached to the switch itself rather than to the row, and removing one
        /// detaches it from the switch.
        /// </summary>
        public event EventHandler<ThemeSwitch.CheckedChangeEventArgs> CheckedChange
        {
            add => SwitchView.CheckedChange += value;
            remove => SwitchView.CheckedChange -= value;
        }

        public OneLineWithSwitchItem(Context context) : this(context, null) { }

        public OneLineWithSwitchItem(Context context, IAttributeSet attrs) : this(context, attrs, 2130969209) { }

        public OneLineWithSwitchItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr) : this(context, attrs, defStyleAttr, 2131820805) { }

        public OneLineWithSwitchItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr, [StyleRes] int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            SwitchView = this.FindById<ThemeSwitch>(Android.Resource.Id.Checkbox);

            Click += (sender, e) =>
            {
                if(ClickToToggle)
                {
                    SwitchView.PerformClick();
                }
            };
        }
    }
}
