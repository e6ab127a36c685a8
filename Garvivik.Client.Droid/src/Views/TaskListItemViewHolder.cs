/*
 * Shows one task row in a RecyclerView and reports taps on the row, its status area and its star,
 * plus touches on the reorder handle, as observables. Bind must run before taps do anything; until
 * then every click handler returns early because no item is held. Each Bind swaps in the new item,
 * redraws the row through UpdateView, and re-subscribes to that item's change and moving streams.
 * Those subscriptions replace the previous item's ones, so a recycled holder only reacts to the
 * task it currently shows.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.Reactive;
using static Garvivik.Client.Droid.ViewModels.TaskListViewItem;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Workers;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;
using Unit = System.Reactive.Unit;

namespace Garvivik.Client.Droid.Views
{
  public class TaskListItemViewHolder : RecyclerViewViewHolder
  {
    /// <summary>
    /// Assigning a new Disposable to a SerialDisposable disposes the one it held, so each Bind
    /// drops the previous item's listeners.
    /// </summary>
    private readonly SerialDisposable _itemListener = new SerialDisposable();

    private readonly Subject<Task> _itemSelected = new Subject<Task>();
    private readonly Subject<Task> _toggleStatus = new Subject<Task>();
    private readonly Subject<Task> _toggleStar = new Subject<Task>();
    private readonly Subject<Unit> _beginReorder = new Subject<Unit>();

    public IObservable<Task> ItemSelected => _itemSelected;
    public IObservable<Task> ToggleStatus => _toggleStatus;
    public IObservable<Task> ToggleStar => _toggleStar;
    public IObservable<Unit> BeginReorder => _beginReorder;

    private Task _currentItem;

    private View Container { get; }
    private View Indent { get; }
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
    private View StarArea { get; }
    private ImageView StarIcon { get; }
    private View ReorderArea { get; }

    /// <summary>
    /// False while no item is bound. The nullable comparison with true turns a missing item into
    /// false.
    /// </summary>
    public bool HasInteraction => _currentItem?.Options.HasFlag(Task.ViewOptions.HasInteraction) == true;

    public TaskListItemViewHolder(ILifecycleOwner owner, ViewGroup parent) : base(owner, parent, 2131493184)
    {
      Container = ItemView.FindById<View>(2131297492);
      Indent = ItemView.FindById<View>(2131297494);
      StatusArea = ItemView.FindById<View>(2131297504);
      StatusIcon = ItemView.FindById<ImageView>(2131297503);
      Title = ItemView.FindById<TextView>(2131297508);
      Subtext1 = ItemView.FindById<TextView>(2131297506);
      Subtext2 = ItemView.FindById<TextView>(2131297507);
      Icons = ItemView.FindById<ViewGroup>(2131297493);
      ReminderIcon = ItemView.FindById<ImageView>(2131297496);
      AttachmentIcon = ItemView.FindById<ImageView>(2131297490);
      CommentIcon = ItemView.FindById<ImageView>(2131297491);
      LocationIcon = ItemView.FindById<View>(2131297495);
      StarArea = ItemView.FindById<View>(2131297501);
      StarIcon = ItemView.FindById<ImageView>(2131297500);
      ReorderArea = ItemView.FindById<View>(2131297497);

      ItemView.Click += (s, e) =>
      {
        if (_currentItem == null)
          return;
        _itemSelected.OnNext(_currentItem);
      };

      StatusArea.Click += (s, e) =>
      {
        if (_currentItem == null)
          return;
        _toggleStatus.OnNext(_currentItem);
      };

      StarArea.Click += (s, e) =>
      {
        if (_currentItem == null)
          return;
        _toggleStar.OnNext(_currentItem);
      };

      // Touch fires for every motion event of a gesture, not once per tap, and it does not check
      // whether an item is bound.
      ReorderArea.Touch += (s, e) =>
      {
        _beginReorder.OnNext(Unit.Default);
      };

      Container.Animation = null;
    }

    public void Bind(Task item)
    {
      // The old listeners are disposed before the item is swapped. Their closures capture the
      // previous task, and left alive they would redraw this recycled row with that task's data.
      _itemListener.Disposable = null;
      _currentItem = item;

      UpdateView(item);

      var itemListener = item.DataModified.SubscribeWeakWithLogging(_ => UpdateView(item));
      // A moving item is dimmed to half opacity and restored to full when it stops.
      var movingListener = item.IsMoving.SubscribeWeakWithLogging(x => Container.Alpha = x ? 0.5f : 1.0f);

      // Both subscriptions are combined so the next Bind disposes them with one assignment.
      _itemListener.Disposable = StableCompositeDisposable.Create(itemListener, movingListener);
    }

    /// <summary>
    /// Created once and shared by every holder. Only the unstarred star uses it.
    /// </summary>
    private static readonly ColorStateList _starTint = KnownColors.LightBlack.ToColorStateList();

    private void UpdateView(Task item)
    {
      var hierarchicalLevel = item.Options.HasFlag(Task.ViewOptions.ShowHierarchy) ? item.HierarchicalLevel : 0;
      // The indent is the level multiplied by one dimension's pixel size. For example, level 3
      // gives three times that size, and with ShowHierarchy off the level is forced to 0, so the
      // width is 0.
      var indentWidth = hierarchicalLevel == 0 ? 0 : hierarchicalLevel * ItemView.Context.Resources.GetDimensionPixelSize(2131165632);
      Indent.LayoutParameters.Width = indentWidth;
      // Changing the width inside LayoutParameters does not trigger a layout pass by itself, so
      // one is requested explicitly.
      Indent.RequestLayout();

      Title.Text = item.Title;

      var subtext1 = new SpannableStringBuilder();
      subtext1.Append(item.ToDateTimeString(!item.Options.HasFlag(Task.ViewOptions.ShowDate)));
      if (item.Options.HasFlag(Task.ViewOptions.ShowProject))
      {
        // A two-space separator is added only when text already precedes it, so no part starts
        // with a gap.
        if (subtext1.Length() >= 1)
          subtext1.Append("  ");

        // index marks the first of two placeholder spaces. If 3 characters precede, the separator
        // brings the length to 5, the placeholders sit at 5 and 6, the icon span covers only
        // position 5, and the project name starts at 7.
        var index = subtext1.Length();
        subtext1.Append("  ");
        subtext1.Append(item.ProjectName);

        var projectIcon = ItemView.Context.GetDrawable(2131231108).Clone();
        projectIcon.SetTint(item.ProjectColor.ToAndroidColor());
        // An ImageSpan draws its drawable within the drawable's bounds, so the bounds are set to
        // the intrinsic size first.
        projectIcon.SetBounds(0, 0, projectIcon.IntrinsicWidth, projectIcon.IntrinsicHeight);

        var imageSpan = new VerticalCenterImageSpan(projectIcon);
        subtext1.SetSpan(imageSpan, index, index + 1, SpanTypes.ExclusiveExclusive);
      }
      if (item.Options.HasFlag(Task.ViewOptions.ShowParent) && item.Parent != null)
      {
        if (subtext1.Length() >= 1)
          subtext1.Append("  ");

        subtext1.Append("親タスク: ");
        subtext1.Append(item.Parent.Title);
      }

      // When nothing was appended, the line is removed from the layout rather than left blank.
      if (subtext1.Length() >= 1)
      {
        Subtext1.TextFormatted = subtext1;
        Subtext1.Visibility = ViewStates.Visible;
      }
      else
      {
        Subtext1.Visibility = ViewStates.Gone;
      }

      if (item.HasLabel)
      {
        var subtext2 = new SpannableStringBuilder();
        // checkPoint is the start of the current label's colour span. After the first label, the
        // separator is appended before checkPoint moves past it, so separators stay uncoloured.
        // For labels "A" and "BC", "A" is coloured over 0..1, the separator fills 1..3, and "BC"
        // is coloured over 3..5.
        var checkPoint = 0;
        foreach (var label in item.Labels)
        {
          if (checkPoint != 0)
          {
            subtext2.Append("  ");
            checkPoint = subtext2.Length();
          }

          subtext2.Append(label.Name);
          subtext2.SetSpan(new ForegroundColorSpan(label.Color.ToAndroidColor()), checkPoint, subtext2.Length(),
            SpanTypes.ExclusiveExclusive);
          checkPoint = subtext2.Length();
        }

        Subtext2.TextFormatted = subtext2;
        Subtext2.Visibility = ViewStates.Visible;
      }
      else
      {
        Subtext2.Visibility = ViewStates.Gone;
      }

      CommentIcon.Visibility = item.HasComment.ToViewState();
      LocationIcon.Visibility = item.HasLocation.ToViewState();
      AttachmentIcon.Visibility = item.HasAttachment.ToViewState();
      ReminderIcon.Visibility = item.HasReminder.ToViewState();
      // The icon group is hidden unless at least one of the four icons shows, so an empty group
      // takes no space.
      Icons.Visibility = (item.HasComment || item.HasLocation || item.HasAttachment || item.HasReminder).ToViewState();

      StatusIcon.SetImageDrawable(ItemView.Context.GetDrawable(item.IsFinished ? 2131231221 : 2131231220));
      // The status icon is picked by finish state and always tinted with the project colour.
      StatusIcon.ImageTintList = item.ProjectColor.ToColorStateList();

      if (item.Options.HasFlag(Task.ViewOptions.ShowStar))
      {
        StarIcon.SetImageDrawable(ItemView.Context.GetDrawable(item.IsStarred ? 2131231218 : 2131231217));
        // A starred icon keeps its drawable's own colours (no tint list). An unstarred one is
        // tinted with the shared light-black tint.
        StarIcon.ImageTintList = item.IsStarred ? null : _starTint;
        StarArea.Visibility = ViewStates.Visible;
      }
      else
      {
        StarArea.Visibility = ViewStates.Gone;
      }

      ReorderArea.Visibility = item.Options.HasFlag(Task.ViewOptions.ShowReorder).ToViewState();
      // The reorder handle is clickable exactly when it is shown.
      ReorderArea.Clickable = item.Options.HasFlag(Task.ViewOptions.ShowReorder);

      // Clickability is recomputed on every redraw from the bound item's options, so rows without
      // HasInteraction ignore taps on the row, the status area and the star.
      ItemView.Clickable = HasInteraction;
      StatusArea.Clickable = HasInteraction;
      StarArea.Clickable = HasInteraction;
    }
  }
}
