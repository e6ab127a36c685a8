/*
 * Server created and updated times shared by master rows, plus a nullable deleted time.
 */
namespace Garvivik.Shared.Responses
{
    public abstract class MasterResponseBase
    {
        public JstServerDateTime ServerCreatedAt { get; set; }
        public JstServerDateTime ServerUpdatedAt { get; set; }
        public JstServerDateTime? ServerDeletedAt { get; set; }
    }
}
