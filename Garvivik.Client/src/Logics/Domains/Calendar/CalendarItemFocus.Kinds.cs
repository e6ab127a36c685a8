namespace Garvivik.Client.Logics.Domains.Calendar
{
    public sealed partial class CalendarItemFocus
    {
        /// <summary>
        /// A focus request: <see cref="IDay"/>, <see cref="IUnfocus"/> or <see cref="INothing"/>.
        /// </summary>
        public interface IFocus
        {
        }

        /// <summary>
        /// Clears the current focus.
        /// </summary>
        public interface IUnfocus : IFocus
        {
        }

        /// <summary>
        /// Leaves the focus as it is.
        /// </summary>
        public interface INothing : IFocus
        {
        }
    }
}
