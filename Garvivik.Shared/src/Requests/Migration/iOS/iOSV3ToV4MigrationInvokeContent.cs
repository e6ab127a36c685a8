/*
 * Pairs the client request with the old app's user defaults. Unlike the Android form, the map is
 * an IDictionary and is handled by UserDefaultsValueStringConverter.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Migration.iOS
{
    public class iOSV3ToV4MigrationInvokeContent
    {
        // クライアント情報
        public RenewClientRequest Client { get; set; }

        // ユーザー基本設定
        [JsonConverter(typeof(UserDefaultsValueStringConverter))]
        public IDictionary<string, object> UserDefaults { get; set; }
    }
}
