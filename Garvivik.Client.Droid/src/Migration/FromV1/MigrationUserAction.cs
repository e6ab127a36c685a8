/*
 * Follow-up choices: retry after a network, storage, synchronization or server step, or an
 * inquiry.
 */
namespace Garvivik.Client.Droid.Migration.FromV1
{
    public enum MigrationUserAction
    {
        RetryAfterNetworkSetup,
        RetryAfterStorageSetup,
        RetryAfterSynchronization,
        RetryAfterServerRecovery,
        Inquiry,
    }
}
