/*
 * Sync request for settings on one routine family. RoutineFamilyId holds either a RoutineId or an
 * AnomalyRoutineId. Color and IsStarred are nullable inside their wrappers. ColorJsonConverter's
 * ReadJson returns null on a JSON null token.
 */
using Garvivik.Shared.Media;
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Synchronization
{

    public class UserRoutineFamilyPreferenceRequest : SynchronizationRequestBase, IIdentifiable<UserRoutineFamilyPreferenceId>
    {
        /// <summary>
        /// [PK]
        /// ルーティーンファミリー設定ID
        /// </summary>
        public UserRoutineFamilyPreferenceId UserRoutineFamilyPreferenceId { get; set; }

        /// <summary>
        /// ルーティーンファミリー種別
        /// </summary>
        public RequestProperty<RoutineFamilyType> RoutineFamilyType { get; set; }

        /// <summary>
        /// ルーティーンファミリーID
        /// </summary>
        public RequestProperty<AnyOfObjectId<RoutineId, AnomalyRoutineId>> RoutineFamilyId { get; set; }

        public RequestProperty<Color?> Color { get; set; }

        /// <summary>
        /// Nullable here, whereas the task preference's IsStarred is a plain bool.
        /// </summary>
        public RequestProperty<bool?> IsStarred { get; set; }

        /// <summary>
        /// Explicit implementation; ObjectId is reached only through the interface and returns the
        /// preference id.
        /// </summary>
        UserRoutineFamilyPreferenceId IIdentifiable<UserRoutineFamilyPreferenceId>.ObjectId => UserRoutineFamilyPreferenceId;
    }
}
