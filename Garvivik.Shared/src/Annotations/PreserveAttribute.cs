/*
 * Marker attribute with one AllMembers flag; the request classes set it true.
 */
using System;

namespace Garvivik.Shared.Annotations;

public sealed class PreserveAttribute : Attribute
{
    public bool AllMembers;
};
