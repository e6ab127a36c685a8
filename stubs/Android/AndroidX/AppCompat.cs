// Stands in for AndroidX AppCompat (AndroidX.AppCompat.App/.Widget/.View/.Content.Res): the
// support activity with its action bar, alert dialogs built from their builder, toolbars and the
// AppCompat widget classes (plain subclasses of the framework widgets).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    /// <summary>
    /// Gives app code AppCompat's activity, dialog and toolbar classes with no screen behind them.
    /// The support action bar forwards its title, visibility and icon to a Toolbar, and action
    /// modes, toolbars and popups keep HostMenu lists. Dialogs keep their buttons and list items.
    /// Taps reach app code only when the host runner calls the Perform and Click methods.
    /// </summary>
    public abstract class ActionBar : Java.Lang.Object
    {
        public const int DisplayHomeAsUp = 4, DisplayShowTitle = 8, DisplayShowCustom = 16;
        public abstract string Title { get; set; }
        public abstract string Subtitle { get; set; }
        public abstract bool IsShowing { get; }
        public abstract int Height { get; }
        public abstract float Elevation { get; set; }
        public abstract Android.Views.View CustomView { get; }
        public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);
        public abstract void SetDisplayShowTitleEnabled(bool showTitle);
        public abstract void SetDisplayShowHomeEnabled(bool showHome);
        public abstract void SetDisplayShowCustomEnabled(bool showCustom);
        public abstract void SetHomeAsUpIndicator(Drawable indicator);
        public abstract void SetHomeAsUpIndicator(int resId);
        public abstract void SetHomeActionContentDescription(int resId);
        public abstract void SetCustomView(Android.Views.View view);
        public abstract void SetBackgroundDrawable(Drawable d);
        public abstract void SetTitle(int resId);
        public abstract void Show();
        public abstract void Hide();
    }

    /// <summary>The action bar of a support activity, kept over its toolbar.</summary>
    sealed class ToolbarActionBar : ActionBar
    {
        readonly AndroidX.AppCompat.Widget.Toolbar toolbar;
        public ToolbarActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) { this.toolbar = toolbar; }
        public override string Title { get => toolbar.Title; set => toolbar.Title = value; }
        public override string Subtitle { get => toolbar.Subtitle; set => toolbar.Subtitle = value; }
        public override bool IsShowing => toolbar.Visibility == ViewStates.Visible;
        public override int Height => toolbar.Height;
        public override float Elevation { get => toolbar.Elevation; set => toolbar.Elevation = value; }
        public override Android.Views.View CustomView => customView;
        Android.Views.View customView;
        public bool HomeAsUp { get; private set; }
        Drawable hiddenIcon;
        /// <summary>The up button shows the theme's back arrow (a blank drawable here) unless an indicator was set; turned off, it goes until turned on again.</summary>
        public override void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
            HomeAsUp = showHomeAsUp;
            if (showHomeAsUp) toolbar.NavigationIcon ??= hiddenIcon ?? new ColorDrawable(Android.Graphics.Color.Transparent);
            else if (toolbar.NavigationIcon != null) { hiddenIcon = toolbar.NavigationIcon; toolbar.NavigationIcon = null; }
        }
        /// <summary>
        /// Showing the title, the home icon and the custom view is ignored here, as is the content
        /// description below, where AppCompat applies each of them to the bar.
        /// </summary>
        public override void SetDisplayShowTitleEnabled(bool showTitle) { }
        public override void SetDisplayShowHomeEnabled(bool showHome) { }
        public override void SetDisplayShowCustomEnabled(bool showCustom) { }
        public override void SetHomeAsUpIndicator(Drawable indicator) => toolbar.NavigationIcon = indicator;
        public override void SetHomeAsUpIndicator(int resId) => toolbar.NavigationIcon = toolbar.Context.GetDrawable(resId);
        public override void SetHomeActionContentDescription(int resId) { }
        /// <summary>
        /// Each call adds the view to the toolbar, and a view set earlier stays in it, whereas
        /// AppCompat replaces the earlier custom view.
        /// </summary>
        public override void SetCustomView(Android.Views.View view) { customView = view; toolbar.AddView(view); }
        public override void SetBackgroundDrawable(Drawable d) => toolbar.Background = d;
        public override void SetTitle(int resId) => Title = toolbar.Context.GetString(resId);
        public override void Show() => toolbar.Visibility = ViewStates.Visible;
        public override void Hide() => toolbar.Visibility = ViewStates.Gone;
    }

    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        ActionBar actionBar;
        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ActionBar SupportActionBar => actionBar;
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar)
        {
            actionBar = toolbar == null ? null : new ToolbarActionBar(toolbar);
            // As AppCompat, the up button is the home menu item: the activity's OnOptionsItemSelected, its shown fragments', then up.
            if (toolbar != null) toolbar.NavigationClick += (s, e) =>
            {
                var home = new HostMenuItem(this, 0, Android.Resource.Id.Home, 0, null);
                if (!OnOptionsItemSelected(home) && !ItemSelected(SupportFragmentManager, home) && !OnSupportNavigateUp()) OnBackPressed();
            };
        }

        static bool ItemSelected(AndroidX.Fragment.App.FragmentManager m, IMenuItem item) => m.Fragments.Any(f => !f.IsHidden
            && (f.HasOptionsMenu && f.MenuVisibility && f.OnOptionsItemSelected(item) || ItemSelected(f.ChildFragmentManager, item)));

        /// <summary>
        /// SupportParentActivityIntent is null unless overridden, so by default this returns false
        /// and the up chain ends in OnBackPressed; AppCompat takes the parent from the manifest.
        /// </summary>
        public virtual bool OnSupportNavigateUp() { var up = SupportParentActivityIntent; if (up == null) return false; Finish(); return true; }
        public virtual Intent SupportParentActivityIntent => null;
        public virtual AndroidX.AppCompat.View.ActionMode StartSupportActionMode(AndroidX.AppCompat.View.ActionMode.ICallback callback)
        {
            // A mode that is still running is not finished first, and no bar is shown; AppCompat
            // finishes the current action mode before it starts a new one. A false
            // OnCreateActionMode leaves HostActionMode untouched.
            var mode = new AndroidX.AppCompat.View.SimpleActionMode(this, callback);
            if (!callback.OnCreateActionMode(mode, mode.Menu)) return null;
            callback.OnPrepareActionMode(mode, mode.Menu);
            OnSupportActionModeStarted(mode);
            return HostActionMode = mode;
        }
        internal AndroidX.AppCompat.View.ActionMode HostActionMode;

        /// <summary>As AppCompat's: the back key ends an action mode before it reaches the activity.</summary>
        public override bool DispatchKeyEvent(KeyEvent e)
        {
            if (e.KeyCode != Keycode.Back || HostActionMode == null) return base.DispatchKeyEvent(e);
            if (e.Action == KeyEventActions.Up) HostActionMode.Finish();
            return true;
        }
        public virtual void OnSupportActionModeStarted(AndroidX.AppCompat.View.ActionMode mode) { }
        public virtual void OnSupportActionModeFinished(AndroidX.AppCompat.View.ActionMode mode) { }
        public new void SupportInvalidateOptionsMenu() => InvalidateOptionsMenu();
        /// <summary>
        /// Always true and no feature is requested, where AppCompat returns whether the feature
        /// could be applied.
        /// </summary>
        public bool SupportRequestWindowFeature(int featureId) => true;
    }

    public class AppCompatDialog : Android.App.Dialog
    {
        public AppCompatDialog(Context context) : base(context) { }
        public AppCompatDialog(Context context, int theme) : base(context, theme) { }
        protected AppCompatDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// Also always true and requests nothing, as on the activity.
        /// </summary>
        public bool SupportRequestWindowFeature(int featureId) => true;
    }

    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public AppCompatDialogFragment() { }
        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new AppCompatDialog(RequireContext(), Theme);
    }

    /// <summary>An alert dialog: title, message, buttons, list items and custom view; a click on a
    /// button (raised by the host runner through PerformClick) runs its handler then dismisses.</summary>
    public class AlertDialog : AppCompatDialog
    {
        readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> buttons = new();
        readonly Dictionary<int, Button> buttonViews = new();
        string message;

        protected AlertDialog(Context context) : base(context) { }
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }

        public string Message => message;
        public void SetMessage(string value) => message = value;
        public Android.Views.View CustomView { get; private set; }
        public void SetView(Android.Views.View view) => CustomView = view;
        /// <summary>As Android's AlertDialog installs its content on create, the custom view goes into the window, where FindViewById finds it.</summary>
        protected override void OnCreate(Bundle savedInstanceState) { base.OnCreate(savedInstanceState); if (CustomView != null && CustomView.Parent == null) Window.SetContentView(CustomView); }
        public string[] Items { get; internal set; }
        public bool[] CheckedItems { get; internal set; }
        internal EventHandler<DialogClickEventArgs> ItemHandler;
        internal EventHandler<DialogMultiChoiceClickEventArgs> MultiChoiceHandler;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => buttons[whichButton] = (text, handler);

        /// <summary>The dialog's button; clicking it runs the handler and dismisses.</summary>
        public Button GetButton(int whichButton)
        {
            if (!buttons.TryGetValue(whichButton, out var b)) return null;
            if (!buttonViews.TryGetValue(whichButton, out var v))
            {
                v = new Button(Context) { Text = b.Text, Id = 0x01020019 - whichButton - 1 };
                v.Click += (s, e) => { buttons[whichButton].Handler?.Invoke(this, new DialogClickEventArgs(whichButton)); Dismiss(); };
                buttonViews[whichButton] = v;
            }
            return v;
        }

        /// <summary>A tap on a list item, as the host runner delivers it.</summary>
        public void ClickItem(int which)
        {
            // A multi-choice tap flips the flag and does not dismiss. A single-choice tap only
            // calls ItemHandler and leaves CheckedItems as built, where Android moves the check to
            // the tapped item.
            if (CheckedItems != null && MultiChoiceHandler != null) { CheckedItems[which] = !CheckedItems[which]; MultiChoiceHandler(this, new DialogMultiChoiceClickEventArgs(which, CheckedItems[which])); return; }
            ItemHandler?.Invoke(this, new DialogClickEventArgs(which));
            if (CheckedItems == null) Dismiss();
        }

        /// <summary>
        /// Always null, even with items set, where Android's AlertDialog returns its list view.
        /// </summary>
        public ListView ListView => null;

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;
            public Builder(Context context) : this(context, 0) { }
            /// <summary>
            /// The dialog is made here, once per builder, so Create and Show always return that
            /// same instance; Android's builder makes a new dialog on each create.
            /// </summary>
            public Builder(Context context, int themeResId) { Context = context; dialog = new AlertDialog(context, themeResId); }
            public Context Context { get; }

            public Builder SetTitle(string title) { dialog.SetTitle(title); return this; }
            public Builder SetTitle(int titleId) { dialog.SetTitle(titleId); return this; }
            public Builder SetTitle(Java.Lang.ICharSequence title) { dialog.SetTitle(title?.ToString()); return this; }
            public Builder SetMessage(string message) { dialog.SetMessage(message); return this; }
            public Builder SetMessage(int messageId) { dialog.SetMessage(Context.GetString(messageId)); return this; }
            public Builder SetMessage(Java.Lang.ICharSequence message) { dialog.SetMessage(message?.ToString()); return this; }
            /// <summary>
            /// The icon is ignored in both overloads, unlike Android, which shows it beside the
            /// title.
            /// </summary>
            public Builder SetIcon(int iconId) => this;
            public Builder SetIcon(Drawable icon) => this;
            public Builder SetView(Android.Views.View view) { dialog.SetView(view); return this; }
            public Builder SetView(int layoutResId) { dialog.SetView(LayoutInflater.From(Context).Inflate(layoutResId, null)); return this; }
            public Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }
            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener l) { dialog.SetOnCancelListener(l); return this; }
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener l) { dialog.SetOnDismissListener(l); return this; }
            public Builder SetOnKeyListener(IDialogInterfaceOnKeyListener l) { dialog.SetOnKeyListener(l); return this; }

            Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton(which, text, handler); return this; }
            static EventHandler<DialogClickEventArgs> From(IDialogInterfaceOnClickListener l) => l == null ? null : (s, e) => l.OnClick((IDialogInterface)s, e.Which);
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonPositive, text, handler);
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonPositive, Context.GetString(textId), handler);
            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogInterface.ButtonPositive, text, From(listener));
            public Builder SetPositiveButton(int textId, IDialogInterfaceOnClickListener listener) => Button(DialogInterface.ButtonPositive, Context.GetString(textId), From(listener));
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNegative, text, handler);
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNegative, Context.GetString(textId), handler);
            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => Button(DialogInterface.ButtonNegative, text, From(listener));
            public Builder SetNegativeButton(int textId, IDialogInterfaceOnClickListener listener) => Button(DialogInterface.ButtonNegative, Context.GetString(textId), From(listener));
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNeutral, text, handler);
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNeutral, Context.GetString(textId), handler);
            public Builder SetNeutralButton(int textId, IDialogInterfaceOnClickListener listener) => Button(DialogInterface.ButtonNeutral, Context.GetString(textId), From(listener));

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { dialog.Items = items; dialog.ItemHandler = handler; return this; }
            public Builder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler) => SetItems(Context.Resources.GetStringArray(itemsId), handler);
            public Builder SetItems(string[] items, IDialogInterfaceOnClickListener listener) => SetItems(items, From(listener));
            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Items = items; dialog.ItemHandler = handler;
                dialog.CheckedItems = new bool[items.Length];
                if (checkedItem >= 0 && checkedItem < items.Length) dialog.CheckedItems[checkedItem] = true;
                return this;
            }
            public Builder SetSingleChoiceItems(int itemsId, int checkedItem, EventHandler<DialogClickEventArgs> handler) => SetSingleChoiceItems(Context.Resources.GetStringArray(itemsId), checkedItem, handler);
            public Builder SetMultiChoiceItems(string[] items, bool[] checkedItems, EventHandler<DialogMultiChoiceClickEventArgs> handler)
            { dialog.Items = items; dialog.CheckedItems = checkedItems ?? new bool[items.Length]; dialog.MultiChoiceHandler = handler; return this; }

            public AlertDialog Create() => dialog;
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }
}

