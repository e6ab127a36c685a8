/*
 * Persists the migration session id and its start time in a named SharedPreferences file so they
 * survive app restarts. SetId writes both values together, GetId and GetElapsedTime read them
 * back, and Delete wipes the file. All four methods share the same file through
 * GetSharedPreferences.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Garvivik.Shared.Requests;

namespace Garvivik.Client.Droid.Migration.FromV1
{
    /// <summary>
    /// 移行セッションの情報。
    /// </summary>
    public class MigrationSession
    {
        private const string _sharedPreferenceName = "Garvivik.Migration";
        private const string _invokeSessionIdKey = "V1ToV4MigrationSessionId";
        private const string _invokeSessionStartedAtKey = "V1ToV4MigrationSessionStartedAt";

        /// <summary>
        /// 移行APIを最後に起動した際に使用した<see cref="MigrateRequest.SessionId"/>を返す。<br/>
        /// そのようなIDが無い場合 null を返す。
        /// </summary>
        public static string GetId()
        {
            var prefs = GetSharedPreferences();
            // Returns null when SetId has never been called or Delete has cleared the file.
            return prefs?.GetString(_invokeSessionIdKey, null);
        }
        
        /// <summary>
        /// 移行を開始してからの経過時間を返す。<br/>
        /// 実際にはセッションIDを保存してからの経過時間が返されるため、マイグレーション時に保存された値を使う必要がある。
        /// </summary>
        public static TimeSpan GetElapsedTime()
        {
            var prefs = GetSharedPreferences();
            // Without a stored start time the elapsed time is reported as zero.
            if (!prefs.Contains(_invokeSessionStartedAtKey))
            {
                return TimeSpan.Zero;
            }

            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            // The start time is stored as a long via SerializeToLong; using now as the fallback
            // makes the result zero if the key is missing at read time.
            return now - Shared.JstClientDateTime.Deserialize(prefs.GetLong(_invokeSessionStartedAtKey, now.SerializeToLong()));
        }

        /// <summary>
        /// 移行したセッションIDを保存。
        /// </summary>
        public static void SetId(string sessionId)
        {
            var prefs = GetSharedPreferences().Edit();
            prefs.PutString(_invokeSessionIdKey, sessionId);
            prefs.PutLong(_invokeSessionStartedAtKey, GarvivikApplication.Current.Clock.Now().ClientDateTime.SerializeToLong());
            // Apply updates the in-memory preferences at once and writes to disk in the
            // background.
            prefs.Apply();
        }

        public static void Delete()
        {
            // Clears every key in the Garvivik.Migration file, not only the two session keys.
            GetSharedPreferences()?.Edit()?.Clear()?.Apply();
        }

        private static ISharedPreferences GetSharedPreferences()
        {
            return Application.Context.GetSharedPreferences(_sharedPreferenceName, FileCreationMode.Append);
        }
    }
}
