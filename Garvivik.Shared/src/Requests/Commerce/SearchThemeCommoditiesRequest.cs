/*
 * Holds only the query text for a theme commodity search.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests.Commerce;

[Preserve(AllMembers = true)]
public class SearchThemeCommoditiesRequest
{
    /// <summary>
    /// No initializer is given, so this is null until it is set.
    /// </summary>
    public string SearchText { get; set; }
}
