/*
 * Custom keypad that inflates its own twelve number keys plus complete and unconfigured buttons.
 * Each number key pushes the string in its Tag through the TimeSelected stream. The two buttons
 * raise the OnCompleteClick and OnUnconfiguredClick events. The visibility properties for those
 * buttons keep the divider shown only while at least one of them is visible.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/TimeKeyboard")]
    public class TimeKeyboard : TableLayout
    {
        private readonly TextView _completeView;
        private readonly TextView _unconfiguredView;
        private readonly View _divider;
        /// <summary>
        /// Emits the tag string of each tapped number key. It is exposed only through AsObservable,
        /// so subscribers cannot push values themselves.
        /// </summary>
        private readonly Subject<string> _timeSelected = new Subject<string>();
        public IObservable<string> TimeSelected => _timeSelected.AsObservable();
        protected TimeKeyboard(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public TimeKeyboard(Context context) : this(context, null) { }
        public TimeKeyboard(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // attachToRoot is true, so the layout's views become children of this TableLayout and
            // root is this view.
            View root = LayoutInflater.From(context).Inflate(Resource.Layout.time_keyboard, this, true);
            _completeView = root.FindById<TextView>(Resource.Id.time_keyboard_complete_button);
            // The handlers forward the TextView as sender; a click with no subscribers does
            // nothing.
            _completeView.Click += (s, e) =>
            {
                OnCompleteClick?.Invoke(s, e);
            };
            _unconfiguredView = root.FindById<TextView>(Resource.Id.time_keyboard_unconfigured_button);
            _unconfiguredView.Click += (s, e) =>
            {
                OnUnconfiguredClick?.Invoke(s, e);
            };
            _divider = root.FindById<View>(Resource.Id.time_keyboard_divider);

            // The twelve keys in layout order. The value each key sends comes from its Tag, not
            // from its position here.
            TextView[] numberViews =
            {
                root.FindById<TextView>(Resource.Id.time_keyboard_number_item1),
                root.FindById<TextView>(Resource.Id.time_keyboard_number_item2),
                root.FindById<TextView>(Resource.Id.time_keyboard_number_item3),
                root.FindById<TextView>(Resource.Id.time_keyboard_number_item4),
                root.FindById<TextView>(Resource.Id.time_keyboard_number_item5),
                root.FindById<TextView>(Resource.Id.time_keyboard_number_item6),
                root.FindById<TextView>(Resource.Id.time_keyboard_number_item7),
                root.FindById<TextView>(Resource.Id.time_keyboard_number_item8),
                root.FindById<TextView>(Resource.Id.time_keyboard_number_item9),
                root.FindById<TextView>(Resource.Id.time_keyboard_number_item10),
                root.FindById<TextView>(Resource.Id.time_keyboard_number_item11),
                root.FindById<TextView>(Resource.Id.time_keyboard_number_item12),
            };
            SetNumberClickEvent(numberViews);
        }

        public ViewStates CompleteViewVisibility
        {
            get { return _completeView.Visibility; }
            set
            {
                // Each setter updates the divider after changing its button, so the divider always
                // reflects the current pair of states.
                _completeView.Visibility = value;
                SetDividerStatus();
            }
        }
        public ViewStates UnconfiguredViewVisibility
        {
            get { return _unconfiguredView.Visibility; }
            set
            {
                _unconfiguredView.Visibility = value;
                SetDividerStatus();
            }
        }
        public event EventHandler OnCompleteClick;
        public event EventHandler OnUnconfiguredClick;

        private void SetDividerStatus()
        {
            // The divider is shown when either button is Visible. With both hidden or gone, it
            // takes the state ToViewState gives for false.
            _divider.Visibility = (CompleteViewVisibility == ViewStates.Visible || UnconfiguredViewVisibility == ViewStates.Visible).ToViewState();
        }
        private void SetNumberClickEvent(TextView[] views)
        {
            foreach (TextView item in views)
            {
                item.Click += (s, e) =>
                {
                    // The Tag is read at click time, so changing a key's Tag later changes what it
                    // sends.
                    _timeSelected.OnNext((string)item.Tag);
                };
            }
        }
    }
}
