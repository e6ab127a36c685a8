/*
 * Offers two ways to save a schedule edit. SimpleScheduleSave wraps one save action.
 * SelectableScheduleSave lists Selections, each pairing a RoutineApplicableScope with its own
 * action, so the caller picks which scope to save. Both run their action on the thread pool. Any
 * exception is logged and turned into a failed LogicResult carrying a fixed Japanese message
 * instead of propagating. The interface has no members, so callers tell the two apart by type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// How a schedule edit is saved: <see cref="SimpleScheduleSave"/> or
    /// <see cref="SelectableScheduleSave"/>.
    /// </summary>
    public interface IScheduleSave
    {
    }

    public class SimpleScheduleSave : IScheduleSave
    {
        private readonly Func<LogicResult<ScheduleEditor.SaveResult>> _action;

        internal SimpleScheduleSave(Func<LogicResult<ScheduleEditor.SaveResult>> action)
        {
            _action = action;
        }

        public async Task<LogicResult<ScheduleEditor.SaveResult>> Execute()
        {
            try
            {
                // ConfigureAwait(false) means the code after the await does not return to the
                // caller's synchronization context.
                return await Task.Run(() => _action()).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return LogicResult.Failure<ScheduleEditor.SaveResult>("保存に失敗しました。");
            }
        }
    }

    public class SelectableScheduleSave : IScheduleSave, IEnumerable<SelectableScheduleSave.Selection>
    {
        /// <summary>
        /// Not copied. Each enumeration calls GetEnumerator on the given sequence again, so a lazy
        /// sequence is evaluated once per enumeration.
        /// </summary>
        private readonly IEnumerable<Selection> _source;

        internal SelectableScheduleSave(IEnumerable<Selection> source)
        {
            _source = source;
        }

        public IEnumerator<Selection> GetEnumerator()
        {
            return _source.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public class Selection
        {
            private readonly Func<LogicResult<ScheduleEditor.SaveResult>> _action;

            internal Selection(RoutineApplicableScope scope, Func<LogicResult<ScheduleEditor.SaveResult>> action)
            {
                Scope = scope;
                _action = action;
            }

            /// <summary>
            /// The range of routine occurrences this choice applies to. Callers show or choose
            /// selections by this value.
            /// </summary>
            public RoutineApplicableScope Scope { get; }

            public async Task<LogicResult<ScheduleEditor.SaveResult>> Execute()
            {
                try
                {
                    // Same handling as SimpleScheduleSave.Execute: runs on the thread pool, and a
                    // thrown exception becomes a logged failure result.
                    return await Task.Run(() => _action()).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    return LogicResult.Failure<ScheduleEditor.SaveResult>("保存に失敗しました。");
                }
            }
        }
    }
}
