/*
 * Pairs a project's data with its count of unfinished tasks; both are set once in the constructor
 * and then only read.
 */
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
    public class ProjectInfo
    {
        public ProjectData Project                 { get; }
        public         int         UnfinishedTaskCount { get; }

        public ProjectInfo(ProjectData project, int unfinishedTaskCount)
        {
            Project             = project;
            UnfinishedTaskCount = unfinishedTaskCount;
        }
    }
}
