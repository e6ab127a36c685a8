/*
 * Response payload holding one nullable URL string for the external authentication page.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses;

[Preserve(AllMembers = true)]
public class GetConnectExternalAuthenticationPageResponse
{
    public string? ConnectExternalAuthenticationPageUrl { get; set; }
}
