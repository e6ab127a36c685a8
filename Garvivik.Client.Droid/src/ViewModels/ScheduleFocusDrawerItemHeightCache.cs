/*
 * Caches item heights by item type and height pattern in nested concurrent dictionaries, and owns
 * cleanables registered by its users. Register adds each one under a lock and returns the same
 * object, so callers can register inline. Dispose cleans them up under that lock and then drops
 * the context. After that, reading Context throws ObjectDisposedException.
 */
using System;
using System.Collections.Concurrent;

using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// 日付選択ドロワーのアイテムの高さの情報をキャッシュし管理するキャッシュです。
/// <br/>
/// 使用は必須ではありません。必要な場面でのみ使用してください。
/// </summary>
public partial class ScheduleFocusDrawerItemHeightCache : ILifecycleOwner, IDisposable
{
	private static readonly IHeightPattern _defaultHeightPattern = new DefaultHeightPatternImpl();

	private readonly object _lockObject = new();

	private readonly CompositeCleanable _cleanables = new();

	private readonly ConcurrentDictionary<ScheduleFocusDrawerItemType, ConcurrentDictionary<IHeightPattern, int>>
		_heightCacheByType;

	private Android.Content.Context? _context;

	public static IHeightPattern DefaultHeightPattern => _defaultHeightPattern;

	public Android.Content.Context Context => _context ?? throw new ObjectDisposedException(null);

	public int DividerHeight { get; }

	public T Register<T>(T cleanable)
		where T : ICleanable
	{
		lock (_lockObject)
		{
			_cleanables.Add(cleanable);
		}

		return cleanable;
	}

	public void Dispose()
	{
		lock (_lockObject)
		{
			_cleanables.Dispose();
		}

		_context = null;
	}

	private partial class DefaultHeightPatternImpl : IHeightPattern
	{
		public DefaultHeightPatternImpl()
		{
		}
	}
}
