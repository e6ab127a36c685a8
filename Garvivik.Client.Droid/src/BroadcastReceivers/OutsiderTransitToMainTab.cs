/*
 * Handles a non-exported broadcast that opens a main-tab screen: the callback given to
 * TransitIfPossible builds a task stack with MainTabActivity below the target activity. The nested
 * TransitionOptions hierarchy states which tab to show. ToIntent serializes a subclass with
 * MessagePack under a fixed action and key, and GetTransitionOptions reads it back. The callback
 * maps the options' ContentKind onto MainTabActivity.Args and copies any direct-start fragment
 * args from the incoming intent into the main intent.
 */
#nullable enable
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared;
using MessagePack;

namespace Garvivik.Client.Droid.BroadcastReceivers
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class OutsiderTransitToMainTab : BroadcastReceiver
    {
        public override void OnReceive(Context? context, Intent? intent)
        {
            // Both are required: a null intent cannot be parsed, and the callback below captures
            // context.
            if (context == null) return;
            if (intent == null) return;

            OutsiderTransitionArgs outsiderArgs = OutsiderTransitionArgs.FromIntent(intent);

            outsiderArgs.TransitIfPossible(
                context,
                activityArgs =>
                {
                    // The tab comes from the options only when they are this TransitionOptions
                    // type; a null or foreign implementation falls back to the enum's default
                    // value. For example, a CalendarTransitionOptions yields
                    // MainTabContentKind.Calendar.
                    Intent mainIntent = new MainTabActivity.Args
                    {
                        InitialContentKind = (outsiderArgs.TransitionOptions as TransitionOptions)?.ContentKind ?? default(MainTabContentKind),
                    }.ToIntent(context);

                    // 全ての TransitionOptions で共通ではないので、intent からコピーする。
                    if (intent.HasExtra(ExtraInitialContentArgsForDirectStart))
                    {
                        // The args are read under the direct-start key and put back under
                        // "InitialContentArgs", so the main intent carries them under a different
                        // key than the incoming one.
                        IInitialContentFragmentArgs initialContentArgs = BundleSerializer.Get<IInitialContentFragmentArgs>(
                            intent,
                            ExtraInitialContentArgsForDirectStart
                        );

                        BundleSerializer.Put(
                            mainIntent,
                            "InitialContentArgs",
                            initialContentArgs
                        );
                    }

                    // The main tab intent is added first, so MainTabActivity sits below the target
                    // activity and Back from the target returns to it.
                    TaskStackBuilder.Create(context)
                        .AddNextIntent(mainIntent)
                        .AddNextIntent(activityArgs.ToIntent(context))
                        .StartActivities();
                }
            );
        }

        /// <summary>
        /// Only some senders add this extra, which is why the receiver checks HasExtra before
        /// reading it.
        /// </summary>
        public const string ExtraInitialContentArgsForDirectStart = "InitialContentArgsForDirectStart";

        /// <summary>
        /// The integer union tags are written into the serialized data to select the subclass, so
        /// renumbering or reusing one would make existing payloads deserialize as a different
        /// subclass.
        /// </summary>
        [Union(0, typeof(TransitionOptions.CalendarTransitionOptions))]
        [Union(1, typeof(TransitionOptions.ToDoTransitionOptions))]
        [Union(2, typeof(TransitionOptions.DiaryNoteTransitionOptions))]
        [Union(3, typeof(TransitionOptions.MiscellaneousTransitionOptions))]
        public abstract class TransitionOptions : IOutsiderTransitionOptions
        {
            public const string ActionMoveCurrentMainTab = "jp.co.garvivik.ActionMoveCurrentMainTab";

            /// <summary>
            /// Derived from the concrete subclass and excluded from serialization, so it needs no
            /// key.
            /// </summary>
            [IgnoreMember]
            public abstract MainTabContentKind ContentKind { get; }

            /// <summary>
            /// Base fallback returns the default fragment args for ContentKind; Calendar and
            /// DiaryNote override it to carry their own fields.
            /// </summary>
            public virtual IInitialContentFragmentArgs GetInitialContentArgsForDirectStart()
            {
                return IInitialContentFragmentArgs.GetDefaultArgsFrom(ContentKind);
            }

            public static CalendarTransitionOptions MoveToCalendar(UserDate? selectedDate = null, bool? showDrawer = null)
            {
                return new CalendarTransitionOptions
                {
                    CurrentDate = selectedDate,
                    ShowDrawer = showDrawer,
                };
            }

            public static ToDoTransitionOptions MoveToToDo()
            {
                return new ToDoTransitionOptions();
            }

            public static DiaryNoteTransitionOptions MoveToDiaryNote(DiaryNoteTabType tabType)
            {
                return new DiaryNoteTransitionOptions
                {
                    TabType = tabType,
                };
            }

            public static MiscellaneousTransitionOptions MoveToMiscellaneous()
            {
                return new MiscellaneousTransitionOptions();
            }

            private const string _outsiderTransitionOptionsKey = "outsiderTransitionOptions";

            public static TransitionOptions? GetTransitionOptions(Intent intent)
            {
                // An intent with any other action yields null, so no payload is deserialized.
                if (intent.Action != ActionMoveCurrentMainTab) return null;

                return BundleSerializer.Get<TransitionOptions>(intent, _outsiderTransitionOptionsKey);
            }

            /// <summary>
            /// Pairs with GetTransitionOptions: both use the same action and key, and the union tag
            /// brings back the same subclass.
            /// </summary>
            public Intent ToIntent()
            {
                return BundleSerializer.Put(
                    new Intent(ActionMoveCurrentMainTab),
                    _outsiderTransitionOptionsKey,
                    this
                );
            }

            /// <summary>
            /// Integer keys are scoped to each subclass, because the union wrapper keeps subclasses
            /// apart; each can therefore start at Key(0).
            /// </summary>
            [MessagePackObject(false)]
            public class CalendarTransitionOptions : TransitionOptions
            {
                [IgnoreMember]
                public override MainTabContentKind ContentKind => MainTabContentKind.Calendar;

                [Key(0)]
                public UserDate? CurrentDate { get; set; }

                [Key(1)]
                public bool? ShowDrawer { get; set; }

                /// <summary>
                /// A null CurrentDate or ShowDrawer is passed through as null rather than replaced.
                /// </summary>
                public override IInitialContentFragmentArgs GetInitialContentArgsForDirectStart()
                {
                    return new CalendarFragment.Args
                    {
                        InitialDate = CurrentDate,
                        ShowDrawerOverride = ShowDrawer,
                    };
                }
            }

            [MessagePackObject(false)]
            public class ToDoTransitionOptions : TransitionOptions
            {
                [IgnoreMember]
                public override MainTabContentKind ContentKind => MainTabContentKind.ToDo;
            }

            [MessagePackObject(false)]
            public class DiaryNoteTransitionOptions : TransitionOptions
            {
                [IgnoreMember]
                public override MainTabContentKind ContentKind => MainTabContentKind.DiaryNote;

                [Key(0)]
                public DiaryNoteTabType TabType { get; set; }

                public override IInitialContentFragmentArgs GetInitialContentArgsForDirectStart()
                {
                    return new DiaryNoteFragment.Args
                    {
                        InitialSelection = TabType,
                    };
                }
            }

            [MessagePackObject(false)]
            public class MiscellaneousTransitionOptions : TransitionOptions
            {
                [IgnoreMember]
                public override MainTabContentKind ContentKind => MainTabContentKind.Miscellaneous;
            }
        }
    }
}
