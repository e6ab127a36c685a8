using Android.Runtime;

namespace Com.Five_corp.AD
{
	/// <summary>
	/// <para>Error code enumeration for FiveAd objects.
    /// </para>
	/// </summary>
	public enum FiveAdErrorCode {
		/// <summary>
		/// <para>Indicates that fetching data from the server failed.
		/// </para>
		/// </summary>
		NetworkError = 1,
		/// <summary>
		/// <para>No cached ad is available.
		/// </para>
		/// </summary>
		NoCachedAd = 2,
		/// <summary>
		/// <para>No ad returned from the server.
		/// </para>
		/// </summary>
		NoFill = 3,
		/// <summary>
		/// <para>Ad app ID is wrong.
		/// </para>
		/// </summary>
		BadAppId = 4,
		/// <summary>
		/// <para>Failed to read/write data on the device.
		/// </para>
		/// </summary>
		StorageError = 5,
		/// <summary>
		/// <para>Internal error.
		/// </para>
		/// </summary>
		InternalError = 6,
		/// <summary>
		/// <para>Used Android version is too old.
		/// </para>
		/// </summary>
		UnsupportedOsVersion = 7,
		/// <summary>
		/// <para>Ad object state is invalid.
		/// </para>
		/// </summary>
		InvalidState = 8,
		/// <summary>
		/// <para>Slot ID is wrong.
		/// </para>
		/// </summary>
		BadSlotId = 9,
		/// <summary>
		/// <para>Ad is suppressed.
		/// </para>
		/// </summary>
		Suppressed = 10,
		/// <summary>
		/// <para>Ad content is temporarily unavailable.
		/// </para>
		/// </summary>
		ContentUnavailable = 11,
		/// <summary>
		/// <para>Player error.
		/// </para>
		/// </summary>
		PlayerError = 12,
	}
}
