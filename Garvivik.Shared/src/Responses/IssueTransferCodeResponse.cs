/*
 * Response payload returning the issued transfer code as a nullable string.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses;

[Preserve(AllMembers = true)]
public class IssueTransferCodeResponse
{
    public string? TransferCode { get; set; }
}
