using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Synchronized per-user preference for a routine family, keyed by RoutineFamilyType and a
    /// routine or anomaly-routine id, with optional color and star.
    /// </summary>
    public class UserRoutineFamilyPreferenceResponse : SynchronizationResponseBase, IIdentifiable<UserRoutineFamilyPreferenceId>
    {
        /// <summary>
        /// Explicit implementation: ObjectId is visible only through the interface and returns
        /// UserRoutineFamilyPreferenceId.
        /// </summary>
        UserRoutineFamilyPreferenceId IIdentifiable<UserRoutineFamilyPreferenceId>.ObjectId => this.UserRoutineFamilyPreferenceId;
        public UserRoutineFamilyPreferenceId UserRoutineFamilyPreferenceId { get; set; }
        public RoutineFamilyType RoutineFamilyType { get; set; }
        /// <summary>
        /// Type parameters limit this id to a RoutineId or AnomalyRoutineId.
        /// </summary>
        public AnyOfObjectId<RoutineId, AnomalyRoutineId> RoutineFamilyId { get; set; }
        /// <summary>
        /// Both Color and IsStarred are nullable, so either can be left unset.
        /// </summary>
        public Color? Color { get; set; }
        public bool? IsStarred { get; set; }
    }
}
