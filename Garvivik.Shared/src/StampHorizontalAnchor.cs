/*
 * Horizontal stamp anchors; values start at 1, so the default 0 matches no member.
 */
namespace Garvivik.Shared
{
    public enum StampHorizontalAnchor
    {
		Left = 1,
		Center = 2,
		Right = 3,
	}
}
