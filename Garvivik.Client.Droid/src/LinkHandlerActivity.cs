/*
 * Receives deep links, shared text and calendar event insert or edit intents from other apps, and
 * routes each one to a screen of the main app through broadcasts. Every intent, whether from
 * OnCreate or OnNewIntent, goes through HandleIntentAsync. That method reinitializes the app,
 * returns to the main thread and restarts the app when the user is not logged in. For a logged-in
 * user, view links go to UniversalLinksHandler, insert or edit intents become calendar creation
 * args, and unrecognised actions fall back to a BringToFrontTransit broadcast. A send intent is
 * marshalled into a byte array that serves as the action sheet's parameter; OnDialogResult
 * unmarshalls it and broadcasts note, diary, schedule or task args to OutsiderTransitToMainTab.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using Garvivik.Client.Droid.BroadcastReceivers;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared;

namespace Garvivik.Client.Droid
{
    /// <summary>
    /// SingleInstance makes repeat intents reach OnNewIntent on the running instance, and NoHistory
    /// keeps this invisible activity out of the back stack.
    /// </summary>
    [Activity(Name = "jp.co.garvivik.LinkHandlerActivity", Label = "@string/app_name", Theme = "@style/AppTheme.NoActionBar.NoVisual", NoHistory = true, LaunchMode = Android.Content.PM.LaunchMode.SingleInstance, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    [IntentFilter(new[] { Intent.ActionSend }, Categories = new[] { Intent.CategoryDefault }, DataMimeTypes = new[] { "text/*" })]
    [IntentFilter(new[] { Intent.ActionInsert, Intent.ActionEdit, Intent.ActionInsertOrEdit }, Categories = new[] { Intent.CategoryDefault }, DataMimeTypes = new[] { "vnd.android.cursor.item/event", "vnd.android.cursor.dir/event" })]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataSchemes = new[] { "http", "https" }, DataHosts = new[] { "garvivik.com" }, DataPathPattern = "/L/.*")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "garvivik")]
    public class LinkHandlerActivity : AppCompatActivity, IDialogResultReceiver
    {
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The task is not awaited, so OnCreate returns while the intent is still being
            // handled.
            HandleIntentAsync(Intent).Forget();
        }

        protected override void OnNewIntent(Intent? intent)
        {
            base.OnNewIntent(intent);

            HandleIntentAsync(intent).Forget();
        }

        private async Task HandleIntentAsync(Intent? intent)
        {
            var app = PlatformGarvivikApplication.Current;
            // ReinitializeAsync's result is used as the logged-in flag.
            var isLoggedIn = await app.ReinitializeAsync();

            // The await above may resume off the UI thread; Finish, dialogs and broadcasts below
            // run after switching back.
            await UIDispatcher.OnMainThread();

            if (!isLoggedIn)
            {
                if (intent?.Action == Intent.ActionView && intent.Data != null)
                {
                    Logger.Info($"Deep Link ({intent.Data}) を受信しましたがログインしていないので通常の起動フローに移行します");
                }
                else
                {
                    Logger.Info("Deep Link を受信しましたがログインしていないので通常の起動フローに移行します");
                }

                // Without a login the incoming link or share is dropped and the app restarts
                // through its normal startup.
                app.ShutdownAndRestart();
                Finish();
                return;
            }

            if (intent == null)
            {
                Finish();
                return;
            }

            switch (intent.Action)
            {
                case Intent.ActionView:
                    var uri = intent.Data;
                    if (uri == null)
                    {
                        return;
                    }
                    Logger.Info($"Deep Link を受信しました: {uri}");
                    // The invisible activity is closed before navigation, which happens in other
                    // screens.
                    Finish();
                    // The Android Uri is converted to System.Uri through its string form; a false
                    // return means no handler acted on it.
                    var handled = UniversalLinksHandler.HandleLink(new Uri(uri.ToString()!));
                    if (!handled)
                    {
                        // HandleLink がハンドルできなかった場合、何も見えない透明な Activity のままだとタスクが残ってしまうため、
                        // アプリのメイン画面に送る
                        Logger.Info($"Deep Link ({uri}) を受信しましたがハンドルされなかったため BringToFront にフォールバックします");
                        var transitionIntent = new Intent()
                            .SetComponent(new ComponentName(this, Java.Lang.Class.FromType(typeof(BringToFrontTransit))));

                        SendBroadcast(transitionIntent);
                    }
                    break;
                case Intent.ActionSend:
                    // The dialog is not awaited; this activity stays open until OnDialogResult
                    // finishes it.
                    ActionSendSelectionDialog
                        .Create(this, intent)
                        .ShowAsync(this)
                        .Forget();
                    break;
                case Intent.ActionInsert:
                case Intent.ActionEdit:
                case Intent.ActionInsertOrEdit:
                    // Calendar args are read straight from the insert or edit intent, and
                    // MoveToCalendar selects the tab the receiver opens.
                    var argsFromIntent = new CalendarItemCreationViewModel.CreationArgs.FromIntent(intent);
                    var transitCalendarArgs = OutsiderTransitionArgs.Create(
                        new CalendarItemCreationActivity.Args(argsFromIntent),
                        BroadcastReceivers.OutsiderTransitToMainTab.TransitionOptions.MoveToCalendar());

                    Finish();
                    // The explicit component sends the broadcast to the OutsiderTransitToMainTab
                    // receiver.
                    var calendarIntent = transitCalendarArgs.ToIntent()
                        .SetComponent(new ComponentName(this, Java.Lang.Class.FromType(typeof(OutsiderTransitToMainTab))));

                    SendBroadcast(calendarIntent);
                    break;
                default:
                    Logger.Info($"不明な Intent ({intent}) を受信しましたがハンドルされなかったため BringToFront にフォールバックします");
                    // 想定している Intent が届いていない場合にハンドルされないインテントから独自方式で処理をしようとして落ちたりするのを防ぐしかない
                    var transitionIntentForUnhandledIntent = new Intent()
                        .SetComponent(new ComponentName(this, Java.Lang.Class.FromType(typeof(BringToFrontTransit))));

                    SendBroadcast(transitionIntentForUnhandledIntent);
                    break;
            }
        }

        public void OnDialogResult(int requestCode, Intent? data)
        {
            // Results without a result type are ignored.
            if(ViewResult.GetResultType(data) == null)
            {
                return;
            }

            var result = ViewResult.FromIntent<ActionSendSelectionDialog.Result>(data);
            if (result.IsCanceled)
            {
                Finish();
                return;
            }

            // Reverses ActionSendSelectionDialog.Create. The marshalled bytes are loaded into a
            // fresh Parcel, and the position is rewound to 0 so ReadFromParcel reads from the
            // start, restoring the shared intent.
            var parcel = Parcel.Obtain();
            parcel.Unmarshall(result.Parameter, 0, result.Parameter.Length);
            parcel.SetDataPosition(0);
            var intent = new Intent();
            intent.ReadFromParcel(parcel);

            // SelectedIndex is the option's position in Create's list, which follows the
            // SelectionItem order. For example, index 2 gives Schedule, which builds calendar
            // creation args with MoveToCalendar. Any other index gives null.
            var transitArgs = (ActionSendSelectionDialog.SelectionItem)result.SelectedIndex switch
            {
                ActionSendSelectionDialog.SelectionItem.Note => OutsiderTransitionArgs.Create(
                        NoteEditActivity.Args.FromIntent(intent),
                        BroadcastReceivers.OutsiderTransitToMainTab.TransitionOptions.MoveToDiaryNote(DiaryNoteTabType.Note)),
                ActionSendSelectionDialog.SelectionItem.Diary => OutsiderTransitionArgs.Create(
                        DiaryEditActivity.Args.FromIntent(in intent),
                        BroadcastReceivers.OutsiderTransitToMainTab.TransitionOptions.MoveToDiaryNote(DiaryNoteTabType.Diary)),
                ActionSendSelectionDialog.SelectionItem.Schedule => OutsiderTransitionArgs.Create(
                        new CalendarItemCreationActivity.Args(new CalendarItemCreationViewModel.CreationArgs.FromIntent(intent)),
                        BroadcastReceivers.OutsiderTransitToMainTab.TransitionOptions.MoveToCalendar()),
                ActionSendSelectionDialog.SelectionItem.Task => OutsiderTransitionArgs.Create(
                        TaskEditActivity.Args.CreateFromIntent(intent),
                        BroadcastReceivers.OutsiderTransitToMainTab.TransitionOptions.MoveToToDo()),
                _ => null,
            };

            // Finishing before the null check closes the activity even when the selection maps to
            // nothing.
            Finish();

            // An unknown selection broadcasts nothing.
            if (transitArgs == null)
            {
                return;
            }

            var transitIntent = transitArgs.ToIntent()
                .SetComponent(new ComponentName(this, Java.Lang.Class.FromType(typeof(OutsiderTransitToMainTab))));

            SendBroadcast(transitIntent);
        }

        public class ActionSendSelectionDialog : ActionSheetDialog<byte[]>
        {
            /// <summary>
            /// The intent is serialized with WriteToParcel and Marshall into the byte[] parameter,
            /// which returns in OnDialogResult as result.Parameter.
            /// </summary>
            public static ActionSendSelectionDialog Create(Context context, Intent intent)
            {
                var parcel = Parcel.Obtain();
                intent.WriteToParcel(parcel, 0);

                // The option labels must stay in SelectionItem order, because the selected index
                // is cast to that enum.
                return Create<ActionSendSelectionDialog, Result>(
                    parcel.Marshall()!,
                    context.GetString(Resource.String.garvivik_outsider_send_title),
                    cancelable: true,
                    new[]
                    {
                        context.GetString(Resource.String.garvivik_outsider_send_note),
                        context.GetString(Resource.String.garvivik_outsider_send_diary),
                        context.GetString(Resource.String.garvivik_outsider_send_schedule),
                        context.GetString(Resource.String.garvivik_outsider_send_todo)
                    });
            }

            /// <summary>
            /// Hides the base Result so Create and ViewResult.FromIntent use this dialog's own
            /// result type.
            /// </summary>
            public new class Result : AnonymousResult
            {
                public Result()
                {
                }
            }

            /// <summary>
            /// The enum values mirror the option order in Create, so reordering either one changes
            /// what a tap maps to.
            /// </summary>
            public enum SelectionItem
            {
                Note,
                Diary,
                Schedule,
                Task,
            }
        }
    }
}
