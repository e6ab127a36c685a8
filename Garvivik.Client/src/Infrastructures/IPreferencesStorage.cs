#nullable enable

namespace Garvivik.Client.Infrastructures
{
    /// <summary>
    /// 非揮発性情報格納機構のインタフェースです。
    /// </summary>
    public interface IPreferencesStorage
    {
        /// <summary>
        /// 真偽値の値を設定します。
        /// </summary>
        /// <param name="key">キー。</param>
        /// <param name="value">値。</param>
        void Set(PreferencesStorage.Key key, bool value);

        /// <summary>
        /// 32ビット整数の値を設定します。
        /// </summary>
        /// <param name="key">キー。</param>
        /// <param name="value">値。</param>
        void Set(PreferencesStorage.Key key, int value);

        /// <summary>
        /// 64ビット整数の値を設定します。
        /// </summary>
        /// <param name="key">キー。</param>
        /// <param name="value">値。</param>
        void Set(PreferencesStorage.Key key, long value);

        /// <summary>
        /// 文字列の値を設定します。
        /// </summary>
        /// <param name="key">キー。</param>
        /// <param name="value">値。</param>
        void Set(PreferencesStorage.Key key, string? value);

        /// <summary>
        /// 真偽値の値を取得します。
        /// </summary>
        /// <param name="key">キー。</param>
        bool? GetBoolean(PreferencesStorage.Key key);

        /// <summary>
        /// 32ビット整数の値を取得します。
        /// </summary>
        /// <param name="key">キー。</param>
        int? GetInt32(PreferencesStorage.Key key);

        /// <summary>
        /// 64ビット整数の値を取得します。
        /// </summary>
        /// <param name="key">キー。</param>
        long? GetInt64(PreferencesStorage.Key key);

        /// <summary>
        /// 文字列の値を取得します。
        /// </summary>
        /// <param name="key">キー。</param>
        string? GetString(PreferencesStorage.Key key);

        /// <summary>
        /// 値を削除します。
        /// </summary>
        /// <param name="key">キー。</param>
        void Remove(PreferencesStorage.Key key);

        /// <summary>
        /// 条件に合致する複数の値を削除します。
        /// </summary>
        /// <param name="predicate">条件式。</param>
        void RemoveAll(System.Func<PreferencesStorage.Key, bool> predicate);
    }
}
#nullable restore
