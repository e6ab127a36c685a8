/*
 * Gives subclasses typed read, write and remove helpers over an Android shared-preferences store.
 * Each write opens its own editor and commits synchronously.
 */
using System;
using System.Collections.Generic;
using Android.Content;

namespace Garvivik.Client.Droid
{
    public class PreferencesStorageBase
    {
        readonly ISharedPreferences _sharedPreferences;

        public PreferencesStorageBase(ISharedPreferences sharedPreferences)
        {
            _sharedPreferences = sharedPreferences;
        }

        protected void Set(string key, bool value)
        {
            _sharedPreferences.Edit().PutBoolean(key, value).Commit();
        }

        protected void Set(string key, int value)
        {
            _sharedPreferences.Edit().PutInt(key, value).Commit();
        }

        protected void Set(string key, long value)
        {
            _sharedPreferences.Edit().PutLong(key, value).Commit();
        }

        protected void Set(string key, string value)
        {
            _sharedPreferences.Edit().PutString(key, value).Commit();
        }

        /// <summary>
        /// Contains is checked first because GetBoolean alone returns the false fallback for a
        /// missing key, hiding absence; the int and long readers follow the same pattern.
        /// </summary>
        protected bool? GetBoolean(string key) =>
            _sharedPreferences.Contains(key) ? _sharedPreferences.GetBoolean(key, default) : default(bool?);

        protected int? GetInt32(string key) =>
            _sharedPreferences.Contains(key) ? _sharedPreferences.GetInt(key, default) : default(int?);
        
        protected long? GetInt64(string key) =>
            _sharedPreferences.Contains(key) ? _sharedPreferences.GetLong(key, default) : default(long?);
        
        /// <summary>
        /// The null fallback already makes a missing key yield null, so no Contains check is
        /// needed.
        /// </summary>
        protected string? GetString(string key) => _sharedPreferences.GetString(key, default);

        protected void Remove(string key)
        {
            _sharedPreferences.Edit().Remove(key).Commit();
        }

        /// <summary>
        /// One editor and one Commit cover every key, so removals are written together; an empty
        /// sequence commits no changes.
        /// </summary>
        protected void Remove(IEnumerable<string> keys)
        {
            var editor = _sharedPreferences.Edit();

            foreach (var key in keys)
            {
                editor.Remove(key);
            }
            editor.Commit();
        }
    }
}
