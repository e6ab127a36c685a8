/*
 * Shows one overdue task as a row in the calendar drawer list and reports taps on it. Bind fills
 * the title, a first subtext line with the term text, a tinted dot before the project name and an
 * optional parent-task entry, a second line of colored label names, a row of indicator icons, and
 * the status icon. Taps on the whole row and on the status area are pushed through two subjects.
 * Each subject carries the item from the latest Bind, so one holder can be rebound to other tasks
 * without touching its handlers.
 */
using System;
using System.Linq;
using System.Reactive.Subjects;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains.Calendar;

namespace Garvivik.Client.Droid.Views
{
    public class CalendarDrawerListOverdueTaskItemViewHolder : RecyclerViewViewHolder
    {
        private readonly Subject<ITermedTask> _itemSelected = new Subject<ITermedTask>();
        private readonly Subject<ITermedTask> _toggleStatus = new Subject<ITermedTask>();
        /// <summary>
        /// Set by Bind and read by both click handlers and UpdateStatusIcon; it stays null until
        /// the first Bind.
        /// </summary>
        private ITermedTask? _currentItem;

        private View StatusArea { get; }
        private ImageView StatusIcon { get; }
        private TextView Title { get; }
        private TextView Subtext1 { get; }
        private TextView Subtext2 { get; }
        private ViewGroup Icons { get; }
        private ImageView ReminderIcon { get; }
        private ImageView AttachmentIcon { get; }
        private ImageView CommentIcon { get; }
        private View LocationIcon { get; }

        public IObservable<ITermedTask> ItemSelected => _itemSelected;
        public IObservable<ITermedTask> ToggleStatus => _toggleStatus;

        public CalendarDrawerListOverdueTaskItemViewHolder(ILifecycleOwner owner, ViewGroup parent) : base(owner, parent, Resource.Layout.CalendarDrawerListOverdueTaskItem)
        {
            StatusArea = ItemView.FindById<View>(Resource.Id.statusArea);
            StatusIcon = ItemView.FindById<ImageView>(Resource.Id.statusIcon);
            Title = ItemView.FindById<TextView>(Resource.Id.title);
            Subtext1 = ItemView.FindById<TextView>(Resource.Id.subtext1);
            Subtext2 = ItemView.FindById<TextView>(Resource.Id.subtext2);
            Icons = ItemView.FindById<ViewGroup>(Resource.Id.icons);
            ReminderIcon = ItemView.FindById<ImageView>(Resource.Id.reminderIcon);
            AttachmentIcon = ItemView.FindById<ImageView>(Resource.Id.attachmentIcon);
            CommentIcon = ItemView.FindById<ImageView>(Resource.Id.commentIcon);
            LocationIcon = ItemView.FindById<View>(Resource.Id.locationIcon);

            // Handlers are registered once and read the current item at click time, so a recycled
            // holder reports whichever item it was last bound to.
            ItemView.Click += (s, e) => _itemSelected.OnNext(_currentItem!);
            StatusArea.Click += (s, e) => _toggleStatus.OnNext(_currentItem!);
        }

        public void Bind(ITermedTask item)
        {
            _currentItem = item;

            Title.Text = item.Title;

            var text = new SpannableStringBuilder();

            // If the term text comes out empty, the length check below skips the leading
            // separator.
            text.Append(DateTimeHelper.ToDateTimeString(item.Term.StartsAt, item.Term.EndsAt, true));

            const string separater = "  ";
            if (text.Length() >= 1)
                text.Append(separater);

            // The dot goes into a placeholder: two spaces are appended and the image span covers
            // only the first, leaving the second as a gap before the project name. For a
            // 9-character term text, the separator brings the length to 11, so the span covers
            // position 11 up to 12.
            var startProjectNamePosition = text.Length();
            const string dumy = " ";
            text.Append(dumy + " ");
            text.Append(item.Project.Name);

            // An image span sizes itself from its drawable's bounds, so the tinted dot is given
            // its intrinsic width and height before it is wrapped.
            var dot = ItemView.Context.GetDrawable(Resource.Drawable.shape_circle)!.Clone();
            dot.SetTint(item.Project.Color.ToAndroidColor());
            dot.SetBounds(0, 0, dot.IntrinsicWidth, dot.IntrinsicHeight);
            var span = new VerticalCenterImageSpan(dot);
            text.SetSpan(span, startProjectNamePosition, startProjectNamePosition + dumy.Length, SpanTypes.ExclusiveExclusive);

            var parentTask = item.GetParentTask();
            if (parentTask != null)
            {
                if (text.Length() >= 1)
                    text.Append(separater);

                // A fixed prefix followed by the parent task's title, separated from the project
                // name like the other parts.
                text.Append("親タスク: " + parentTask.Title);
            }

            // The first subtext line is shown only when something was written into the builder.
            if (text.Length() >= 1)
            {
                Subtext1.TextFormatted = text;
                Subtext1.Visibility = ViewStates.Visible;
            }
            else
            {
                Subtext1.Visibility = ViewStates.Gone;
            }

            var labels = item.GetLabels();
            if (labels.Any())
            {
                var builder = new SpannableStringBuilder();
                // start marks where the current label begins; it is nonzero once anything was
                // written, which is when a separator must come first. For labels A and BC: A is
                // colored over 0 to 1, the separator fills 1 to 3, and BC is colored over 3 to 5,
                // so separators stay uncolored.
                var start = 0;

                foreach (var item1 in labels)
                {
                    if (start != 0)
                    {
                        builder.Append(separater);
                        start = builder.Length();
                    }

                    builder.Append(item1.Name);
                    builder.SetSpan(new ForegroundColorSpan(item1.Color.ToAndroidColor()), start, builder.Length(), SpanTypes.ExclusiveExclusive);
                    start = builder.Length();
                }

                Subtext2.TextFormatted = builder;
                Subtext2.Visibility = ViewStates.Visible;
            }
            else
            {
                Subtext2.Visibility = ViewStates.Gone;
            }

            // Each icon's visibility follows its own condition, and the whole icon row's
            // visibility follows whether any of the four holds.
            var existsComment = !string.IsNullOrEmpty(item.Comment);
            var existsLocation = !string.IsNullOrEmpty(item.Location);
            CommentIcon.Visibility = existsComment.ToViewState();
            LocationIcon.Visibility = existsLocation.ToViewState();

            AttachmentIcon.Visibility = item.Images.Any().ToViewState();
            ReminderIcon.Visibility = item.HasReminder.ToViewState();

            Icons.Visibility = (existsComment || existsLocation || item.Images.Any() || item.HasReminder).ToViewState();

            UpdateStatusIcon(item.HasFinished);
        }

        /// <summary>
        /// Can be called alone to change the check state without a full Bind, but it tints the icon
        /// with the project color of the last bound item, so Bind must have run first.
        /// </summary>
        public void UpdateStatusIcon(bool hasFinished)
        {
            StatusIcon.SetImageDrawable(ItemView.Context.GetDrawable(hasFinished ? Resource.Drawable.ic_check_circle_x24dp : Resource.Drawable.ic_uncheck_circle_x24dp));
            StatusIcon.ImageTintList = Android.Content.Res.ColorStateList.ValueOf(_currentItem!.Project.Color.ToAndroidColor());
        }
    }
}
