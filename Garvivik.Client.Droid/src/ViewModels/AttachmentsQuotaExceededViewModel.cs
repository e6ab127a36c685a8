/*
 * Backs the screen shown when attachments exceed the monthly quota. It lists the files not yet
 * uploaded, removes them on a worker thread, and exposes two lazily built text properties and a
 * stream that fires when the plan grade rises. The texts combine the attachment operator's quota,
 * used-size and reset-date streams with the clock.
 */
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using MessagePack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Garvivik.Client.Reactive;
using Garvivik.Client.Reactive.Linq;

namespace Garvivik.Client.Droid.ViewModels;

public class AttachmentsQuotaExceededViewModel : MessagePackViewModelBase<Unit>
{
    private readonly AttachmentsQuotaExceeded _model = new AttachmentsQuotaExceeded();

    private IReadOnlyReactiveProperty<string>? _quotaSizeDescription;

    private IReadOnlyReactiveProperty<string>? _quotaTermDescription;

    public IReadOnlyList<AttachmentFileListItem> RemovingAttachmentFiles { get; private set; } = Array.Empty<AttachmentFileListItem>();

    public IReadOnlyReactiveProperty<string> QuotaSizeDescription
    {
        get
        {
            // The first read of this property builds one pipeline over the quota and used-size
            // streams, and later reads return the same one; it is released with the view model.
            return _quotaSizeDescription ??= GarvivikApplication.Current.AttachmentFileOperator.QuotaSizeInMonth.CombineLatest(
                GarvivikApplication.Current.AttachmentFileOperator.UsedSizeInMonth, (x, y) =>
            {
                var quotaSize = ByteSize.FromFileSize(x);
                var usedSize = ByteSize.FromFileSize(y);
                var symbol = quotaSize.LargestWholeNumberSymbol;
                // Remaining space is clamped at zero when usage exceeds the quota, and the total
                // is formatted with "#" instead of the unit-symbol format used for the remaining
                // part.
                return (quotaSize < usedSize ? ByteSize.FromBytes(0) : quotaSize - usedSize).ToString("0.0#" + symbol) + " / " + quotaSize.ToString("#");
            }).ToReadOnlyReactiveProperty().AddTo(Disposables)!;
        }
    }

    public IReadOnlyReactiveProperty<string> QuotaTermDescription
    {
        get
        {
            // The DateChanged stream is seeded with Now() through StartWith, so the three-way
            // CombineLatest can emit before the first date change and recomputes the day count
            // whenever the date rolls over.
            return _quotaTermDescription ??= GarvivikApplication.Current.AttachmentFileOperator.NextQuotaResetDate.CombineLatest(GarvivikApplication.Current.Clock.DateChanged.StartWith(GarvivikApplication.Current.Clock.Now()),
                GarvivikApplication.Current.AttachmentFileOperator.QuotaSizeInMonth, (x, y, z) =>
                {
                    // The first format argument is the reset date minus today's user date, passed
                    // to the resource string as it is.
                    return string.Format(GetResourceString(2131755573), new UserDate(x.Year, x.Month, x.Day) - y.UserDate, ByteSize.FromFileSize(z));
                }).ToReadOnlyReactiveProperty().AddTo(Disposables)!;
        }
    }

    public IObservable<Unit> CurrentPlanUpgraded
    {
        get
        {
            // Pairwise compares each plan with the one before it, and only pairs whose previous
            // plan grades below the current one pass through, as a Unit signal.
            return GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Pairwise()
                .Where(x => x.Previous.CompareGradeTo(x.Current) < 0).Select(_ => Unit.Default);
        }
    }

    public AttachmentsQuotaExceededViewModel(IViewStateLifecycle lifecycle)
        : base(lifecycle)
    { }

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
            // ToArray takes a snapshot, so the list stays fixed until the next preparation.
            RemovingAttachmentFiles = _model.GetFilesNotUploaded().ToArray()!;
        }, ProfilerSession);
    }

    public Task RemoveAttachmentFilesAsync()
    {
        // The removal runs on a thread-pool thread, and RemovingAttachmentFiles is not refreshed
        // by this call.
        return Task.Run(() =>
        {
            _model.RemoveFilesNotUploaded();
        });
    }
}
