/*
 * Login verification methods; None is 0, the default value of an unset field.
 */
namespace Garvivik.Shared
{
	public enum LoginVerificationType
	{
		None = 0,
		Email = 1,
		TransferCode = 2,
		Apple = 3,
	}
}
