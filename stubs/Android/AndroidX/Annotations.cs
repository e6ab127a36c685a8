// Stands in for the AndroidX annotation library (AndroidX.Annotations): marker attributes only.
using System;

namespace AndroidX.Annotations
{
    /// <summary>
    /// Each attribute applies to any target and carries no values, so only its presence can be
    /// read.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)] public sealed class StringResAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class DrawableResAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class AttrResAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class IdResAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class StyleResAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class LayoutResAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class DimenResAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class ColorResAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class AnimResAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class ColorIntAttribute : Attribute { }
}
