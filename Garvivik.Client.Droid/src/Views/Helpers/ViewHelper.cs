/*
 * Gathers Android view extension helpers: dp, sp and pixel conversions, size fitting, visibility
 * mapping, child enumeration, keyboard hiding and fragment-safe activity launches. Unit
 * conversions read the display metrics of the application context, not of a particular view. The
 * PostAsync overloads turn the view's UI-thread message queue into a Task that reports the posted
 * work's outcome. The fragment helpers first go through IsAttached, which logs a warning and
 * returns false when the fragment is not usable. Callers can therefore skip work without throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text.Method;
using Android.Text.Util;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared.Linq;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Garvivik.Client.Droid.Views.Helpers
{
    public static class ViewHelper
    {
        public static float DipToPixels(this float dp)
        {
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, Application.Context.Resources.DisplayMetrics);
        }

        public static float PixelsToDp(this float px)
        {
            // Divides by the pixel size of one dp; at a density of 2.625, 105 px becomes 40 dp.
            return px / DipToPixels(1);
        }

        public static float SpToPixels(this float sp)
        {
            return TypedValue.ApplyDimension(ComplexUnitType.Sp, sp, Application.Context.Resources.DisplayMetrics);
        }

        public static float DipToPixels(this int dp) => DipToPixels((float)dp);

        public static float PixelsToDp(this int px) => PixelsToDp((float)px);

        /// <summary>
        /// The string resource of this id in the application's resources.
        /// </summary>
        public static string S(this int resId) => Application.Context.GetString(resId);

        /// <summary>
        /// Fits into a square box of the given side; a 200x100 size with 60 gives 120x60.
        /// </summary>
        public static Size Fit(this Size fromSize, int size)
        {
            return fromSize.Fit(new Size(size, size));
        }

        /// <summary>
        /// When the target is at least as wide as it is tall, the target height is kept and the
        /// width is scaled to preserve the aspect ratio; otherwise the target width is kept. Only
        /// one dimension is matched: 320x50 into 100x100 yields 640x100.
        /// </summary>
        public static Size Fit(this Size fromSize, Size toSize)
        {
            if (toSize.Width >= toSize.Height)
            {
                return new Size(
                    (int) ((float) toSize.Height / fromSize.Height * fromSize.Width),
                    toSize.Height
                );
            }
            else
            {
                return new Size(
                    toSize.Width,
                    (int) ((float) toSize.Width / fromSize.Width * fromSize.Height)
                );
            }
        }

        public static ViewStates ToViewState([NotNull] this bool value)
        {
            // Maps false to Gone rather than Invisible, so a hidden view also gives up its layout
            // space.
            return value ? ViewStates.Visible : ViewStates.Gone;
        }

        public static IEnumerable<View> EnumerateChildren([NotNull] this ViewGroup viewGroup)
        {
            // ChildCount is read once when this method is called, while the children themselves
            // are fetched lazily during enumeration.
            return Enumerable.Range(0, viewGroup.ChildCount)
                .Select(viewGroup.GetChildAt)
                .WhereNotNull();
        }

        public static Task PostAsync([NotNull] this View view, [NotNull] Action action)
        {
            var tcs = new TaskCompletionSource<Unit>();
            // The returned task completes only after the action has run from the view's message
            // queue.
            view.Post(() =>
            {
                try
                {
                    action();
                    tcs.TrySetResult(Unit.Default);
                }
                catch (OperationCanceledException e)
                {
                    // Cancellation is reported as a cancelled task with the exception's token
                    // rather than as a fault.
                    tcs.TrySetCanceled(e.CancellationToken);
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }
            });
            return tcs.Task;
        }

        public static Task PostAsync([NotNull] this View view, [NotNull] Func<Task> action)
        {
            var tcs = new TaskCompletionSource<Unit>();

            // Unlike the Action overload, the task completes when the awaited task finishes, not
            // when the posted callback returns.
            view.Post(() =>
            {
                async Task PostAsyncCore()
                {
                    try
                    {
                        await action();
                        tcs.TrySetResult(Unit.Default);
                    }
                    catch (OperationCanceledException e)
                    {
                        tcs.TrySetCanceled(e.CancellationToken);
                    }
                    catch (Exception e)
                    {
                        tcs.TrySetException(e);
                    }
                }

                // The posted callback does not wait for the asynchronous work; its outcome reaches
                // callers only through tcs.
                PostAsyncCore().Forget();
            });
            return tcs.Task;
        }

        public static void BackToHome([NotNull] Activity activity)
        {
            var intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryHome);
            // Brings the home screen to the front while leaving the current task in the background
            // rather than finishing it.
            intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ResetTaskIfNeeded);
            activity.StartActivity(intent);
        }

        public static void SetSelectedAutoLink([NotNull] this Android.Widget.TextView textView)
        {
            Linkify.AddLinks(textView,
                MatchOptions.WebUrls
                | MatchOptions.PhoneNumbers
                | MatchOptions.EmailAddresses
                | MatchOptions.MapAddresses);
            // SetTextIsSelectable installs its own movement method, so the assignment on the next
            // line must come after it to keep the links clickable while the text stays selectable.
            textView.SetTextIsSelectable(true);
            textView.MovementMethod = LinkArrowKeyMovementMethod.Instance;
        }

        public static void HideKeyboard([NotNull] this Activity activity)
        {
            // The window token comes from the focused view; with no focused view there is no
            // keyboard to dismiss, and the method returns.
            var token = activity.Window?.CurrentFocus?.WindowToken;
            if (token == null) return;

            var inputMethodManager = InputMethodManager.FromContext(activity);
            inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);
        }

        public static void HideKeyboard([NotNull] this GarvivikFragmentBase fragment)
        {
            // Checked first because RequireContext below throws on a fragment that is not
            // attached.
            if (!fragment.IsAttached()) return;

            var token = fragment.Activity?.Window?.CurrentFocus?.WindowToken;
            if (token == null) return;

            var inputMethodManager = InputMethodManager.FromContext(fragment.RequireContext());
            inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);
        }

        private static bool IsAttachedCore(this Fragment fragment)
        {
            // All four conditions must hold: the fragment has an activity and a context, it is not
            // detached, and it is added.
            if (fragment.Activity == null) return false;
            if (fragment.Context == null) return false;
            if (fragment.IsDetached) return false;
            if (!fragment.IsAdded) return false;
            return true;
        }

        public static bool IsAttached(
            this Fragment fragment,
            string messageOnInvalid = "Fragment がアタッチされていません",
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerMemberName = "",
            [CallerLineNumber] int callerLineNumber = default)
        {
            if (fragment.IsAttachedCore()) return true;
            // Logs the caller's file, member and line, captured by the compiler attributes, so the
            // warning points at the call site.
            Logger.Warn(messageOnInvalid, callerFilePath, callerMemberName, callerLineNumber);
            return false;
        }

        public static Resources RequireResources(this Fragment fragment)
        {
            return fragment.Resources;
        }

        public static void StartActivityIfAttached<TActivity>(this Fragment fragment, ActivityArgs<TActivity> args)
            where TActivity : Activity
        {
            // Does nothing when the fragment is detached, apart from the warning logged by
            // IsAttached.
            if (!fragment.IsAttached()) return;
            fragment.StartActivity(args.ToIntent(fragment.RequireContext()));
        }

        public static void StartActivityForResultIfAttached<TActivity>(
            this Fragment fragment,
            ActivityArgs<TActivity> args,
            int requestCode = 0)
            where TActivity : Activity
        {
            if (!fragment.IsAttached()) return;
            // When no request code is passed, 0 is used.
            fragment.StartActivityForResult(args.ToIntent(fragment.RequireContext()), requestCode);
        }
    }
}
