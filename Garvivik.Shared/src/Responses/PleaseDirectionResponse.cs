/*
 * Empty response body, so this direction request returns no fields.
 */
namespace Garvivik.Shared.Responses
{
    public class PleaseDirectionResponse
    {
    }
}
