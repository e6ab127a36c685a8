/*
 * A toolbar that hands itself and its nearest AppBarLayout ancestor to the activity's appearance
 * handler when attached. It asks that handler to reapply preserved settings whenever it becomes
 * visible.
 */
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Annotations;
using JetBrains.Annotations;
using Garvivik.Shared.Linq;
using Google.Android.Material.AppBar;
using Garvivik.Client.Droid.Views.Helpers;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/ThemeToolbar")]
    public class ThemeToolbar : GarvivikToolbar
    {
        public ThemeToolbar(Context context) : this(context, null)
        {
        }

        [UsedImplicitly]
        public ThemeToolbar(Context context, IAttributeSet attrs) : this(context, attrs, Resource.Attribute.toolbarStyle)
        {
        }

        public ThemeToolbar(Context context,
            IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // appbar (nullable)
            var appBarLayout = EnumerableEx
                .Unfold(Parent, x => x?.Parent)
                .TakeWhile(x => x != null)
                .OfType<AppBarLayout>()
                .FirstOrDefault();

            var garvivikActivity = Context?.GetGarvivikActivity();

            garvivikActivity?.Appearance?.SetToolbar(this, appBarLayout!);
        }

        protected override void OnVisibilityChanged(View changedView, ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);

            if (visibility != ViewStates.Visible)
                return;

            var garvivikActivity = Context?.GetGarvivikActivity();

            // Both this call and SetToolbar do nothing when the context yields no garvivik
            // activity or the activity has no Appearance.
            garvivikActivity?.Appearance?.ApplyPreserved();
        }
    }
}
