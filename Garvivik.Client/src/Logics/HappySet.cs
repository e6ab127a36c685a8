/*
 * Bundles what a unit of client work needs: a repository from the caller's factory, a calendar
 * update begun on the application calendar, and one clock reading. Now and Today both come from
 * that single reading, so every use within the set sees the same moment. Dispose releases the
 * repository first and then the calendar updater.
 */
using System;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics
{
    internal static class HappySet
    {
        public static IHappySet<T> Create<T>(Func<T> repositoryFactory) where T : IDbRepository
        {
            return new HappySetImpl<T>(repositoryFactory);
        }

        private class HappySetImpl<T> : IHappySet<T>, IDisposable where T : IDbRepository
        {
            private readonly IClock _now;

            public T Repository { get; }
            public CalendarUpdater CalendarUpdater { get; }

            public JstClientDateTime Now => _now.ClientDateTime;
            public UserDate Today => _now.UserDate;

            public HappySetImpl(Func<T> repositoryFactory)
            {
                this.Repository = repositoryFactory();
                this.CalendarUpdater = GarvivikApplication.Current.Calendar.BeginUpdate();
                this._now = GarvivikApplication.Current.Clock.Now();
            }

            public void Dispose()
            {
                Repository.Dispose();
                CalendarUpdater.Dispose();
            }
        }
    }
}
