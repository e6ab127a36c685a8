using PropertyChanged;
using Realms;
using System;
using System.Runtime.CompilerServices;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// 利用者の請求プランの状態を表現するオブジェクト。
/// </summary>
/// <inheritdoc cref="IUserDataRealmStateObject" />
[Preserve(AllMembers = true)]
public class UserPlanStatusRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// 利用者の請求プランの状態の識別子のバッキングフィールド。
    /// </summary>
    private long _userPlanStatusId;
    /// <summary>
    /// 利用者の請求プランの状態の識別子。
    /// </summary>
    [PrimaryKey, DoNotNotify]
    public long UserPlanStatusId { get; set; }

    /// <summary>
    /// 利用者の請求プランの状態のユーザー ID の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _userIdUpdatedAt;
    /// <summary>
    /// 利用者の請求プランの状態のユーザー ID の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? UserIdUpdatedAt { get; set; }

    /// <summary>
    /// 利用者の請求プランの状態のプラン ID の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _planIdUpdatedAt;
    /// <summary>
    /// 利用者の請求プランの状態のプラン ID の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? PlanIdUpdatedAt { get; set; }

    /// <summary>
    /// 利用者の請求プランの状態の理由の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _reasonUpdatedAt;
    /// <summary>
    /// 利用者の請求プランの状態の理由の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? ReasonUpdatedAt { get; set; }

    /// <summary>
    /// 利用者の請求プランの状態の保有商品 ID の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _planCommodityIdUpdatedAt;
    /// <summary>
    /// 利用者の請求プランの状態の保有商品 ID の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? PlanCommodityIdUpdatedAt { get; set; }

    /// <summary>
    /// 利用者の請求プランの状態の有効化日時の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _activatedAtUpdatedAt;
    /// <summary>
    /// 利用者の請求プランの状態の有効化日時の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? ActivatedAtUpdatedAt { get; set; }

    /// <summary>
    /// 利用者の請求プランの状態の有効期限の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _validUntilUpdatedAt;
    /// <summary>
    /// 利用者の請求プランの状態の有効期限の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? ValidUntilUpdatedAt { get; set; }

    /// <summary>
    /// 利用者の請求プランの状態の割り当てられたサービスの最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _assignedServiceUpdatedAt;
    /// <summary>
    /// 利用者の請求プランの状態の割り当てられたサービスの最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? AssignedServiceUpdatedAt { get; set; }

    /// <summary>
    /// 利用者の請求プランの状態の属性の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _attributesUpdatedAt;
    /// <summary>
    /// 利用者の請求プランの状態の属性の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? AttributesUpdatedAt { get; set; }
}
