/*
 * Renders Firebase In-App Messaging card messages in the app's own dialog and reports the outcome
 * back through the Firebase callbacks. DisplayMessage starts the async work without awaiting it.
 * For a card, the portrait image is downloaded to a cache file and a dialog is built. If the
 * current activity is a T, the primary action, callbacks and request code are stored and the
 * dialog is shown. DialogResultAction later reads that stored state to report a click or a
 * dismissal, then clears it, so a newer message overwrites the state of an older one.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using AndroidX.AppCompat.App;
using AndroidX.Lifecycle;
using Firebase.InAppMessaging;
using Firebase.InAppMessaging.Model;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures;
using Mio.Destructive;
using System.Runtime.ExceptionServices;

using FirebaseMessage = Firebase.InAppMessaging.Model.InAppMessage;

namespace Garvivik.Client.Droid.Views;

public class CustomFirebaseInAppMessagingDisplay<T> : Java.Lang.Object, IFirebaseInAppMessagingDisplay
    where T : GarvivikActivityBase
{
    /// <summary>
    /// Holds the shown card's primary action until DialogResultAction consumes it.
    /// </summary>
    private Firebase.InAppMessaging.Model.Action? _action;
    private IFirebaseInAppMessagingDisplayCallbacks? _callbacks;
    /// <summary>
    /// The message's hash code, used to match a dialog result to the message that opened it.
    /// </summary>
    private int? _requestCode;

    public void DialogResultAction(InAppMessagingDialog.Result result)
    {
        // A click is reported only when nothing was canceled and the request code matches: a
        // result code of 42 against a stored 42 calls MessageClicked, while a result code of 7
        // reports nothing.
        if (!result.IsCanceled && _action != null && _callbacks != null && _requestCode.HasValue && result.RequestCode == _requestCode.Value)
            _callbacks.MessageClicked(_action);
        // Cancel の場合はクリックされたことにする
        else if (result.IsCanceled)
            _callbacks?.MessageDismissed(FirebaseInAppMessagingDisplayCallbacksInAppMessagingDismissType.Click);

        // The state is cleared in every case, so a second result for the same dialog reports
        // nothing.
        _action = null;
        _callbacks = null;
        _requestCode = null;
    }

    /// <summary>
    /// Returns at once; DisplayMessageAsync catches every exception itself and turns it into a
    /// render-error callback.
    /// </summary>
    public void DisplayMessage(FirebaseMessage message, IFirebaseInAppMessagingDisplayCallbacks callbacks)
        => DisplayMessageAsync(message, callbacks).Forget();

    private async Task DisplayMessageAsync(FirebaseMessage message, IFirebaseInAppMessagingDisplayCallbacks callbacks)
    {
        try
        {
            switch (message)
            {
                case CardMessage cardMessage:
                    // On failure DownloadImage returns an empty string, so the dialog is still
                    // built, just with an empty image path.
                    var imagePath = await DownloadImage(cardMessage.PortraitImageData.ImageUrl);
                    var requestCode = message.GetHashCode();
                    var dialog = InAppMessagingDialog.Create(
                        ((InAppMessage)cardMessage).Title?.GetText() ?? string.Empty,
                        ((InAppMessage)cardMessage).Body?.GetText() ?? string.Empty,
                        imagePath,
                        cardMessage.PrimaryAction.Button.Text?.GetText() ?? string.Empty,
                        cardMessage.PrimaryAction.ActionUrl,
                        cardMessage.SecondaryAction?.Button.Text?.GetText(),
                        cardMessage.SecondaryAction?.ActionUrl,
                        requestCode,
                        true
                    );
                    // If the current activity is not a T, no dialog is shown, no callback fires
                    // and no state is stored.
                    if (PlatformGarvivikApplication.Current.CurrentActivity.Value is T activity)
                    {
                        _action = cardMessage.PrimaryAction;
                        _callbacks = callbacks;
                        _requestCode = requestCode;
                        // The impression is reported before the dialog is awaited, so it counts
                        // even if the user never responds.
                        callbacks.ImpressionDetected();
                        await dialog.ShowAsync(activity);
                    }
                    break;
                default:
                    // Every message type other than a card is reported as a render error and
                    // logged.
                    callbacks.DisplayErrorEncountered(FirebaseInAppMessagingDisplayCallbacksInAppMessagingErrorReason.UnspecifiedRenderError);
                    Logger.Warn($"FirebaseInAppMessaging: {message.MessageType.Name()} は未対応です");
                    break;
            }
        }
        catch (Exception ex)
        {
            callbacks.DisplayErrorEncountered(FirebaseInAppMessagingDisplayCallbacksInAppMessagingErrorReason.UnspecifiedRenderError);
            Logger.Error(ex, "FirebaseInAppMessaging の表示に失敗しました");
        }
    }

    /// <summary>
    /// Always writes to the same cache file, deleting the previous copy first, so each download
    /// replaces the last image.
    /// </summary>
    private async Task<string> DownloadImage(string url)
    {
        try
        {
            var path = GarvivikApplication.Current.Directories.Cache.ChildDirectory("Firebase").EnsureCreated().ChildFile("InAppImage");
            if (path.Exists())
                path.AsDestructive().Delete();

            // The error is held until the using block disposes the stream, so the file is closed
            // before the exception is rethrown with its original stack trace.
            Exception? exception = null;
            await using (var stream = path.AsDestructive().OpenWrite(FileShare.Read, 4096, FileOptions.Asynchronous))
            {
                try
                {
                    await new GarvivikHttpClient().GetAndCopyToAsync(
                        url,
                        stream,
                        null,
                        GarvivikApiClient.AssetTimeout
                    ).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }
            if (exception != null)
                ExceptionDispatchInfo.Capture(exception).Throw();
            return path.AsDestructive().FullName;
        }
        catch (Exception ex)
        {
            // Any failure, including a rethrown download error, is logged here and ends in an
            // empty path.
            Logger.Warn(ex, $"Firebase InAppMessaging Custom Image Load Error: {url}");
        }
        return string.Empty;
    }
}
