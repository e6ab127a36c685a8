/*
 * Exposes a ClipData's items as a lazy sequence read by index. A null ClipData yields an empty
 * sequence instead of throwing.
 */
using System.Collections;
using System.Collections.Generic;
using Android.Content;

namespace Garvivik.Client.Droid
{
    public static class ClipDataExtensions
    {
        public static IEnumerable<ClipData.Item> AsEnumerable(this ClipData data)
        {
            if (data == null)
            {
                yield break;
            }

            for (var i = 0; i < data.ItemCount; i++)
            {
                yield return data.GetItemAt(i);
            }
        }
    }
}
