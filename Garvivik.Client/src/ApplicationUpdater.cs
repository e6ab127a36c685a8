/*
 * Runs one-time update operations when the app version has moved past the last version recorded in
 * volatile storage. Operations are registered per version into a static table shared by every
 * instance, so RegisterOperations has to run before ExecuteIfNeeded for them to be found.
 * ExecuteIfNeeded runs the matching operations in ascending version order and records progress
 * after each one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Shared;

namespace Garvivik.Client
{
    public class ApplicationUpdater
    {
        public delegate void Operation(AppVersion initialVersion);

        private static readonly Dictionary<AppVersion, Operation> _operations = new Dictionary<AppVersion, Operation>();

        public void ExecuteIfNeeded()
        {
            var currentVer = GarvivikApplication.Current.Version;
            // When no version has been recorded yet, 4.0.0 on the current platform is taken as the
            // starting point.
            var updatedVer = GarvivikApplication.Current.VolatileStorage.GetUpdatedAppVersion() ?? new AppVersion(currentVer.Platform, "4.0.0");
            if (updatedVer == currentVer)
                return;

            // Every operation receives the version the whole run started from, while updatedVer
            // moves forward step by step.
            var initialVer = updatedVer;
            Logger.Info($"Application Update: version {updatedVer} -> {currentVer.VersionString}");
            // OrderBy buffers the filtered set before the first step runs, so reassigning
            // updatedVer inside the loop does not change which operations were chosen. For
            // example, with 4.1.0 recorded, current 4.3.0, and entries for 4.1.0, 4.2.0, 4.3.0 and
            // 4.4.0, only 4.2.0 and then 4.3.0 run.
            foreach (var (version, operation) in _operations.Where(x => updatedVer < x.Key && x.Key <= currentVer)
                                                            .OrderBy(x => x.Key))
                try
                {
                    Logger.Info($"Application Update: for version {updatedVer.VersionString} -> {version.VersionString} started.");
                    operation(initialVer);
                    Logger.Info($"Application Update: for version {updatedVer.VersionString} -> {version.VersionString} finished.");
                    // Saving after each step means a failure in a later step resumes after the
                    // last finished one.
                    GarvivikApplication.Current.VolatileStorage.SetUpdatedAppVersion(version);
                    updatedVer = version;
                }
                catch (Exception e)
                {
                    Logger.Fatal(e);
                    throw;
                }

            // The current version is recorded even when no registered key equals it.
            GarvivikApplication.Current.VolatileStorage.SetUpdatedAppVersion(currentVer);
        }

        public void RegisterOperations(IReadOnlyDictionary<string, Operation> operations, DeviceTypes platform)
        {
            foreach (var (version, operation) in operations)
                _operations[new AppVersion(platform, version)] = operation;
        }
    }
}
