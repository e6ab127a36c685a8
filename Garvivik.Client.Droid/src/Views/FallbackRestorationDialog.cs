
/*
 * Offers an OK-only dialog with the feature-unavailable title and message, and carries the
 * caller's selected id, of any type TId, in its Parameters.
 */
namespace Garvivik.Client.Droid.Views
{
    public class FallbackRestorationDialog<TId> : OkOnlyDialog<FallbackRestorationDialog<TId>.Parameters>
    {
        /// <summary>
        /// Title and message are read from the given context's string resources.
        /// </summary>
        public static FallbackRestorationDialog<TId> Create(Android.Content.Context context, TId selectedCommodityId) =>
            Create<FallbackRestorationDialog<TId>, Result>(new Parameters { Selection = selectedCommodityId }, null, context.GetString(Resource.String.dialog_feature_unavailable_title), context.GetString(Resource.String.dialog_feature_unavailable_message), false);

        public class Parameters
        {
            public TId Selection { get; set; }
        }

        public class Result : AnonymousResult { }
    }
}
