/*
 * Divider decorations chosen by item view type: each position is mapped to its adapter view type
 * and then to a DividerKind. The generic form first converts the integer view type to the enum,
 * and Enum.ToObject accepts values that have no named member. An adapter must be set by the time
 * dividers are resolved.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using AndroidX.RecyclerView.Widget;
using Android.Graphics;

namespace Garvivik.Client.Droid.Views.Components
{
    public class ViewTypeDividerItemDecoration : PositionDividerItemDecoration
    {
        public ViewTypeDividerItemDecoration(Context context, Func<int, DividerKind> dividerKindForViewType)
            : base(context, (parent, position) =>
              {
                  return dividerKindForViewType(parent.GetAdapter()!.GetItemViewType(position));
              })
        {
        }
    }

    public class ViewTypeDividerItemDecoration<TEnum> : ViewTypeDividerItemDecoration where TEnum : Enum
    {
        public ViewTypeDividerItemDecoration(Context context, Func<TEnum, DividerKind> dividerKindForViewType)
            : base(context, x => dividerKindForViewType((TEnum)Enum.ToObject(typeof(TEnum), x)))
        {
        }
    }
}
