/*
 * Request body holding one theme ID in a backing field behind a plain get/set property, marked
 * Preserve with AllMembers.
 */
using Garvivik.Shared.Annotations;
using Garvivik.Shared.Serialization.SystemTextJson;

namespace Garvivik.Shared.Requests.Commerce;

[Preserve(AllMembers = true)]
public class GetThemeManagerItemsRequest
{
    private ThemeId _currentThemeId;

    public ThemeId CurrentThemeId
    {
        get => _currentThemeId;
        set => _currentThemeId = value;
    }
}
