/*
 * Formats a note's created and modified times for display. A time in the current client year uses
 * "M/d", and any other year uses "yyyy/M/d".
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Note
{
	public static class NoteExtensions
	{
		public static string ClientCreatedAtString(this NoteData data)
		{
			return DateTimeToString(data.ClientCreatedAt);
		}

		public static string ModifiedAtString(this NoteData data)
		{
			return DateTimeToString(data.ModifiedAt);
		}

		private static string DateTimeToString(JstClientDateTime target)
		{
			var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
			return target.ToString(target.Year == now.Year ? "M/d" : "yyyy/M/d");
		}
	}
}
