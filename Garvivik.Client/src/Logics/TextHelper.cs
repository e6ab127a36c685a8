/*
 * Replaces CRLF line breaks with the platform's newline; null passes through unchanged.
 */
namespace Garvivik.Client.Logics
{
    public static class TextHelper
    {
        public static string? CorrectLineBreak(string? value)
            => value?.Replace("\r\n", System.Environment.NewLine);
    }
}
