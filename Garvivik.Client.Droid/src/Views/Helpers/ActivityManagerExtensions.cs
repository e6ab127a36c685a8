/*
 * Finds the first of this app's tasks that has a top activity, and checks that activity against a
 * .NET type. The type checks share one helper. It turns the .NET type into a Java class, and loads
 * the top activity's class by name with the application class loader without initializing it. It
 * returns false when there is no such task or the class cannot be found.
 */
using System;
using System.Linq;
using Android.App;
using AndroidX.Lifecycle;
using Java.Lang;

namespace Garvivik.Client.Droid.Views.Helpers
{
    public static class ActivityManagerExtensions
    {
        public static ActivityManager.AppTask? GetTopTask(this ActivityManager manager)
        {
            var tasks = manager.AppTasks;
            // A null task list or no task with a top activity gives null.
            return tasks?.FirstOrDefault(x => x.TaskInfo?.TopActivity is not null);
        }

        public static bool ExistsTopActivity(this ActivityManager manager)
        {
            return manager.GetTopTask() is not null;
        }
        
        /// <summary>
        /// Requires an exact class match.
        /// </summary>
        public static bool TopActivityIs(this ActivityManager manager, Type type)
            => manager.TopActivityTypeCheck(type, x => x.expectedT == x.actualT);

        /// <summary>
        /// True when the top activity's class is the type itself or a subclass or implementer of
        /// it.
        /// </summary>
        public static bool TopActivityIsAssignableTo(this ActivityManager manager, Type type)
            => manager.TopActivityTypeCheck(type, x => x.actualT is not null && x.expectedT.IsAssignableFrom(x.actualT));

        static bool TopActivityTypeCheck(this ActivityManager manager, Type type, Func<(Java.Lang.Class expectedT, Java.Lang.Class actualT), bool> checker)
        {
            var t = manager.GetTopTask();
            if (t is null)
                return false;
            
            try
            {
                return checker((Java.Lang.Class.FromType(type), t.GetTopActivityClass()));
            }
            catch (ClassNotFoundException)
            {
                // A top activity class name that the class loader cannot resolve counts as a
                // failed check rather than an error.
                return false;
            }
        }
        
        static Java.Lang.Class? GetTopActivityClass(this ActivityManager.AppTask task)
        {
            // Only called after GetTopTask, which picked a task whose top activity is non-null, so
            // TaskInfo is assumed present.
            return task.TaskInfo!.TopActivity is { } x
                ? Java.Lang.Class.ForName(x.ClassName, false, Application.Context.ClassLoader)
                : null;
        }
    }
}
