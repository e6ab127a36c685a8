/*
 * Has no fields, so it carries no data beyond its type.
 */
namespace Garvivik.Shared.Requests
{
    public class DisableMemberBenefitRequest
    {
    }
}
