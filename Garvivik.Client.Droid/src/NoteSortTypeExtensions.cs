/*
 * Maps each note sort order to its localized display string, read from resources through the
 * global Application.Context. Values other than UpdatedAt, Title and CreatedAt throw
 * ArgumentOutOfRangeException, so a new sort type needs its own case here.
 */
using System;
using Android.App;
using Garvivik.Shared;

namespace Garvivik.Client.Droid
{
    public static class NoteSortTypeExtensions
    {
        public static string ToName(this NoteSortType value)
        {
            switch (value)
            {
                case NoteSortType.UpdatedAt:
                    return Application.Context.GetString(Resource.String.note_sort_prefix_last);
                case NoteSortType.Title:
                    return Application.Context.GetString(Resource.String.note_sort_prefix_name);
                case NoteSortType.CreatedAt:
                    return Application.Context.GetString(Resource.String.note_sort_prefix_created);
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }
}
