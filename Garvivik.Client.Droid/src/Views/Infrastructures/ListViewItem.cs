/*
 * Defines the row models a list view works with: text, hints, toggle switches, navigation rows and
 * section headers, each implementing IListViewItem. Each model reports a fixed clickability and a
 * view type taken from its class's Type hash, so all rows of one class share one view type.
 * Visibility, enabled state and, where present, description or checked state are reactive
 * properties. A missing visibility or enabled argument becomes a new property holding true. Clicks
 * go through OnClick, which returns a completed task for the passive rows and forwards to a stored
 * callback for Switch and Navigation.
 */
using System;
using System.Threading.Tasks;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public static class ListViewItem
    {
        public class Text : IListViewItem
        {
            bool IListViewItem.IsClickable => false;
            /// <summary>
            /// Hashing the Type rather than the instance gives every Text the same view type,
            /// whatever its title or description.
            /// </summary>
            int IListViewItem.ViewType => typeof(Text).GetHashCode();

            public bool HasDivider { get; set; } = false;

            public bool MarkedAsNew { get; set; } = false;

            public string Title { get; }

            public IReadOnlyReactiveProperty<string> Description { get; }

            public IReadOnlyReactiveProperty<bool> IsVisible { get; }
            public IReadOnlyReactiveProperty<bool> Enabled { get; }

            public Text(string title, string description = null)
            {
                Title = title;
                // A null description is stored as an empty string, so a view bound through this
                // constructor never receives null text.
                Description = new ReactiveProperty<string>(description ?? "");
                IsVisible = new ReactiveProperty<bool>(true);
                Enabled = new ReactiveProperty<bool>(true);
            }
            /// <summary>
            /// Takes properties the caller owns, so the row follows their later changes; only
            /// isVisible and enabled fall back to a new property fixed at true.
            /// </summary>
            public Text
            (
                string title,
                IReadOnlyReactiveProperty<string> description,
                IReadOnlyReactiveProperty<bool> isVisible = null,
                IReadOnlyReactiveProperty<bool> enabled = null
            )
            {
                Title = title;
                Description = description;
                IsVisible = isVisible ?? new ReactiveProperty<bool>(true);
                Enabled = enabled ?? new ReactiveProperty<bool>(true);
            }

            /// <summary>
            /// The row is not clickable, so a click just completes at once.
            /// </summary>
            public Task OnClick() => Task.CompletedTask;
        }

        public class Hint : IListViewItem
        {
            bool IListViewItem.IsClickable => false;
            int IListViewItem.ViewType => typeof(Hint).GetHashCode();
            public bool HasDivider { get; set; } = false;

            public IReadOnlyReactiveProperty<string> Description { get; }

            public IReadOnlyReactiveProperty<bool> IsVisible { get; }
            public IReadOnlyReactiveProperty<bool> Enabled { get; }
            /// <summary>
            /// Wraps the plain string in a new property that nothing else holds, so this hint's
            /// text stays as given.
            /// </summary>
            public Hint(string description, IReadOnlyReactiveProperty<bool> isVisible = null, IReadOnlyReactiveProperty<bool> enabled = null)
                : this(new ReactiveProperty<string>(description), isVisible, enabled) { }
            public Hint
            (
                IReadOnlyReactiveProperty<string> description,
                IReadOnlyReactiveProperty<bool> isVisible = null,
                IReadOnlyReactiveProperty<bool> enabled = null
            )
            {
                Description = description;
                IsVisible = isVisible ?? new ReactiveProperty<bool>(true);
                Enabled = enabled ?? new ReactiveProperty<bool>(true);
            }

            public Task OnClick() => Task.CompletedTask;
        }

        public class Switch : IListViewItem
        {
            /// <summary>
            /// Receives the requested new checked state; it is set once by the last constructor,
            /// which the other two chain into.
            /// </summary>
            private readonly Func<bool, Task> _onToggle;

            bool IListViewItem.IsClickable => true;
            int IListViewItem.ViewType => typeof(Switch).GetHashCode();
            public bool HasDivider { get; set; } = false;
            public bool MarkedAsNew { get; set; } = false;

            public string Title { get; }

            public IReadOnlyReactiveProperty<bool> IsChecked { get; }

            public IReadOnlyReactiveProperty<bool> IsVisible { get; }
            public IReadOnlyReactiveProperty<bool> Enabled { get; }

            /// <summary>
            /// Writes the requested state straight back into isChecked, so a click flips the switch
            /// itself: true becomes false and a bound view sees the change.
            /// </summary>
            public Switch
            (
               string title,
               IReactiveProperty<bool> isChecked,
               IReadOnlyReactiveProperty<bool> isVisible = null,
               IReadOnlyReactiveProperty<bool> enabled = null
            ) : this(title, isChecked, x => isChecked.Value = x, isVisible, enabled) { }
            /// <summary>
            /// Wraps a synchronous callback as a task-returning one; nothing here writes isChecked,
            /// so the callback decides whether the state moves.
            /// </summary>
            public Switch
            (
               string title,
               IReadOnlyReactiveProperty<bool> isChecked,
               Action<bool> onToggle,
               IReadOnlyReactiveProperty<bool> isVisible = null,
               IReadOnlyReactiveProperty<bool> enabled = null
            ) : this(title, isChecked, x => { onToggle(x); return Task.CompletedTask; }, isVisible, enabled) { }
            public Switch
            (
               string title,
               IReadOnlyReactiveProperty<bool> isChecked,
               Func<bool, Task> onToggle,
               IReadOnlyReactiveProperty<bool> isVisible = null,
               IReadOnlyReactiveProperty<bool> enabled = null
            )
            {
                Title = title;
                IsChecked = isChecked;
                _onToggle = onToggle;
                IsVisible = isVisible ?? new ReactiveProperty<bool>(true);
                Enabled = enabled ?? new ReactiveProperty<bool>(true);
            }

            /// <summary>
            /// Passes the negation of the current state, so with IsChecked at false the callback
            /// gets true; IsChecked itself is not changed here.
            /// </summary>
            public Task OnClick() => _onToggle(!IsChecked.Value);
        }

        public class Navigation : IListViewItem
        {
            private readonly Func<Task> _onClick;
            bool IListViewItem.IsClickable => true;
            int IListViewItem.ViewType => typeof(Navigation).GetHashCode();
            public bool HasDivider { get; set; } = false;
            public bool MarkedAsNew { get; set; } = false;

            public string Title { get; }

            public IReadOnlyReactiveProperty<string> Description { get; }

            public IReadOnlyReactiveProperty<bool> IsVisible { get; }
            public IReadOnlyReactiveProperty<bool> Enabled { get; }


            /// <summary>
            /// The cast to Func&lt;Task&gt; selects the reactive-description constructor; with no
            /// handler stored, OnClick only completes.
            /// </summary>
            public Navigation
            (
                string title
            ) : this(title, new ReactiveProperty<string>(), (Func<Task>)null, null, null) { }
            /// <summary>
            /// The priority makes the string-description overloads win when a call would also fit a
            /// reactive-description overload, for example when the description argument is null.
            /// </summary>
            [System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
            public Navigation
            (
                string title,
                string description = null,
                Action onClick = null,
                IReadOnlyReactiveProperty<bool> isVisible = null,
                IReadOnlyReactiveProperty<bool> enabled = null
            ) : this
            (
                title,
                description,
                () => { onClick?.Invoke(); return Task.CompletedTask; },
                isVisible,
                enabled
            ) { }
            /// <summary>
            /// Lifts the string into a new reactive property; onClick may stay null, and the last
            /// constructor stores it as is.
            /// </summary>
            [System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
            public Navigation
            (
                string title,
                string description = null,
                Func<Task> onClick = null,
                IReadOnlyReactiveProperty<bool> isVisible = null,
                IReadOnlyReactiveProperty<bool> enabled = null
            ) : this(title, new ReactiveProperty<string>(description), onClick, isVisible, enabled) { }
            /// <summary>
            /// The wrapping lambda is never null, so rows built through an Action overload always
            /// store a handler, one that does nothing when onClick is null.
            /// </summary>
            public Navigation
            (
                string title,
                IReadOnlyReactiveProperty<string> description,
                Action onClick = null,
                IReadOnlyReactiveProperty<bool> isVisible = null,
                IReadOnlyReactiveProperty<bool> enabled = null
            ) : this
            (
                title,
                description,
                () => { onClick?.Invoke(); return Task.CompletedTask; },
                isVisible,
                enabled
            ) { }
            public Navigation
            (
                string title,
                IReadOnlyReactiveProperty<string> description,
                Func<Task> onClick = null,
                IReadOnlyReactiveProperty<bool> isVisible = null,
                IReadOnlyReactiveProperty<bool> enabled = null
            )
            {
                Title = title;
                Description = description;
                _onClick = onClick;
                IsVisible = isVisible ?? new ReactiveProperty<bool>(true);
                Enabled = enabled ?? new ReactiveProperty<bool>(true);
            }


            /// <summary>
            /// A null handler, reachable only through the Func&lt;Task&gt; overloads, yields a
            /// completed task instead of a null task.
            /// </summary>
            public Task OnClick() => _onClick?.Invoke() ?? Task.CompletedTask;
        }

        public class SectionHeader : IListViewItem
        {
            bool IListViewItem.IsClickable => false;
            /// <summary>
            /// Implemented only through the interface with no setter, so a header always reports a
            /// divider and callers cannot turn it off.
            /// </summary>
            bool IListViewItem.HasDivider => true;
            int IListViewItem.ViewType => typeof(SectionHeader).GetHashCode();

            public string Title { get; }

            public IReadOnlyReactiveProperty<bool> IsVisible { get; }
            public IReadOnlyReactiveProperty<bool> Enabled { get; }

            public SectionHeader
            (
                string title,
               IReadOnlyReactiveProperty<bool> isVisible = null,
               IReadOnlyReactiveProperty<bool> enabled = null
            )
            {
                Title = title;
                IsVisible = isVisible ?? new ReactiveProperty<bool>(true);
                Enabled = enabled ?? new ReactiveProperty<bool>(true);
            }

            public Task OnClick() => Task.CompletedTask;
        }
    }
}
