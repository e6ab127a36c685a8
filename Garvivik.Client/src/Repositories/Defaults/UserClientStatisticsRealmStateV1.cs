using PropertyChanged;
using Realms;
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// クライアントからのユーザーの利用開始の回数を表現するオブジェクト。
/// </summary>
/// <inheritdoc cref="IUserDataRealmStateObject" />
[Preserve(AllMembers = true)]
public class UserClientStatisticsRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// クライアントからのユーザーの利用開始の回数の識別子のバッキングフィールド。
    /// </summary>
    private long _userClientStatisticsId;
    /// <summary>
    /// クライアントからのユーザーの利用開始の回数の識別子。
    /// </summary>
    [PrimaryKey, DoNotNotify]
    public long UserClientStatisticsId { get; set; }

    /// <summary>
    /// クライアントからのユーザーの利用開始の回数の利用者端末 ID の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _userClientIdUpdatedAt;
    /// <summary>
    /// クライアントからのユーザーの利用開始の回数の利用者端末 ID の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? UserClientIdUpdatedAt { get; set; }

    /// <summary>
    /// クライアントからのユーザーの利用開始の回数の月の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _monthUpdatedAt;
    /// <summary>
    /// クライアントからのユーザーの利用開始の回数の月の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? MonthUpdatedAt { get; set; }

    /// <summary>
    /// クライアントからのユーザーの利用開始の回数の種別の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _kindUpdatedAt;
    /// <summary>
    /// クライアントからのユーザーの利用開始の回数の種別の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? KindUpdatedAt { get; set; }

    /// <summary>
    /// クライアントからのユーザーの利用開始の回数の値の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _valueUpdatedAt;
    /// <summary>
    /// クライアントからのユーザーの利用開始の回数の値の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? ValueUpdatedAt { get; set; }
}
