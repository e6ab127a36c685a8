/*
 * Gives the to-do widget its theme colors and handles its star and finish taps. SetStar and
 * SetFinished each run on the thread pool without being awaited. They look up the task according
 * to its family type, flip its starred or finished state, then ask WidgetUpdateWorker for a
 * one-time refresh so the widget redraws with the change.
 */
using System;
using Android.Content;
using Garvivik.Client.Droid.Workers;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Themes;
using Android.Graphics;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Shared;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.ViewModels
{
    public class WidgetTodoListViewModel
    {
        public Color FontColor { get; }
        public Color MainColor { get; }

        public WidgetTodoListViewModel(IGarvivikTheme theme)
        {
            FontColor = theme.ControlColor.Foreground.ToAndroidColor();
            MainColor = theme.MainColor.ToAndroidColor();
        }

        public static void SetStar(Context context, TaskFamilyId id)
        {
            Task.Run(() =>
            {
                // A type outside the three cases matches no branch, so nothing changes, but the
                // refresh is still requested.
                switch (id.Type)
                {
                    case TaskFamilyType.Normal:
                        // A missing plain task is skipped by the null-conditional call, and the
                        // refresh below still runs.
                        var task = TaskBase.GetOrNull(id.Value.Cast(ClientObjectId.Task));
                        task?.SetStar(!task.IsStarred);
                        break;
                    case TaskFamilyType.Routine:
                        // A routine occurrence is found by routine id plus repeat order and may
                        // come back as a routine item or an anomaly task; any other result, null
                        // included, throws, so the refresh after the switch is not requested.
                        var routineTask = Routine.GetItemOrNull(id.Value.Cast(ClientObjectId.Routine), id.RepeatOrder);
                        if (routineTask is RoutineTaskItem item) item.SetStar(!item.IsStarred);
                        else if (routineTask is AnomalyTask item1) item1.SetStar(!item1.IsStarred);
                        else throw new InvalidOperationException("存在しない例外タスクです");
                        break;
                    case TaskFamilyType.Anomaly:
                        // Anomaly ids are looked up without a repeat order, and only an
                        // AnomalyTask is accepted.
                        var anomalyTask = Routine.GetItemOrNull(id.Value.Cast(ClientObjectId.AnomalyRoutine));
                        if (anomalyTask is AnomalyTask item2) item2.SetStar(!item2.IsStarred);
                        else throw new InvalidOperationException("存在しない例外タスクです");
                        break;
                }
                WidgetUpdateWorker.OneTimeRequest(context, WidgetUpdateWorker.OneTimeRequestParameters.FromWidgetDefault);
            }).Forget();
        }

        /// <summary>
        /// Uses the same lookups as SetStar but toggles finished status instead of the star.
        /// </summary>
        public static void SetFinished(Context context, TaskFamilyId id)
        {
            Task.Run(() =>
            {
                switch (id.Type)
                {
                    case TaskFamilyType.Normal:
                        var task = TaskBase.GetOrNull(id.Value.Cast(ClientObjectId.Task));
                        task?.SetStatus(!task.HasFinished);
                        break;
                    case TaskFamilyType.Routine:
                        var routineTask = Routine.GetItemOrNull(id.Value.Cast(ClientObjectId.Routine), id.RepeatOrder);
                        if (routineTask is RoutineTaskItem item) item.SetStatus(!item.HasFinished);
                        else if (routineTask is AnomalyTask item1) item1.SetStatus(!item1.HasFinished);
                        else throw new InvalidOperationException("存在しない例外タスクす");
                        break;
                    case TaskFamilyType.Anomaly:
                        var anomalyTask = Routine.GetItemOrNull(id.Value.Cast(ClientObjectId.AnomalyRoutine));
                        if (anomalyTask is AnomalyTask item2) item2.SetStatus(!item2.HasFinished);
                        else throw new InvalidOperationException("存在しない例外タスクです");
                        break;
                }
                WidgetUpdateWorker.OneTimeRequest(context, WidgetUpdateWorker.OneTimeRequestParameters.FromWidgetDefault);
            }).Forget();
        }
    }
}
