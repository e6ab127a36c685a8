/*
 * A toolbar that hosts a text field. The field is inflated into the toolbar once the toolbar
 * finishes inflation, and its text changes are exposed as a reactive string property. Theming
 * paints the background white and tints the icons, title and subtitle gray, whatever theme is
 * passed in. Construction asks the activity window to show the soft keyboard, and
 * RequestFocusToEditText focuses the field and requests the keyboard again.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Annotations;
using JetBrains.Annotations;
using Java.Lang;
using Garvivik.Client.Droid.Packaging;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using Google.Android.Material.AppBar;
using String = System.String;
using AndroidX.Core.Content;
using Garvivik.Client.Themes;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/SearchToolbar")]
    public class SearchToolbar : GarvivikToolbar
    {
        /// <summary>
        /// Assigned only in OnFinishInflate, so Text, Hint and the focus methods work only on a
        /// toolbar inflated from XML.
        /// </summary>
        private EditText _editText;

        /// <summary>
        /// Each read builds a new property bound to TextChanged. A null char sequence maps to an
        /// empty string; otherwise its characters are copied into a String.
        /// </summary>
        public IReadOnlyReactiveProperty<String> Text =>
            Observable.FromEventPattern<TextChangedEventArgs>(
                    h => _editText.TextChanged += h,
                    h => _editText.TextChanged -= h)
                .Select(x => x.EventArgs.Text is null
                    ? ""
                    : new String(x.EventArgs.Text!.ToArray()))
                .ToReadOnlyReactiveProperty();

        public String Hint
        {
            get => _editText.Hint ?? "";
            set => _editText.Hint = value;
        }

        public SearchToolbar(Context context) : this(context, null)
        {
        }

        [UsedImplicitly]
        public SearchToolbar(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public SearchToolbar(Context context,
            IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            // activity
            context.GetGarvivikActivity()?.Window?.SetSoftInputMode(SoftInput.StateVisible);
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            // view
            Inflate(Context, Resource.Layout.search_toolbar_view, this);
            _editText = this.FindById<EditText>(Resource.Id.edit_text);
        }

        public override void ApplyThemeBackground(IPlatformGarvivikTheme theme, AppBarLayout appBarLayout,
            ActionBarBackgroundKind actionBarBackground)
        {
            SetBackgroundColor(Android.Graphics.Color.White);
        }

        public override void ApplyThemeForeground(IPlatformGarvivikTheme theme)
        {
            var tintColor = new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.wb_gray700));

            // API 29 and later use BlendModeColorFilter, and earlier versions take the PorterDuff
            // overload. Both apply SrcAtop with the same gray.
            if ((int) Build.VERSION.SdkInt >= 29)
            {
                var colorFilter = new BlendModeColorFilter(tintColor, BlendMode.SrcAtop);
                NavigationIcon?.SetColorFilter(colorFilter);
                OverflowIcon?.SetColorFilter(colorFilter);
            }
            else
            {
                NavigationIcon?.SetColorFilter(tintColor, PorterDuff.Mode.SrcAtop);
                OverflowIcon?.SetColorFilter(tintColor, PorterDuff.Mode.SrcAtop);
            }

            SetTitleTextColor(tintColor);
            SetSubtitleTextColor(tintColor);
        }

        public void RequestFocusToEditText(Context context)
        {
            _editText.RequestFocus();
            // The returned bool is discarded. Implicit marks the request as not coming directly
            // from the user.
            _ = InputMethodManager.FromContext(context).ShowSoftInput(_editText, ShowFlags.Implicit);
        }

        public void ClearFocusToEditText()
        {
            _editText.ClearFocus();
        }
    }
}
