/*
 * Keeps device-local values in one private SharedPreferences file, addressing each value by the
 * name of a Key member. Typed getters and setters go through the base class's string-keyed
 * methods. Sync session ids and app versions are written as strings and parsed back on read, and a
 * ulong schema version is stored as a long with the same bits.
 */
using System;
using Android.Content;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;

namespace Garvivik.Client.Droid
{
    /// <summary>
    /// Android 版の揮発ストレージ。端末ローカルの状態 (同期セッション、スキーマバージョン、常駐通知の設定など)
    /// を専用の SharedPreferences に保持します。ログアウト時に Delete で丸ごと消されます。
    /// </summary>
    public class PlatformVolatileStorage : NamedPreferencesStorageBase, IVolatileStorage
    {
        /// <summary>
        /// The constructor opens this file and Name reports it, so both use the one constant to
        /// refer to the same preferences.
        /// </summary>
        private const string _sharedPreferencesName = "Garvivik.VolatileStorage";
        protected override string Name => _sharedPreferencesName;

        public PlatformVolatileStorage(Context context)
            : base(context.GetSharedPreferences(_sharedPreferencesName, FileCreationMode.Private))
        {
        }

        public bool? GetBoolean(Key key) => GetBoolean(GetKey(key));

        public int? GetInt32(Key key) => GetInt32(GetKey(key));

        public void Set(Key key, bool value) => Set(GetKey(key), value);

        public void Set(Key key, int value) => Set(GetKey(key), value);

        /// <summary>
        /// Stored as the same 64 bits in a long, since shared preferences have no unsigned type.
        /// </summary>
        public void Set(Key key, ulong value) => Set(GetKey(key), unchecked((long)value));

        public void Remove(Key key) => Remove(GetKey(key));

        /// <summary>
        /// Null until a start has finished database initialization with some schema version.
        /// </summary>
        public ulong? GetLastSchemaVersion()
        {
            var value = GetInt64(GetKey(Key.LastSchemaVersion));
            // The cast undoes the unchecked store: ulong.MaxValue is kept as -1, and -1 reads back
            // as ulong.MaxValue.
            return value is null ? null : unchecked((ulong)value.Value);
        }

        public Guid GetCurrentInboundSyncSessionId() => GetGuid(Key.CurrentInboundSyncSessionId);

        /// <summary>
        /// Guid.ToString writes the hyphenated form, which GetGuid's TryParse reads back.
        /// </summary>
        public void SetCurrentInboundSyncSessionId(Guid sessionId) => Set(GetKey(Key.CurrentInboundSyncSessionId), sessionId.ToString());

        public void ClearCurrentInboundSyncSessionId() => Remove(Key.CurrentInboundSyncSessionId);

        public Guid GetCurrentOutboundSyncSessionId() => GetGuid(Key.CurrentOutboundSyncSessionId);

        public void SetCurrentOutboundSyncSessionId(Guid sessionId) => Set(GetKey(Key.CurrentOutboundSyncSessionId), sessionId.ToString());

        public void ClearCurrentOutboundSyncSessionId() => Remove(Key.CurrentOutboundSyncSessionId);

        /// <summary>
        /// A flag that was never set reads as false.
        /// </summary>
        public bool IsUploadingAttachmentFiles() => GetBoolean(Key.IsUploadingAttachmentFiles) ?? false;

        public void SetIsUploadingAttachmentFiles(bool value) => Set(Key.IsUploadingAttachmentFiles, value);

        public void SetLastAppVersion(AppVersion version) => Set(GetKey(Key.LastAppVersion), version.VersionString);

        public void SetUpdatedAppVersion(AppVersion version) => Set(GetKey(Key.UpdatedAppVersion), version.VersionString);

        public AppVersion? GetUpdatedAppVersion()
        {
            var value = GetString(GetKey(Key.UpdatedAppVersion));
            // A missing or empty string gives null, meaning no updated version has been recorded.
            return string.IsNullOrEmpty(value) ? null : new AppVersion(DeviceTypes.Android, value);
        }

        /// <summary>
        /// A missing or unreadable value gives Guid.Empty, meaning no session is in progress.
        /// </summary>
        private Guid GetGuid(Key key) => Guid.TryParse(GetString(GetKey(key)), out var value) ? value : Guid.Empty;

        /// <summary>
        /// Keys are the member names, not their numbers, so renaming a Key member loses the value
        /// stored under it, while reordering the members changes nothing.
        /// </summary>
        private static string GetKey(Key key) => key.ToString();

        public enum Key
        {
            CurrentInboundSyncSessionId,
            CurrentOutboundSyncSessionId,
            IsUploadingAttachmentFiles,
            LastAppVersion,
            UpdatedAppVersion,
            LastSchemaVersion,
            RequireSafeDatabaseInitialization,
            CurrentThemeId,
            StickyNotificationBarOnboardingEnabled,
            StickyNotificationBarServiceEnabled,
            StickyNotificationBarVisibility,
        }
    }
}
