/*
 * MaterialButton whose tint, text, stroke and ripple colors come from the app theme. The style
 * attribute read from the inflating attribute set picks one of three themed looks, and any other
 * value falls to a default fill. Colors are applied once, from each constructor, through SetColor.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics;
using Google.Android.Material.Button;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Themes;
using System;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/ThemeButton")]
    public class ThemeButton : MaterialButton
    {
        /// <summary>
        /// Resource id of the style attribute given in XML. It stays 0 for the context-only and
        /// JNI-handle constructors, which therefore take the default branch.
        /// </summary>
        private readonly int _styleAttributeId;
        public ThemeButton(Context context) : base(context)
        {
            SetColor();
        }
        public ThemeButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _styleAttributeId = attrs?.StyleAttribute ?? 0;
            SetColor();
        }

        public ThemeButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            _styleAttributeId = attrs?.StyleAttribute ?? 0;
            SetColor();
        }

        protected ThemeButton(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            SetColor();
        }

        /// <summary>
        /// Each branch builds color state lists keyed on the enabled state through
        /// ToColorStateList, passing a second color alongside the theme color. The alpha arguments
        /// are out of 255, so 30 is about 12 percent and 128 about half.
        /// </summary>
        private void SetColor()
        {
            IGarvivikTheme theme = ThemeHelper.GetGarvivikTheme(Context);

            switch (_styleAttributeId)
            {
                // Positive style: the fill uses the control foreground color, text and outline use
                // the control background color, and the ripple uses the theme highlight.
                case Resource.Style.GarvivikPositiveButtonStyle:
                    BackgroundTintList = theme.ControlColor.Foreground.ToColorStateList(Android.Resource.Attribute.StateEnabled, ColorUtils.SetAlphaComponent(Context.GetColor(Resource.Color.colorGarvivikSkyBlue), 30));
                    SetTextColor(theme.ControlColor.Background.ToColorStateList(Android.Resource.Attribute.StateEnabled, Context.GetColor(Resource.Color.colorGarvivikSkyBlue)));
                    StrokeColor = theme.ControlColor.Background.ToColorStateList(Android.Resource.Attribute.StateEnabled, Context.GetColor(Resource.Color.colorGarvivikSkyBlue));
                    RippleColor = ColorStateList.ValueOf(ThemeHelper.GetHighlightBackgroundColor(theme));
                    break;

                // Negative style sets only text and ripple, leaving background and stroke to the
                // XML style.
                case Resource.Style.GarvivikNagativeButtonStyle:
                    SetTextColor(theme.ControlColor.Background.ToColorStateList(Android.Resource.Attribute.StateEnabled, Context.GetColor(Resource.Color.colorGarvivikSkyBlue)));
                    RippleColor = ColorStateList.ValueOf(ThemeHelper.GetHighlightBackgroundColor(theme));
                    break;

                case Resource.Style.GarvivikBlueButtonStyle:
                    // When controls share the navigation bar's background color, fill and text
                    // swap relative to the else branch: a foreground fill with background-colored
                    // text plus the highlight ripple. Otherwise the button gets a background fill
                    // with foreground text.
                    if (theme.ControlColor.Background == theme.NavigationBar.Background)
                    {
                        BackgroundTintList = theme.ControlColor.Foreground.ToColorStateList(Android.Resource.Attribute.StateEnabled, ColorUtils.SetAlphaComponent(theme.ControlColor.Foreground.ToAndroidColor(), 128));
                        SetTextColor(theme.ControlColor.Background.ToAndroidColor());
                        RippleColor = ColorStateList.ValueOf(ThemeHelper.GetHighlightBackgroundColor(theme));
                    }
                    else
                    {
                        // The second color here is the same fill at alpha 128.
                        BackgroundTintList = theme.ControlColor.Background.ToColorStateList(Android.Resource.Attribute.StateEnabled, ColorUtils.SetAlphaComponent(theme.ControlColor.Background.ToAndroidColor(), 128));
                        SetTextColor(theme.ControlColor.Foreground.ToAndroidColor());
                    }
                    break;

                // Default style: control background fill with control foreground text.
                default:
                    BackgroundTintList = theme.ControlColor.Background.ToColorStateList(Android.Resource.Attribute.StateEnabled, ColorUtils.SetAlphaComponent(Context.GetColor(Resource.Color.colorGarvivikSkyBlue), 30));
                    SetTextColor(theme.ControlColor.Foreground.ToColorStateList(Android.Resource.Attribute.StateEnabled, Context.GetColor(Resource.Color.colorGarvivikSkyBlue)));
                    break;
            }
        }
    }
}
