/*
 * A one-line row with a check box: tapping anywhere on the row clicks the check box, and the row's
 * Checked property and CheckedChange event pass straight through to that inner box. When the row
 * becomes visible, it first lets the base class refresh its colors and then recolors the check box
 * from the current theme's main color.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Themes;
using static Android.Resource;

namespace Garvivik.Client.Droid.Views.Controls
{
    [global::Android.Runtime.Register("jp/co/garvivik/views/controls/OneLineWithCheckBoxItem")]
    public class OneLineWithCheckBoxItem : OneLineListItem
    {
        [LayoutRes]
        protected override int LayoutResource => 2131492961;

        protected CheckBox CheckBoxView { get; }

        public bool Checked
        {
            get => CheckBoxView.Checked;
            set => CheckBoxView.Checked = value;
        }

        /// <summary>
        /// Handlers are attached to the inner check box itself, so removing one through this event
        /// detaches it from the box.
        /// </summary>
        public event EventHandler<CheckBox.CheckedChangeEventArgs> CheckedChange
        {
            add => CheckBoxView.CheckedChange += value;
            remove => CheckBoxView.CheckedChange -= value;
        }

        public OneLineWithCheckBoxItem(Context context) : this(context, null) { }

        public OneLineWithCheckBoxItem(Context context, IAttributeSet attrs) : this(context, attrs, 2130969209) { }

        public OneLineWithCheckBoxItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr) : this(context, attrs, defStyleAttr, 2131820805) { }

        public OneLineWithCheckBoxItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr, [StyleRes] int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            // Runs after the base constructor has inflated the layout, which must also contain a
            // check box with the framework checkbox ID.
            CheckBoxView = this.FindById<CheckBox>(Android.Resource.Id.Checkbox);

            // Forwarding through PerformClick toggles the box and runs its click handling, as if
            // the box itself had been tapped.
            Click += (sender, e) => CheckBoxView.PerformClick();
        }

        protected override void OnVisibilityChanged(View changedView, ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);

            if(visibility != ViewStates.Visible)
            {
                return;
            }

            var theme = ThemeHelper.GetGarvivikTheme(Context);
            ApplyThemeAppearance(theme);
        }

        /// <summary>
        /// This method is private and separate from the base method of the same name. The base
        /// version still runs through base.OnVisibilityChanged. The tint list is built from the
        /// theme's main color, the checked state and a fixed context color.
        /// </summary>
        void ApplyThemeAppearance(IGarvivikTheme theme)
        {
            CheckBoxView.CompoundDrawableTintList = theme.MainColor.ToColorStateList(Android.Resource.Attribute.StateChecked, Context.GetColor(2131099710));
        }
    }
}
