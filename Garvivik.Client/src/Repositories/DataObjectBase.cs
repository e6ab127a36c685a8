/*
 * Base classes for client data objects; the user-level one adds client-side created, updated and
 * optional deleted timestamps as settable properties.
 */
namespace Garvivik.Client.Repositories
{
    public abstract class DataObjectBase
    {
        protected DataObjectBase()
        {
        }
    }

    public abstract class UserDataObjectBase : DataObjectBase
    {
        protected UserDataObjectBase() : base()
        {
        }

        public Shared.JstClientDateTime ClientCreatedAt { get; set; }

        public Shared.JstClientDateTime ClientUpdatedAt { get; set; }

        public Shared.JstClientDateTime? ClientDeletedAt { get; set; }
    }
}
