/*
 * Supplies MessagePack formatters for the app's value types through a lookup that runs once per
 * type. GetFormatter<T> reads FormatterCache<T>, whose static constructor asks
 * FormatterHelper.GetFormatter once for typeof(T). The helper first checks a fixed map of
 * singleton formatters, most with a StaticNullableFormatter wrapper for the nullable form. It then
 * builds formatters by reflection for two-element value tuples, ReadOnlyAbstractList<T>, and ID
 * types implementing IObjectId<long> or IObjectId<int>. A type matched by none of these gets a
 * null formatter, which the resolver returns as is.
 */
using System.Diagnostics.CodeAnalysis;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    public class CustomTypeFormatterResolver : IFormatterResolver
    {
        private static class FormatterHelper
        {
            /// <summary>
            /// Exact-type table that is checked before any reflection, so a type listed here is
            /// never handed to the generic rules below. RoutineParameters, ReminderSelection and
            /// BillingProductId have no nullable entry, so their nullable forms fall through to
            /// those rules. A newly added type needs both a plain and a nullable entry if both
            /// forms are serialized.
            /// </summary>
            private static readonly System.Collections.Generic.Dictionary<System.Type, object> _formatterMap = new System.Collections.Generic.Dictionary<System.Type, object>
            {
                { typeof(Shared.UserDate), UserDateFormatter.Instance },
                { typeof(Shared.UserDate?), new StaticNullableFormatter<Shared.UserDate>(UserDateFormatter.Instance) },

                { typeof(Shared.UserDateTime), UserDateTimeFormatter.Instance },
                { typeof(Shared.UserDateTime?), new StaticNullableFormatter<Shared.UserDateTime>(UserDateTimeFormatter.Instance) },

                { typeof(Shared.UserTime), UserTimeFormatter.Instance },
                { typeof(Shared.UserTime?), new StaticNullableFormatter<Shared.UserTime>(UserTimeFormatter.Instance) },

                { typeof(Shared.UserMonth), UserMonthFormatter.Instance },
                { typeof(Shared.UserMonth?), new StaticNullableFormatter<Shared.UserMonth>(UserMonthFormatter.Instance) },

                { typeof(Shared.JstClientDateTime), JstClientDateTimeFormatter.Instance },
                { typeof(Shared.JstClientDateTime?), new StaticNullableFormatter<Shared.JstClientDateTime>(JstClientDateTimeFormatter.Instance) },
                { typeof(Shared.JstServerDateTime), JstServerDateTimeFormatter.Instance },
                { typeof(Shared.JstServerDateTime?), new StaticNullableFormatter<Shared.JstServerDateTime>(JstServerDateTimeFormatter.Instance) },

                { typeof(Shared.Media.Color), ColorFormatter.Instance },
                { typeof(Shared.Media.Color?), new StaticNullableFormatter<Shared.Media.Color>(ColorFormatter.Instance) },

                { typeof(Shared.FileSize), FileSizeFormatter.Instance },
                { typeof(Shared.FileSize?), new StaticNullableFormatter<Shared.FileSize>(FileSizeFormatter.Instance) },

                { typeof(Shared.MarginMinutes), MarginMinutesFormatter.Instance },
                { typeof(Shared.MarginMinutes?), new StaticNullableFormatter<Shared.MarginMinutes>(MarginMinutesFormatter.Instance) },

                { typeof(Shared.RepeatOrder), RepeatOrderFormatter.Instance },
                { typeof(Shared.RepeatOrder?), new StaticNullableFormatter<Shared.RepeatOrder>(RepeatOrderFormatter.Instance) },

                { typeof(ScheduleFamilyId), ScheduleFamilyIdFormatter.Instance },
                { typeof(ScheduleFamilyId?), new StaticNullableFormatter<ScheduleFamilyId>(ScheduleFamilyIdFormatter.Instance) },

                { typeof(Client.Logics.Domains.Calendar.ExternalItemKey), ExternalItemKeyFormatter.Instance },
                { typeof(Client.Logics.Domains.Calendar.ExternalItemKey?), new StaticNullableFormatter<Client.Logics.Domains.Calendar.ExternalItemKey>(ExternalItemKeyFormatter.Instance) },

                { typeof(Garvivik.Client.Droid.Interop.CalendarProviderCalendarIdentifier), CalendarProviderCalendarIdentifierFormatter.Instance },
                { typeof(Garvivik.Client.Droid.Interop.CalendarProviderCalendarIdentifier?), new StaticNullableFormatter<Garvivik.Client.Droid.Interop.CalendarProviderCalendarIdentifier>(CalendarProviderCalendarIdentifierFormatter.Instance) },

                { typeof(Garvivik.Client.Droid.Interop.CalendarProviderInstanceIdentifier), CalendarProviderInstanceIdentifierFormatter.Instance },
                { typeof(Garvivik.Client.Droid.Interop.CalendarProviderInstanceIdentifier?), new StaticNullableFormatter<Garvivik.Client.Droid.Interop.CalendarProviderInstanceIdentifier>(CalendarProviderInstanceIdentifierFormatter.Instance) },

                { typeof(Client.Logics.RoutineParameters), RoutineParametersFormatter.Instance },

                { typeof(Client.Logics.NormalizedScrollPosition), NormalizedScrollPositionFormatter.Instance },
                { typeof(Client.Logics.NormalizedScrollPosition?), new StaticNullableFormatter<Client.Logics.NormalizedScrollPosition>(NormalizedScrollPositionFormatter.Instance) },

                { typeof(Client.Logics.Domains.Calendar.StampIdKey), StampIdKeyFormatter.Instance },
                { typeof(Client.Logics.Domains.Calendar.StampIdKey?), new StaticNullableFormatter<Client.Logics.Domains.Calendar.StampIdKey>(StampIdKeyFormatter.Instance) },

                { typeof(Shared.StampPosition), StampPositionFormatter.Instance },
                { typeof(Shared.StampPosition?), new StaticNullableFormatter<Shared.StampPosition>(StampPositionFormatter.Instance) },

                { typeof(Client.Logics.ReminderSelection), ReminderSelectionFormatter.Instance },

                { typeof(Shared.BillingProductId), BillingProductIdFormatter.Instance },

                { typeof(System.Reactive.Unit), UnitFormatter.Instance },
            };

            /// <summary>
            /// Returns object because the entries differ in their generic formatter type;
            /// FormatterCache casts the result to IMessagePackFormatter&lt;T&gt;.
            /// </summary>
            internal static object? GetFormatter(System.Type t)
            {
                if (_formatterMap.TryGetValue(t, out var formatter))
                {
                    return formatter;
                }

                // Only two-element tuples match. For (int, string), ValueTupleFormatter<int,
                // string> is closed and a new instance is created, which happens once per type
                // because FormatterCache calls this only once.
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.ValueTuple<,>))
                {
                    return System.Activator.CreateInstance(typeof(ValueTupleFormatter<,>).MakeGenericType(t.GenericTypeArguments));
                }

                // ReadOnlyAbstractList<X> gets ReadOnlyAbstractListFormatter<X>, which writes its
                // elements together with their type information.
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ReadOnlyAbstractList<>))
                {
                    return System.Activator.CreateInstance(typeof(ReadOnlyAbstractListFormatter<>).MakeGenericType(t.GenericTypeArguments));
                }

                // Long-valued IDs are split by how many generic arguments the type has. A type
                // with 2 to 7 arguments, such as AnyOfObjectId<A, B, C> with 3, gets the
                // AnyOfObjectIdFormatter of the same arity over the same arguments. A non-generic
                // ID type, with 0 arguments, falls to the default case.
                if (typeof(Shared.IObjectId<long>).IsAssignableFrom(t))
                {
                    switch (t.GenericTypeArguments.Length)
                    {
                        case 2:
                            return System.Activator.CreateInstance(typeof(AnyOfObjectIdFormatter<,>).MakeGenericType(t.GenericTypeArguments));
                        case 3:
                            return System.Activator.CreateInstance(typeof(AnyOfObjectIdFormatter<,,>).MakeGenericType(t.GenericTypeArguments));
                        case 4:
                            return System.Activator.CreateInstance(typeof(AnyOfObjectIdFormatter<,,,>).MakeGenericType(t.GenericTypeArguments));
                        case 5:
                            return System.Activator.CreateInstance(typeof(AnyOfObjectIdFormatter<,,,,>).MakeGenericType(t.GenericTypeArguments));
                        case 6:
                            return System.Activator.CreateInstance(typeof(AnyOfObjectIdFormatter<,,,,,>).MakeGenericType(t.GenericTypeArguments));
                        case 7:
                            return System.Activator.CreateInstance(typeof(AnyOfObjectIdFormatter<,,,,,,>).MakeGenericType(t.GenericTypeArguments));
                        default:
                            // This formatter is closed over the ID type itself, not over its
                            // arguments, and requires T to be a struct implementing
                            // IObjectId<long>.
                            return System.Activator.CreateInstance(typeof(Int64ObjectIdFormatter<>).MakeGenericType(t));
                    }
                }

                // Checked after the long case, so a type implementing both interfaces gets a
                // long-based formatter.
                if (typeof(Shared.IObjectId<int>).IsAssignableFrom(t))
                {
                    return System.Activator.CreateInstance(typeof(Int32ObjectIdFormatter<>).MakeGenericType(t));
                }

                // Null tells the caller that this resolver has no formatter for the type.
                return null;
            }
        }

        /// <summary>
        /// Holds one formatter per closed type T. The runtime runs the static constructor once for
        /// each T, so the map lookup or reflection runs at most once per type, and later calls read
        /// the field directly.
        /// </summary>
        private static class FormatterCache<T>
        {
            [SuppressMessage("CodeQuality", "IDE0052:読み取られていないプライベート メンバーを削除", Justification = "FormatterがAOT時に型登録として働く。")]
            public static readonly IMessagePackFormatter<T> Formatter;

            static FormatterCache()
            {
                // Casting null to the interface succeeds, so an unsupported T leaves Formatter
                // null. An object of another formatter type would throw here, and the runtime then
                // reports a type initialization failure on every later access for that T.
                Formatter = (IMessagePackFormatter<T>)FormatterHelper.GetFormatter(typeof(T))!;
            }
        }

        /// <summary>
        /// Returns null for types that FormatterHelper does not cover.
        /// </summary>
        public IMessagePackFormatter<T>? GetFormatter<T>()
        {
            return FormatterCache<T>.Formatter;
        }

        /// <summary>
        /// Shared instance with no state of its own; all caching lives in the static FormatterCache
        /// types, so any instance would give the same results.
        /// </summary>
        public static readonly CustomTypeFormatterResolver Instance = new CustomTypeFormatterResolver();
    }
}
