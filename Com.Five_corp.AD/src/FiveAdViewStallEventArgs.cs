/*
 * Event data that holds only a private IFiveAdInterface field named p0.
 */
using System;
using Android.Runtime;

namespace Com.Five_corp.AD;

public class FiveAdViewStallEventArgs : EventArgs
{
	private IFiveAdInterface p0;
}
