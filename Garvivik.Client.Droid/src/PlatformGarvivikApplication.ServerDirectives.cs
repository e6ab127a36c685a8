/*
 * Builds the startup state once the storage directories exist, lists the files under a directory
 * tree as full path and relative path pairs, and turns server directives pushed by the API client
 * into UI actions. A single gate is shared by the directive filter and the handler's cleanup. At
 * most one directive is handled at a time, and any that arrive meanwhile are discarded rather than
 * queued. Each accepted directive waits for a running activity and is handled on the UI
 * dispatcher. The gate then reopens half a second after handling ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Notifications;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Mio;
using Mio.Destructive;

#pragma warning disable CS0618

namespace Garvivik.Client.Droid;

public partial class PlatformGarvivikApplication : GarvivikApplication
{
    // ReSharper disable once MemberCanBeMadeStatic.Local
    private async Task<StartupState> GetStartupStateTaskAsync(InitialArgs args)
    {
        // The child session is nested under the initialization profiler and is disposed when the
        // method returns, so it covers both timed steps below.
        using var session = InitializeProfilerSession?.CreateChildSession("GetStartupStateTask",
            ProfilerCategory.Logics);
        // The directory-creation task from args must finish before the startup state is computed,
        // and each wait is timed as its own profiler entry.
        await session.ProfileAsync("WaitForEnsureDirectoriesCreated", () =>
            args.EnsureDirectoriesCreatedTask).ConfigureAwait(false);
        // ConfigureAwait(false) lets the continuation run on any thread, so callers should not
        // expect the result on the UI thread.
        return await session.ProfileAsync("GetStartupState", () =>
            GetStartupStateCoreCoreAsync()).ConfigureAwait(false);
    }

    /// <summary>
    /// Walks directory recursively and yields each file as its full name plus a relative path.
    /// Subdirectories are recursed with prefix extended by a slash and the subdirectory name: with
    /// prefix p, a folder named a is walked with prefix p/a.
    /// </summary>
    private IEnumerable<(string Source, string RelativePath)> GetFileRelativePath(
            string prefix, DirectoryPath directory)
    {
        // A set, so a pair reported twice is kept once, and the result has no defined order.
        var result = new HashSet<(string Source, string RelativePath)>();
        // An UnauthorizedAccessException ends the walk of this directory only. Pairs gathered
        // before it are still returned, and a parent call that recursed here goes on with its
        // remaining entries.
        try
        {
            foreach (var subDirectory in directory.EnumerateDirectories("*"))
            {
                var fullName = subDirectory.AsDestructive().FullName;
                var relativePath = ConstructRelativePath(prefix, directory, fullName);
                // Excluding a directory prunes its whole subtree, since it is never recursed into.
                // The test is a plain substring check against each excluded path or a match
                // against each pattern.
                if (excludedPaths.Any(relativePath.Contains) ||
                    excludedPatterns.Any(x => x.IsMatch(relativePath)))
                    continue;
                foreach (var r in GetFileRelativePath($"{prefix}/{subDirectory.Name}", subDirectory))
                    result.Add(r);
            }
            foreach (var file in directory.EnumerateFiles("*"))
            {
                var fullName = file.AsDestructive().FullName;
                var relativePath = ConstructRelativePath(prefix, directory, fullName);
                // Files are filtered by the same rules, applied to their own relative path.
                if (excludedPaths.Any(relativePath.Contains) ||
                    excludedPatterns.Any(x => x.IsMatch(relativePath)))
                    continue;
                // Source is the file's full name, while the relative path is the string the
                // exclusion rules were checked against.
                result.Add((fullName, relativePath));
            }
        }
        catch (UnauthorizedAccessException)
        {
        }
        return result;
    }

    /// <summary>
    /// Subscribes to server directives and returns the subscription. It is also added to
    /// LifetimeDisposable, so it ends with that lifetime even if the returned handle is never
    /// disposed.
    /// </summary>
    private IDisposable  RegisterServerDirectivesNotation()
    {
        // gate and lockObject are captured by both the filter and the finally block. The lock
        // keeps the check-and-close here atomic against the reopen that runs on the dispatcher.
        var gate = GateStatus.Open;
        var lockObject = new object();
        // Delivery is delayed until some GarvivikActivityBase reports IsRunning as true, so
        // nothing is shown while the app is in the background. A directive that passed the gate is
        // dropped if the sequence completes without a running activity.
        return GarvivikApiClient.ServerDirectiveReceived
            .Where(a =>
            {
                lock (lockObject)
                {
                    // A directive arriving while another is in progress is discarded, not
                    // buffered: if A and then B arrive before A's handling ends, only A is acted
                    // on.
                    if (gate != GateStatus.Open)
                        return false;
                    gate = GateStatus.Closed;
                    return true;
                }
            })
            .SelectMany(directive =>
                CurrentActivity.OfType<GarvivikActivityBase>()
                    .SelectMany(x => x.IsRunning)
                    .FirstOrDefaultAsync(x => x)
                    .Where(x => x)
                    .Select(_ => directive))
            .Subscribe(x =>
                UIDispatcher.DispatchTaskAsync(async () =>
                {
                    try
                    {
                        // Falls back to the application context when no activity is current; only
                        // the password prompt start uses this value.
                        var activity = CurrentActivity.Value ?? Android.App.Application.Context;
                        switch (x)
                        {
                            case CheckPasswordServerDirective:
                                new PasswordPromptActivity.Args()
                                    .Start(activity);
                                break;
                            case ForceLogoutServerDirective force:
                                if (!string.IsNullOrEmpty(force.Title) && 
                                    !string.IsNullOrEmpty(force.Content) &&
                                    CurrentActivity.Value is GarvivikActivityBase logoutHost)
                                {
                                    // The screens behind it still show the user's data, so the
                                    // logout below runs when it is closed (GarvivikActivityBase).
                                    await ServerDirectiveForceLogoutDialog.Create(
                                            logoutHost, force.Title, force.Content)
                                        .ShowAsync(logoutHost);
                                    break;
                                }
                                // Reached when the title or content is empty or no
                                // GarvivikActivityBase is current, so logout happens at once
                                // without a dialog.
                                PlatformGarvivikApplication.Current.CleanForLogout();
                                // Cleanup runs before the restart, so the relaunched app starts
                                // from a logged-out state, as after the user's own logout.
                                PlatformGarvivikApplication.Current.ShutdownAndRestart();
                                break;
                            case RequestChangeEmailAddressServerDirective req:
                                switch (req.Type)
                                {
                                    case RequestChangeEmailAddressType.Notification:
                                        // The notification type does not block: the gate reopens
                                        // after the delay without waiting for the user to tap the
                                        // action.
                                        GarvivikNotification.Push(PlatformInAppNotificationPayload.WithActionHandler(
                                            NotificationLevel.Warning,
                                            req.Content,
                                            Android.App.Application.Context.GetString(Resource.String.request_change_email_address_modify_email_address),
                                            () =>
                                            {
                                                // The current activity is checked at tap time, not
                                                // when the notification was pushed, so the screen
                                                // may have changed since then.
                                                if (CurrentActivity.Value is not GarvivikActivityBase mailHost)
                                                    return;
                                                OutsiderTransitionArgs.Create(new AccountModifyMailAddressActivity.Args())
                                                    .TransitIfPossible(mailHost);
                                            }));
                                        break;
                                    case RequestChangeEmailAddressType.Alert:
                                        // A return inside try still runs the finally block, so the
                                        // gate reopens even when the alert cannot be shown.
                                        if (CurrentActivity.Value is not GarvivikActivityBase emailActivity)
                                            // NEVER... maybe
                                            return;
                                        // Awaiting the dialog keeps the gate closed until
                                        // ShowAsync completes, so further directives are discarded
                                        // meanwhile.
                                        await ServerDirectiveChangeEmailAddressDialog.Create(
                                                emailActivity, req.Title, req.Content)
                                            .ShowAsync(emailActivity);
                                        break;
                                }
                                break;
                            case RequestChangePasswordServerDirective req:
                                switch (req.Type)
                                {
                                    case RequestChangePasswordType.Notification:
                                        GarvivikNotification.Push(PlatformInAppNotificationPayload.WithActionHandler(
                                            NotificationLevel.Warning,
                                            req.Content,
                                            Android.App.Application.Context.GetString(Resource.String.request_change_password_change_password),
                                            () =>
                                            {
                                                if (CurrentActivity.Value is not GarvivikActivityBase passwordHost)
                                                    return;
                                                OutsiderTransitionArgs.Create(new AccountModifyPasswordActivity.Args())
                                                    .TransitIfPossible(passwordHost);
                                            }));
                                        break;
                                    case RequestChangePasswordType.Alert:
                                        if (CurrentActivity.Value is not GarvivikActivityBase passwordActivity)
                                            // NEVER... maybe
                                            return;
                                        await ServerDirectiveChangePasswordDialog.Create(
                                                passwordActivity, req.Title, req.Content)
                                            .ShowAsync(passwordActivity);
                                        break;
                                }
                                break;
                            case GenericNotificationServerDirective generic:
                                // A generic notification needs no activity and passes the server's
                                // level and message through unchanged.
                                GarvivikNotification.Push(new InAppNotificationPayload(
                                    generic.Level, generic.Message));
                                break;
                            case GenericAlertServerDirective generic:
                                if (CurrentActivity.Value is not GarvivikActivityBase hostActivity)
                                    // NEVER... maybe
                                    return;
                                await ServerDirectiveAlertDialog.Create(
                                        hostActivity, generic.Title, generic.Content)
                                    .ShowAsync(hostActivity);
                                break;
                            case GenericWebViewServerDirective generic:
                                if (CurrentActivity.Value is not GarvivikActivityBase hostActivity2)
                                    // NEVER... maybe
                                    return;
                                // The directive itself is wrapped into the web view contents,
                                // which the opened screen is built from.
                                var transferArgs = OutsiderTransitionArgs.Create(
                                    new GenericWebViewActivity.Args(new WebContentsViewModel.GenericWebViewContents(generic)));
                                transferArgs.TransitIfPossible(hostActivity2);
                                break;
                            // Directive types not listed here are ignored, but the gate still
                            // reopens after the delay.
                            default:
                                // NEVER...
                                break;
                        }
                    }
                    finally
                    {
                        // Waits the activity returning into the UI state

                        // I guess it's difficult to determine when a new activity is displayed. Sleep for a while.
                        await Task.Delay(500);

                        // The reopen also runs when a case throws, so a failed directive does not
                        // block later ones.
                        lock (lockObject)
                            gate = GateStatus.Open;
                    }
                }, true).Forget())
                .AddTo(LifetimeDisposable);
    }
}
