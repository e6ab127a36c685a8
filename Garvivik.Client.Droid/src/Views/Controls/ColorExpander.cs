/*
 * Builds a collapsible color picker. A header row shows the current color and toggles a panel of
 * round radio buttons laid out six per row. SetColors must be called after construction to fill
 * the panel: it sets SelectedColor, wires the header toggle and creates one button per color. The
 * buttons share no RadioGroup, so each button's check handler updates SelectedColor and the header
 * swatch itself, then unchecks every other button through a dictionary keyed by color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Android.Runtime.Register("jp/co/garvivik/views/controls/ColorExpander")]
    public class ColorExpander : LinearLayout
    {
        /// <summary>
        /// Header row whose click shows or hides _colorList.
        /// </summary>
        private readonly LinearLayout _expander;
        private readonly ImageView _expanderSelectedColor;
        private readonly ImageView _expanderIcon;
        private readonly LinearLayout _colorList;

        /// <summary>
        /// Set by SetColors, then by whichever button becomes checked. SetColors may be given a
        /// color that is not in the list, and then no button starts checked.
        /// </summary>
        public Color SelectedColor { get; private set; }

        public ColorExpander(Context context) : this(context, null)
        {
        }

        public ColorExpander(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // view
            Inflate(context, Resource.Layout.color_expander_view, this);

            // Stacks the header above the color list.
            Orientation = Orientation.Vertical;

            _expander = this.FindById<LinearLayout>(Resource.Id.expander);
            _expanderSelectedColor = this.FindById<ImageView>(Resource.Id.expander_selected_color);
            _expanderIcon = this.FindById<ImageView>(Resource.Id.expander_icon);
            _colorList = this.FindById<LinearLayout>(Resource.Id.color_list);
        }

        public void SetColors(IReadOnlyList<Color> colors, Color selectedColor, IReadOnlyList<Color> colorsUsed)
        {
            // controls
            var colorButtons = new Dictionary<Color, RadioButton>();

            SelectedColor = selectedColor;
            _expanderSelectedColor.ImageTintList = selectedColor.ToColorStateList();

            // event listener
            _expander.Click += (s, e) =>
            {
                // Opening the panel swaps the icon to collapse and hides the soft keyboard for
                // this window. Closing it swaps the icon back.
                if (_colorList.Visibility == ViewStates.Gone)
                {
                    _colorList.Visibility = ViewStates.Visible;
                    _colorList.RefreshDrawableState();
                    _expanderIcon.SetImageResource(Resource.Drawable.color_picker_collapse);
                    InputMethodManager.FromContext(Context)
                        .HideSoftInputFromWindow(WindowToken, HideSoftInputFlags.None);
                }
                else
                {
                    _colorList.Visibility = ViewStates.Gone;
                    _expanderIcon.SetImageResource(Resource.Drawable.color_picker_expand);
                }
            };

            // Integer division gives the number of full rows, so colors past the last multiple of
            // six get no button. For example, 14 colors give 2 rows and 12 buttons.
            for (var row = 0; row < colors.Count / 6; row++)
            {
                var layout = new LinearLayout(Context)
                {
                    LayoutParameters = new ViewGroup.MarginLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent)
                    {
                        TopMargin = (int) 16f.DipToPixels()
                    }
                };
                _colorList.AddView(layout);

                for (var col = 0; col < 6; col++)
                {
                    // Weighted empty views between the buttons share the leftover width equally,
                    // which spreads the six fixed-size buttons across the row. Each row holds five
                    // spacers.
                    if (col > 0)
                    {
                        var space = new View(Context)
                        {
                            LayoutParameters = new LinearLayout.LayoutParams(0, 0, 1)
                        };
                        layout.AddView(space);
                    }

                    // The index walks the list row by row, so row 1, col 2 reads colors[8].
                    var color = colors[(row * 6) + col];
                    var inUse = colorsUsed.Contains(color);

                    // A checked button draws the rounded-corner shape. An unchecked one draws a
                    // filled check circle if its color is in colorsUsed, otherwise an empty ring.
                    // The background tint set below colors whichever drawable is shown.
                    var background = new StateListDrawable();
                    background.AddState(
                        new[] { Android.Resource.Attribute.StateChecked },
                        ContextCompat.GetDrawable(Context, Resource.Drawable.rounded_corner_4dp));
                    background.AddState(
                        Array.Empty<int>(),
                        ContextCompat.GetDrawable(Context, inUse
                            ? Resource.Drawable.ic_baseline_check_circle_24
                            : Resource.Drawable.ic_baseline_radio_button_unchecked_24));

                    var source = new RadioButton(Context)
                    {
                        LayoutParameters = new ViewGroup.LayoutParams(
                            (int) 24f.DipToPixels(),
                            (int) 24f.DipToPixels()),
                        BackgroundTintList = color.ToColorStateList(),
                        Background = background,
                        Checked = color == selectedColor,
                    };

                    var radioButton = source;
                    // Removes the standard radio circle so that only the tinted background is
                    // visible.
                    radioButton.SetButtonDrawable(null);
                    radioButton.CheckedChange += (sender, e) =>
                    {
                        // Unchecking the other buttons fires this handler on each of them with
                        // IsChecked false, and this return keeps those calls from changing the
                        // selection.
                        if (!e.IsChecked)
                            return;

                        SelectedColor = color;
                        _expanderSelectedColor.ImageTintList = color.ToColorStateList();

                        foreach (var (_, button) in colorButtons
                            .Where(kvp => kvp.Key != color))
                        {
                            button.Checked = false;
                        }
                    };
                    // Dictionary.Add throws on a repeated key, so the colors must be distinct
                    // within the list.
                    colorButtons.Add(color, radioButton);

                    layout.AddView(radioButton);
                }
            }
        }
    }
}
