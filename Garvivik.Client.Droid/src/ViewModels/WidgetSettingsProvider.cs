/*
 * Stores per-widget settings in Android SharedPreferences, keyed by the names of an enum. Reads
 * check a dictionary of pending edits first and fall back to the preferences file. Writes only
 * stage values in that dictionary until CommitSettings writes them all through one editor and
 * clears it. DumpSettings and LoadSettings carry settings through a string, so a view can save and
 * restore unfinished edits. Initialize must run before any access to preferences.
 */
using Android.Content;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Droid.ViewModels
{
  public abstract class WidgetSettingsProvider
  {
    protected WidgetSettingsProvider() { }
  }

  public abstract class WidgetSettingsProvider<TSettingsKey> : WidgetSettingsProvider, IWidgetSettingsProvider
    where TSettingsKey : struct, Enum
  {
    /// <summary>
    /// Null until Initialize is called. The property below throws InvalidOperationException instead
    /// of failing later with a null reference.
    /// </summary>
    ISharedPreferences? _sharedPreferences;
    ISharedPreferences SharedPreferences
      => _sharedPreferences ?? throw new InvalidOperationException("Initialize() first");

    /// <summary>
    /// Values which are modified but no committed yet
    /// </summary>
    protected Dictionary<TSettingsKey, object> ModifiedValues { get; }

    /// <summary>
    /// WidgetSettingsBaseViewModel checks this before calling Initialize.
    /// </summary>
    public bool Initialized => _sharedPreferences != null;

    #region IWdigetSettingsProvider members

    /// <summary>
    /// Calling this again switches to another preferences file but keeps any pending
    /// ModifiedValues.
    /// </summary>
    public void Initialize(int widgetId, WidgetKind kind)
    {
      _sharedPreferences = GetSharedPreferences(widgetId, kind);
    }

    /// <summary>
    /// One preferences file per widget, named by kind and id, e.g. "widget_settings_AndroidTodoList_42".
    /// </summary>
    static ISharedPreferences GetSharedPreferences(int widgetId, WidgetKind kind)
      => Android.App.Application.Context.GetSharedPreferences($"widget_settings_{kind}_{widgetId}", FileCreationMode.Private)!;

    /// <summary>
    /// Pending edits are concatenated ahead of the stored values, and ToDistinctedDictionary then
    /// builds one entry per key name. Stored entries whose name is not a TSettingsKey member are
    /// left out of the dump.
    /// </summary>
    public virtual string DumpSettings()
    {
      // These names filter the shared file. For WidgetTodoListSettingsProvider they are Opacity
      // and ClientProjectIds.
      var keys = Enum.GetNames(typeof(TSettingsKey));

      var modified = ModifiedValues.Select(x => (x.Key.ToString(), x.Value));
      var existing = SharedPreferences.All
        .Where(x => keys.Contains(x.Key))
        .Select(x => (x.Key, x.Value));

      var dictionaryData = modified
        .Concat(existing)
        .ToDistinctedDictionary(
          x => x.Item1,
          x => x.Item2);
      return Serializer.Serialize(dictionaryData);
    }

    /// <summary>
    /// Every entry becomes a pending edit, including entries that were only stored values when
    /// dumped, so a later CommitSettings writes them all back. GetSetting uses a pending value only
    /// if its runtime type matches the requested type; otherwise it reads preferences.
    /// </summary>
    public virtual void LoadSettings(string dumpedData)
    {
      var storedValues = Serializer.Deserialize<Dictionary<string, object>>(dumpedData);
      foreach(var (keyName, value) in storedValues)
      {
        // Names that do not parse are skipped. Enum.TryParse is case-sensitive here and also
        // accepts a numeric string such as "1".
        if (!Enum.TryParse<TSettingsKey>(keyName, out var key))
          continue;
        
        ModifiedValues[key] = value;
      }
    }

    #endregion

    protected WidgetSettingsProvider()
    {
      ModifiedValues = new Dictionary<TSettingsKey, object>();
    }

    #region Accessors

    /// <summary>
    /// A pending value is used only on an exact type match. For example, an int staged for a key
    /// read as long fails the "is long" test, and the preference value or the default is returned
    /// instead.
    /// </summary>
    protected bool GetSetting(TSettingsKey key, bool defaultValue)
      => (ModifiedValues.TryGetValue(key, out var value) && value is bool modifiedValue)
      ? modifiedValue
      : SharedPreferences.GetBoolean(key.ToString(), defaultValue);

    protected long GetSetting(TSettingsKey key, long defaultValue)
      => (ModifiedValues.TryGetValue(key, out var value) && value is long modifiedValue)
      ? modifiedValue
      : SharedPreferences.GetLong(key.ToString(), defaultValue);

    protected float GetSetting(TSettingsKey key, float defaultValue)
      => (ModifiedValues.TryGetValue(key, out var value) && value is float modifiedValue)
      ? modifiedValue
      : SharedPreferences.GetFloat(key.ToString(), defaultValue);

    protected string? GetSetting(TSettingsKey key, string? defaultValue)
      => (ModifiedValues.TryGetValue(key, out var value) && value is string modifiedValue)
      ? modifiedValue
      : SharedPreferences.GetString(key.ToString(), defaultValue);

    /// <summary>
    /// Ids are stored as a string set of decimal numbers, so duplicate ids collapse. A missing or
    /// empty set returns defaultValue, so an empty array reads the same as unset. long.Parse throws
    /// on an entry that is not a number.
    /// </summary>
    protected ClientProjectId[]? GetSetting(TSettingsKey key, ClientProjectId[]? defaultValue)
    {
      if (ModifiedValues.TryGetValue(key, out var rawModified)
        && rawModified is ClientProjectId[] modified)
        return modified;
      var serializedProjectIds = SharedPreferences.GetStringSet(key.ToString(), null);
      if (serializedProjectIds == null || serializedProjectIds.Count < 1)
        return defaultValue;

      return serializedProjectIds
        .Select(x => new ClientProjectId(long.Parse(x)))
        .ToArray();
    }

    #endregion

    #region Mutators

    /// <summary>
    /// These only stage values. Nothing reaches preferences until CommitSettings.
    /// </summary>
    protected void SetSetting(TSettingsKey key, bool value) => ModifiedValues[key] = value;
    protected void SetSetting(TSettingsKey key, long value) => ModifiedValues[key] = value;
    protected void SetSetting(TSettingsKey key, float value) => ModifiedValues[key] = value;
    protected void SetSetting(TSettingsKey key, string value) => ModifiedValues[key] = value;
    protected void SetSetting(TSettingsKey key, ClientProjectId[] value) => ModifiedValues[key] = value;

    #endregion

    /// <summary>
    /// Iterates a copy of the pending values, writes each one with the editor method for its type,
    /// commits once, and then clears every pending value.
    /// </summary>
    public void CommitSettings()
    {
      var editor = SharedPreferences.Edit();
      foreach (var (key, value) in ModifiedValues.ToArray())
      {
        var keyString = key.ToString();
        switch (value)
        {
          case bool boolValue:
            editor.PutBoolean(keyString, boolValue);
            break;
          // An int is widened to long; for example, 80 is stored as long 80 and reads back through
          // the long accessor.
          case int intValue:
            editor.PutLong(keyString, intValue);
            break;
          case long longValue:
            editor.PutLong(keyString, longValue);
            break;
          case float floatValue:
            editor.PutFloat(keyString, floatValue);
            break;
          case string stringValue:
            editor.PutString(keyString, stringValue);
            break;
          // Ids are written as decimal strings, the same form that GetSetting parses with
          // long.Parse.
          case ClientProjectId[] projectIdsValue:
            var serializedProjectIdsValue = projectIdsValue
              .Select(x => ClientProjectId.UnsafeGetValue(x).ToString())
              .ToArray();
            editor.PutStringSet(keyString, serializedProjectIdsValue);
            break;
          // Unsupported values are logged and not written, and the Clear below drops them as well.
          default:
            Logger.Warn($"Key '{keyString}': type {value.GetType()} is not supported for value for the setting.");
            break;
        }
      }

      editor.Commit();
      ModifiedValues.Clear();
    }
  }
}
