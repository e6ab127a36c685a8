/*
 * Builds the premium-feature appeal dialog for editing schedule templates. Its strings are read
 * from the context the caller supplies, not from the application context, and it reports a
 * separate tracking event type.
 */
using System.Reactive;
using Android.App;
using Android.Content;
using Android.OS;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    public class PremiumScheduleTemplateEditingAppealDialog : FeatureAppealDialog
    {
        public static PremiumLabelAppealDialog Create(Context context)
        {
            return Create<PremiumLabelAppealDialog, Result>(
                2131230934,
                context.GetString(2131755173),
                context.GetString(2131755170),
                context.GetString(2131755172),
                context.GetString(2131755171));
        }

        protected override string TrackingEventType => "premium_schedule_template_editing";

        /// <summary>
        /// This empty result type is used only as the generic argument to Create.
        /// </summary>
        public class Result : AnonymousResult { }
    }
}
