
/*
 * Describes a user account with contact and registration details.
 */
namespace Garvivik.Shared.Responses.Synchronization
{
    public class UserResponse
    {
        public UserId UserId { get; set; }
        public string EmailAddress { get; set; }
        public string ScreenName { get; set; }
        public string Name { get; set; }
        public RegistrationType RegistrationType { get; set; }
        public bool IsAdHidden { get; set; }
        public JstServerDateTime? RegisteredAt { get; set; }

        /// <summary>
        /// It does not derive from SynchronizationResponseBase, so it declares its own client
        /// created, updated and nullable deleted times.
        /// </summary>
        public JstClientDateTime ClientCreatedAt { get; set; }
        public JstClientDateTime ClientUpdatedAt { get; set; }
        public JstClientDateTime? ClientDeletedAt { get; set; }
    }
}
