/*
 * Manages attachment files on the client: uploading outbox files through a queue, downloading and
 * caching server copies, cloning and deleting local copies, and tracking the monthly upload quota.
 * RequestUpload and RequestAndRunUploadAsync fill a shared queue guarded by _queueGate and both
 * end in UploadAsync. A 0/1 flag limits UploadAsync to one running loop, which drains the queue in
 * batches: demand upload slots, PUT each file, then send a completion notice. A volatile-storage
 * flag marks a batch whose completion notice was not confirmed, so the next loop closes it first.
 * Downloads check the outbox, then a per-type cache directory, and otherwise fetch once per id,
 * with concurrent callers sharing one task.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Responses;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Logics.Procedures.Attachment {
    public class AttachmentFileOperator : IDisposable {
        /// <summary>
        /// Outbox names are resolved against an Attachments subfolder of the application's outbox
        /// directory, re-read from the current application on every access; GetOutboxFileOrNull,
        /// Clone and GetOrDownloadAsync all use it.
        /// </summary>
        public static DirectoryPath OutboxDirPath => GarvivikApplication.Current.Directories.Outbox.ChildDirectory("Attachments");

        /// <summary>
        /// Lock object for every enqueue, read and clear of _uploadQueue, which is touched both by
        /// callers of RequestUpload and by the running upload loop.
        /// </summary>
        private readonly object _queueGate;
        private readonly Queue<QueuedItem> _uploadQueue;
        /// <summary>
        /// Maps a client attachment id to its in-flight download so concurrent GetOrDownloadAsync
        /// calls share one download; guarded by locking the dictionary itself, and each entry is
        /// removed shortly after its task finishes.
        /// </summary>
        private readonly Dictionary<ClientAttachmentFileId, Task<FilePath>> _downloadTaskCache;
        /// <summary>
        /// 0 when no upload loop holds the slot and 1 while one does; changed only through
        /// Interlocked, so two UploadAsync calls never drain the queue at the same time.
        /// </summary>
        private int _uploading;

        public IReadOnlyReactiveProperty<FileSize> UsedSizeInMonth => _usedSizeInMonth;
        private readonly ReactiveProperty<FileSize> _usedSizeInMonth;

        public IReadOnlyReactiveProperty<FileSize> QuotaSizeInMonth => _quotaSizeInMonth;
        private readonly ReactiveProperty<FileSize> _quotaSizeInMonth;

        public ReactiveProperty<JstServerDateTime> NextQuotaResetDate => _nextQuotaResetDate;
        private readonly ReactiveProperty<JstServerDateTime> _nextQuotaResetDate;

        /// <summary>
        /// Fires once per upload run that ends with a QuotaExceeded error code, whether that code
        /// came from the demand response or from a per-file result.
        /// </summary>
        public IObservable<Unit> QuotaExceeded => _quotaExceeded;
        private readonly ISubject<Unit> _quotaExceeded = new Subject<Unit>();

        public AttachmentFileOperator() {
            _usedSizeInMonth = new ReactiveProperty<FileSize>();
            _quotaSizeInMonth = new ReactiveProperty<FileSize>();
            _nextQuotaResetDate = new ReactiveProperty<JstServerDateTime>();
            // Must come after the three reactive properties are created, because it assigns their
            // values from stored preferences.
            ApplyCachedValues();

            _queueGate = new object();
            _uploadQueue = new Queue<QueuedItem>();
            _downloadTaskCache = new Dictionary<ClientAttachmentFileId, Task<FilePath>>();
            _uploading = 0;

            // The outbox directory must exist before Clone copies files into it.
            OutboxDirPath.EnsureCreated();
        }

        public void Dispose() {
            // Only drops pending uploads; a loop that is already running finishes its current
            // batch and then stops when it finds the queue empty.
            _uploadQueue.Clear();
        }

        /// <summary>
        /// ファイルのダウンロードや受信メッセージの処理によってクォータ情報が更新されたときに呼び出されるメソッド (これの現在値は ApiClient とメモリ情報の値から生成するものとは違い、全ユーザーで共有されるもので、Preferences に保存される)
        /// </summary>
        public void UpdateQuota(FileSize usedSizeInMonth, FileSize quotaSizeInMonth) {
            // Observers see the new values first; the raw byte counts are then stored so
            // ApplyCachedValues can restore them on the next start, and the log prints them with
            // digit grouping.
            _usedSizeInMonth.Value = usedSizeInMonth;
            _quotaSizeInMonth.Value = quotaSizeInMonth;

            var preferences = GarvivikApplication.Current.PreferencesStorage;
            preferences.Set(PreferencesStorage.Key.UsedQuotaSizeInMonth, usedSizeInMonth.GetRawValue());
            preferences.Set(PreferencesStorage.Key.CurrentQuotaSizeInMonth, quotaSizeInMonth.GetRawValue());

            Logger.Info($"AttachmentFileQuota: {usedSizeInMonth.GetRawValue():N0} / {quotaSizeInMonth.GetRawValue():N0} bytes");
        }

        /// <summary>
        /// ファイルのダウンロードや受信メッセージの処理によってクォータ情報が更新されたときに呼び出されるメソッド (これの現在値は ApiClient とメモリ情報の値から生成するものとは違い、全ユーザーで共有されるもので、Preferences に保存される)
        /// </summary>
        public void UpdateQuota(FileSize usedSizeInMonth, FileSize quotaSizeInMonth, JstServerDateTime nextQuotaResetDate) {
            // Reuses the two-value overload for the used and total sizes, then publishes the reset
            // date and persists it in serialized string form, which ApplyCachedValues
            // deserializes.
            UpdateQuota(usedSizeInMonth, quotaSizeInMonth);
            _nextQuotaResetDate.Value = nextQuotaResetDate;

            GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.NextQuotaResetDate, nextQuotaResetDate.Serialize<string>());

            Logger.Info($"Resetting quota on {nextQuotaResetDate}");
        }

        public void RequestUpload(IEnumerable<AttachmentFileData> attachmentFiles) {
            // Preferences are looked up per file in one repository scope before the lock is taken,
            // so no database work happens while _queueGate is held; a file without a preference is
            // queued with null.
            var queuedItems = new List<QueuedItem>();
            using (var repo = DbRepositories.AttachmentFile()) {
                foreach (var x in attachmentFiles) {
                    var preference = repo.GetPreferenceByAttachmentFileIdOrNull(x.AttachmentFileId);
                    queuedItems.Add(new QueuedItem(x, preference));
                }
            }

            lock (_queueGate) {
                foreach (var x in queuedItems) _uploadQueue.Enqueue(x);
            }

            // Starts the loop as a fire-and-forget background task. If a loop is already running,
            // this one returns at once, and the running loop picks up the new items because it
            // only stops when the queue is empty.
            GarvivikApplication.Current.RunBackgroundTaskAsync(
                "RequestAttachmentUpload",
                c => UploadAsync(GarvivikApplication.Current.UserContext, c),
                GarvivikApplication.NetworkBackgroundTaskEstimatedTimeToCancel
            ).ForgetAllowingToBeCancelled();
        }

        /// <summary>
        /// 【注意】 主に UploadAfterLaunchHandlingProcedure から利用される。
        /// RequestUpload() は、添付ファイル作成などのタイミングで常にイベントが発生し、非同期にアップロードを行うが、このメソッドはそれと同期して、
        /// メッセージ送信中にアプリが終了したケースでのアップロード漏れを回収するために使用する。
        /// アップロードが正常に完了しなかったが、送信完了通知を受けたというようなケースでは、アップロードは行われない。
        /// </summary>
        public async Task RequestAndRunUploadAsync(IUserAuthenticationProvider userAuthenticationProvider, CancellationToken cancellationToken) {
            // These cancellation checks throw to the caller, whereas failures inside the upload
            // itself are only logged below.
            cancellationToken.ThrowIfCancellationRequested();

            var queuedItems = new List<QueuedItem>();
            using (var repo = DbRepositories.AttachmentFile()) {
                // Collects every attachment row the repository returns from
                // GetAttachmentFilesNotUpdated, each paired with its preference.
                foreach (var x in repo.GetAttachmentFilesNotUpdated()) {
                    var preference = repo.GetPreferenceByAttachmentFileIdOrNull(x.AttachmentFileId);
                    queuedItems.Add(new QueuedItem(x, preference));
                }
            }
            lock (_queueGate) {
                // Replaces whatever RequestUpload had queued, so the queue holds exactly the
                // database's pending set when the loop starts.
                _uploadQueue.Clear();
                foreach (var x in queuedItems) _uploadQueue.Enqueue(x);
            }

            cancellationToken.ThrowIfCancellationRequested();
            try {
                // If another loop already holds the upload slot, this returns immediately without
                // uploading anything.
                await UploadAsync(userAuthenticationProvider, cancellationToken);
            } catch (Exception ex) {
                Logger.Error(ex);
            }
        }

        private async Task UploadAsync(IUserAuthenticationProvider userAuthenticationProvider, CancellationToken cancellationToken) {
            // Errors accumulate across passes; any error at the end of a pass clears the queue and
            // stops the loop.
            var errors = new List<ErrorResponse>();

            while (!cancellationToken.IsCancellationRequested) {
                // Takes the single upload slot. The finally block releases it after every pass, so
                // each pass competes for it again and returns if another caller took it in
                // between.
                if (Interlocked.CompareExchange(ref _uploading, 1, 0) != 0) return;
                try {
                    // A fresh API client and HTTP client are built on each pass, using the
                    // supplied authentication provider.
                    var api = new GarvivikApiClient(userAuthenticationProvider);
                    var http = new GarvivikHttpClient();

                    // 前回のアップロードで、送信完了通知を送信していない場合は送信する
                    if (GarvivikApplication.Current.VolatileStorage.IsUploadingAttachmentFiles()) {
                        Logger.Info("前回のアップロードで、完了通知を送信していなかったので、送信します。");
                        var canClearSession = false;
                        try {
                            await api.Attachment.NotifyUploadCompletedAsync(new NotifyUploadCompletedRequest { UploadedFiles = Array.Empty<NotifyUploadCompletedRequest.UploadedFile>() });
                            canClearSession = true;
                        } catch (GarvivikApiException x) when (x.ErrorCode == "UploadNotStarted") {
                            Logger.Info("前回のアップロードは、すでに完了していました。");
                            canClearSession = true;
                        } catch (Exception ex) {
                            Logger.Error(ex);
                        }

                        if (canClearSession) {
                            GarvivikApplication.Current.VolatileStorage.SetIsUploadingAttachmentFiles(false);
                        }
                    }

                    // アップロード対象をキューから取り出す
                    UploadingFile[] uploadingFiles;
                    lock (_queueGate) {
                        // Each queued item becomes an upload candidate or is dropped. Items with
                        // no position, no outbox file name, or a missing outbox file are logged
                        // and discarded, and since the queue is cleared afterwards they are not
                        // retried from memory.
                        uploadingFiles = _uploadQueue
                            .Select(queuedItem => {
                                if (queuedItem.Data.Position == null) {
                                    Logger.Warn($"{queuedItem.Data.AttachmentFileId}.Position is null. Skipped.");
                                    return null;
                                }

                                var file = GetOutboxFileOrNull(queuedItem.Data);
                                if (file == null) {
                                    Logger.Warn($"{queuedItem.Data.AttachmentFileId}.OutboxFileName is null. Skipped.");
                                    return null;
                                }
                                if (!file.Exists()) {
                                    Logger.Warn($"{queuedItem.Data.AttachmentFileId}.OutboxFileName ({queuedItem.Data.OutboxFileName}) does not exist. Skipped.");
                                    return null;
                                }

                                var fileSize = new FileSize((long) file.GetSize());

                                // A PNG that fails the tail check is still uploaded; it is only
                                // reported.
                                if (queuedItem.Data.MimeType == "image/png" && !VerifyPng(file)) {
                                    Logger.Warn($"破損したPNGファイル: {file}");
                                    ProblemReport.Send(ProblemReportCategory.AttachmentFileOperator, $"破損したPNGファイルを検出しました。 {nameof(AttachmentFileOperator)}.{nameof(UploadAsync)} FileSize:{fileSize}");
                                }

                                return new UploadingFile(queuedItem, file, fileSize);
                            })
                            .WhereNotNull()
                            .ToArray();

                        _uploadQueue.Clear();
                    }
                    // With no candidates the loop ends without contacting the server or touching
                    // the volatile flag.
                    if (uploadingFiles.IsEmpty()) {
                        break;
                    }
                    // Set before the demand, so that if the app stops anywhere before a successful
                    // completion notice, the next run sends the closing notice first.
                    GarvivikApplication.Current.VolatileStorage.SetIsUploadingAttachmentFiles(true);

                    Logger.Info("Uploading:\n" + uploadingFiles.Select(x => $"  {x.Data.AttachmentFileId}: {x.File.Name} ({x.Size.GetRawValue():D0} bytes)").JoinString("\n"));

                    // Stays null when the demand call throws; the completion handler below uses
                    // this to tell a failed demand from a failed upload.
                    DemandUploadResponse? demandRes = null; // このループを周回するタイミングで初期化する
                    try {
                        // Files are listed in uploadingFiles order, and the server's upload and
                        // result entries refer back to them by that index; for example, a response
                        // Index of 2 addresses uploadingFiles[2].
                        demandRes = await api.Attachment.DemandUploadAsync(new DemandUploadRequest {
                            UploadingFiles = uploadingFiles.Select(x => new DemandUploadRequest.UploadingFile {
                                MimeType = x.Data.MimeType,
                                FileSize = x.Size,
                            }).ToArray(),
                        });

                        // A quota-exceeded response is recorded as an error, but any Uploads it
                        // carries are still processed below.
                        if (demandRes.QuotaExceeded) {
                            errors.Add(new ErrorResponse {
                                ErrorMessage = "アップロード容量上限に達しています。",
                                ErrorCode = "QuotaExceeded",
                                ErrorType = ErrorResponseType.Domain,
                            });
                        }
                    } catch (GarvivikApiException ex) {
                        Logger.Error(ex);
                        errors.Add(new ErrorResponse {
                            ErrorMessage = ex.Message,
                            ErrorCode = ex.ErrorCode,
                            ErrorType = ex.ErrorType,
                        });
                    } catch (Exception ex) {
                        Logger.Error(ex);
                        errors.Add(new ErrorResponse {
                            ErrorMessage = "エラーが発生しました。",
                            ErrorCode = null,
                            ErrorType = ErrorResponseType.Domain,
                        });
                    }

                    var uploadedFiles = new List<NotifyUploadCompletedRequest.UploadedFile>();
                    // Without a demand response the sequence is empty, and the completion notice
                    // below is sent with no files.
                    foreach (var upload in demandRes?.Uploads ?? Enumerable.Empty<DemandUploadResponse.FileUpload>()) {
                        // Cancellation stops further PUTs, but files already sent are still
                        // reported in the notice.
                        if (cancellationToken.IsCancellationRequested) break;

                        try {
                            var (data, preference, file, _) = uploadingFiles[upload.Index];
                            // Each file is PUT as a stream with its MIME type and the asset
                            // timeout; a failure for one file is recorded and the loop moves on to
                            // the next.
                            await http.PutStreamAsync(
                                upload.UploadUri,
                                file.OpenRead(FileShare.Read, 4096, FileOptions.Asynchronous), data.MimeType, null,
                                GarvivikApiClient.AssetTimeout,
                                cancellationToken
                            );
                            // Position was checked for null when the candidate was built; a
                            // missing preference sends an empty additional-information key.
                            uploadedFiles.Add(new NotifyUploadCompletedRequest.UploadedFile {
                                Index = upload.Index,
                                ClientAttachedAt = data.ClientAttachedAt,
                                ClientCreatedAt = data.ClientCreatedAt,
                                FileName = data.Name,
                                Position = data.Position!.Value,
                                AdditionalInformationKey = preference?.AdditionalInformationKey ?? "",
                            });
                        } catch (GarvivikApiException ex) {
                            Logger.Error(ex);
                            errors.Add(new ErrorResponse {
                                ErrorMessage = ex.Message,
                                ErrorCode = ex.ErrorCode,
                                ErrorType = ex.ErrorType,
                            });
                        } catch (Exception ex) {
                            Logger.Error(ex);
                            errors.Add(new ErrorResponse {
                                ErrorMessage = "エラーが発生しました。",
                                ErrorCode = null,
                                ErrorType = ErrorResponseType.Domain,
                            });
                        }
                    }

                    try {
                        // Sent even when some or all uploads failed, because it ends the upload
                        // session on the server; success clears the volatile flag.
                        var res = await api.Attachment.NotifyUploadCompletedAsync(new NotifyUploadCompletedRequest {
                            UploadedFiles = uploadedFiles.ToArray(),
                        });

                        GarvivikApplication.Current.VolatileStorage.SetIsUploadingAttachmentFiles(false);

                        // Results are applied in one transaction: each success marks its row as
                        // uploaded with the server-assigned id, and each failure adds its error.
                        using (var repo = DbRepositories.AttachmentFileWithTransaction()) {
                            foreach (var result in res.Results) {
                                var file = uploadingFiles[result.Index];
                                if (result.Error != null) {
                                    Logger.Error($"{file.Data.AttachmentFileId}: [{result.Error.ErrorCode}] {result.Error.ErrorMessage}");
                                    errors.Add(result.Error);
                                } else {
                                    repo.UpdateAsUploaded(file.Data, result.AttachmentFileId);

                                    // The outbox copy is deleted only after the transaction
                                    // completes, so the local file stays until the database
                                    // records the upload.
                                    repo.RegisterAfterCompleteTransactionAction(() => {
                                        file.File.AsDestructive().Delete();
                                    });
                                }
                            }
                            repo.CompleteTransaction();
                        }
                        // Stores the used and total monthly sizes that the server returned with
                        // the results.
                        GarvivikApplication.Current.AttachmentFileOperator.UpdateQuota(res.UsedSizeInMonth, res.QuotaSizeInMonth);
                    } catch (GarvivikApiException ex) {
                        // When no demand was made, the server having no open upload is expected
                        // and only clears the flag; every other case keeps the error.
                        if (demandRes == null && ex.ErrorCode == "UploadNotStarted") {
                            GarvivikApplication.Current.VolatileStorage.SetIsUploadingAttachmentFiles(false);
                        } else {
                            Logger.Error(ex);
                            errors.Add(new ErrorResponse {
                                ErrorMessage = ex.Message,
                                ErrorCode = ex.ErrorCode,
                                ErrorType = ex.ErrorType,
                            });
                        }
                    } catch (Exception ex) {
                        Logger.Error(ex);
                        errors.Add(new ErrorResponse {
                            ErrorMessage = "エラーが発生しました。",
                            ErrorCode = null,
                            ErrorType = ErrorResponseType.Domain,
                        });
                    }

                    if (errors.Any()) {
                        // A quota error from the demand or from any file result notifies
                        // subscribers once, since the loop stops right after.
                        if (errors.Any(x => x.ErrorCode == "QuotaExceeded")) {
                            Logger.Info("ファイル添付クォータ超過");
                            _quotaExceeded.OnNext(Unit.Default);
                        }

                        // Any error discards all pending items, including ones enqueued while this
                        // pass was running.
                        lock (_queueGate) _uploadQueue.Clear();
                        break;
                    }

                    lock (_queueGate) {
                        // Stops when nothing was queued during the pass; otherwise loops to upload
                        // the newcomers.
                        if (_uploadQueue.IsEmpty()) break;
                    }
                } finally {
                    Interlocked.Exchange(ref _uploading, 0);
                }
            }
        }

        /// <summary>
        /// Pairs an attachment row with its optional user preference, as read when the item was
        /// enqueued.
        /// </summary>
        private class QueuedItem {
            [NotNull]
            public AttachmentFileData Data { get; }

            [CanBeNull]
            public UserAttachmentFilePreferenceData Preference { get; }

            public QueuedItem([NotNull] AttachmentFileData data, [CanBeNull] UserAttachmentFilePreferenceData preference) {
                Data = data;
                Preference = preference;
            }
        }

        /// <summary>
        /// A candidate that passed selection, holding the resolved outbox file and the size
        /// measured at selection; that size is what the demand request declares.
        /// </summary>
        private class UploadingFile {
            [NotNull]
            public AttachmentFileData Data { get; }

            [CanBeNull]
            public UserAttachmentFilePreferenceData Preference { get; }

            public FilePath File { get; }

            public FileSize Size { get; }

            public UploadingFile(QueuedItem queuedItem, [NotNull] FilePath file, FileSize size) {
                Data = queuedItem.Data;
                Preference = queuedItem.Preference;
                File = file;
                Size = size;
            }

            /// <summary>
            /// Lets the upload loop unpack a candidate into data, preference, file and size with
            /// tuple syntax.
            /// </summary>
            public void Deconstruct([NotNull] out AttachmentFileData data, out UserAttachmentFilePreferenceData preference, out FilePath file, out FileSize size) {
                data = Data;
                preference = Preference;
                file = File;
                size = Size;
            }
        }

        /// <summary>
        /// Returns the attachment's local path: the outbox copy if present, otherwise the cached or
        /// freshly downloaded server copy. Returns null when neither is available or the download
        /// fails.
        /// </summary>
        public async Task<FilePath?> GetOrDownloadAsync(ClientAttachmentFileId attachmentFileId, DownloadingAttachmentFileType fileType) {
            AttachmentFileData attachmentFileData;
            AttachmentFileId? serverId;
            using (var repo = DbRepositories.AttachmentFile()) {
                attachmentFileData = repo.GetById(attachmentFileId);
                serverId = repo.GetServerId(attachmentFileId);
            }

            var outboxFileName = attachmentFileData.OutboxFileName;
            if (outboxFileName != null) {
                var outboxFile = OutboxDirPath.ChildFile(outboxFileName);
                if (outboxFile.Exists()) {
                    return outboxFile;
                }
                Logger.Warn($"{attachmentFileId}: OutboxFileName ({outboxFile.Name}) が存在しない (無視してキャッシュ見に行く)");
            }

            if (serverId == null) {
                // 表示の必要なファイルにアクセスしてアップロード済みのファイルをキャッシュしていない (=存在しない) とき、
                // たまたま、ローカルの Outbox から取得できなくなっていると発生する
                Logger.Warn($"{attachmentFileId}: server ID が設定されてない (既に Outbox からの取得フローからも抜け落ちてるので諦める)");
                return null;
            }

            // The download is created as a cold task inside the lock and started after leaving it,
            // so only the caller that created the entry starts it; other callers just await the
            // shared unwrapped task.
            Task<Task<FilePath?>>? cacheTask = null;
            Task<FilePath?> downloadTask;
            lock (_downloadTaskCache) {
                if (!_downloadTaskCache.TryGetValue(attachmentFileId, out downloadTask)) {
                    cacheTask = new Task<Task<FilePath?>>(async () => {
                        try {
                            var cacheFile = GetCacheFile(attachmentFileId, fileType).AsDestructive();
                            var cacheValidFile = GetCacheValidFile(attachmentFileId, fileType).AsDestructive();
                            if (cacheFile.Exists()) {
                                var valid = true;
                                // A cached file with its _valid marker is used as is. Without the
                                // marker, a PNG is checked, and a corrupt one is reported and
                                // deleted; other types are returned unchecked.
                                if (!cacheValidFile.Exists() && attachmentFileData.MimeType == "image/png") {
                                    valid = VerifyPng(cacheFile);
                                }
                                if (valid) {
                                    return cacheFile;
                                }
                                Logger.Warn($"破損したPNGファイル: {cacheFile}");
                                ProblemReport.Send(ProblemReportCategory.AttachmentFileOperator, $"破損したPNGファイルを検出しました。 {nameof(AttachmentFileOperator)}.{nameof(GetOrDownloadAsync)}");
                                cacheFile.Delete();
                            }

                            // Downloads go to a randomly named temp file, so a partial transfer
                            // never appears at the cache path.
                            var tempFile = GarvivikApplication.Current.Directories.Temp.ChildDirectory("Attachments").EnsureCreated()
                                .RandomNamedChildFile().AsDestructive();
                            try {
                                GarvivikApplication.Current.ReportBackgroundNetworkActivityState(true);
                                // The marker is removed first, so an interrupted download leaves
                                // no marker and the cached file is checked again next time.
                                cacheValidFile.Delete();

                                var api = new GarvivikApiClient(GarvivikApplication.Current.UserContext);
                                var res = await api.Attachment.DemandDownloadAsync(new DemandDownloadRequest {
                                    AttachmentFileId = serverId.Value,
                                    FileType = fileType,
                                }).ConfigureAwait(false);

                                using (var fs = tempFile.OpenWrite(FileShare.Read, 4096, FileOptions.Asynchronous)) {
                                    var http = new GarvivikHttpClient();
                                    await http.GetAndCopyToAsync(res.Uri, fs, timeout: GarvivikApiClient.AssetTimeout);
                                }

                                // Only after a complete copy is the file moved into place and an
                                // empty marker written to record it as valid.
                                tempFile.MoveTo(cacheFile);
                                cacheValidFile.Write(Array.Empty<byte>());
                                return cacheFile;
                            } catch (Exception ex) {
                                // Any failure of the demand or the transfer removes the temp file
                                // and yields null instead of throwing.
                                tempFile.Delete();
                                Logger.Error(ex);
                                return null;
                            } finally {
                                GarvivikApplication.Current.ReportBackgroundNetworkActivityState(false);
                            }
                        } finally {
                            // await しないけど結果を得ず tempFile がクリーンアップされないままになるケースを
                            // 回避するため、なるべく遅延させてから終了させる。
                            Task.Run(async () => {
                                // During this delay the finished task is still in the dictionary,
                                // so callers arriving just after completion reuse its result
                                // instead of starting a new download.
                                await Task.Delay(100);
                                lock (_downloadTaskCache) _downloadTaskCache.Remove(attachmentFileId);
                            }).Forget();
                        }
                    });
                    downloadTask = cacheTask.Unwrap();
                    _downloadTaskCache.Add(attachmentFileId, downloadTask);
                }
            }
            // Null when the entry already existed, in which case nothing new is started.
            cacheTask?.Start(TaskScheduler.Default);

            return await downloadTask;
        }

        private static FilePath GetFile(AttachmentFileData attachmentFile, DownloadingAttachmentFileType fileType) {
            // Prefers an existing outbox file; otherwise uses the cache path for the given type,
            // which may not exist.
            return GetOutboxFileOrNull(attachmentFile) ?? GetCacheFile(attachmentFile.AttachmentFileId, fileType);
        }

        /// <summary>
        /// Uses the large-image cache variant when the attachment has no outbox copy.
        /// </summary>
        public FilePath Clone(AttachmentFileData attachmentFile) {
            var file = GetFile(attachmentFile, DownloadingAttachmentFileType.LargeImage);
            return Clone(file);
        }

        public FilePath Clone(FilePath source) {
            // The copy gets a new GUID name written as 32 hex digits, so it lands beside existing
            // outbox files without replacing them.
            var dest = OutboxDirPath.ChildFile(Guid.NewGuid().ToString("N")).AsDestructive();
            source.CopyTo(dest);
            return dest;
        }

        public void Delete(AttachmentFileData attachmentFile) {
            var outboxFile = GetOutboxFileOrNull(attachmentFile);
            outboxFile?.AsDestructive().Delete();

            // Both cached sizes and their _valid markers are deleted, whichever of them exist.
            GetCacheFile(attachmentFile.AttachmentFileId, DownloadingAttachmentFileType.LargeImage).AsDestructive().Delete();
            GetCacheValidFile(attachmentFile.AttachmentFileId, DownloadingAttachmentFileType.LargeImage).AsDestructive().Delete();
            GetCacheFile(attachmentFile.AttachmentFileId, DownloadingAttachmentFileType.SmallImage).AsDestructive().Delete();
            GetCacheValidFile(attachmentFile.AttachmentFileId, DownloadingAttachmentFileType.SmallImage).AsDestructive().Delete();
        }

        public static bool VerifyPng(FilePath pngFile) {
            using (var stream = pngFile.OpenRead(FileShare.Read, 4096, FileOptions.Asynchronous)) {
                return VerifyPng(stream);
            }
        }

        // See:
        // http://stackoverflow.com/questions/3896227/validating-bytes-for-png-format
        public static bool VerifyPng(Stream stream) {
            // Only the last 2048 bytes, or the whole stream if shorter, are read; for example, a
            // 5,000-byte file is read from position 2,952.
            var length = (int) Math.Min(2048, stream.Length);
            stream.Position = stream.Length - length;
            var tail = new byte[length];
            var read = 0;
            // Read may return fewer bytes than requested, so it repeats until the tail is full; an
            // early end of stream makes the check fail.
            while (read < length) {
                var len = stream.Read(tail, read, length - read);
                if (len == 0) break;
                read += len;
            }
            if (read != length) {
                return false;
            }

            // Scans backwards from eight bytes before the end and accepts the file if the four
            // chunk-name bytes noted below occur anywhere in the tail. A tail shorter than eight
            // bytes, including an empty file, never enters the loop and returns false.
            for (var i = read - 8; i >= 0; i--) {
                // 'IEND' + 0xAE42 0x6082
                if (tail[i + 0] == 0x49 && tail[i + 1] == 0x45 && tail[i + 2] == 0x4E && tail[i + 3] == 0x44) {
                    return true;
                }
            }
            return false;
        }

        private static FilePath GetOutboxFileOrNull(AttachmentFileData attachmentFile) {
            // Null when the attachment has no outbox name or the named file does not exist.
            return attachmentFile.OutboxFileName?.Pipe(fileName => OutboxDirPath.ChildFile(fileName).NullIfNotExists());
        }

        private static FilePath GetCacheFile(ClientAttachmentFileId attachmentFileId, DownloadingAttachmentFileType fileType) {
            // Cache files sit in a subfolder named after the file type and are named by the id in
            // invariant culture; for example, id 42 as SmallImage resolves to SmallImage/42 under
            // the attachment cache directory.
            return GarvivikApplication.Current.Directories.AttachmentCache.ChildDirectory(fileType.ToString()).EnsureCreated()
                .ChildFile(attachmentFileId.UnsafeGetValue().ToString(CultureInfo.InvariantCulture));
        }

        private static FilePath GetCacheValidFile(ClientAttachmentFileId attachmentFileId, DownloadingAttachmentFileType fileType) {
            // The validity marker sits beside the cache file with a _valid suffix, for example
            // 42_valid next to 42.
            var file = GetCacheFile(attachmentFileId, fileType);
            return file.Parent.ChildFile(file.Name + "_valid");
        }

        private void ApplyCachedValues() {
            var p = GarvivikApplication.Current.PreferencesStorage;
            // Missing preferences fall back to zero sizes and an empty date string, which leaves
            // the reset date at its default.
            var usedQuota = p.GetInt64(PreferencesStorage.Key.UsedQuotaSizeInMonth) ?? 0;
            var currentQuota = p.GetInt64(PreferencesStorage.Key.CurrentQuotaSizeInMonth) ?? 0;
            var resetDate = p.GetString(PreferencesStorage.Key.NextQuotaResetDate) ?? "";

            _usedSizeInMonth.Value = new FileSize(usedQuota);
            _quotaSizeInMonth.Value = new FileSize(currentQuota);
            try {
                _nextQuotaResetDate.Value = string.IsNullOrEmpty(resetDate) ? default : JstServerDateTime.Deserialize(resetDate);
            } catch (Exception ex) {
                Logger.Error(ex);
            }
        }
    }
}
