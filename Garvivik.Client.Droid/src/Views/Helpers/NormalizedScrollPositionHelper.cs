/*
 * Converts between a ScrollView's pixel offset and a position clamped to 0–1, and between that
 * position and a time of day on a given date. One day maps linearly onto the range, so 0 is
 * midnight and 1 is the end of the day.
 */
using System;
using Android.Widget;
using Garvivik.Client.Logics;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views.Helpers
{
    public static class NormalizedScrollPositionHelper
    {
        public static NormalizedScrollPosition GetNormalizedScrollPosition(this ScrollView scrollView, int y)
        {
            // The denominator is the scrollable range, the first child's height minus the view's
            // height. A range of 0 with y 0 gives NaN, which is mapped to 0; a non-zero y gives
            // infinity, which is clamped to 1.
            var ratio = (float)y / (scrollView.GetChildAt(0).Height - scrollView.Height);
            return new NormalizedScrollPosition(float.IsNaN(ratio) ? 0 : MathF.Max(0, MathF.Min(ratio, 1)));
        }

        public static int Denormalize(this NormalizedScrollPosition y, ScrollView scrollView)
        {
            return (scrollView.GetChildAt(0).Height - scrollView.Height) * y;
        }
        
        public static int DenormalizeWithHeading(this NormalizedScrollPosition y, ScrollView scrollView)
        {
            // Adds the view height scaled by y, then renormalizes to clamp to the range. Example:
            // content 2000 and view 500 (range 1500) with y 0.5 give 750 + 250 = 1000 px.
            return scrollView.GetNormalizedScrollPosition(y.Denormalize(scrollView) + scrollView.Height * y).Denormalize(scrollView);
        }

        public static NormalizedScrollPosition GetFromDateTime(this UserDateTime targetDateTime, UserDate standardDate)
        {
            if (targetDateTime.Date < standardDate)
            {
                return NormalizedScrollPosition.Zero;
            }
            if (targetDateTime.Date > standardDate)
            {
                return NormalizedScrollPosition.One;
            }
            // Earlier dates pin to 0 and later dates to 1. On the same day, 06:30 gives 6.5 / 24 ≈
            // 0.271.
            return new NormalizedScrollPosition((1f / 24) * (targetDateTime.Hour + (targetDateTime.Minute / 60f)));
        }
        
        public static UserDateTime ToUserDateTime(this NormalizedScrollPosition y, UserDate standardDate)
        {
            if (y.Value <= 0)
            {
                return standardDate.ToUserDateTime();
            }
            // Example: 0.5 × 1440 = 720 minutes, giving 12 h 0 min; a value of 1 gives 24 h, which
            // is capped below at 23:59.
            var twoDigitHour = Math.DivRem((int) Math.Floor(y.Value * 24 * 60), 60, out var minutes);
            if (twoDigitHour >= 24)
            {
                return standardDate.Add(new UserTime(new TimeSpan(23, 59, 0)));
            }
            else
            {
                return standardDate.ToUserDateTime().Add(TimeSpan.FromHours(twoDigitHour)).Add(TimeSpan.FromMinutes(minutes));
            }
        }
    }
}
