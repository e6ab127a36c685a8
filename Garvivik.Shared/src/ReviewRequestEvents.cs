/*
 * Bit flags for review-request triggers; for example, OnStartup | OnSave is 3.
 */
using System;

namespace Garvivik.Shared
{
	[Flags]
	public enum ReviewRequestEvents
	{
		None = 0,
		OnStartup = 0b00000001,
		OnSave =    0b00000010,
	}
}
