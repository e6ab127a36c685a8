/*
 * Descriptor of an installable package: id, name, built-in flag, and a package version kept apart
 * from an asset version.
 */
using System;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Mio;
using JetBrains.Annotations;

namespace Garvivik.Client.Packaging
{
    public interface IGarvivikPackage
    {
        PackageId PackageId { get; }
        int Version { get; }
        string Name { get; }
        bool IsBuiltin { get; }
        int AssetVersion { get; }
    }

    /// <summary>
    /// パッケージとして扱うファイルの種別
    /// </summary>
    public enum PackageType
    {
        // Stampは削除したため、Themeは2
        Theme = 2,
    }
}
