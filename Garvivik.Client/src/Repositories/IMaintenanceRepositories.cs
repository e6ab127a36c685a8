namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// Repository opened while repairing a fully synchronized user.
    /// </summary>
    public interface IRescueFullSynchronizedUserRepository : IDbRepository
    {
    }

    /// <summary>
    /// Repository opened by the reminder scheduling.
    /// </summary>
    public interface IReminderRepository : IDbRepository
    {
    }

    /// <summary>
    /// Repository that only issues local ids.
    /// </summary>
    public interface IIssuanceRepository : IDbRepository
    {
    }

    /// <summary>
    /// Repository used when migrating data from the third version of the app.
    /// </summary>
    public interface IFromV3MigratorRepository : IOutboundSyncRepository, IUserRepository
    {
    }

    /// <summary>
    /// Repository opened by the debug procedures.
    /// </summary>
    public interface IDebugRepository : IAttachmentFileRepository
    {
    }
}
