/*
 * Switches date, reloads, and gives an update stream per adorner source type.
 */
using System;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
    public interface ICalendarAdornerCache
    {
        void ChangeDate(UserDate date);
        void Reload();
        IObservable<T> GetUpdateSource<T>() where T : IAdornerSource;
    }
}
