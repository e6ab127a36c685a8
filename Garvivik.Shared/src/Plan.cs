/*
 * Describes a plan by its id, name, grade, priority, set of enabled features and attachment size
 * quota, all fixed at construction. Identity rests on PlanId alone: Equals, the operators and
 * GetHashCode ignore every other property, so two instances with the same id are interchangeable
 * as keys. Priority decides upgrade eligibility, and feature checks are set lookups.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    /// <summary>
    /// Garvivik プラットフォームにおけるプランを表すクラスです。
    /// </summary>
    public class Plan : IEquatable<Plan>
    {
        /// <summary>
        /// 自動で割り当てられるプランの既定値に相当する識別子です。
        /// </summary>
        public static PlanId DefaultPlanId = new PlanId(1);

        /// <summary>
        /// プラン識別子を取得します。
        /// </summary>
        public PlanId PlanId { get; }

        /// <summary>
        /// プランの名前を取得します。
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// プランの表示名を取得します。
        /// </summary>
        public string DisplayName => $"{Name}プラン";

        /// <summary>
        /// プランのグレードを取得します。
        /// </summary>
        public PlanGrade Grade { get; }

        /// <summary>
        /// プランの優先順位を示す数値です。
        /// </summary>
        public int Priority { get; }

        /// <summary>
        /// プランで有効化される機能の一覧を取得します。
        /// </summary>
        public ImmutableHashSet<PlanFeature> EnabledFeatures { get; }

        /// <summary>
        /// プランで使用可能な添付ファイルサイズを取得します。
        /// </summary>
        public FileSize AttachmentSizeQuota { get; }

        public Plan(
            PlanId planId,
            string name,
            PlanGrade grade,
            int priority,
            IEnumerable<PlanFeature> enabledFeatures,
            FileSize attachmentSizeQuota
            )
        {
            PlanId = planId;
            Name = name;
            Grade = grade;
            Priority = priority;
            // Copies the features into an immutable set, so duplicates collapse and later changes
            // to the caller's collection do not affect the plan; IsEnabled then does a hash
            // lookup.
            EnabledFeatures = enabledFeatures.ToImmutableHashSet();
            AttachmentSizeQuota = attachmentSizeQuota;
        }

        /// <summary>
        /// プラン変更が許可されているかどうかを取得します。
        /// </summary>
        /// <param name="newPlan">変更後のプラン</param>
        /// <returns>指定したプランに変更できるかどうか</returns>
        public bool CanUpgradeTo(Plan newPlan) => PlanId != newPlan.PlanId && Priority < newPlan.Priority;

        /// <summary>
        /// 指定した機能がこのプランで有効になっているかどうかを取得します。
        /// </summary>
        /// <param name="feature">対象となる機能</param>
        public bool IsEnabled(PlanFeature feature) => EnabledFeatures.Contains(feature);

        #region operators

        public static bool operator ==(Plan left, Plan right)
        {
            // object.Equals treats two nulls as equal and one null as unequal before calling
            // left.Equals, so these operators accept null on either side.
            return object.Equals(left, right);
        }

        public static bool operator !=(Plan left, Plan right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            // The same reference short-circuits to true before the type test.
            if (ReferenceEquals(this, obj)) return true;
            var a = obj as Plan;
            // A non-Plan object makes the cast yield null and the result false.
            return a != null && Equals(a);
        }

        public override int GetHashCode()
        {
            // The hash uses only PlanId, matching Equals, which also compares only the id.
            return PlanId.GetHashCode();
        }

        // note: 以下は net461 未満のための明示実装

        /// <summary>
        /// このプランと指定したプランのグレードを比較します。
        /// </summary>
        /// <param name="other">比較対象となるプラン</param>
        public int CompareGradeTo(Plan other) => ((int)Grade).CompareTo((int)other.Grade);

        public bool Equals(Plan other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Example: two plans with id 2 but different names or priorities still compare equal.
            return PlanId.Equals(other.PlanId);
        }

        #endregion
    }
}
