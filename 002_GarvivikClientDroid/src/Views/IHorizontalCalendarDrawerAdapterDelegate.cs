using System.Threading.Tasks;
using Garvivik.Client.Droid.ViewModels.ScheduleCreation;
using Garvivik.Client.Droid.ViewModels.ScheduleManagement.Planning;
using Garvivik.Client.Droid.Views.BusinessDomains.ScheduleCreation;
using Garvivik.Client.Droid.Views.BusinessDomains.ScheduleManagement.Planning;
using Garvivik.Shared;

#nullable enable
namespace Garvivik.Client.Droid.Views
{
    public interface IHorizontalCalendarDrawerAdapterDelegate : ICalendarDrawerAdapterDelegate
    {
        void RaiseScrollView(int bottomMargin);
        /// <summary>
        /// Null when the height is not yet known.
        /// </summary>
        Task<int?> GetPeekHeight();
        Task<int?> GetPeekOffset();
        UserTerm GetCurrentViewTerm();
    }
}
