#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

namespace MessagePack.Formatters.Garvivik.Client.Droid.Serialization.MasterData {

  using System;
  using MessagePack;
    /// <summary>
    /// Maps AdDisplayRatioMasterMessagePackObject to a 7-element array: four ints at positions 0 to
    /// 3, then the created, updated and deleted timestamps at positions 4 to 6.
    /// </summary>
    public sealed class AdDisplayRatioMasterMessagePackObjectFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Garvivik.Client.Droid.Serialization.MasterData.AdDisplayRatioMasterMessagePackObject>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Garvivik.Client.Droid.Serialization.MasterData.AdDisplayRatioMasterMessagePackObject value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A null record becomes a single nil token with no array after it, and Deserialize
            // turns that token back into null.
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // The resolver is fetched once and reused for the three timestamp writes below.
            var formatterResolver = options.Resolver;
            // The count written here must equal the number of writes that follow, because a reader
            // relies on it to know where this record ends and the next value begins.
            writer.WriteArrayHeader(7);
            // Ints go straight to the writer, which picks the smallest MessagePack integer
            // encoding for the value; for example, a Ratio of 50 fits in a single positive fixint
            // byte.
            writer.Write(value.AdDisplayRatioId);
            writer.Write(value.DeviceType);
            writer.Write(value.AdType);
            writer.Write(value.Ratio);
            // Timestamps are delegated to the resolver's formatter so that the DateTimeOffset
            // encoding chosen by the options applies, and GetFormatterWithVerify throws if the
            // resolver has no formatter for the type.
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.ServerCreatedAt, options);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.ServerUpdatedAt, options);
            // The nullable formatter writes nil when ServerDeletedAt has no value, so a record
            // that is not deleted still fills position 6.
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset?>().Serialize(ref writer, value.ServerDeletedAt, options);
        }

        public global::Garvivik.Client.Droid.Serialization.MasterData.AdDisplayRatioMasterMessagePackObject Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A nil token stands for a null record and is consumed here, so nothing more of this
            // record is read.
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep raises the reader's nesting depth and throws once it passes the maximum
            // depth set in the options; the matching decrement comes just before the return.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // ReadArrayHeader throws if the next token is not an array, so a record encoded as a
            // map is rejected here rather than misread.
            var length = reader.ReadArrayHeader();
            // The locals start at their defaults, so any position missing from a short array
            // leaves its property at 0, default(DateTimeOffset) or null.
            var __AdDisplayRatioId__ = default(int);
            var __DeviceType__ = default(int);
            var __AdType__ = default(int);
            var __Ratio__ = default(int);
            var __ServerCreatedAt__ = default(global::System.DateTimeOffset);
            var __ServerUpdatedAt__ = default(global::System.DateTimeOffset);
            var __ServerDeletedAt__ = default(global::System.DateTimeOffset?);

            // Walks every element the sender wrote, and position i alone selects the property; for
            // example, a 9-element array fills positions 0 to 6 and skips the last two.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __AdDisplayRatioId__ = reader.ReadInt32();
                        break;
                    case 1:
                        __DeviceType__ = reader.ReadInt32();
                        break;
                    case 2:
                        __AdType__ = reader.ReadInt32();
                        break;
                    case 3:
                        __Ratio__ = reader.ReadInt32();
                        break;
                    case 4:
                        __ServerCreatedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 5:
                        __ServerUpdatedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 6:
                        __ServerDeletedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset?>().Deserialize(ref reader, options);
                        break;
                    // Unknown trailing positions are skipped whole, including any nested content,
                    // so the reader stays aligned with whatever follows this record.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // The object is created only after every element has been read, through the
            // parameterless constructor and the property setters.
            var ____result = new global::Garvivik.Client.Droid.Serialization.MasterData.AdDisplayRatioMasterMessagePackObject();
            ____result.AdDisplayRatioId = __AdDisplayRatioId__;
            ____result.DeviceType = __DeviceType__;
            ____result.AdType = __AdType__;
            ____result.Ratio = __Ratio__;
            ____result.ServerCreatedAt = __ServerCreatedAt__;
            ____result.ServerUpdatedAt = __ServerUpdatedAt__;
            ____result.ServerDeletedAt = __ServerDeletedAt__;
            // Undoes the DepthStep above so that the next sibling record is measured from the same
            // depth.
            reader.Depth--;
            return ____result;
        }
    }

}

