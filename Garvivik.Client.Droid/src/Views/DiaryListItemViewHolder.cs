/*
 * Binds one row of the diary list: the day number and weekday in a date-based color, the clipped
 * body text, and the first attached image as a thumbnail. An indicator shows when there is more
 * than one image. The thumbnail loads asynchronously, and each load's cancellation is stored in a
 * SerialDisposable, so binding a recycled row to a new entry with images cancels the load started
 * for the previous entry.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using Android.Content;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Garvivik.Client.Droid.Graphics;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.Views
{
    public class DiaryListItemViewHolder : RecyclerViewViewHolder
    {
        private TextView Day { get; }
        private TextView DayOfWeek { get; }
        private ClippingTextView Body { get; }
        public ImageView Thumbnail { get; }
        private global::Android.Views.View MultipleAttachmentIndicator { get; }

        /// <summary>
        /// Assigning a new Disposable disposes the previous one, which cancels the earlier
        /// thumbnail load.
        /// </summary>
        private SerialDisposable AttachmentFileCancellation { get; } = new SerialDisposable();

        public DiaryListItemViewHolder(ILifecycleOwner owner, global::Android.Views.ViewGroup parent) : base(
            owner, parent,
            2131493023)
        {
            Day = ItemView.FindById<TextView>(Android.Resource.Id.Title);
            DayOfWeek = ItemView.FindById<TextView>(Android.Resource.Id.Text1);
            Body = ItemView.FindById<ClippingTextView>(Android.Resource.Id.Text2);
            Thumbnail = ItemView.FindById<ImageView>(Android.Resource.Id.Icon1);
            MultipleAttachmentIndicator = ItemView.FindById<global::Android.Views.View>(Android.Resource.Id.Icon2);
        }

        public void Bind(DiaryListViewItem.Diary diary)
        {
            // The date supplies its own color, with black as the fallback; the day and the weekday
            // share this color.
            var dayTextColor = diary.Date.GetAndroidColor(KnownColors.Black.ToAndroidColor());
            Day.Text = diary.Date.Day.ToString();
            Day.SetTextColor(dayTextColor);
            DayOfWeek.Text = diary.Date.DayOfWeek.ToName();
            DayOfWeek.SetTextColor(dayTextColor);

            Body.Text = diary.Body;

            var hasImage = diary.Images.Any();
            Thumbnail.Visibility = hasImage.ToViewState();

            // The indicator shows only for two or more images, while the thumbnail shows for one
            // or more.
            MultipleAttachmentIndicator.Visibility = (diary.Images.Count > 1).ToViewState();
            if (hasImage)
            {
                var cts = new CancellationTokenSource();
                // Only the first image is loaded, resized in FitOutside mode. The task is not
                // awaited, so the bind returns at once.
                AttachmentFileHelper.LoadAttachmentFileAsync(
                        Thumbnail, diary.Images.First(), ImageResizeMode.FitOutside, cts.Token)
                    .Forget();

                AttachmentFileCancellation.Disposable = Disposable.Create(() => cts.Cancel());
            }
        }
    }
}
