/*
 * Returns an array of long ids for the reported errors.
 */
namespace Garvivik.Shared.Responses
{
    public class ReportErrorsResponse
    {
        public long[] ErrorReportIds { get; set; }
    }
}
