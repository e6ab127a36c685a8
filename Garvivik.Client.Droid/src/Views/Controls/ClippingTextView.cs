/*
 * Keeps the stored text trimmed to what the line limit can show. The Text setter drops lines
 * beyond MaxLines, and OnLayout cuts the text after the last shown line or just past that line's
 * ellipsis start. Both steps run only when a line limit is set and ellipsizing is off or at the
 * end.
 */
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Widget;
using System;
using System.Linq;

namespace Garvivik.Client.Droid.Views.Controls
{
    /// <summary>
    /// テキストをクリップ可能な <see cref="TextView"/> です。
    /// </summary>
    [global::Android.Runtime.Register("jp/co/garvivik/views/controls/ClippingTextView")]
    public class ClippingTextView : TextView
    {
        /// <summary>
        /// 初期化します。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        /// <param name="attrs">属性です。</param>
        public ClippingTextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        { }

        /// <inheritdoc />
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            if (IsSetMaxLines && (Ellipsize == null || Ellipsize == TextUtils.TruncateAt.End))
            {
                if (base.Text != null && Layout != null)
                {
                    // The last shown line is the smaller of MaxLines and LineCount. When that line
                    // is ellipsized, the cut is at line start plus ellipsis offset plus 3
                    // characters; otherwise it is at the line end.
                    var lineIndex = Math.Min(MaxLines, LineCount) - 1;
                    var ellipsisStart = Layout.GetEllipsisStart(lineIndex);
                    var ellipsedTextEnd = ellipsisStart == 0
                        ? Layout.GetLineEnd(lineIndex)
                        : (Layout.GetLineStart(lineIndex) + ellipsisStart + 3);
                    if (ellipsedTextEnd < base.Text.Length)
                    {
                        base.Text = base.Text.Substring(0, ellipsedTextEnd);
                    }
                }
            }
            base.OnLayout(changed, left, top, right, bottom);
        }

        /// <inheritdoc />
        public new string Text
        {
            get { return base.Text; }
            set
            {
                // This property hides the base one rather than overriding it, so text assigned
                // through a TextView reference skips this trimming.
                if (!IsSetMaxLines || value == null || (Ellipsize != null && Ellipsize != TextUtils.TruncateAt.End))
                {
                    base.Text = value;
                }
                else
                {
                    // Only hard line breaks count here: with MaxLines 2, "a\nb\nc" becomes "a\nb".
                    // Wrapped lines are left to OnLayout.
                    base.Text = string.Join("\n", value.Split("\n").Take(MaxLines));
                }
            }
        }

        /// <summary>
        /// A MaxLines of zero or less, or of int.MaxValue, counts as no limit.
        /// </summary>
        private bool IsSetMaxLines => 0 < MaxLines && MaxLines < int.MaxValue;
    }
}