namespace MessagePack.Formatters.Garvivik.Client.Droid.Serialization.MasterData {

  using System;
  using MessagePack;
    /// <summary>
    /// Same positional scheme with seven elements; Timestamp at position 2 sits between the ints
    /// Category and InquiryIntervalMinutes, ahead of the three server timestamps.
    /// </summary>
    public sealed class MasterNotificationFeedMasterMessagePackObjectFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Garvivik.Client.Droid.Serialization.MasterData.MasterNotificationFeedMasterMessagePackObject>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Garvivik.Client.Droid.Serialization.MasterData.MasterNotificationFeedMasterMessagePackObject value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Null becomes nil, matching the TryReadNil check in Deserialize.
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // Seven writes follow; inserting a property anywhere but the end would shift every
            // later position, and arrays written under the old order would then be read into the
            // wrong properties.
            writer.WriteArrayHeader(7);
            writer.Write(value.MasterNotificationFeedMasterId);
            writer.Write(value.Category);
            // Timestamp goes through the same resolver formatter as the server timestamps, so all
            // four share one encoding.
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.Timestamp, options);
            // InquiryIntervalMinutes is written as a plain int, with no unit conversion here.
            writer.Write(value.InquiryIntervalMinutes);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.ServerCreatedAt, options);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.ServerUpdatedAt, options);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset?>().Serialize(ref writer, value.ServerDeletedAt, options);
        }

        public global::Garvivik.Client.Droid.Serialization.MasterData.MasterNotificationFeedMasterMessagePackObject Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Counts this record toward the reader's nesting limit, as every Deserialize in this
            // file does.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // The length comes from the data, not from this class, so it can be smaller or larger
            // than the seven written above.
            var length = reader.ReadArrayHeader();
            var __MasterNotificationFeedMasterId__ = default(int);
            var __Category__ = default(int);
            var __Timestamp__ = default(global::System.DateTimeOffset);
            // If the array stops before position 3, InquiryIntervalMinutes stays 0.
            var __InquiryIntervalMinutes__ = default(int);
            var __ServerCreatedAt__ = default(global::System.DateTimeOffset);
            var __ServerUpdatedAt__ = default(global::System.DateTimeOffset);
            var __ServerDeletedAt__ = default(global::System.DateTimeOffset?);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __MasterNotificationFeedMasterId__ = reader.ReadInt32();
                        break;
                    case 1:
                        __Category__ = reader.ReadInt32();
                        break;
                    case 2:
                        // Position 2 must be read with the same DateTimeOffset formatter that
                        // Serialize used, or the reader falls out of step with the data.
                        __Timestamp__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 3:
                        __InquiryIntervalMinutes__ = reader.ReadInt32();
                        break;
                    case 4:
                        __ServerCreatedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 5:
                        __ServerUpdatedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 6:
                        __ServerDeletedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset?>().Deserialize(ref reader, options);
                        break;
                    // Positions from 7 onward are read past and dropped.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Properties are assigned in the same order as the cases, though the order of these
            // setters has no effect on the wire.
            var ____result = new global::Garvivik.Client.Droid.Serialization.MasterData.MasterNotificationFeedMasterMessagePackObject();
            ____result.MasterNotificationFeedMasterId = __MasterNotificationFeedMasterId__;
            ____result.Category = __Category__;
            ____result.Timestamp = __Timestamp__;
            ____result.InquiryIntervalMinutes = __InquiryIntervalMinutes__;
            ____result.ServerCreatedAt = __ServerCreatedAt__;
            ____result.ServerUpdatedAt = __ServerUpdatedAt__;
            ____result.ServerDeletedAt = __ServerDeletedAt__;
            // Restores the depth that DepthStep raised.
            reader.Depth--;
            return ____result;
        }
    }

}

