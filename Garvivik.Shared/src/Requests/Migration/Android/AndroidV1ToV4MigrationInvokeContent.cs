/*
 * Pairs the client request with the old app's SharedPreferences, held as a string-keyed map of
 * untyped values that MigrationUserDefaultsValueStringConverter handles during JSON conversion.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Migration.Android
{
    public class AndroidV1ToV4MigrationInvokeContent
    {
        // クライアント情報
        public RenewClientRequest Client { get; set; }

        // SharedPreferences
        [JsonConverter(typeof(MigrationUserDefaultsValueStringConverter))]
        public Dictionary<string, object> SharedPreferences { get; set; }
    }
}
