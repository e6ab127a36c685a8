/*
 * Maps the app's enum-keyed preference calls onto Android's default shared preferences, which
 * PreferencesStorageBase wraps. Each typed Set, Get and Remove overload turns the
 * PreferencesStorage.Key into its enum name and calls the string-keyed member of the same name on
 * the base class. RemoveAll picks which declared Key values to remove with a predicate and removes
 * them all in one call.
 */
using System;
using System.Linq;
using Android.Content;
using AndroidX.Preference;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;

namespace Garvivik.Client.Droid
{
    /// <summary>
    /// プラットフォーム別の端末設定ストレージ実装。
    /// </summary>
    public class PlatformPreferencesStorage
        : PreferencesStorageBase, IPreferencesStorage
    {
        /// <summary>
        /// The store is the one PreferenceManager returns for this context, so every instance built
        /// from the same app context reads and writes the same entries.
        /// </summary>
        public PlatformPreferencesStorage([NotNull] Context context)
            : base(PreferenceManager.GetDefaultSharedPreferences(context))
        {
        }

        public void Set([NotNull] PreferencesStorage.Key key, bool value)
        {
            Set(GetKey(key), value);
        }

        public void Set([NotNull] PreferencesStorage.Key key, int value)
        {
            Set(GetKey(key), value);
        }

        public void Set([NotNull] PreferencesStorage.Key key, long value)
        {
            Set(GetKey(key), value);
        }

        public void Set([NotNull] PreferencesStorage.Key key, [CanBeNull] string value)
        {
            Set(GetKey(key), value);
        }

        [CanBeNull]
        public bool? GetBoolean([NotNull] PreferencesStorage.Key key)
        {
            return GetBoolean(GetKey(key));
        }

        [CanBeNull]
        public int? GetInt32([NotNull] PreferencesStorage.Key key)
        {
            return GetInt32(GetKey(key));
        }

        [CanBeNull]
        public long? GetInt64([NotNull] PreferencesStorage.Key key)
        {
            return GetInt64(GetKey(key));
        }

        [CanBeNull]
        public string GetString([NotNull] PreferencesStorage.Key key)
        {
            return GetString(GetKey(key));
        }

        public void Remove([NotNull] PreferencesStorage.Key key)
        {
            Remove(GetKey(key));
        }

        /// <summary>
        /// 指定の条件に一致するキーを削除します。
        /// </summary>
        /// <param name="predicate">条件。</param>
        public void RemoveAll([NotNull] Func<PreferencesStorage.Key, bool> predicate)
        {
            // Only members declared in the Key enum are tested, so stored entries whose names
            // match no enum member are never removed here; a predicate that matches nothing passes
            // an empty sequence on.
            var keys = Enum.GetValues(typeof(PreferencesStorage.Key))
                .Cast<PreferencesStorage.Key>()
                .Where(predicate)
                .Select(x => GetKey(x));
            Remove(keys);
        }

        [NotNull]
        private static string GetKey([NotNull] PreferencesStorage.Key key)
        {
            // The stored key is the enum member's name, so a member named Foo is saved under
            // "Foo"; renaming a member leaves the value saved under the old name unreachable
            // through this class.
            return key.ToString();
        }
    }
}
