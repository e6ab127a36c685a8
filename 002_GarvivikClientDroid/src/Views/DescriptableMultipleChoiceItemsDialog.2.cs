using System;
using System.ComponentModel;
using System.Text.Json;
using System.Text.Json.Serialization;

using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Renderer.ActivityDecoratings;
using Garvivik.Client.Themes;
using Garvivik.Shared.Media;
using Garvivik.Shared.Miscellaneous;

namespace Garvivik.Client.Droid.Views
{
    public abstract partial class DescriptableMultipleChoiceItemsDialog<TParameter> : GarvivikDialogBase<DescriptableMultipleChoiceItemsDialog<TParameter>.Args, DescriptableMultipleChoiceItemsDialog<TParameter>.AnonymousResult>
    {
        #region Adapter

        private partial class Adapter : CleanableRecyclerViewAdapter
        {
            #region OneLineCheckableItemViewHolder

            private partial class OneLineCheckableItemViewHolder : RecyclerViewViewHolder
            {
                /// <summary>
                /// Inflates the checkable-with-description row layout and looks up its four child
                /// views once, so Bind can reuse them on every recycle.
                /// </summary>
                public OneLineCheckableItemViewHolder(ILifecycleOwner owner, ViewGroup parent) : base(owner, parent, Resource.Layout.item_checkable_with_description)
                {
                    Icon = ItemView.FindById<ImageView>(Android.Resource.Id.Icon1);
                    Title = ItemView.FindById<TextView>(Android.Resource.Id.Title);
                    Description = ItemView.FindById<TextView>(Android.Resource.Id.Text1);
                    CheckBox = ItemView.FindById<CheckBox>(Android.Resource.Id.Checkbox);
                }

                /// <summary>
                /// Every property is rewritten on each call, so a recycled row never keeps the
                /// icon, tint, visibility or background of the item it showed before.
                /// </summary>
                public void Bind(IGarvivikTheme theme, DescriptableMultipleChoiceItemsDialog.Item item)
                {
                    // An explicit icon wins; a create-new item with no icon falls back to the add
                    // icon, and anything else gets 0, which clears the image.
                    var iconResource = item.IconResource ?? (item.IsCreateNew ? Resource.Drawable.ic_action_new : 0);

                    CheckBox.Checked = item.IsSelected;
                    Title.Text = item.MainText;
                    // The description row is hidden when its text is null or empty, so a one-line
                    // item does not leave a blank gap.
                    Description.Visibility = (!string.IsNullOrEmpty(item.Description)).ToViewState();
                    Description.Text = item.Description;
                    Icon.Visibility = (item.IsCreateNew || item.IconResource != null).ToViewState();
                    // An explicit icon colour wins; otherwise highlighted and create-new items
                    // take the theme's main colour, and a null tint leaves the drawable's own
                    // colours.
                    Icon.ImageTintList = item.IconColor?.ToColorStateList() ?? ((item.IsHighlighted || item.IsCreateNew) ? theme.MainColor.ToColorStateList() : null);
                    Icon.SetImageResource(iconResource);

                    var outValue = new TypedValue();
                    // The selectable background is resolved from the current theme on every bind,
                    // so the touch ripple follows the active theme.
                    ItemView.Context.Theme.ResolveAttribute(Resource.Attribute.selectableItemBackground, outValue, true);
                    var selectableItemDrawable = ContextCompat.GetDrawable(ItemView.Context, outValue.ResourceId);

                    if (item.IsHighlighted)
                    {
                        // The ripple is the bottom layer and the highlight colour is drawn above
                        // it, so a highlighted row keeps its tint and still gives touch feedback.
                        ItemView.Background = new LayerDrawable(new Drawable[]
                        {
                            selectableItemDrawable,
                            new ColorDrawable(theme.GetHighlightBackgroundColor())
                        });
                    }
                    else
                    {
                        ItemView.Background = selectableItemDrawable;
                    }
                }

                /// <summary>
                /// The checked state takes the theme's main colour, and every other state uses the
                /// unchecked checkbox colour from resources.
                /// </summary>
                public void SetThemeAppearance(IGarvivikTheme theme)
                {
                    CheckBox.CompoundDrawableTintList = theme.MainColor.ToColorStateList(Android.Resource.Attribute.StateChecked, ContextCompat.GetColor(CheckBox.Context, Resource.Color.checkbox_uncheck));
                }
            }

            #endregion OneLineCheckableItemViewHolder
        }

        #endregion Adapter
    }
}
