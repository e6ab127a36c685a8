using PropertyChanged;
using Realms;
using System;
using System.Runtime.CompilerServices;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// アプリケーションがクライアントにインストールしているウィジェットの数の集計を表現するオブジェクト。
/// </summary>
/// <inheritdoc cref="IUserDataRealmStateObject" />
[Preserve(AllMembers = true)]
public class UserClientWidgetCountMetricsRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// アプリケーションがクライアントにインストールしているウィジェットの数の集計の識別子のバッキングフィールド。
    /// </summary>
    private long _userClientWidgetCountMetricsId;
    /// <summary>
    /// アプリケーションがクライアントにインストールしているウィジェットの数の集計の識別子。
    /// </summary>
    [PrimaryKey, DoNotNotify]
    public long UserClientWidgetCountMetricsId { get; set; }

    /// <summary>
    /// アプリケーションがクライアントにインストールしているウィジェットの数の集計の利用者端末 ID の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _userClientIdUpdatedAt;
    /// <summary>
    /// アプリケーションがクライアントにインストールしているウィジェットの数の集計の利用者端末 ID の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? UserClientIdUpdatedAt { get; set; }

    /// <summary>
    /// アプリケーションがクライアントにインストールしているウィジェットの数の集計のウィジェット種別の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _widgetKindUpdatedAt;
    /// <summary>
    /// アプリケーションがクライアントにインストールしているウィジェットの数の集計のウィジェット種別の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? WidgetKindUpdatedAt { get; set; }

    /// <summary>
    /// アプリケーションがクライアントにインストールしているウィジェットの数の集計の数の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _countUpdatedAt;
    /// <summary>
    /// アプリケーションがクライアントにインストールしているウィジェットの数の集計の数の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? CountUpdatedAt { get; set; }
}
