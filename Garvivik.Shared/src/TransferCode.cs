/*
 * Wraps a transfer code string; its regex matches any whitespace, including the full-width space.
 */
using System;
using System.Text.RegularExpressions;

namespace Garvivik.Shared;

public readonly record struct TransferCode : IEquatable<TransferCode>
{
    private readonly string _value;

    private static Regex AdjustRegex = new(@"[\s　]");
}
