/*
 * Reads notebooks for a list view. Each query is wrapped in a profiler block tagged
 * RealmUserDefined when a ProfilerSession exists. GetById and GetNoteCount also record the
 * requested id as the block description.
 */
using Garvivik.Client.Diagnostics;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultNotebookListRepository : DefaultDbRepositoryBase, INotebookListRepository
    {
        public DefaultNotebookListRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public IReadOnlyList<NotebookData> GetAll()
        {
            // With no ProfilerSession the null-conditional yields null, and a using statement on
            // null disposes nothing, so the query runs unprofiled.
            using (this.ProfilerSession?.Profile("GetAll", ProfilerCategory.RealmUserDefined))
            {
                return EnumerateNotebookData(null).ToArray();
            }
        }

        public NotebookData GetById(Client.ClientNotebookId id)
        {
            using var block = ProfilerSession?.Profile("GetById", ProfilerCategory.RealmUserDefined);
            block?.SetDescription($"{nameof(id)}={id}");
            return this.GetNotebookData(id, throwIfDeleted: true);
        }

        public int GetNoteCount(Client.ClientNotebookId id)
        {
            using var block = ProfilerSession?.Profile("GetNoteCount", ProfilerCategory.RealmUserDefined);
            block?.SetDescription($"{nameof(id)}={id}");
            // The id is unwrapped to its raw value so the count predicate compares plain values.
            var rawId = Client.ClientNotebookId.UnsafeGetValue(id);
            return this.CountNoteData(x => x.NotebookId == rawId);
        }
    }
}
