/*
 * Lists unfinished projects for a selection screen through a disposable repository that has no
 * write methods.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface IProjectSelectionRepository : IDbRepository, IDisposable
    {
        [NotNull]
        [ItemNotNull]
        IReadOnlyList<ProjectData> GetUnfinishedProjects();
    }
}
