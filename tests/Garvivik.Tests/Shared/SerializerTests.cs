/*
 * Checks the JSON that Serializer writes and reads. Ids are plain numbers, dates and colors use
 * their wire forms, and default values are left out. Input from other sources is read leniently.
 * Unsent and null request properties stay apart through an Lz4 sync pack. Log output must drop
 * secret values and show dates in readable form.
 */
using System;
using System.Linq;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Requests.Synchronization;
using Garvivik.Shared.Responses.Synchronization;
using Garvivik.Shared.Serialization;
using Garvivik.Shared.Serialization.Lz4;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Garvivik.Tests.Shared
{
    /// <summary>
    /// The JSON the API client sends and reads goes through Serializer (GarvivikHttpClient).
    /// </summary>
    public class SerializerTests
    {
        [Fact]
        public void ResponseValuesRoundTripInTheirWireForms()
        {
            // A ScheduleId of 9,000,000,001 is larger than an int can hold, so the test checks
            // that it is written and read as a 64-bit number.
            var sent = new ScheduleResponse
            {
                ScheduleId = new ScheduleId(9_000_000_001),
                CalendarId = new CalendarId(7),
                CreatorUserId = new UserId(42),
                StartsAt = new UserDateTime(2026, 12, 31, 23, 30),
                EndsAt = new UserDateTime(2027, 1, 1, 0, 30),
                Color = Color.FromRgba(0x10, 0x38, 0x95, 0xFF),
                AttachmentFileSetId = null,
                ClientCreatedAt = new JstClientDateTime(new DateTimeOffset(2026, 12, 13, 8, 0, 0, 123, DateTimeUtil.JstOffset)),
                ClientDeletedAt = new JstClientDateTime(2027, 1, 2),
            };

            var json = Serializer.Serialize(sent);
            var tree = JObject.Parse(json);
            Assert.Equal(JTokenType.Integer, tree["ScheduleId"].Type);
            Assert.Equal(9_000_000_001L, (long)tree["ScheduleId"]);
            // The creation time is written as the string from Serialize<string>, not as a JSON
            // date.
            Assert.Equal(sent.ClientCreatedAt.Serialize<string>(), (string)tree["ClientCreatedAt"]);
            // Color is written as hex with alpha first: FromRgba(0x10, 0x38, 0x95, 0xFF) becomes
            // FF followed by 103895.
            Assert.Equal("#FF103895", (string)tree["Color"]);
            Assert.Null(tree["AttachmentFileSetId"]); // default values are left out

            var back = Serializer.Deserialize<ScheduleResponse>(json);
            Assert.Equal(sent.ScheduleId, back.ScheduleId);
            Assert.Equal(sent.CreatorUserId, back.CreatorUserId);
            Assert.Equal(sent.StartsAt, back.StartsAt);
            Assert.Equal(sent.EndsAt, back.EndsAt);
            Assert.Equal(sent.Color, back.Color);
            Assert.Null(back.AttachmentFileSetId);
            Assert.Equal(sent.ClientCreatedAt, back.ClientCreatedAt);
            Assert.Equal(sent.ClientDeletedAt, back.ClientDeletedAt);
        }

        [Fact]
        public void ExplicitNullIdsAndNumbersFromOtherServersAreRead()
        {
            // ClientCreatedAt arrives here as a JSON number rather than the usual string, and it
            // must read as the same value as that number's text.
            var back = Serializer.Deserialize<ScheduleResponse>(
                "{\"ScheduleId\":5,\"AttachmentFileSetId\":null,\"ClientCreatedAt\":63700000000000000}");
            Assert.Equal(new ScheduleId(5), back.ScheduleId);
            Assert.Null(back.AttachmentFileSetId);
            Assert.Equal(JstClientDateTime.Deserialize("63700000000000000"), back.ClientCreatedAt);

            // A null for a non-nullable date is an error rather than a default value.
            Assert.Throws<JsonSerializationException>(() => Serializer.Deserialize<ScheduleResponse>("{\"ClientCreatedAt\":null}"));
        }

        /// <summary>
        /// A sync pack is a SyncRequest as JSON wrapped by Lz4Helper; a property that was not
        /// sent must stay apart from one sent as null, or the server would clear values.
        /// </summary>
        [Fact]
        public void SyncPackKeepsUnsentApartFromNull()
        {
            // Title is never set, so it stays unsent, while AttachmentFileSetId is set explicitly
            // to null.
            var schedule = new ScheduleRequest
            {
                ScheduleId = new ScheduleId(11),
                StartsAt = new RequestProperty<UserDateTime>(new UserDateTime(2026, 12, 24, 18)),
                Color = new RequestProperty<Color?>(KnownColors.White),
                AttachmentFileSetId = new RequestProperty<AttachmentFileSetId?>(null),
                ClientUpdatedAt = new JstClientDateTime(2026, 12, 13),
            };
            var pack = Lz4Helper.Compress(Serializer.Serialize(new SyncRequest { Schedules = new[] { schedule } }));

            var json = Lz4Helper.DecompressToString(pack);
            var sent = (JObject)JObject.Parse(json)["Schedules"][0];
            // An unsent property is left out of the JSON, while an explicit null is written as
            // JSON null.
            Assert.False(sent.ContainsKey("Title"));
            Assert.Equal(JTokenType.Null, sent["AttachmentFileSetId"].Type);

            var back = Serializer.Deserialize<SyncRequest>(json).Schedules.Single();
            Assert.Equal(schedule.ScheduleId, back.ScheduleId);
            // After reading, HasValue tells the two apart: false for the unsent Title, and true
            // with a null value for the attachment id.
            Assert.False(back.Title.HasValue);
            Assert.True(back.AttachmentFileSetId.HasValue);
            Assert.Null(back.AttachmentFileSetId.Value);
            Assert.Equal(schedule.StartsAt, back.StartsAt);
            Assert.Equal(schedule.Color, back.Color);
            Assert.Equal(schedule.ClientUpdatedAt, back.ClientUpdatedAt);
        }

        [Fact]
        public void LogOutputHidesSecretsAndShowsReadableDates()
        {
            var request = new LoginRequest
            {
                ScreenNameOrEmailAddress = "someone@example.com",
                Password = new Password("s3cret-pass"),
                DeviceName = new DeviceName("Pixel 9", "Hanako's phone"),
            };

            // Plain serialization carries the password and the device's second name in full. Only
            // the log form hides them, and it keeps the device's first name.
            Assert.Contains("s3cret-pass", Serializer.Serialize(request));
            Assert.Contains("Hanako's phone", Serializer.Serialize(request));
            var log = Serializer.SerializeForLog(request);
            Assert.DoesNotContain("s3cret-pass", log);
            Assert.DoesNotContain("Hanako", log);
            Assert.Contains("Pixel 9", log);

            var response = new ScheduleResponse { StartsAt = new UserDateTime(2026, 12, 31, 23, 30, 5) };
            // In logs a UserDateTime appears as year/month/day and time, here 2026/12/31 23:30:05,
            // not in its wire form.
            Assert.Contains("\"2026/12/31 23:30:05\"", Serializer.SerializeForLog(response));

            var unsent = Serializer.SerializeForLog(new UserClientRequest());
            // An unsent property shows as "(no value)" in the log. The RequestPropertyConverter
            // used on its own with JsonConvert refuses to write it and throws
            // NotSupportedException.
            Assert.Contains("\"DeviceName\":\"(no value)\"", unsent);
            Assert.Throws<NotSupportedException>(() => JsonConvert.SerializeObject(
                new UserClientRequest(), new Garvivik.Shared.Serialization.Json.RequestPropertyConverter()));
        }
    }
}