namespace MessagePack.Formatters.Garvivik.Client.Droid.Serialization.MasterData {

  using System;
  using MessagePack;
    /// <summary>
    /// Maps PlanFeatureMapMasterMessagePackObject to a 6-element array: three int ids or codes at
    /// positions 0 to 2, then the three server timestamps at positions 3 to 5.
    /// </summary>
    public sealed class PlanFeatureMapMasterMessagePackObjectFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Garvivik.Client.Droid.Serialization.MasterData.PlanFeatureMapMasterMessagePackObject>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Garvivik.Client.Droid.Serialization.MasterData.PlanFeatureMapMasterMessagePackObject value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // With only three ints before the timestamps, the server timestamps start at position
            // 3 here, not at position 4 as in the two formatters above.
            writer.WriteArrayHeader(6);
            writer.Write(value.PlanFeatureMapId);
            writer.Write(value.PlanId);
            writer.Write(value.Feature);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.ServerCreatedAt, options);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.ServerUpdatedAt, options);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset?>().Serialize(ref writer, value.ServerDeletedAt, options);
        }

        public global::Garvivik.Client.Droid.Serialization.MasterData.PlanFeatureMapMasterMessagePackObject Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Adds one level of nesting to the reader for this record; it is removed at the end of
            // the method.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // A 3-element array, for example, fills PlanFeatureMapId, PlanId and Feature and
            // leaves all three timestamps at their defaults.
            var length = reader.ReadArrayHeader();
            var __PlanFeatureMapId__ = default(int);
            var __PlanId__ = default(int);
            var __Feature__ = default(int);
            var __ServerCreatedAt__ = default(global::System.DateTimeOffset);
            var __ServerUpdatedAt__ = default(global::System.DateTimeOffset);
            var __ServerDeletedAt__ = default(global::System.DateTimeOffset?);

            // Reading is driven by the sender's count, not by the six positions this class knows.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __PlanFeatureMapId__ = reader.ReadInt32();
                        break;
                    case 1:
                        __PlanId__ = reader.ReadInt32();
                        break;
                    case 2:
                        __Feature__ = reader.ReadInt32();
                        break;
                    case 3:
                        __ServerCreatedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 4:
                        __ServerUpdatedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 5:
                        __ServerDeletedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset?>().Deserialize(ref reader, options);
                        break;
                    // Positions 6 and above are skipped so that a longer array still leaves the
                    // reader at the start of the next value.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Built only after the loop so that no partly filled object is exposed.
            var ____result = new global::Garvivik.Client.Droid.Serialization.MasterData.PlanFeatureMapMasterMessagePackObject();
            ____result.PlanFeatureMapId = __PlanFeatureMapId__;
            ____result.PlanId = __PlanId__;
            ____result.Feature = __Feature__;
            ____result.ServerCreatedAt = __ServerCreatedAt__;
            ____result.ServerUpdatedAt = __ServerUpdatedAt__;
            ____result.ServerDeletedAt = __ServerDeletedAt__;
            // Restores the depth that DepthStep raised.
            reader.Depth--;
            return ____result;
        }
    }

}

namespace MessagePack.Formatters.Garvivik.Client.Droid.Serialization.MasterData {

