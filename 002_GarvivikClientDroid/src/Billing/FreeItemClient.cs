using Android.App;
using Garvivik.Shared;
using Garvivik.Client.Logics.Entities;
using Garvivik.Client.Editors;
using Garvivik.Client.Logics;
using System.Reactive;
using System.Runtime.CompilerServices;
using Garvivik.Client.Logics.Procedures.StampShop.Reward;
using System.Text.Json;
using Garvivik.Client.Logics.Procedures.Billing.ItemClient.FreeItem;
using Garvivik.Client.Logics.Procedures.StampShop.StampGrant;
using Garvivik.Client.Logics.Entities.StampShop;
using Core = Android.Net;
using Android.Widget;

namespace Garvivik.Client.Droid.Billing
{
    /// <summary>
    /// Declares no members and holds no state.
    /// </summary>
    public class FreeItemClient
    {
    }
}
