using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Content;
using Android.Graphics;
using Android.Locations;
using Android.Runtime;
using Com.FiveAd.Sdk;
using Com.FiveAd.Sdk.Vast;
using Garvivik.Client.Droid.Advertisement;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Logics;
using Garvivik.Client.Droid.Properties;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Repositories;
using Garvivik.Client.Droid.Repositories.Repositories.Calendar;
using Garvivik.Client.Droid.Repositories.Repositories.Calendar.Domains;
using Garvivik.Client.Droid.Repositories.Repositories.ToDo.Domains;
using Garvivik.Client.Droid.Services;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Infrastructures.Extensions;
using Garvivik.Client.Droid.Views.Properties;
using Garvivik.Client.Extensions;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Domains.Common.Entities;
using Garvivik.Client.Logics.Domains.Common.Interfaces;
using Garvivik.Client.Logics.Domains.Common.LocalizedStrings;
using Garvivik.Client.Logics.Domains.Common.ValueObjects;
using Garvivik.Client.Logics.Domains.Common.ValueObjects.Colors;
using Garvivik.Client.Logics.Domains.Common.ValueObjects.Times;
using Garvivik.Client.Logics.Domains.ToDo.Interfaces;
using Garvivik.Client.Logics.Domains.ToDo.LocalizedStrings;
using Garvivik.Client.Logics.Domains.UserSettings;
using Garvivik.Client.Logics.Services;
using Garvivik.Client.Logics.Services.Auth;
using Garvivik.Client.Logics.Services.Location;
using Garvivik.Client.Reactive;
using Url = Garvivik.Client.Logics.Domains.UserSettings.Url;
using Java.Interop;
using static Garvivik.Client.Droid.Logics.LocalPushNotification;

namespace Garvivik.Client.Droid.ViewModels;

public partial class ScheduleDetailViewModel : JsonViewModelBase<ScheduleDetailViewModel.ISerializableData>,
    ScheduleDetailViewModel.IData, IStringResourceResolver
{
    private partial class AnomalyScheduleDataProvider : GarvivikScheduleDataProviderBase<AnomalySchedule>
    {
    }

    private partial class RoutineScheduleDataProvider : GarvivikScheduleDataProviderBase<RoutineScheduleItem>
    {
    }

    private partial class ScheduleDataProvider : GarvivikScheduleDataProviderBase<Schedule>
    {
        // ↓ ここだけスケジュールモードから呼ばれる可能性があり、またルーティン編集モードでは表示しないので空文字列
        public override string RoutineDescription => "";
    }
}