  using System;
  using MessagePack;
    /// <summary>
    /// Maps PlanMasterMessagePackObject to an 8-element array that holds a string Name at position
    /// 1 and a long AttachmentSizeQuota at position 4, between the int fields and the three
    /// timestamps.
    /// </summary>
    public sealed class PlanMasterMessagePackObjectFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Garvivik.Client.Droid.Serialization.MasterData.PlanMasterMessagePackObject>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Garvivik.Client.Droid.Serialization.MasterData.PlanMasterMessagePackObject value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // Eight writes follow, in the order that the Deserialize cases 0 to 7 expect.
            writer.WriteArrayHeader(8);
            writer.Write(value.PlanId);
            // Strings go through the resolver's string formatter, which writes nil for a null Name
            // instead of throwing.
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Name, options);
            writer.Write(value.Grade);
            writer.Write(value.Priority);
            // AttachmentSizeQuota is a long, so values beyond int range are written as 64-bit
            // integers; Deserialize reads it with ReadInt64 to match.
            writer.Write(value.AttachmentSizeQuota);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.ServerCreatedAt, options);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.ServerUpdatedAt, options);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset?>().Serialize(ref writer, value.ServerDeletedAt, options);
        }

        public global::Garvivik.Client.Droid.Serialization.MasterData.PlanMasterMessagePackObject Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __PlanId__ = default(int);
            // Name stays null when the array ends before position 1 or when that position holds
            // nil.
            var __Name__ = default(string);
            var __Grade__ = default(int);
            var __Priority__ = default(int);
            // The quota local is a long, so a short array leaves it at 0L.
            var __AttachmentSizeQuota__ = default(long);
            var __ServerCreatedAt__ = default(global::System.DateTimeOffset);
            var __ServerUpdatedAt__ = default(global::System.DateTimeOffset);
            var __ServerDeletedAt__ = default(global::System.DateTimeOffset?);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __PlanId__ = reader.ReadInt32();
                        break;
                    case 1:
                        // A nil token at this position yields a null Name.
                        __Name__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        __Grade__ = reader.ReadInt32();
                        break;
                    case 3:
                        __Priority__ = reader.ReadInt32();
                        break;
                    case 4:
                        // ReadInt64 accepts any integer encoding that fits in a long, so a quota
                        // that was written as a small int still reads back correctly.
                        __AttachmentSizeQuota__ = reader.ReadInt64();
                        break;
                    case 5:
                        __ServerCreatedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 6:
                        __ServerUpdatedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 7:
                        __ServerDeletedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset?>().Deserialize(ref reader, options);
                        break;
                    default:
                        // Positions 8 and above are dropped.
                        reader.Skip();
                        break;
                }
            }

            // Assignment happens after the loop, so a reader exception partway through returns no
            // object at all.
            var ____result = new global::Garvivik.Client.Droid.Serialization.MasterData.PlanMasterMessagePackObject();
            ____result.PlanId = __PlanId__;
            ____result.Name = __Name__;
            ____result.Grade = __Grade__;
            ____result.Priority = __Priority__;
            ____result.AttachmentSizeQuota = __AttachmentSizeQuota__;
            ____result.ServerCreatedAt = __ServerCreatedAt__;
            ____result.ServerUpdatedAt = __ServerUpdatedAt__;
            ____result.ServerDeletedAt = __ServerDeletedAt__;
            // Restores the depth that DepthStep raised.
            reader.Depth--;
            return ____result;
        }
    }

}

namespace MessagePack.Formatters.Garvivik.Client.Droid.Serialization.MasterData {

