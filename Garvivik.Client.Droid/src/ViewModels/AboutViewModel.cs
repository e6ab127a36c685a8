/*
 * Backs the about screen. Its prepare step runs under the profiler and reads the app version and
 * the stored inquiry number into two display properties. Until that step runs, both properties are
 * empty strings. No view state is saved, because Unit is the serializable type. The other methods
 * start user actions: restoring purchases, restarting the app, clearing the attachment cache and
 * running a manual sync.
 */
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Shared;
using MessagePack;
using Mio.Destructive;
using System;
using System.Reactive;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.ViewModels;

public class AboutViewModel : MessagePackViewModelBase<Unit>
{
    public string VersionNumber { get; private set; } = "";

    public string InquiryId { get; private set; } = "";

    public AboutViewModel(IViewStateLifecycle lifecycle)
        : base(lifecycle)
    { }

    protected override Unit GetSerializableData()
    {
        return Unit.Default;
    }

    public Task InitializeAsync()
    {
        return PrepareAsync(Unit.Default);
    }

    protected override Task PrepareCoreAsync(Unit _)
    {
        return ProfilerHelper.Run(() =>
        {
            VersionNumber = GarvivikApplication.Current.Version.VersionString;
            // A missing inquiry number is shown as an empty string.
            InquiryId = GarvivikApplication.Current.PreferencesStorage.GetString(PreferencesStorage.Key.InquiryId) ?? "";
        }, ProfilerSession);
    }

    public Task<OperationResult> RestorePurchasesAsync()
    {
        var restoration = new Restoration();
        // The reason marks this restoration as one the user asked for.
        return restoration.RestoreAsync(RestorePurchasesReason.UserRequested);
    }

    public void Restart()
    {
        PlatformGarvivikApplication.Current.ShutdownAndRestart(null);
    }

    public Task InvalidateAttachmentCachesAsync()
    {
        // Deletion runs on a pool thread so that file I/O stays off the caller's thread.
        return Task.Run(() =>
        {
            var attachmentCachePath = GarvivikApplication.Current.Directories.AttachmentCache;
            // Only files are deleted, and the cache directory itself stays in place.
            var files = attachmentCachePath.EnumerateAllFiles("*");
            foreach (var file in files)
            {
                // Each file is deleted on its own, and a failure is ignored so the remaining files
                // are still tried.
                try { file.AsDestructive().Delete(); } catch { }
            }
        });
    }

    public Task<bool> SynchronizeAsync()
    {
        var synchronizer = new ManualSynchronizer();
        // Manual sync cannot be cancelled from this screen.
        return synchronizer.RunAsync(System.Threading.CancellationToken.None);
    }
}
