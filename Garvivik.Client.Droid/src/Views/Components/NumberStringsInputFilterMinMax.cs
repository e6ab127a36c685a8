/*
 * Restricts an Android text field to integers in a fixed inclusive range by replaying each edit on
 * the current text and parsing the result. Returning null accepts the edit, and returning an empty
 * string replaces what was typed, which rejects it. Parse failures, overflow included, fall
 * through to the rejection at the end.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Java.Lang;

namespace Garvivik.Client.Droid.Views.Components
{
    public class NumberStringsInputFilterMinMax : Java.Lang.Object, IInputFilter
    {
        private readonly int _min;
        private readonly int _max;

        public NumberStringsInputFilterMinMax(int min, int max)
        {
            if (max < min)
            {
                throw new ArgumentException("minがmaxよりも大きいです");
            }

            _min = min;
            _max = max;
        }

        [return: NotNullIfNotNull("source")]
        public ICharSequence? FilterFormatted(ICharSequence? source, int start, int end, ISpanned dest, int destStart, int destEnd)
        {
            if (source is null)
            {
                return null;
            }

            try // 数値変換絡む処理は、try catchをちゃんと入れる。
            {
                var sourceString = source.ToString();

                // 空の文字列を入力したいので、0文字なら問題なくOK(最後の一文字ずつぶっ壊していくので、dest.lengthとかをみてはいけない)
                if (sourceString.Length < 1)
                {
                    // An empty edit on an empty field returns at once, because parsing an empty
                    // string would fail.
                    if (dest is null || dest.Length() < 1)
                    {
                        return new Java.Lang.String("");
                    }
                }

                // もし 先頭が０の数値ががっつり入っている場合は、OKとしない。
                if (destStart == 0)
                {
                    // Zeros typed in front of existing text are dropped: with "5" in the field, a
                    // "0" at position 0 returns empty instead of making "05". A deletion at
                    // position 0 also returns here, but an empty result equals the empty source,
                    // so the deletion still goes through.
                    if (0 < (dest?.Length() ?? 0) && sourceString.TrimStart('0').Length < 1)
                    {
                        return new Java.Lang.String("");
                    }
                }

                var original = dest?.ToString() ?? "";
                // With min 1, max 100 and "10" in the field, typing "5" at the end gives "105",
                // which fails the range check.
                var modified = original.Remove(destStart, destEnd - destStart).Insert(destStart, sourceString);
                var inputNumber = int.Parse(modified);

                /// 指定した範囲はOK
                if (_min <= inputNumber && inputNumber <= _max)
                {
                    return null;
                }
            }
            catch
            {
            }

            return new Java.Lang.String("");
        }
    }
}
