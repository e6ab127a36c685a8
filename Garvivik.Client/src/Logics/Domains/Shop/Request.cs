/*
 * Client-side state enums for the stamp and theme shops: downloaded and applied flags for an item,
 * and load states for list and detail screens.
 */
using System;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Packaging;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Stamp;
using Garvivik.Client.Logics.Domains.Theme;
using Mio;

namespace Garvivik.Client.Logics.Domains.Shop
{
    /// <summary>
    /// Bit flags, so an item both downloaded and applied has the value 0x3.
    /// </summary>
    [Flags]
    public enum ShopItemClientStatus
    {
        None = 0x0,
        Downloaded = 0x1,
        Applied = 0x2,
    }

    public enum StampShopState
    {
        Initial,
        Loading,
        Loaded,
        Offline,
    }

    public enum StampShopDetailState
    {
        Initial,
        Loading,
        Loaded,
        Offline,
        Purchasing,
    }

    public enum ThemeShopState
    {
        Initial,
        Loading,
        Loaded,
        Offline,
    }

    /// <summary>
    /// Purchasing comes before Offline here but after it in StampShopDetailState, so numbers differ
    /// between the two enums.
    /// </summary>
    public enum ThemeShopDetailState
    {
        Initial,
        Loading,
        Loaded,
        Purchasing,
        Offline,
    }
}
