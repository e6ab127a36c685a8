using System;
using System.Linq;
using System.Threading.Tasks;
using Mio;
using Mio.Destructive;
using Garvivik.Client.Repositories;
using Garvivik.Client.Droid.Views;
using Garvivik.Shared;

// ReSharper disable once CheckNamespace
namespace Garvivik.Client.Droid;

public partial class PlatformGarvivikApplication : GarvivikApplication
{
	/// <summary>
	/// Static form of the device attribute; always Android, matching the instance method below.
	/// </summary>
	public static DeviceAttribute DeviceAttribute
		=> DeviceAttribute.Android;

	public DeviceAttribute GetDeviceAttribute()
		=> DeviceAttribute.Android;

	public partial class OkOnlyAnnouncementDialog : OkOnlyDialog<OkOnlyAnnouncementDialog.Parameters>
	{
		public partial class Parameters
		{
		}
	}

	public partial class OkCancelAnnouncementDialog : OkCancelDialog<OkCancelAnnouncementDialog.Parameters>
	{
		public partial class Parameters
		{
		}
	}

	private partial class MasterCache : IMasterCache
	{
		private async Task UpdateAsync<TResponse>(TResponse[] responses, Func<TResponse[], byte[]> serializer)
		{
			// A null responses array writes an empty byte array rather than skipping the write, so
			// the cached file for that type is replaced with empty content. The lookup throws if
			// TResponse has no registered file name.
			await _fileNamesByType[typeof(TResponse)].AsDestructive().WriteAsync(responses != null ? serializer(responses.ToArray()) : []).ConfigureAwait(false);
		}
	}

	private partial class Reinitializer
	{
	}

	private partial class ApplicationPreparation
	{
	}
	
	private partial class PlatformInitializer
	{
	}

	private sealed partial class PlatformUserInitializer : UserInitializer
	{
	}

	private sealed partial class PlatformCalendarInitializer : CalendarInitializer
	{
	}
		
	/// <summary>
	/// Carries only a message; no inner exception is kept.
	/// </summary>
	public partial class ApplicationUpdateException : Exception
	{
		public ApplicationUpdateException(string message)
			: base(message)
		{
		}
	}
}