  using System;
  using MessagePack;
    /// <summary>
    /// Maps PredefinedContentUriMasterMessagePackObject to a 6-element array: two ints, a string
    /// Uri at position 2, then the three server timestamps.
    /// </summary>
    public sealed class PredefinedContentUriMasterMessagePackObjectFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Garvivik.Client.Droid.Serialization.MasterData.PredefinedContentUriMasterMessagePackObject>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Garvivik.Client.Droid.Serialization.MasterData.PredefinedContentUriMasterMessagePackObject value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(6);
            writer.Write(value.PredefinedContentUriId);
            writer.Write(value.ContentType);
            // Uri is written through the string formatter, so a null Uri becomes nil; the string
            // is not parsed or checked here.
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Uri, options);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.ServerCreatedAt, options);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.ServerUpdatedAt, options);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset?>().Serialize(ref writer, value.ServerDeletedAt, options);
        }

        public global::Garvivik.Client.Droid.Serialization.MasterData.PredefinedContentUriMasterMessagePackObject Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Counts this record toward the reader's maximum nesting depth.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // The length read here decides how many elements the loop consumes.
            var length = reader.ReadArrayHeader();
            var __PredefinedContentUriId__ = default(int);
            var __ContentType__ = default(int);
            // Uri stays null when the array has fewer than three elements.
            var __Uri__ = default(string);
            var __ServerCreatedAt__ = default(global::System.DateTimeOffset);
            var __ServerUpdatedAt__ = default(global::System.DateTimeOffset);
            var __ServerDeletedAt__ = default(global::System.DateTimeOffset?);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __PredefinedContentUriId__ = reader.ReadInt32();
                        break;
                    case 1:
                        __ContentType__ = reader.ReadInt32();
                        break;
                    case 2:
                        // Reads Uri back as a string or null, with no validation.
                        __Uri__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 3:
                        __ServerCreatedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 4:
                        __ServerUpdatedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 5:
                        __ServerDeletedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset?>().Deserialize(ref reader, options);
                        break;
                    default:
                        // Positions 6 and above are skipped.
                        reader.Skip();
                        break;
                }
            }

            // The object is filled from the locals only after the whole array has been consumed.
            var ____result = new global::Garvivik.Client.Droid.Serialization.MasterData.PredefinedContentUriMasterMessagePackObject();
            ____result.PredefinedContentUriId = __PredefinedContentUriId__;
            ____result.ContentType = __ContentType__;
            ____result.Uri = __Uri__;
            ____result.ServerCreatedAt = __ServerCreatedAt__;
            ____result.ServerUpdatedAt = __ServerUpdatedAt__;
            ____result.ServerDeletedAt = __ServerDeletedAt__;
            // Restores the depth that DepthStep raised.
            reader.Depth--;
            return ____result;
        }
    }

}

namespace MessagePack.Formatters.Garvivik.Client.Droid.Serialization.MasterData {

  using System;
  using MessagePack;
    /// <summary>
    /// Maps ReadOnlyCalendarMasterMessagePackObject to a 7-element array: a long id, CalendarType,
    /// a string Name and an int DefaultColor, then the three server timestamps.
    /// </summary>
    public sealed class ReadOnlyCalendarMasterMessagePackObjectFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Garvivik.Client.Droid.Serialization.MasterData.ReadOnlyCalendarMasterMessagePackObject>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Garvivik.Client.Droid.Serialization.MasterData.ReadOnlyCalendarMasterMessagePackObject value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(7);
            // The id is a long here, unlike the int ids of the non-calendar records, and it is
            // read back with ReadInt64.
            writer.Write(value.ReadOnlyCalendarId);
            formatterResolver.GetFormatterWithVerify<int?>().Serialize(ref writer, value.CalendarType, options);
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Name, options);
            // DefaultColor is written as a plain int.
            writer.Write(value.DefaultColor);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.ServerCreatedAt, options);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.ServerUpdatedAt, options);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset?>().Serialize(ref writer, value.ServerDeletedAt, options);
        }

        public global::Garvivik.Client.Droid.Serialization.MasterData.ReadOnlyCalendarMasterMessagePackObject Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Counts this record toward the reader's nesting limit.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // A long local matches the ReadInt64 in case 0, so ids beyond int range are kept.
            var __ReadOnlyCalendarId__ = default(long);
            var __CalendarType__ = default(int);
            var __Name__ = default(string);
            var __DefaultColor__ = default(int);
            var __ServerCreatedAt__ = default(global::System.DateTimeOffset);
            var __ServerUpdatedAt__ = default(global::System.DateTimeOffset);
            var __ServerDeletedAt__ = default(global::System.DateTimeOffset?);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __ReadOnlyCalendarId__ = reader.ReadInt64();
                        break;
                    case 1:
                        __CalendarType__ = formatterResolver.GetFormatterWithVerify<int>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        // A nil token at position 2 leaves Name null.
                        __Name__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 3:
                        // ReadInt32 throws if the stored integer does not fit in an int.
                        __DefaultColor__ = reader.ReadInt32();
                        break;
                    case 4:
                        __ServerCreatedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 5:
                        __ServerUpdatedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 6:
                        __ServerDeletedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset?>().Deserialize(ref reader, options);
                        break;
                    default:
                        // Unknown positions are skipped.
                        reader.Skip();
                        break;
                }
            }

            // Built after the loop from the locals above.
            var ____result = new global::Garvivik.Client.Droid.Serialization.MasterData.ReadOnlyCalendarMasterMessagePackObject();
            ____result.ReadOnlyCalendarId = __ReadOnlyCalendarId__;
            ____result.CalendarType = __CalendarType__;
            ____result.Name = __Name__;
            ____result.DefaultColor = __DefaultColor__;
            ____result.ServerCreatedAt = __ServerCreatedAt__;
            ____result.ServerUpdatedAt = __ServerUpdatedAt__;
            ____result.ServerDeletedAt = __ServerDeletedAt__;
            // Restores the depth that DepthStep raised.
            reader.Depth--;
            return ____result;
        }
    }

}