namespace AndroidX.AppCompat.View
{
    using Android.Views;

    public abstract class ActionMode : Java.Lang.Object
    {
        public abstract IMenu Menu { get; }
        public abstract MenuInflater MenuInflater { get; }
        public abstract string Title { get; set; }
        public abstract string Subtitle { get; set; }
        public abstract Android.Views.View CustomView { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public abstract void Finish();
        public abstract void Invalidate();
        public void SetTitle(int resId) => Title = TitleContext?.GetString(resId);
        internal Context TitleContext;

        public interface ICallback : IJavaObject
        {
            bool OnCreateActionMode(ActionMode mode, IMenu menu);
            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);
            void OnDestroyActionMode(ActionMode mode);
        }
    }

    /// <summary>An action mode with its own menu; item clicks come from the host runner.</summary>
    sealed class SimpleActionMode : ActionMode
    {
        readonly AndroidX.AppCompat.App.AppCompatActivity activity;
        readonly ICallback callback;
        bool finished;
        public SimpleActionMode(AndroidX.AppCompat.App.AppCompatActivity activity, ICallback callback) { this.activity = activity; this.callback = callback; Menu = new HostMenu(activity); TitleContext = activity; }
        public override IMenu Menu { get; }
        public override MenuInflater MenuInflater => new MenuInflater(activity);
        public override string Title { get; set; }
        public override string Subtitle { get; set; }
        public override Android.Views.View CustomView { get; set; }
        public override void Invalidate() => callback.OnPrepareActionMode(this, Menu);
        public override void Finish()
        {
            if (finished) return;
            finished = true;
            if (activity.HostActionMode == this) activity.HostActionMode = null;
            callback.OnDestroyActionMode(this);
            activity.OnSupportActionModeFinished(this);
        }
    }

