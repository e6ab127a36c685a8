using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Garvivik.Client.Logics.Domains.Calendar;

namespace Garvivik.Client.Logics.Domains.ToDo
{
    /// <summary>
    /// It indicates how to store tasks.
    /// </summary>
    public interface ITaskSave
    {
    }

    /// <summary>
    /// An interface that just executes save processing.
    /// </summary>
    public class SimpleTaskSave : ITaskSave
    {
        /// <summary>
        /// Runs on a thread-pool thread, so it must not touch UI state.
        /// </summary>
        private readonly Func<LogicResult> _action;

        internal SimpleTaskSave(Func<LogicResult> action) => _action = action;

        /// <summary>
        /// Perform preservation.
        /// </summary>
        /// <returns>Processing result.</returns>
        public async Task<LogicResult> Execute()
        {
            try
            {
                // ConfigureAwait(false) means the continuation does not return to the caller's
                // context.
                return await Task.Run(() => _action()).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into a failure result, so Execute itself does
                // not throw for errors in the action.
                Logger.Error(ex);
                return LogicResult.Failure("保存に失敗しました。");
            }
        }
    }

    /// <summary>
    /// You can select save method
    /// </summary>
    public class SelectableTaskSave : ITaskSave, IEnumerable<SelectableTaskSave.Selection>
    {
        /// <summary>
        /// Enumerated lazily on each pass; callers get the options in source order.
        /// </summary>
        private readonly IEnumerable<Selection> _source;

        internal SelectableTaskSave(IEnumerable<Selection> source) => _source = source;

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <inheritdoc />
        public IEnumerator<Selection> GetEnumerator() => _source.GetEnumerator();

        /// <summary>
        /// Retains possible one save method.
        /// </summary>
        public class Selection
        {
            private readonly Func<LogicResult> _action;

            /// <summary>
            /// Routine scope is retained.
            /// </summary>
            public RoutineApplicableScope Scope { get; }

            /// <summary>
            /// Each selection pairs one scope with the save action for that scope.
            /// </summary>
            internal Selection(RoutineApplicableScope scope, Func<LogicResult> action)
            {
                Scope = scope;
                _action = action;
            }

            /// <summary>
            /// Perform preservation.
            /// </summary>
            /// <returns>Processing result.</returns>
            public async Task<LogicResult> Execute()
            {
                try
                {
                    // Same rules as SimpleTaskSave: background thread, exceptions logged and
                    // returned as a failure result.
                    return await Task.Run(() => _action()).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    return LogicResult.Failure("保存に失敗しました。");
                }
            }
        }
    }
}
