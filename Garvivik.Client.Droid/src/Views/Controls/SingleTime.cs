/*
 * Labelled row showing one time. Tapping it opens a time picker activity, and a result that was
 * not cancelled is written back into the bound reactive property. SetupPicker wires the title, the
 * tap and the result handler. Update only refreshes the displayed text, and SetupPicker does not
 * call it.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/SingleTime")]
    public class SingleTime : RelativeLayout
    {
        public SingleTime(Context context) : this(context, null) { }

        public SingleTime(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            LayoutInflater.From(context).Inflate(Resource.Layout.SingleTimeView, this, true);
            _titleView = this.FindById<TextView>(Resource.Id.singleTimeTitle);
            _timeView = this.FindById<TextView>(Resource.Id.singleTimeTime);
        }

        public void SetupPicker(
            GarvivikActivityBase activity,
            [StringRes] int titleResource,
            ReactiveProperty<UserTime> userTime)
        {
            var title = activity.GetString(titleResource);
            _titleView.Text = title;

            this.ClickAsViewAction(
                activity,
                () =>
                {
                    // The picker opens at the property's current value and receives the title and
                    // this view's start padding.
                    SingleTimePickerActivity.Args.Create(userTime.Value, title, PaddingStart)
                        .StartActivityWithAnimation(activity);
                });

            ((IViewResultHandler)activity).RegisterOnViewResult<SingleTimePickerActivity.SingleTimePickerResult>(x =>
            {
                // A cancelled picker leaves the bound value unchanged.
                if (x.IsCanceled)
                    return;

                userTime.Value = x.Time;
            });
        }

        public void Update(UserTime time)
        {
            _timeView.Text = time.ToTimeString();
        }

        private readonly TextView _titleView;
        private readonly TextView _timeView;
    }
}
