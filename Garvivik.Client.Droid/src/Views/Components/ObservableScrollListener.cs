/*
 * ScrolledArgs carries the current and previous X/Y scroll offsets of one scroll change. The
 * partial listener keeps Rx subjects for scroll events and a scroll-stopped signal, plus a
 * disposable slot for the stop timer.
 */
using Android.Views;
using System;
using System.Reactive.Subjects;
using System.Reactive;
using System.Reactive.Linq;
using Java.Interop;
using System.Reactive.Disposables;

namespace Garvivik.Client.Droid.Views.Components;

public readonly struct ScrolledArgs
{
    public int ScrollX { get; init; }
    public int ScrollY { get; init; }
    public int OldScrollX { get; init; }
    public int OldScrollY { get; init; }
}

public partial class ObservableScrollListener : Java.Lang.Object, View.IOnScrollChangeListener
{
    private static readonly TimeSpan _stopTime;

    /// <summary>
    /// A SerialDisposable holds at most one timer subscription, and assigning a new one disposes
    /// the previous one, so restarting the timer cancels the pending one.
    /// </summary>
    private readonly SerialDisposable _stopTimer 
        = new SerialDisposable();
    private readonly Subject<ScrolledArgs> _scrolled 
        = new Subject<ScrolledArgs>();
    private readonly Subject<Unit> _scrollStopped
        = new Subject<Unit>();

    public IObservable<ScrolledArgs> Scrolled { get; }
    public IObservable<Unit> ScrollStopped { get; }
}
