/*
 * Event data that carries a RecyclerView scroll state for scroll-state-change notifications.
 */
using System;

namespace Garvivik.Client.Droid.Views.Components
{
    public class RecyclerViewScrollStateChangedEventArgs : EventArgs
    {
        private readonly RecyclerViewScrollState _scrollState;
        public RecyclerViewScrollState ScrollState { get; }
    }
}
