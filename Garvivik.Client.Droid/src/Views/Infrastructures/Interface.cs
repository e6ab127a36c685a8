/*
 * Defines the argument objects handed to fragment lifecycle callbacks, and a generic fragment base
 * that reads typed arguments. Each args class is an immutable holder whose values are set once in
 * its constructor. The create, view-created, activity-created, start, resume and pause args carry
 * both first-call flags, while the stop, destroy-view, destroy and detach args carry only
 * IsFirstCallInInstance. The generic base turns the fragment's Arguments bundle into TFragmentArgs
 * on first use and caches the result.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    /// <summary>
    /// The bundle is passed through unchanged from the caller; only the create, view-created and
    /// activity-created args expose it.
    /// </summary>
    public class FragmentOnCreateArgs
    {
        public Bundle SavedInstanceState { get; }

        public bool IsFirstCall { get; }

        public bool IsFirstCallInInstance { get; }

        public FragmentOnCreateArgs(Bundle savedInstanceState, bool isFirstCall, bool isFirstCallInInstance)
        {
            SavedInstanceState = savedInstanceState;
            IsFirstCall = isFirstCall;
            IsFirstCallInInstance = isFirstCallInInstance;
        }
    }

    /// <summary>
    /// Adds the created root View to the same fields the create args hold.
    /// </summary>
    public class FragmentOnViewCreatedArgs
    {
        public View View { get; }

        public Bundle SavedInstanceState { get; }

        public bool IsFirstCall { get; }

        public bool IsFirstCallInInstance { get; }

        public FragmentOnViewCreatedArgs(View view, Bundle savedInstanceState, bool isFirstCall, bool isFirstCallInInstance)
        {
            View = view;
            SavedInstanceState = savedInstanceState;
            IsFirstCall = isFirstCall;
            IsFirstCallInInstance = isFirstCallInInstance;
        }
    }

    public class FragmentOnActivityCreatedArgs
    {
        public Bundle SavedInstanceState { get; }

        public bool IsFirstCall { get; }

        public bool IsFirstCallInInstance { get; }

        public FragmentOnActivityCreatedArgs(Bundle savedInstanceState, bool isFirstCall, bool isFirstCallInInstance)
        {
            SavedInstanceState = savedInstanceState;
            IsFirstCall = isFirstCall;
            IsFirstCallInInstance = isFirstCallInInstance;
        }
    }

    public class FragmentOnStartArgs
    {
        public bool IsFirstCall { get; }

        public bool IsFirstCallInInstance { get; }

        public FragmentOnStartArgs(bool isFirstCall, bool isFirstCallInInstance)
        {
            IsFirstCall = isFirstCall;
            IsFirstCallInInstance = isFirstCallInInstance;
        }
    }

    public class FragmentOnResumeArgs
    {
        public bool IsFirstCall { get; }

        public bool IsFirstCallInInstance { get; }

        public FragmentOnResumeArgs(bool isFirstCall, bool isFirstCallInInstance)
        {
            IsFirstCall = isFirstCall;
            IsFirstCallInInstance = isFirstCallInInstance;
        }
    }

    public class FragmentOnPauseArgs
    {
        public bool IsFirstCall { get; }

        public bool IsFirstCallInInstance { get; }

        public FragmentOnPauseArgs(bool isFirstCall, bool isFirstCallInInstance)
        {
            IsFirstCall = isFirstCall;
            IsFirstCallInInstance = isFirstCallInInstance;
        }
    }

    /// <summary>
    /// From stop onward the args keep only IsFirstCallInInstance; the teardown callbacks get no
    /// IsFirstCall flag.
    /// </summary>
    public class FragmentOnStopArgs
    {
        public bool IsFirstCallInInstance { get; }

        public FragmentOnStopArgs(bool isFirstCallInInstance)
        {
            IsFirstCallInInstance = isFirstCallInInstance;
        }
    }

    public class FragmentOnDestroyViewArgs
    {
        public bool IsFirstCallInInstance { get; }

        public FragmentOnDestroyViewArgs(bool isFirstCallInInstance)
        {
            IsFirstCallInInstance = isFirstCallInInstance;
        }
    }

    public class FragmentOnDestroyArgs
    {
        public bool IsFirstCallInInstance { get; }

        public FragmentOnDestroyArgs(bool isFirstCallInInstance)
        {
            IsFirstCallInInstance = isFirstCallInInstance;
        }
    }

    public class FragmentOnDetachArgs
    {
        public bool IsFirstCallInInstance { get; }

        public FragmentOnDetachArgs(bool isFirstCallInInstance)
        {
            IsFirstCallInInstance = isFirstCallInInstance;
        }
    }

    /// <summary>
    /// Subclasses read TypedArguments instead of parsing Arguments themselves; TFragmentArgs must
    /// derive from FragmentArgs so that FromArgument can build it.
    /// </summary>
    public abstract class GarvivikFragmentBase<TFragmentArgs> : GarvivikFragmentBase where TFragmentArgs : FragmentArgs
    {
        /// <summary>
        /// Parsing is deferred so that Arguments is read on first access, not in the constructor;
        /// on Android a fragment's arguments are attached after it is constructed, so an eager read
        /// here would see none.
        /// </summary>
        private readonly Lazy<TFragmentArgs> _typedArguments;

        /// <summary>
        /// Cached after the first read, so a later change to Arguments is not reflected in this
        /// value.
        /// </summary>
        protected TFragmentArgs TypedArguments => _typedArguments.Value;

        protected GarvivikFragmentBase()
        {
            // The default Lazy mode runs this factory at most once, even under concurrent access.
            _typedArguments = new Lazy<TFragmentArgs>(() => FragmentArgs.FromArgument<TFragmentArgs>(Arguments));
        }
    }
}