    public class ContextThemeWrapper : Android.Views.ContextThemeWrapper
    {
        public ContextThemeWrapper(Context @base, int themeResId) : base(@base, themeResId) { }
    }
}

namespace AndroidX.AppCompat.View.Menu
{
    public class MenuBuilder : Android.Views.HostMenu
    {
        public MenuBuilder(Context context) : base(context) { }
    }
}

namespace AndroidX.AppCompat.Content.Res
{
    public static class AppCompatResources
    {
        public static Drawable GetDrawable(Context context, int resId) => context.GetDrawable(resId);
        public static Android.Content.Res.ColorStateList GetColorStateList(Context context, int resId) => context.GetColorStateList(resId);
    }
}


namespace AndroidX.AppCompat.Widget
{
    using Android.Graphics;

    /// <summary>A toolbar: title, subtitle, navigation icon and menu; the navigation click is raised by the host runner.</summary>
    public class Toolbar : ViewGroup
    {
        IOnMenuItemClickListener menuItemClickListener;
        public Toolbar(Context context) : base(context) { Menu = new HostMenu(context); }
        public Toolbar(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { Menu = new HostMenu(context); }
        public Toolbar(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Menu = new HostMenu(context); }
        protected Toolbar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<NavigationClickEventArgs> NavigationClick;
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public Java.Lang.ICharSequence TitleFormatted { get => Title == null ? null : new Java.Lang.String(Title); set => Title = value?.ToString(); }
        public void SetTitle(int resId) => Title = Context.GetString(resId);
        public void SetSubtitle(int resId) => Subtitle = Context.GetString(resId);
        public Color TitleTextColor { get; private set; }
        public void SetTitleTextColor(Color color) => TitleTextColor = color;
        public void SetTitleTextColor(int color) => TitleTextColor = new Color(color);
        /// <summary>
        /// Only the list's default color is kept, so colors that depend on state are lost.
        /// </summary>
        public void SetTitleTextColor(Android.Content.Res.ColorStateList color) => TitleTextColor = new Color(color.DefaultColor);
        /// <summary>
        /// The subtitle color is dropped in this stub, where the toolbar applies it to the
        /// subtitle.
        /// </summary>
        public void SetSubtitleTextColor(Color color) { }
        public Drawable NavigationIcon { get; set; }
        public Drawable OverflowIcon { get; set; }
        public IMenu Menu { get; }
        /// <summary>
        /// Always 0, since nothing sets it.
        /// </summary>
        public int ContentInsetStart { get; private set; }
        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, Menu);

