/*
 * Uses reflection to check that every id type in the shared assembly can be created from its raw
 * value and unwrapped back to it through ObjectId. It then checks that AnyOfObjectId compares and
 * prints only its number, and that SequentialIds either round-trips or reports a failed read.
 */
using System;
using System.Linq;
using Garvivik.Shared;
using Xunit;

namespace Garvivik.Tests.Shared
{
    public class IdTests
    {
        /// <summary>
        /// ObjectId builds and unwraps ids from two registries; an id kind missing from either
        /// breaks the id converters for that kind.
        /// </summary>
        [Fact]
        public void EveryIdKindIsRegisteredBothWays()
        {
            // Candidates are non-generic value types that implement IObjectId<T>. T, taken from
            // the interface's type argument, is the raw value type each id wraps.
            var idTypes = typeof(ObjectId).Assembly.GetTypes()
                .Where(t => t.IsValueType && !t.IsGenericTypeDefinition)
                .Select(t => (Type: t, Value: t.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IObjectId<>))?.GenericTypeArguments[0]))
                .Where(x => x.Value != null)
                .ToList();
            // Guards against an empty scan, which would let the loop below pass without checking
            // anything.
            Assert.True(idTypes.Count > 50);

            foreach (var (type, valueType) in idTypes)
            {
                // Convert.ChangeType turns the int 12345 into the id's own raw type, so it can be
                // compared with the boxed value that UnsafeGetValue returns.
                var raw = Convert.ChangeType(12345, valueType);
                var id = typeof(ObjectId).GetMethods().Single(m => m.Name == nameof(ObjectId.Create) && m.GetGenericArguments().Length == 2)
                    .MakeGenericMethod(type, valueType).Invoke(null, new[] { raw });
                var back = typeof(ObjectId).GetMethods().Single(m => m.Name == nameof(ObjectId.UnsafeGetValue) && m.GetGenericArguments().Length == 2)
                    .MakeGenericMethod(type, valueType).Invoke(null, new[] { id });
                Assert.Equal(raw, back);
                Assert.IsAssignableFrom<IObjectId>(id);
            }
        }

        [Fact]
        public void AnyOfIdHoldsOnlyTheNumber()
        {
            var fromTask = new AnyOfObjectId<TaskId, ScheduleId>(new TaskId(4));
            var fromSchedule = new AnyOfObjectId<TaskId, ScheduleId>(new ScheduleId(4));

            // Equality ignores which id kind was wrapped, so a TaskId 4 and a ScheduleId 4 compare
            // equal.
            Assert.True(fromTask == fromSchedule);
            Assert.Equal(new ScheduleId(4), fromTask.Cast(default(ScheduleId)));
            Assert.Equal("AnyOf<TaskId, ScheduleId>(?)", default(AnyOfObjectId<TaskId, ScheduleId>).ToString());
            Assert.Equal("AnyOf<TaskId, ScheduleId>(4)", fromTask.ToString());
        }

        [Fact]
        public void SequentialIdsReadBackOrReportFailure()
        {
            var ids = SequentialIds.Deserialize(new SequentialIds(5, 3).Serialize());
            Assert.True(ids.IsSucceeded);
            Assert.Equal(new[] { 5L, 6L, 7L }, Enumerable.Range(0, ids.Value.Count).Select(i => ids.Value[i]));

            // A malformed payload gives an unsuccessful result with a message instead of throwing.
            var broken = SequentialIds.Deserialize("[5]");
            Assert.False(broken.IsSucceeded);
            Assert.NotNull(broken.ErrorMessage);
        }
    }
}
