/*
 * Tracks the calendar drawer's size and publishes each change through SizeChanged, which is backed
 * by a subject. IsHidden is derived from Size.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;

namespace Garvivik.Client.Droid.ViewModels;

public partial class CalendarDrawerViewModel : IDisposable
{
	private readonly Subject<DrawerSize> _sizeChanged;

	private readonly Action _onHide;

	private bool _disposed;

	public bool IsHidden => Size == DrawerSize.Hidden;

	public DrawerSize Size { get; private set; }

	public IObservable<DrawerSize> SizeChanged => _sizeChanged;
}
