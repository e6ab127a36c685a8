/*
 * Exposes build metadata as compile-time constants; const values are copied into every assembly
 * that references them, so those assemblies see a change only after they are rebuilt.
 */
namespace Garvivik.Shared
{
    public class BuildInfo
    {
        public const string BuildConfiguration = "Production-Client-Droid";
        public const string AppVersion = "4.1.12";
        public const int BuildId = 18683;
        public const int BuildNumber = 21072802;
        public const string BuildIdString = "18683";
        public const string BuildNumberString = "21072802";
        public const string GitBranch = "Update2021-07-3";
        public const string GitCommitId = "be1f3b50bf9457cc1157aaa7480a232ef7e50cc6";
        public const string AppNamePrefix = "";
        public const string Attributes = "";
    }
}
