/*
 * Shared logic-layer contracts: a disposable bundle of repository, calendar updater and current
 * time, a text-element substring helper, and enums for results, routine edit scope and text
 * validation.
 */
using System.Collections.Immutable;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Logics
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "TypeParameterCanBeVariant")]
    internal interface IHappySet<out T> : System.IDisposable
        where T : Repositories.IDbRepository
    {
        T Repository { get; }
        CalendarUpdater CalendarUpdater { get; }

        JstClientDateTime Now { get; }
        UserDate Today { get; }
    }

    public interface IMultibyteStringHelper
    {
        string SubstringByTextElements(string input, int startElement, int maximumLength);
    }

    public enum LogicResultDescription
    {
        Success,
        Error,
        NetworkError,
        CriticalError,
    }

    /// <summary>
    /// Starts at 1, so default(RoutineApplicableScope) is 0 and matches no member.
    /// </summary>
    public enum RoutineApplicableScope
    {
        /// <summary>繰り返しスケジュールについて すべて</summary>
        All = 1,
        /// <summary>繰り返しスケジュールについて この予定のみ</summary>
        Only = 2,
        /// <summary>繰り返しスケジュールについて この予定以降のすべて</summary>
        After = 3,
    }

    internal enum TextValidationType
    {
        None,
        Text,
        MediumText,
        LongText,
    }
}
