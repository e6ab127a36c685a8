/*
 * Counts the app's home-screen widget instances per kind for usage metrics. CollectWidgetCount
 * takes the enabled widget class names and maps each to a WidgetKind through ToWidgetKind. It then
 * drops names that map to null and counts the rest per kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Appwidget;
using Android.Content;
using Java.Lang;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Droid.Tracking
{
    /// <summary>
    /// アプリケーション上で利用できるウィジェットインスタンスの数をアクセスおよび計算する実装クラスです。
    /// </summary>
    /// <remarks>
    /// Android ではウィジェットのクラス名に応じて見た目が決まっています。インスタンスの数を知るために、
    /// プロジェクトで定義されている <see cref="Views.GarvivikWidgetBase"/> の具象クラスの
    /// 有効なインスタンスの数を計算します。
    /// </remarks>
    public class WidgetCountMetricsCollector : UserClientWidgetCountMetricsCollectorBase
    {
        protected override IReadOnlyDictionary<WidgetKind, int>? CollectWidgetCount()
        {
            var context = Android.App.Application.Context;
            var widgetManager = AppWidgetManager.GetInstance(context);
            // Null means no count could be taken, which is different from the empty dictionary
            // returned when no widgets are placed.
            if (widgetManager == null) return null;

            return Views.GarvivikWidgetBase.GetEnabledWidgetClassNames(widgetManager, context)
                .Select(x => x.ToWidgetKind())
                .WhereNotNull()
                .GroupBy(x => x)
                .ToDictionary(x => x.Key, x => x.Count());
        }
    }

    internal static class WidgetCountMetricsCollectorExtensions
    {
        public static WidgetKind? ToWidgetKind(this string className)
        {
            // Uses exact string equality against each widget type's Java class name, checked in
            // this order; the Java names are recomputed on every call.
            if (typeof(Views.WidgetMonthlyCalendar).ToJavaClassName() == className)
                return WidgetKind.AndroidMonthlyCalendar;
            if (typeof(Views.WidgetWeeklyCalendar).ToJavaClassName() == className)
                return WidgetKind.AndroidWeeklyCalendar;
            if (typeof(Views.WidgetScheduleList).ToJavaClassName() == className)
                return WidgetKind.AndroidScheduleList;
            if (typeof(Views.WidgetTodoList).ToJavaClassName() == className)
                return WidgetKind.AndroidTodoList;

            Logger.Warn($"未知の種類のウィジェット {className} が収集から除外されました。");
            return null;
        }

        private static string ToJavaClassName(this System.Type type)
        {
            // Class.FromType gives the Java class bound to the .NET type, and Name is its Java
            // name; the ! only suppresses the nullable warning.
            return Class.FromType(type).Name!;
        }
    }
}
