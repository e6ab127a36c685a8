/*
 * Builds the account screen's state from the application's user context. For registered users it
 * reads the email and screen name and keeps two live texts describing the monthly attachment
 * quota; for other users it drops those subscriptions and resets both texts to a single space. The
 * plan name and description are recomputed on every preparation, whatever the registration state.
 * The quota subscriptions sit in a SerialDisposable owned by Disposables, so a second
 * PrepareCoreAsync replaces the earlier pair instead of adding to it.
 */
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Shared;
using MessagePack;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Disposables;

namespace Garvivik.Client.Droid.ViewModels;

public class AccountDetailViewModel : MessagePackViewModelBase<Unit>
{
    private readonly AccountDetail _accountDetail = new AccountDetail();

    /// <summary>
    /// Holds at most one subscription set; assigning a new value disposes the one held before.
    /// </summary>
    private readonly SerialDisposable _listeners;

    public string EmailAddress { get; private set; } = "";

    public string ScreenName { get; private set; } = "";

    public bool IsRegistered { get; private set; }

    public bool IsShowSmartPassLogin { get; private set; }

    public string PlanName { get; private set; }

    public string SmartPassPlanDescription { get; private set; }

    /// <summary>
    /// A single space is the initial value, the value emitted first through StartWith, and the
    /// value restored for unregistered users.
    /// </summary>
    private readonly ReactiveProperty<string> _quotaSize = new ReactiveProperty<string>(" ");

    public IReadOnlyReactiveProperty<string> QuotaSize => _quotaSize;

    private readonly ReactiveProperty<string> _quotaResetPolicy = new ReactiveProperty<string>(" ");

    public IReadOnlyReactiveProperty<string> QuotaResetPolicy => _quotaResetPolicy;


    public AccountDetailViewModel(IViewStateLifecycle lifecycle)
        : base(lifecycle)
    {
        this._listeners = new SerialDisposable().AddTo(this.Disposables);
    }

    protected override Unit GetSerializableData()
    {
        return Unit.Default;
    }

    public Task InitializeAsync()
    {
        return PrepareAsync(Unit.Default);
    }

    protected override Task PrepareCoreAsync(Unit _)
    {
        return ProfilerHelper.Run(() =>
        {
            if (GarvivikApplication.Current.UserContext.RegistrationType.Value == RegistrationType.Registered)
            {
                this.IsRegistered = true;

                // The email is asserted non-null with the ! operator, while a missing screen name
                // becomes an empty string.
                var (email, screenName) = this._accountDetail.GetUser();
                this.EmailAddress = email!;
                this.ScreenName = screenName ?? "";

                var attachmentFileOperator = GarvivikApplication.Current.AttachmentFileOperator;

                // CombineLatest emits only after both the quota and the used-size streams have
                // produced a value, and then again on each change of either one.
                var quotaSizeListener = attachmentFileOperator.QuotaSizeInMonth
                    .CombineLatest(attachmentFileOperator.UsedSizeInMonth, (x, y) =>
                    {
                        return (ByteSize.FromFileSize(x), ByteSize.FromFileSize(y));
                    })
                    .Select(x =>
                    {
                        // A default quota size falls back to the current plan's
                        // AttachmentSizeQuota, so the text still shows a total.
                        if (x.Item1 == default)
                        {
                            x.Item1 = ByteSize.FromFileSize(GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.AttachmentSizeQuota);
                        }

                        var symbol = x.Item1.LargestWholeNumberSymbol.ToUpper();
                        // Remaining space is quota minus used, clamped at zero. For example, a 2
                        // GB quota with 500 MB used gives 1.5 GB, formatted with the quota's unit
                        // symbol as "1.5GB" against "2GB"; with 3 GB used it shows zero.
                        var usedSize = x.Item1 < x.Item2 ? ByteSize.FromBytes(0) : x.Item1 - x.Item2;
                        return string.Format(GetResourceString(2131755546), usedSize.ToString("0.0#" + symbol), x.Item1.ToString("0" + symbol));
                    })
                    .StartWith(" ")
                    .SubscribeWeakOnOriginalThread(x =>
                    {
                        this._quotaSize.Value = x;
                    });

                var quotaPolicyListener = attachmentFileOperator.QuotaSizeInMonth
                    .CombineLatest(attachmentFileOperator.NextQuotaResetDate, (x, y) =>
                    {
                        return (ByteSize.FromFileSize(x), y);
                    })
                    .Select(x =>
                    {
                        var (quotaSize, nextDate) = x;
                        // A default reset date selects a separate resource string that has no day
                        // count or size.
                        if (nextDate == default)
                        {
                            return GetResourceString(2131755538);
                        }
                        var userDate = new JstClientDateTime(nextDate.Year, nextDate.Month, nextDate.Day);
                        // Only the year, month and day of the reset date are kept. The gap to the
                        // clock's current client time is rounded up by Math.Ceiling, so 1.2 days
                        // reads as 2.
                        var span = userDate - GarvivikApplication.Current.Clock.Now().ClientDateTime;
                        var symbol = quotaSize.LargestWholeNumberSymbol.ToUpper();
                        return string.Format(GetResourceString(2131755545), Math.Ceiling(span.TotalDays).ToString("N0"), quotaSize.ToString("0" + symbol));
                    })
                    .StartWith(" ")
                    .SubscribeWeakOnOriginalThread(x =>
                    {
                        this._quotaResetPolicy.Value = x;
                    });

                // Combining both subscriptions lets the next preparation, or the view model's
                // disposal, end them together.
                this._listeners.Disposable = StableCompositeDisposable.Create(quotaSizeListener, quotaPolicyListener);
            }
            else
            {
                // Assigning null disposes any quota subscriptions left from an earlier preparation
                // as a registered user.
                this._listeners.Disposable = null;
                this._quotaSize.Value = " ";
                this._quotaResetPolicy.Value = " ";
            }

            this.IsShowSmartPassLogin = GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.Grade == PlanGrade.Carrier;
            var statusEntry = GarvivikApplication.Current.UserContext.PlanStatus.CurrentStatusEntry.Value;
            // A null status entry counts as false. Otherwise both the ExternalServiceActivated
            // reason and IsSmartPass() must hold.
            var isSmartPass = statusEntry != null ? statusEntry.Reason == PlanAssignmentReason.ExternalServiceActivated && PlatformGarvivikApplication.Current.IsSmartPass() : false;
            var plan = GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value;
            // The extra resource text is appended to the plan name only when isSmartPass holds,
            // and the description is empty otherwise.
            this.PlanName = plan.DisplayName + (isSmartPass ? GetResourceString(2131755544) : "");
            this.SmartPassPlanDescription = isSmartPass ? string.Format(GetResourceString(2131755547), plan.DisplayName) : string.Empty;
        }, ProfilerSession);
    }

    public async Task LogoutAsync()
    {
        await _accountDetail.LogoutAsync();
        // Migrator cleanup runs only after LogoutAsync completes, so it is skipped if the logout
        // throws.
        PlatformGarvivikApplication.Current.Migrator.Cleanup();
    }

    public Task<LogicResult> ChangeEmailAddressAsync(string input)
    {
        var modification = new AccountModification();
        return modification.ChangeEmailAddressAsync(input);
    }

    public Task<LogicResult> ChangeScreenNameAsync(string input)
    {
        var modification = new AccountModification();
        return modification.ChangeScreenNameAsync(input);
    }
}
