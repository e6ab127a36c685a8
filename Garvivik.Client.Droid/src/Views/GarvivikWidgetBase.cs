/*
 * Finds every concrete subclass of this provider in its own assembly by reflection and drives all
 * those home-screen widgets from static helpers. Each helper turns a widget type into a
 * ComponentName, asks AppWidgetManager for the ids of its placed instances, and then either draws
 * a no-user view or builds the updater named by the subclass's generic argument and lets it render
 * those ids. The lifecycle overrides pass work to WidgetUpdateWorker: enabling starts it, each
 * update queues one one-time request per widget id, and deletion stops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Appwidget;
using Android.Content;
using Android.Views;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Workers;
using Garvivik.Shared.Linq;
using Java.Lang;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Views
{
  public abstract class GarvivikWidgetBase : AppWidgetProvider
  {
    protected static IReadOnlyList<Type> GarvivikWidgetTypes => _garvivikWidgetTypes.Value;
    /// <summary>
    /// Lazy runs the assembly scan once, on first access, and by default lets only one thread run
    /// the factory. Abstract classes, including the generic base below, are left out, so only
    /// providers that can be placed on a home screen are listed.
    /// </summary>
    static readonly Lazy<IReadOnlyList<Type>> _garvivikWidgetTypes = new Lazy<IReadOnlyList<Type>>(() => typeof(GarvivikWidgetBase).Assembly.GetTypes().Where(x => x.IsClass && !x.IsAbstract && x.IsSubclassOf(typeof(GarvivikWidgetBase))).ToArray());

    public static bool HasEnabledWidget(AppWidgetManager widgetManager, Context context)
    {
      var components = GarvivikWidgetTypes.Select(x => new ComponentName(context, Class.FromType(x)));
      // GetAppWidgetIds can return null, which is treated as no placed instances. The query is
      // deferred, so Any below stops at the first type that has an id.
      var ids = components.SelectMany(x => widgetManager.GetAppWidgetIds(x) ?? Array.Empty<int>());

      return ids.Any();
    }

    public static IEnumerable<string> GetEnabledWidgetClassNames(AppWidgetManager widgetManager, Context context)
    {
      var components = GarvivikWidgetTypes.Select(x => new ComponentName(context, Class.FromType(x)));
      var ids = components.SelectMany(x => widgetManager.GetAppWidgetIds(x) ?? Array.Empty<int>());
      // The result has one entry per placed widget, so two instances of the same provider give its
      // class name twice. Being deferred, it queries the manager again each time it is enumerated.
      var infos = ids.Select(id => widgetManager.GetAppWidgetInfo(id));

      return infos.Select(info => info?.Provider?.ClassName).WhereNotNull();
    }

    public static void UpdateNoUserViewsAsync(AppWidgetManager widgetManager, Context context, CancellationToken cancellationToken)
    {
      // Cancellation is only checked between widget types, so once a type's ids are fetched, all
      // of them are redrawn.
      foreach (var widgetType in GarvivikWidgetTypes)
      {
        if (cancellationToken.IsCancellationRequested)
          return;

        var component = new ComponentName(context, Class.FromType(widgetType));
        var ids = widgetManager.GetAppWidgetIds(component);
        if (ids == null || ids.IsEmpty())
          continue;

        foreach (var id in ids)
        {
          widgetManager.UpdateAppWidget(id, WidgetHelper.GetNoUserView(context, id));
        }
      }
    }

    /// <summary>
    /// Types are updated one after another, each awaiting its updater before the next type is
    /// queried. Types with no placed instances or no resolvable updater are skipped.
    /// </summary>
    public static async Task UpdateViewsAsync(AppWidgetManager widgetManager, Context context, CancellationToken cancellationToken)
    {
      foreach (var widgetType in GarvivikWidgetTypes)
      {
        if (cancellationToken.IsCancellationRequested)
          return;

        var component = new ComponentName(context, Class.FromType(widgetType));
        var ids = widgetManager.GetAppWidgetIds(component);
        if (ids == null || ids.IsEmpty())
          continue;

        var updater = CreateWidgetUpdater(widgetType);
        if (updater == null)
          continue;

        await updater.UpdateAsync(widgetManager, context, ids, cancellationToken);
      }
    }

    private static IGarvivikWidgetUpdater CreateWidgetUpdater(Type widgetType)
    {
      // For a widget declared as X : GarvivikWidgetBase<TUpdater>, BaseType is the closed generic
      // base and its single type argument is TUpdater. A widget that derives through a non-generic
      // intermediate class has no type arguments here and ends in the warning.
      var updaterType = widgetType.BaseType?.GenericTypeArguments.FirstOrDefault(); // GarvivikWidgetBase<TUpdater>
      if (updaterType == null)
      {
        Logger.Warn("TUpdater が引けなかった: " + widgetType);
        return null;
      }

      // Activator needs a public parameterless constructor on the updater type. The generic
      // constraint keeps the as-cast from yielding null for types declared through
      // GarvivikWidgetBase<TUpdater>.
      return Activator.CreateInstance(updaterType) as IGarvivikWidgetUpdater;
    }

    public static async Task UpdateSingleViewAsync(AppWidgetManager widgetManager, Context context, CancellationToken cancellationToken, int appWidgetId)
    {
      if (cancellationToken.IsCancellationRequested)
        return;

      // The manager is queried type by type until the provider that owns this id is found. An id
      // not placed under any known provider ends the call without an update.
      var widgetType = GarvivikWidgetTypes.FirstOrDefault(x =>
      {
        var component = new ComponentName(context, Class.FromType(x));
        var ids = widgetManager.GetAppWidgetIds(component);
        return ids != null && ids.Contains(appWidgetId);
      });
      if (widgetType == null)
        return;

      var targetIds = new int[] {appWidgetId};
      var updater = CreateWidgetUpdater(widgetType);
      if (updater == null)
        return;

      await updater.UpdateAsync(widgetManager, context, targetIds, cancellationToken);
    }

    public override void OnEnabled(Context context)
    {
      base.OnEnabled(context);

      if (context == null)
        return;

      WidgetUpdateWorker.Start(context);
    }

    public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
    {
      base.OnUpdate(context, appWidgetManager, appWidgetIds);

      if (context == null)
        return;
      if (appWidgetIds == null)
        return;

      foreach (var appWidgetId in appWidgetIds)
      {
        // One request is queued for each id the system asks to refresh, and each request carries
        // only that id.
        WidgetUpdateWorker.OneTimeRequestForInteraction(context, new WidgetUpdateWorker.InteractionRequestParameters(appWidgetId));
      }
    }

    public override void OnDeleted(Context context, int[] appWidgetIds)
    {
      base.OnDeleted(context, appWidgetIds);

      if (context == null)
        return;

      WidgetUpdateWorker.Stop(context);
    }
  }

  public abstract class GarvivikWidgetBase<[UsedImplicitly] TUpdater> : GarvivikWidgetBase where TUpdater : IGarvivikWidgetUpdater
  {
  }
}
