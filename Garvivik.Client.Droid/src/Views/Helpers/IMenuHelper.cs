/*
 * Makes taps on a menu item's action view, or on any clickable view inside it, pass that item to
 * an activity's or fragment's OnOptionsItemSelected. The two public overloads differ only in the
 * callback they give SetActionViewItemSelectedCore. That method collects target views through the
 * recursive AllChildren walk and attaches click handlers to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using AndroidX.Fragment.App;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Garvivik.Client.Droid.Views.Helpers
{
    public static class IMenuHelper
    {
        public static void SetActionViewItemSelected(this IMenu menu, Activity activity)
        {
            SetActionViewItemSelectedCore(menu, x =>
            {
                activity.OnOptionsItemSelected(x);
            });
        }

        public static void SetActionViewItemSelected(this IMenu menu, Fragment fragment)
        {
            SetActionViewItemSelectedCore(menu, x =>
            {
                fragment.OnOptionsItemSelected(x);
            });
        }

        /// <summary>
        /// MenuItemが継ぐMenuItemWrapperInternalType.mOnMenuItemClickListenerにアクセス不可な都合上Actionを渡してMenuItemにイベントを縫い付ける暴挙につきしぬれ
        /// （DispathcOptionsItemSelectedが機能せずハンドリングできない）
        /// なおClickableなViewが無い場合はスルー
        /// あと一応TextViewもClickableならスルー
        /// </summary>
        private static void SetActionViewItemSelectedCore(this IMenu menu, Action<IMenuItem> onClicked)
        {
            for (var i = 0; i < menu.Size(); i++)
            {
                var item = menu.GetItem(i);
                if (item?.ActionView == null) continue;
                var view = item.ActionView;
                List<View> targetViews = null;
                // The action view itself is a target only when it is clickable, so a non-clickable
                // view that is not a group yields no targets and the item is skipped below.
                if (view.Clickable) targetViews = new List<View> { view };

                if (view is ViewGroup viewGroup)
                {
                    targetViews ??= new List<View>();
                    targetViews.AddRange(AllChildren(viewGroup));
                }

                if (targetViews == null || !targetViews.Any()) continue;

                foreach (var target in targetViews)
                {
                    // These handlers are never detached, so calling this twice on the same menu
                    // makes each tap report the item twice.
                    target.Click += (s, e) => { onClicked(item); };
                }
            }
        }

        /// <summary>
        /// A depth-first walk that yields every clickable descendant and descends into every
        /// ViewGroup, clickable or not, so a clickable group and its clickable children are all
        /// returned.
        /// </summary>
        internal static IEnumerable<View> AllChildren(ViewGroup g)
        {
            foreach (var v in g.EnumerateChildren())
            {
                var recursive = v.Clickable;
                if (recursive)
                {
                    yield return v;
                }

                if (!(v is ViewGroup vg)) continue;
                foreach (var inner in AllChildren(vg))
                {
                    yield return inner;
                }
            }
        }
    }
}
