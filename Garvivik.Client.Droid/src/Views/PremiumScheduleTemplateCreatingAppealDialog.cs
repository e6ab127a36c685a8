/*
 * Builds a premium-feature appeal dialog for creating schedule templates. It passes one image
 * resource and four strings, read from the application context, to the base Create method, and it
 * tags tracking events with its own event type name.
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
    public class PremiumScheduleTemplateCreatingAppealDialog : FeatureAppealDialog
    {
        public static PremiumLabelAppealDialog Create()
        {
            return Create<PremiumLabelAppealDialog, Result>(
                2131230934,
                Application.Context.GetString(2131755169),
                Application.Context.GetString(2131755166),
                Application.Context.GetString(2131755168),
                Application.Context.GetString(2131755167));
        }

        protected override string TrackingEventType => "premium_schedule_template_creating";

        /// <summary>
        /// This empty result type is used only as the generic argument to Create.
        /// </summary>
        public class Result : AnonymousResult { }
    }
}
