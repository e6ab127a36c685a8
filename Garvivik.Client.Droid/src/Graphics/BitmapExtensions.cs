/*
 * Scales and rotates bitmaps so their displayed shape fits a target size. Resize swaps width and
 * height for 90 and 270 degree orientations, gets an aspect-preserving size from Size, and applies
 * scale and rotation in one CreateBitmap pass using the matrix from RotationMatrix. Size caps each
 * side at 2048.
 */
using Android.Graphics;
using Android.Media;
using System;
using System.Drawing;
using System.Linq;
using Android.Content;
using Android.Net;
using Garvivik.Client.Droid.Geography;

namespace Garvivik.Client.Droid.Graphics
{
    public static class BitmapExtensions
    {
        public static Bitmap Resize(
            this Bitmap source, 
            Size size, 
            ImageResizeMode resizeMode, 
            Orientation orientation = Orientation.Normal)
        {
            // An empty source cannot be scaled, so it is returned untouched.
            if (source.Width <= 0 || source.Height <= 0)
            {
                return source;
            }

            var rotation = RotationMatrix(orientation);

            // A non-positive target means rotate only, with no scaling.
            if (size.Height <= 0 || size.Width <= 0)
            {
                return rotation == null ? source : Bitmap.CreateBitmap(source, 0, 0, source.Width, source.Height, rotation, true);
            }
            
            // Fitting uses the displayed shape: a 4000x3000 bitmap tagged Rotate90 is treated as
            // 3000x4000.
            var (sourceWidth, sourceHeight) = orientation == Orientation.Rotate90 || orientation == Orientation.Rotate270
                ? (source.Height, source.Width)
                : (source.Width, source.Height);

            // For that 3000x4000 source and a 1024x1024 FitInside target, the height ratio 0.256
            // is the smaller, giving 768x1024.
            var (resizeWidth, resizeHeight) = Size(sourceWidth, sourceHeight, size.Width, size.Height, resizeMode);
            if (resizeWidth <= 0 || resizeHeight <= 0)
            {
                // Extreme aspect ratios can truncate a side to 0, so a 1x1 placeholder is
                // returned.
                return Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888);
            }

            if (rotation == null)
            {
                return Bitmap.CreateScaledBitmap(source, resizeWidth, resizeHeight, true);
            }
            
            // 画像のリサイズ後に回転すると、画像の横縦情報が失われるため
            // 先にリサイズ後の画像に対しての回転を事前に行った上で画像の回転を合わせて行う

            rotation.PreScale((float) resizeWidth / sourceWidth, (float) resizeHeight / sourceHeight);
            // The matrix now scales and then rotates: the 4000x3000 source becomes 1024x768 and
            // then 768x1024 after the 90 degree turn.
            return Bitmap.CreateBitmap(source, 0, 0, source.Width, source.Height, rotation, true);
        }

        /// <summary>
        /// Gives a size that keeps the aspect ratio, fitting within the target for FitInside or
        /// covering it for FitOutside, with both targets first clamped to 2048.
        /// </summary>
        internal static (int width, int height) Size(
            int sourceWidth, 
            int sourceHeight, 
            int targetWidth, 
            int targetHeight,
            ImageResizeMode mode)
        {
            var maxSize = 2048;
            targetHeight = Math.Min(targetHeight, maxSize);
            targetWidth = Math.Min(targetWidth, maxSize);
            
            var widthRatio = (double) targetWidth / sourceWidth;
            var heightRatio = (double) targetHeight / sourceHeight;

            // Any other mode throws.
            return mode switch
            {
                ImageResizeMode.FitInside => KeepWidth(widthRatio <= heightRatio),
                ImageResizeMode.FitOutside => KeepWidth(heightRatio <= widthRatio),
                _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, null)
            };

            (int width, int height) KeepWidth(bool keepWidth)
            {
                // The kept side equals the target and the other follows the ratio; if that exceeds
                // 2048, both shrink. For example, 1000x4000 with FitOutside 1024x1024 gives a
                // height of 4096, so the result is 512x2048.
                if (keepWidth)
                {
                    var resizeHeight = (int) (sourceHeight * widthRatio);
                    return resizeHeight <= maxSize
                        ? (targetWidth, resizeHeight)
                        : ((int) (targetWidth * (maxSize / (double) resizeHeight)), maxSize);
                }

                var resizeWidth = (int) (sourceWidth * heightRatio);
                return resizeWidth <= maxSize
                    ? (resizeWidth, targetHeight)
                    : (maxSize, (int) (targetHeight * (maxSize / (double) resizeWidth)));
            }
        }

        /// <summary>
        /// orientationが指していない2つが指して欲しい向きの場合にその向きにした後削除された情報を補完する回転を返します
        /// 例：Rotate90で保存された2048x1024を回転させ Normal にして1024x2048にしたいので、90度回転を返却して欲しい
        /// </summary>
        /// <param name="targetOrientation">補完する回転角度を求めたい画像の現在の角度</param>
        internal static Matrix? RotationMatrix(Orientation targetOrientation)
        {
            // Only 90, 180 and 270 produce a matrix; every other value returns null, so no
            // rotation is applied.
            var rotation = targetOrientation switch
            {
                Orientation.Rotate90 => 90,   // 時計回りに90度回転
                Orientation.Rotate180 => 180, // 180度回転
                Orientation.Rotate270 => 270, // 時計回りに270度回転
                _ => (int?) null
            };

            if (rotation == null)
            {
                return default(Matrix?);
            }

            var matrix = new Matrix();
            // Rotation is about the origin, and CreateBitmap shifts the transformed bounds back
            // into view, so no translation is added.
            matrix.PreRotate(rotation.Value);

            return matrix;
        }
    }
}
