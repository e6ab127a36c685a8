// Stands in for the app's API server: its database. A plain in-memory store of users, clients,
// synced objects, attachments and received reports, optionally saved as JSON to a data file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Garvivik.Shared.Serialization;
using Newtonsoft.Json;

namespace GarvivikApi
{
    public class UserRecord
    {
        public long UserId { get; set; }
        public string EmailAddress { get; set; }
        public string ScreenName { get; set; }
        public string Name { get; set; }
        public string PasswordHash { get; set; }
        public int RegistrationType { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }
        public DateTimeOffset? RegisteredAt { get; set; }
    }

    public class ClientRecord
    {
        public long UserClientId { get; set; }
        public long UserId { get; set; }
        public string Token { get; set; }
        public bool Revoked { get; set; }
        public int DeviceType { get; set; }
        public int DeviceAttribute { get; set; }
        public string DeviceModelName { get; set; }
        public string DevicePersonalName { get; set; }
        public string OS { get; set; }
        public string OSVersion { get; set; }
        public string AppVersion { get; set; }
        public string PushNotificationToken { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }

        /// <summary>Highest object sequence this client has confirmed receiving (outbound sync).</summary>
        public long ReceivedSeq { get; set; }

        /// <summary>Server directives waiting to go out with this client's next response.</summary>
        public List<string> PendingDirectives { get; set; } = new List<string>();
    }

    /// <summary>One synced object of a user, kept as the JSON of its response type.</summary>
    public class ObjectRecord
    {
        public long UserId { get; set; }
        public string Kind { get; set; }
        public string Id { get; set; }
        public string Json { get; set; }
        public long Seq { get; set; }
        public long WriterClientId { get; set; }
    }

    public class FileRecord
    {
        public long AttachmentFileId { get; set; }
        public long UserId { get; set; }
        public string FileName { get; set; }
        public string MimeType { get; set; }
        public byte[] Content { get; set; }
        public DateTimeOffset UploadedAt { get; set; }
    }

    public class PendingUpload
    {
        public string Key { get; set; }
        public long UserClientId { get; set; }
        public int Index { get; set; }
        public string MimeType { get; set; }
        public long DeclaredSize { get; set; }
        public byte[] Content { get; set; }
    }

    /// <summary>Something the server was told and keeps: a report, an inquiry, an uploaded log, a mail it would have sent.</summary>
    public class ReceivedRecord
    {
        public long Id { get; set; }
        public string Kind { get; set; }
        public long? UserId { get; set; }
        public DateTimeOffset ReceivedAt { get; set; }
        public string Content { get; set; }
    }

    public class Store
    {
        public long NextServerId { get; set; } = 1000;
        public long NextSeq { get; set; }
        public List<UserRecord> Users { get; set; } = new List<UserRecord>();
        public List<ClientRecord> Clients { get; set; } = new List<ClientRecord>();
        public Dictionary<string, ObjectRecord> Objects { get; set; } = new Dictionary<string, ObjectRecord>();
        public List<FileRecord> Files { get; set; } = new List<FileRecord>();
        public List<PendingUpload> PendingUploads { get; set; } = new List<PendingUpload>();
        public List<ReceivedRecord> Received { get; set; } = new List<ReceivedRecord>();

        [JsonIgnore] public string DataPath { get; private set; }

        public static Store Open(string dataPath)
        {
            var store = !string.IsNullOrEmpty(dataPath) && File.Exists(dataPath)
                ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(dataPath)) ?? new Store()
                : new Store();
            store.DataPath = dataPath;
            return store;
        }

        public void Save()
        {
            if (string.IsNullOrEmpty(DataPath)) return;
            var dir = Path.GetDirectoryName(Path.GetFullPath(DataPath));
            Directory.CreateDirectory(dir);
            var temp = DataPath + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(this));
            File.Move(temp, DataPath, true);
        }

        public long IssueIds(int count)
        {
            var first = NextServerId;
            NextServerId += Math.Max(count, 0);
            return first;
        }

        public UserRecord FindUser(long userId) => Users.FirstOrDefault(x => x.UserId == userId);

        public ClientRecord FindClientByToken(string token)
            => token == null ? null : Clients.FirstOrDefault(x => !x.Revoked && x.Token == token);

        public static string ObjectKey(string kind, string id) => kind + "/" + id;

        public ObjectRecord FindObject(string kind, string id)
            => Objects.TryGetValue(ObjectKey(kind, id), out var record) ? record : null;

        public void PutObject(long userId, long writerClientId, string kind, string id, string json)
        {
            Objects[ObjectKey(kind, id)] = new ObjectRecord
            {
                UserId = userId, Kind = kind, Id = id, Json = json, Seq = ++NextSeq, WriterClientId = writerClientId,
            };
        }

        /// <summary>
        /// The statuses a user holds (plan, stamp set, theme), kept as objects of the kind named
        /// after the sync reply's list (SyncResponse.UserThemeStatuses, ...), oldest first.
        /// </summary>
        public T[] Statuses<T>(long userId, string kind)
            => Objects.Values.Where(x => x.UserId == userId && x.Kind == kind).OrderBy(x => x.Seq)
                .Select(x => Serializer.Deserialize<T>(x.Json)).ToArray();

        public void Record(string kind, long? userId, string content)
        {
            Received.Add(new ReceivedRecord
            {
                Id = Received.Count + 1, Kind = kind, UserId = userId, ReceivedAt = DateTimeOffset.UtcNow, Content = content,
            });
        }

        public static string NewToken()
            => Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();

        public static string HashPassword(string password)
        {
            var salt = RandomNumberGenerator.GetBytes(16);
            var hash = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password ?? ""), salt, 10000, HashAlgorithmName.SHA256, 32);
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(hash);
        }

        public static bool VerifyPassword(string password, string stored)
        {
            if (string.IsNullOrEmpty(stored) || string.IsNullOrEmpty(password)) return false;
            var parts = stored.Split(':');
            var salt = Convert.FromBase64String(parts[0]);
            var hash = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, 10000, HashAlgorithmName.SHA256, 32);
            return CryptographicOperations.FixedTimeEquals(hash, Convert.FromBase64String(parts[1]));
        }
    }
}
