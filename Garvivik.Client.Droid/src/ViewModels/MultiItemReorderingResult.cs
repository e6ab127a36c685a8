/*
 * Describes the outcome of moving selected items in a list: whether the move happened, which item
 * it targets, and in which direction. Failure is a single shared instance per item type. A success
 * can only be built with a target.
 */
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.ViewModels
{
    public static class MultiItemReorderingResult
    {
        public static MultiItemReorderingResult<TItem> Failure<TItem>() where TItem : class
        {
            return MultiItemReorderingResult<TItem>.Failure;
        }
    }

    public class MultiItemReorderingResult<TItem> where TItem : class
    {
        /// <summary>
        /// Built through the private constructor, so this is the only instance whose IsSucceeded is
        /// false and whose Target is null.
        /// </summary>
        public static MultiItemReorderingResult<TItem> Failure { get; } = new MultiItemReorderingResult<TItem>(false, null, ReorderingDirection.Up);

        public bool IsSucceeded { get; }
        public TItem Target { get; }
        public ReorderingDirection Direction { get; }

        private MultiItemReorderingResult(bool isSucceeded, TItem target, ReorderingDirection direction)
        {
            Target = target;
            IsSucceeded = isSucceeded;
            Direction = direction;
        }

        /// <summary>
        /// Always marks success, so every publicly constructed result has IsSucceeded true and a
        /// caller-supplied target.
        /// </summary>
        public MultiItemReorderingResult([NotNull] TItem target, ReorderingDirection direction)
            : this(true, target, direction)
        {
        }
    }
}
