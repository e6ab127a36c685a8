/*
 * Base for scheduled notification entries: a subclass supplies the identifier, origin date and
 * firing time. Entries order by RaiseAt, and ties are broken by Identifier. ToString gives a
 * readable dump that marks disabled entries.
 */
using System;
using System.Text;
using Garvivik.Shared;

namespace Garvivik.Client.Notifications
{
    public abstract class NotificationEntry : IComparable<NotificationEntry>
    {
        public abstract string Identifier { get; }

        public abstract UserDate OriginDate { get; }
        public abstract UserDateTime RaiseAt { get; }
        /// <summary>
        /// Defaults to enabled; ToString appends "Disabled" only when a subclass overrides this to
        /// false.
        /// </summary>
        public virtual bool IsEnabled => true;

        public override string ToString()
        {
            var sb = new StringBuilder($"{Identifier}\n  RaiseAt: {RaiseAt}");
            if (!IsEnabled)
            {
                sb.Append("\n  Disabled");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Explicit implementation, so the ordering is reached only through
        /// IComparable&lt;NotificationEntry&gt;. A null other sorts before this entry.
        /// </summary>
        int IComparable<NotificationEntry>.CompareTo(NotificationEntry other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (ReferenceEquals(null, other)) return 1;
            var raiseAtComparison = RaiseAt.CompareTo(other.RaiseAt);
            if (raiseAtComparison != 0) return raiseAtComparison;
            return Identifier.CompareTo(other.Identifier);
        }
    }
}