namespace MessagePack.Formatters.Garvivik.Client.Droid.Serialization.MasterData {

  using System;
  using MessagePack;
    /// <summary>
    /// Maps ReadOnlyScheduleMasterMessagePackObject to a 9-element array: two long ids, a string
    /// Title, StartsAt and EndsAt, a bool IsAllDay, then the three server timestamps.
    /// </summary>
    public sealed class ReadOnlyScheduleMasterMessagePackObjectFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Garvivik.Client.Droid.Serialization.MasterData.ReadOnlyScheduleMasterMessagePackObject>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Garvivik.Client.Droid.Serialization.MasterData.ReadOnlyScheduleMasterMessagePackObject value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // This array has the most positions in the file, so the server timestamps move to
            // positions 6 to 8.
            writer.WriteArrayHeader(9);
            // Both ids are longs and are written with the smallest integer encoding that holds
            // their value.
            writer.Write(value.ReadOnlyScheduleId);
            writer.Write(value.ReadOnlyCalendarId);
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Title, options);
            // StartsAt and EndsAt are written independently through the resolver formatter, and
            // nothing here checks how the two relate.
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.StartsAt, options);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.EndsAt, options);
            // IsAllDay becomes a MessagePack true or false token, and ReadBoolean in case 5 throws
            // on any other token.
            writer.Write(value.IsAllDay);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.ServerCreatedAt, options);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.ServerUpdatedAt, options);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset?>().Serialize(ref writer, value.ServerDeletedAt, options);
        }

        public global::Garvivik.Client.Droid.Serialization.MasterData.ReadOnlyScheduleMasterMessagePackObject Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Counts this record toward the reader's maximum depth.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __ReadOnlyScheduleId__ = default(long);
            var __ReadOnlyCalendarId__ = default(long);
            var __Title__ = default(string);
            var __StartsAt__ = default(global::System.DateTimeOffset);
            var __EndsAt__ = default(global::System.DateTimeOffset);
            // IsAllDay defaults to false when the array ends before position 5.
            var __IsAllDay__ = default(bool);
            var __ServerCreatedAt__ = default(global::System.DateTimeOffset);
            var __ServerUpdatedAt__ = default(global::System.DateTimeOffset);
            var __ServerDeletedAt__ = default(global::System.DateTimeOffset?);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __ReadOnlyScheduleId__ = reader.ReadInt64();
                        break;
                    case 1:
                        __ReadOnlyCalendarId__ = reader.ReadInt64();
                        break;
                    case 2:
                        __Title__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 3:
                        // Reads StartsAt with the same formatter that Serialize used, so the
                        // encoding matches.
                        __StartsAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 4:
                        __EndsAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 5:
                        __IsAllDay__ = reader.ReadBoolean();
                        break;
                    case 6:
                        __ServerCreatedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 7:
                        __ServerUpdatedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 8:
                        __ServerDeletedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset?>().Deserialize(ref reader, options);
                        break;
                    default:
                        // Positions 9 and above are skipped.
                        reader.Skip();
                        break;
                }
            }

            // The object is assigned only after all nine positions, or as many as are present,
            // have been read.
            var ____result = new global::Garvivik.Client.Droid.Serialization.MasterData.ReadOnlyScheduleMasterMessagePackObject();
            ____result.ReadOnlyScheduleId = __ReadOnlyScheduleId__;
            ____result.ReadOnlyCalendarId = __ReadOnlyCalendarId__;
            ____result.Title = __Title__;
            ____result.StartsAt = __StartsAt__;
            ____result.EndsAt = __EndsAt__;
            ____result.IsAllDay = __IsAllDay__;
            ____result.ServerCreatedAt = __ServerCreatedAt__;
            ____result.ServerUpdatedAt = __ServerUpdatedAt__;
            ____result.ServerDeletedAt = __ServerDeletedAt__;
            // Restores the depth that DepthStep raised.
            reader.Depth--;
            return ____result;
        }
    }

}

