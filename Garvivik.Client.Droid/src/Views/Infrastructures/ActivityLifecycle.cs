/*
 * Immutable argument objects passed with each activity lifecycle callback, from creation through
 * destruction. Each records whether the call is the first of its kind, using two separate flags:
 * IsFirstCall and IsFirstCallInInstance. The values are stored exactly as given to the constructor
 * and are not checked. The create arguments also carry the saved-state bundle.
 */
using Android.OS;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public class ActivityOnCreateArgs
    {
        public Bundle SavedInstanceState { get; }

        public bool IsFirstCall { get; }

        public bool IsFirstCallInInstance { get; }

        public ActivityOnCreateArgs(Bundle savedInstanceState, bool isFirstCall, bool isFirstCallInInstance)
        {
            SavedInstanceState = savedInstanceState;
            IsFirstCall = isFirstCall;
            IsFirstCallInInstance = isFirstCallInInstance;
        }
    }

    public class ActivityOnStartArgs
    {
        public bool IsFirstCall { get; }

        public bool IsFirstCallInInstance { get; }

        public ActivityOnStartArgs(bool isFirstCall, bool isFirstCallInInstance)
        {
            IsFirstCall = isFirstCall;
            IsFirstCallInInstance = isFirstCallInInstance;
        }
    }

    public class ActivityOnResumeArgs
    {
        public bool IsFirstCall { get; }

        public bool IsFirstCallInInstance { get; }

        public ActivityOnResumeArgs(bool isFirstCall, bool isFirstCallInInstance)
        {
            IsFirstCall = isFirstCall;
            IsFirstCallInInstance = isFirstCallInInstance;
        }
    }

    public class ActivityOnPauseArgs
    {
        public bool IsFirstCall { get; }

        public bool IsFirstCallInInstance { get; }

        public ActivityOnPauseArgs(bool isFirstCall, bool isFirstCallInInstance)
        {
            IsFirstCall = isFirstCall;
            IsFirstCallInInstance = isFirstCallInInstance;
        }
    }

    /// <summary>
    /// Stop and destroy arguments carry only the per-instance flag. Start, resume and pause
    /// arguments also carry IsFirstCall.
    /// </summary>
    public class ActivityOnStopArgs
    {
        public bool IsFirstCallInInstance { get; }

        public ActivityOnStopArgs(bool isFirstCallInInstance)
        {
            IsFirstCallInInstance = isFirstCallInInstance;
        }
    }

    public class ActivityOnDestroyArgs
    {
        public bool IsFirstCallInInstance { get; }

        public ActivityOnDestroyArgs(bool isFirstCallInInstance)
        {
            IsFirstCallInInstance = isFirstCallInInstance;
        }
    }
}