        /// <summary>A tap on the navigation button.</summary>
        public void PerformNavigationClick() => NavigationClick?.Invoke(this, new NavigationClickEventArgs(this));

        /// <summary>A tap on a menu item.</summary>
        public bool PerformMenuItemClick(IMenuItem item)
        {
            if (menuItemClickListener != null && menuItemClickListener.OnMenuItemClick(item)) return true;
            var e = new MenuItemClickEventArgs(true, item);
            MenuItemClick?.Invoke(this, e);
            return MenuItemClick != null && e.Handled;
        }

        public interface IOnMenuItemClickListener : IJavaObject { bool OnMenuItemClick(IMenuItem item); }
        public class NavigationClickEventArgs : EventArgs { public NavigationClickEventArgs(Android.Views.View v) { View = v; } public Android.Views.View View { get; } }
        public class MenuItemClickEventArgs : EventArgs { public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; } public bool Handled { get; set; } public IMenuItem Item { get; } }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatTextView(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatEditText(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatButton : Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatButton(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatImageView(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatImageButton : ImageButton
    {
        public AppCompatImageButton(Context context) : base(context) { }
        public AppCompatImageButton(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected AppCompatImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatCheckBox : CheckBox
    {
        public AppCompatCheckBox(Context context) : base(context) { }
        public AppCompatCheckBox(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatCheckBox(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatCheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatRadioButton : RadioButton
    {
        public AppCompatRadioButton(Context context) : base(context) { }
        public AppCompatRadioButton(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected AppCompatRadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatSeekBar : SeekBar
    {
        public AppCompatSeekBar(Context context) : base(context) { }
        public AppCompatSeekBar(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected AppCompatSeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public SwitchCompat(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public SwitchCompat(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected SwitchCompat(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Android.Content.Res.ColorStateList ThumbTintList { get; set; }
        public Android.Content.Res.ColorStateList TrackTintList { get; set; }
    }

    public class LinearLayoutCompat : LinearLayout
    {
        public LinearLayoutCompat(Context context) : base(context) { }
        public LinearLayoutCompat(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A popup menu over an anchor; item clicks come from the host runner.</summary>
    public class PopupMenu : Java.Lang.Object
    {
        public PopupMenu(Context context, Android.Views.View anchor) { Context = context; Anchor = anchor; Menu = new HostMenu(context); }
        /// <summary>
        /// Gravity is ignored in this stub, where Android places the popup by it.
        /// </summary>
        public PopupMenu(Context context, Android.Views.View anchor, GravityFlags gravity) : this(context, anchor) { }
        public Context Context { get; }
        public Android.Views.View Anchor { get; }
        public IMenu Menu { get; }
        public MenuInflater MenuInflater => new MenuInflater(Context);
        public bool IsShowing { get; private set; }
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<DismissEventArgs> DismissEvent;
        public void Inflate(int menuRes) => MenuInflater.Inflate(menuRes, Menu);
        /// <summary>
        /// Only sets IsShowing; nothing is drawn or anchored.
        /// </summary>
        public void Show() => IsShowing = true;
        public void Dismiss() { if (!IsShowing) return; IsShowing = false; DismissEvent?.Invoke(this, new DismissEventArgs(this)); }
        public bool PerformMenuItemClick(IMenuItem item) { var e = new MenuItemClickEventArgs(true, item); MenuItemClick?.Invoke(this, e); Dismiss(); return e.Handled; }
        public class MenuItemClickEventArgs : EventArgs { public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; } public bool Handled { get; set; } public IMenuItem Item { get; } }
        public class DismissEventArgs : EventArgs { public DismissEventArgs(PopupMenu menu) { Menu = menu; } public PopupMenu Menu { get; } }
    }

}