namespace MessagePack.Formatters.Garvivik.Client.Droid.Serialization.MasterData {

  using System;
  using MessagePack;
    /// <summary>
    /// Maps StampSetContentMasterMessagePackObject to a 6-element array: three int ids at positions
    /// 0 to 2, then the three server timestamps.
    /// </summary>
    public sealed class StampSetContentMasterMessagePackObjectFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Garvivik.Client.Droid.Serialization.MasterData.StampSetContentMasterMessagePackObject>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Garvivik.Client.Droid.Serialization.MasterData.StampSetContentMasterMessagePackObject value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // The six writes that follow must keep this order to match Deserialize cases 0 to 5.
            writer.WriteArrayHeader(6);
            writer.Write(value.StampSetContentId);
            writer.Write(value.StampSetId);
            writer.Write(value.StampId);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.ServerCreatedAt, options);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Serialize(ref writer, value.ServerUpdatedAt, options);
            formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset?>().Serialize(ref writer, value.ServerDeletedAt, options);
        }

        public global::Garvivik.Client.Droid.Serialization.MasterData.StampSetContentMasterMessagePackObject Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Counts this record toward the reader's nesting limit.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // A short array, for example one of length 2, fills only StampSetContentId and
            // StampSetId and leaves StampId at 0.
            var length = reader.ReadArrayHeader();
            var __StampSetContentId__ = default(int);
            var __StampSetId__ = default(int);
            var __StampId__ = default(int);
            var __ServerCreatedAt__ = default(global::System.DateTimeOffset);
            var __ServerUpdatedAt__ = default(global::System.DateTimeOffset);
            var __ServerDeletedAt__ = default(global::System.DateTimeOffset?);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __StampSetContentId__ = reader.ReadInt32();
                        break;
                    case 1:
                        __StampSetId__ = reader.ReadInt32();
                        break;
                    case 2:
                        __StampId__ = reader.ReadInt32();
                        break;
                    case 3:
                        __ServerCreatedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 4:
                        __ServerUpdatedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset>().Deserialize(ref reader, options);
                        break;
                    case 5:
                        __ServerDeletedAt__ = formatterResolver.GetFormatterWithVerify<global::System.DateTimeOffset?>().Deserialize(ref reader, options);
                        break;
                    default:
                        // Extra positions are skipped so that the reader stays aligned.
                        reader.Skip();
                        break;
                }
            }

            // Built after the loop from the locals.
            var ____result = new global::Garvivik.Client.Droid.Serialization.MasterData.StampSetContentMasterMessagePackObject();
            ____result.StampSetContentId = __StampSetContentId__;
            ____result.StampSetId = __StampSetId__;
            ____result.StampId = __StampId__;
            ____result.ServerCreatedAt = __ServerCreatedAt__;
            ____result.ServerUpdatedAt = __ServerUpdatedAt__;
            ____result.ServerDeletedAt = __ServerDeletedAt__;
            // Restores the depth that DepthStep raised, as the last step before the record is
            // returned.
            reader.Depth--;
            return ____result;
        }
    }

}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
