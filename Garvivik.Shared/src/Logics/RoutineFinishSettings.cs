/*
 * Describes when a routine stops: never, after a number of repetitions, or after a date. It
 * answers whether a given repetition number or date lies past that limit. Each provider checks
 * both IsOver overloads for every candidate and stops at the first one that returns true.
 */
namespace Garvivik.Shared.Logics
{
    using System;

    public class RoutineFinishSettings : IRoutineFinishSettings
    {
        private readonly int? repeatCount;

        public static RoutineFinishSettings None { get; } = new RoutineFinishSettings(RepeatFinishType.Unlimited, null, null);

        public RepeatFinishType FinishType { get; }

        public int? RepeatCount => repeatCount;

        public UserDate? RepeatEndsOn { get; }

        public RoutineFinishSettings(RepeatFinishType finishType, int? repeatCount, UserDate? repeatEndsOn)
        {
            this.FinishType = finishType;
            switch (this.FinishType)
            {
                // An end date given with Unlimited is still kept, so IsOver(date) can still stop
                // the routine.
                case RepeatFinishType.Unlimited:
                    this.repeatCount = null;
                    this.RepeatEndsOn = repeatEndsOn;
                    return;
                case RepeatFinishType.Count:
                    if (!repeatCount.HasValue)
                    {
                        throw new ArgumentException($"{nameof(finishType)} が '{finishType}' の場合は {nameof(repeatCount)} が必須です。");
                    }
                    if (repeatCount.Value < 0)
                    {
                        throw new ArgumentOutOfRangeException(nameof(repeatCount));
                    }
                    // A count of 0 is accepted and puts every repetition number over the limit, so
                    // enumeration yields nothing.
                    this.repeatCount = repeatCount;
                    this.RepeatEndsOn = repeatEndsOn;
                    return;
                case RepeatFinishType.Date:
                    if (!repeatEndsOn.HasValue)
                    {
                        throw new ArgumentException($"{nameof(finishType)} が '{finishType}' の場合は {nameof(repeatEndsOn)} が必須です。");
                    }
                    this.repeatCount = null;
                    this.RepeatEndsOn = repeatEndsOn;
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public bool IsOver(RepeatCount repeatCount)
        {
            if (!this.RepeatCount.HasValue)
            {
                return false;
            }
            // The limit itself is included: with a count of 3, repetition 3 is not over but
            // repetition 4 is.
            return repeatCount.Value > this.RepeatCount.Value;
        }

        public bool IsOver(UserDate date)
        {
            if (!this.RepeatEndsOn.HasValue)
            {
                return false;
            }

            // The end date itself still falls within the routine.
            return date > this.RepeatEndsOn.Value;
        }
    }
}
