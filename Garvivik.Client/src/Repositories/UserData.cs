/*
 * Settable user profile record with a label that shows only the id; it has no ShallowClone, unlike
 * the records around it.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// Profile fields other than RegistrationType and IsAdHidden may be null.
    /// </summary>
    public class UserData : UserDataObjectBase
    {
        /// <summary>
        /// UserId has no NotNull mark, so callers should not assume it is set.
        /// </summary>
        public Garvivik.Shared.UserId UserId { get; set; }
        public string EmailAddress { get; set; }
        public string ScreenName { get; set; }
        public string Name { get; set; }
        [NotNull] public RegistrationType RegistrationType { get; set; }
        [NotNull] public bool IsAdHidden { get; set; }

        public override string ToString() => $"User({string.Join(", ", UserId)})";
    }
}
