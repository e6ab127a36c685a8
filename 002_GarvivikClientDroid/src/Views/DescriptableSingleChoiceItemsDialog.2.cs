using System.ComponentModel;
using System.Reactive.Disposables;
using System.Text.Json;
using System.Text.Json.Serialization;

using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Renderer.ActivityDecoratings;
using Garvivik.Client.Themes;

namespace Garvivik.Client.Droid.Views
{
    public abstract partial class DescriptableSingleChoiceItemsDialog<TParameter> : GarvivikDialogBase<DescriptableSingleChoiceItemsDialog<TParameter>.Args, DescriptableSingleChoiceItemsDialog<TParameter>.AnonymousResult>
    {
        #region Adapter

        private partial class Adapter : CleanableRecyclerViewAdapter
        {
            private partial class ViewHolder : RecyclerViewViewHolder
            {
                #region properties

                /// <summary>
                /// The serial disposable is created before anything else so that each new
                /// selected-index subscription replaces and disposes the one before it.
                /// </summary>
                public ViewHolder(ILifecycleOwner owner, ViewGroup parent) : base(owner, parent, Resource.Layout.item_single_checkable_with_description)
                {
                    SelectedIndexListener = new SerialDisposable();

                    MainText = ItemView.FindById<TextView>(Android.Resource.Id.Text1);
                    Description = ItemView.FindById<TextView>(Android.Resource.Id.Text2);
                    RadioButton = ItemView.FindById<RadioButton>(Android.Resource.Id.SelectedIcon);
                }

                #endregion properties
            }
        }

        #endregion Adapter
    }
}
