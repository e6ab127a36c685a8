/*
 * Classifies image MIME types: only JPEG counts as carrying Exif, JPEG and PNG are supported, and
 * each of the two maps to a file extension.
 */
using System;

namespace Garvivik.Client.Droid.Graphics
{
    public static class ImageMimeTypeHelper
    {
        public const string JpegMimeType = "image/jpeg";
        public const string PngMimeType = "image/png";

        public static bool IsExifImplementType(this string mimeType)
        {
            return mimeType.ToLower() == JpegMimeType;
        }

        public static bool IsSupportedMimeType(this string mimeType)
        {
            // Unlike the other two methods, this comparison is case-sensitive, so "IMAGE/PNG" is
            // reported as unsupported.
            return mimeType == JpegMimeType || mimeType == PngMimeType;
        }

        public static string GetExtension(string mimeType)
        {
            switch (mimeType.ToLower())
            {
                case JpegMimeType:
                    return "jpg";
                    
                case PngMimeType:
                    return "png";
            }
            
            // Any other type, such as "image/gif", throws instead of getting a default extension.
            throw new ArgumentException("対応していないMimeTypeです");
        }
    }
}
