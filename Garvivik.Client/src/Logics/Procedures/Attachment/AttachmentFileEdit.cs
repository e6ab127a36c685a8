/*
 * Keeps attachment file sets and their file rows in step with a list the caller supplies, writing
 * rows through an IAttachmentFileRepository that each call receives. Rows are written right away.
 * Uploads and removals of the stored files are handed to
 * repo.RegisterAfterCompleteTransactionAction instead of running inline. CreateOrUpdateOrDelete
 * uses IsDirty to choose between Create, doing nothing and Update. The clone paths first copy a
 * whole set with TryCloneCore, then extend the copy with CreateOrAppend or trim it with
 * DeleteAttachmentFile. Create and Update number Position from zero in list order, while
 * CreateOrAppend continues after the highest existing Position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Logics.Procedures.Attachment
{
    /// <summary>
    /// Every new AttachmentFileData row built here takes UploaderUserId from UserId, which is
    /// inherited from ProcedureBase. The class declares no fields of its own, so all state lives in
    /// the repository passed to each call.
    /// </summary>
    public class AttachmentFileEdit : ProcedureBase
    {
        /// <summary>
        /// AttachmentFileをプロパティとして持つWindowは本クラスを使います（コンストラクタ注入、または実装側で動的に作るか）。
        /// また、本クラスを使っているか否かでAttachmentFileのコンストラクタが異なります。
        /// AttachmentFile操作をする際、ウィンドウの1部の領域でまとめてputしたい際等は、本クラスの"GetFilesById"に限り、
        /// DIの都合上publicとして有効にした生存期間が短いインスタンスを作成しそれを自らが作成したAttachmentFileに注入してください。
        /// </summary>
        [PublicAPI]
        public static AttachmentFileEdit CreateInstance() => new AttachmentFileEdit();

        /// <summary>
        /// Returns the stored rows of a set, or an empty array without calling the repository when
        /// id is null.
        /// </summary>
        [PublicAPI]
        [NotNull, ItemNotNull]
        internal IReadOnlyList<AttachmentFileData> GetById(
            [CanBeNull] ClientAttachmentFileSetId? id,
            [NotNull] IAttachmentFileRepository repo
        )
            => id is { } ? repo.GetById(id.Value).AttachmentFiles : Array.Empty<AttachmentFileData>();

        /// <summary>
        /// Null-checking entry point that forwards to the private overload; a null id yields an
        /// empty array and no repository call.
        /// </summary>
        [PublicAPI]
        [NotNull, ItemNotNull]
        public IReadOnlyList<AttachmentFileListItem> GetFilesById(
            [CanBeNull] ClientAttachmentFileSetId? id,
            [NotNull] IAttachmentFileRepository repo
        )
            => id is { } ? GetFilesById(id.Value, repo) : Array.Empty<AttachmentFileListItem>();

        /// <summary>
        /// Wraps each stored row in an AttachmentFileListItem, and ToArray builds the wrappers once
        /// rather than on every enumeration.
        /// </summary>
        [NotNull, ItemNotNull]
        private IReadOnlyList<AttachmentFileListItem> GetFilesById(ClientAttachmentFileSetId id, [NotNull] IAttachmentFileRepository repo) =>
            repo.GetById(id).AttachmentFiles.Select(x => new AttachmentFileListItem(x)).ToArray();

        /// <summary>
        /// Pairs the set row inserted by Create with its file rows, which are already inserted and
        /// carry the set id.
        /// </summary>
        private struct CreateResult
        {
            public AttachmentFileSetData AttachmentFileSet { get; }

            [CanBeNull, ItemCanBeNull]
            public IReadOnlyList<AttachmentFileData> AttachmentFiles { get; }

            public CreateResult([NotNull] AttachmentFileSetData attachmentFileSet,
                [CanBeNull, ItemCanBeNull] IReadOnlyList<AttachmentFileData> attachmentFiles)
            {
                AttachmentFileSet = attachmentFileSet;
                AttachmentFiles = attachmentFiles;
            }
        }

        /// <summary>
        /// ResultId is null only when there was no original set and no files were given; otherwise
        /// it is the original id or the newly created set's id.
        /// </summary>
        public readonly struct CreateOrUpdateOrDeleteResult
        {
            [CanBeNull]
            public ClientAttachmentFileSetId? ResultId { get; }

            [CanBeNull, ItemCanBeNull]
            public IReadOnlyList<AttachmentFileData> ResultFiles { get; }

            public CreateOrUpdateOrDeleteResult([CanBeNull] ClientAttachmentFileSetId? resultId, [CanBeNull, ItemCanBeNull] IReadOnlyList<AttachmentFileData> resultFiles)
            {
                ResultId = resultId;
                ResultFiles = resultFiles;
            }
        }

        /// <summary>
        /// Unlike CreateOrUpdateOrDeleteResult, the id is not nullable, because CreateOrAppend
        /// either creates a set or appends to the one it was given.
        /// </summary>
        public readonly struct CreateOrAppendResult
        {
            public ClientAttachmentFileSetId ResultId { get; }

            [CanBeNull, ItemCanBeNull]
            public IReadOnlyList<AttachmentFileData> ResultFiles { get; }

            public CreateOrAppendResult(ClientAttachmentFileSetId resultId, [CanBeNull, ItemCanBeNull] IReadOnlyList<AttachmentFileData> resultFiles)
            {
                ResultId = resultId;
                ResultFiles = resultFiles;
            }
        }

        /// <summary>
        /// ResultFiles is the set's file list after the call: unchanged when the file was not
        /// found, otherwise without the removed file.
        /// </summary>
        public readonly struct DeleteAttachmentFileResult
        {
            [CanBeNull, ItemCanBeNull]
            public IReadOnlyList<AttachmentFileData> ResultFiles { get; }

            private readonly bool dnc;

            public DeleteAttachmentFileResult(bool succeeded, [CanBeNull, ItemCanBeNull] IReadOnlyList<AttachmentFileData> resultFiles)
            {
                dnc = succeeded;
                ResultFiles = resultFiles;
            }
        }

        public readonly struct CloneResult
        {
            /// <summary>
            /// Maps each source file id to the id of its copy in the new set; CloneAndUpdate and
            /// CloneAndDelete use it to turn ids the caller knows into ids inside the clone.
            /// </summary>
            [NotNull]
            public IDictionary<ClientAttachmentFileId, ClientAttachmentFileId> AttachmentFileIds { get; }

            /// <summary>
            /// The inserted copies, in the same order as the source set's files.
            /// </summary>
            [NotNull, ItemNotNull]
            public IReadOnlyList<AttachmentFileData> ResultFiles { get; }

            public ClientAttachmentFileSetId ResultId { get; }

            public CloneResult(
                ClientAttachmentFileSetId resultId,
                [NotNull] IDictionary<ClientAttachmentFileId, ClientAttachmentFileId> attachmentFileIds,
                [NotNull, ItemNotNull] IReadOnlyList<AttachmentFileData> resultFiles
            )
            {
                ResultId = resultId;
                AttachmentFileIds = attachmentFileIds;
                ResultFiles = resultFiles;
            }
        }

        /// <summary>
        /// Has three outcomes. With no original set and no files, nothing is stored and the id
        /// stays null. With no original set, a new set is created and its files are queued for
        /// upload. With an original set, stored ids are compared to attachmentFiles, and Update
        /// rewrites the set only when IsDirty says so. An empty list against a set that has files
        /// is dirty, so Update deletes every file while the set keeps its id.
        /// </summary>
        [PublicAPI]
        public CreateOrUpdateOrDeleteResult CreateOrUpdateOrDelete(
            [CanBeNull] ClientAttachmentFileSetId? originalAttachmentFileSetId,
            AttachmentTargetType targetType,
            [NotNull] IReadOnlyList<IAttachmentFile> attachmentFiles,
            JstClientDateTime now,
            [NotNull] IAttachmentFileRepository repo
        )
        {
            if (originalAttachmentFileSetId == null)
            {
                if (attachmentFiles.IsEmpty())
                {
                    return new CreateOrUpdateOrDeleteResult(null, Array.Empty<AttachmentFileData>());
                }

                var result = Create(targetType, attachmentFiles, now, repo);
                // Upload of the new rows is handed to the repository's after-completion hook
                // instead of being requested now.
                repo.RegisterAfterCompleteTransactionAction(
                    () => { GarvivikApplication.Current.AttachmentFileOperator.RequestUpload(result.AttachmentFiles); }
                );
                return new CreateOrUpdateOrDeleteResult(result.AttachmentFileSet.AttachmentFileSetId, result.AttachmentFiles);
            }
            else
            {
                var originalBundle = repo.GetById(originalAttachmentFileSetId.Value);

                // Wrapped as list items only to reach the public IsDirty overload, which compares
                // by AttachmentFileId.
                var originalFiles = originalBundle.AttachmentFiles.Select(x => new AttachmentFileListItem(x)).ToArray();
                if (IsDirty(originalFiles, attachmentFiles))
                {
                    // Update returns the rows in attachmentFiles order, including the ones it
                    // newly inserts.
                    var result = Update(originalAttachmentFileSetId.Value, attachmentFiles, originalBundle, now, repo);
                    return new CreateOrUpdateOrDeleteResult(originalAttachmentFileSetId.Value, result);
                }

                //未更新
                return new CreateOrUpdateOrDeleteResult(originalAttachmentFileSetId.Value, originalBundle.AttachmentFiles);
            }
        }

        /// <summary>
        /// Returns null when id is null. Otherwise the copied rows are inserted now, and every
        /// copied file is queued for upload.
        /// </summary>
        [PublicAPI]
        public CloneResult? Clone([CanBeNull] ClientAttachmentFileSetId? id, JstClientDateTime now, [NotNull] IAttachmentFileRepository repo)
        {
            if (!TryCloneCore(id, now, repo, out var result))
            {
                return null;
            }

            repo.RegisterAfterCompleteTransactionAction(
                () => { GarvivikApplication.Current.AttachmentFileOperator.RequestUpload(result.ResultFiles); }
            );
            return result;
        }

        /// <summary>
        /// Copies the set row and each of its file rows. It resets ids so that Insert assigns new
        /// ones, and stamps the created and updated times with now. Position and ClientAttachedAt
        /// carry over through the shallow clone, so order and attach time match the source. Returns
        /// false only for a null id, and registers no after-completion action itself, leaving that
        /// to the callers.
        /// </summary>
        private bool TryCloneCore([CanBeNull] ClientAttachmentFileSetId? id, JstClientDateTime now, [NotNull] IAttachmentFileRepository repo, out CloneResult result)
        {
            if (id is not { } id2)
            {
                result = default;
                return false;
            }

            var bundle = repo.GetById(id2);
            var attachmentFileIds = new Dictionary<ClientAttachmentFileId, ClientAttachmentFileId>();

            var resultAttachmentFiles = new List<AttachmentFileData>();
            var cloned = bundle.AttachmentFileSet.ShallowClone();
            // The id is cleared before Insert, and the id that Insert returns is stored back so
            // the file copies below point at the new set.
            cloned.AttachmentFileSetId = default;
            cloned.ClientCreatedAt = now;
            cloned.ClientUpdatedAt = now;
            // cloned.ClientDeletedAt は不要
            cloned.AttachmentFileSetId = repo.Insert(cloned);

            foreach (var attachmentFile in bundle.AttachmentFiles)
            {
                var cloned2 = attachmentFile.ShallowClone();
                cloned2.AttachmentFileId = default;
                // Each copy is named after the file that AttachmentFileOperator.Clone returns for
                // its source, not after the source's OutboxFileName.
                cloned2.OutboxFileName = GarvivikApplication.Current.AttachmentFileOperator.Clone(attachmentFile).Name;
                cloned2.ClientCreatedAt = now;
                cloned2.ClientUpdatedAt = now;
                // Points the copy at the new set before the insert just below, which writes the
                // assigned id into both cloned2 and the old-to-new map.
                cloned2.AttachmentFileSetId = cloned.AttachmentFileSetId;
                // cloned2.ClientAttachedAt : 元のファイルそのままでファイルの中身も変わってはいないためアタッチ日時は変わらないはず
                // cloned2.ClientDeletedAt は不要
                attachmentFileIds[attachmentFile.AttachmentFileId] = cloned2.AttachmentFileId = repo.Insert(cloned2);
                resultAttachmentFiles.Add(cloned2);
            }

            result = new CloneResult(cloned.AttachmentFileSetId, attachmentFileIds, resultAttachmentFiles);
            return true;
        }

        /// <summary>
        /// Leaves the original set as it is and returns the id of a copy adjusted to
        /// attachmentFiles, or null when attachmentFiles is empty. Ids in attachmentFiles refer to
        /// files of the original set, and each must belong to it, or the map lookups below throw
        /// KeyNotFoundException. Kept files retain their cloned Position rather than taking the
        /// order given.
        /// </summary>
        [PublicAPI, CanBeNull]
        public ClientAttachmentFileSetId? CloneAndUpdate(
            [CanBeNull] ClientAttachmentFileSetId? originalAttachmentFileSetId,
            AttachmentTargetType targetType,
            [NotNull] IReadOnlyList<IAttachmentFile> attachmentFiles,
            JstClientDateTime now,
            [NotNull] IAttachmentFileRepository repo
        )
        {
            if (attachmentFiles.IsEmpty())
            {
                return null;
            }

            if (!TryCloneCore(originalAttachmentFileSetId, now, repo, out var cloneResult))
            {
                // There is no source set to copy, so this falls back to a plain create;
                // attachmentFiles is non-empty at this point, so a set is always made.
                return CreateOrUpdateOrDelete(null, targetType, attachmentFiles, now, repo).ResultId;
            }

            var newId = cloneResult.ResultId;

            // 指定したattachmentFilesにAttachmentFileIdが無い物はCreate
            var toCreateInfo = attachmentFiles.Where(x => x.AttachmentFileId == null).ToArray();
            if (toCreateInfo.Any())
            {
                // CreateOrAppend reads the clone before any deletes, so new files go after the
                // clone's highest Position. Example: source positions 0, 1 and 2, keeping only the
                // file at 1 plus one new file, gives the new file Position 3 and removes the
                // copies at 0 and 2. CreateOrAppend queues its own uploads for these new rows.
                CreateOrAppend(newId, targetType, toCreateInfo, now, repo);
            }

            // 指定したattachmentFilesのAttachmentFileIdの集合を作る
            var targetAttachmentFileIds = attachmentFiles.Where(x => x.AttachmentFileId != null).Select(x => x.AttachmentFileId.Value).ToHashSet();

            // cloneで作った物の内、上記集合に含まれなかった物をDelete
            foreach (var clonedTargetId in cloneResult.AttachmentFileIds.Keys)
            {
                // 削除対象か？
                if (!targetAttachmentFileIds.Contains(clonedTargetId))
                {
                    // The map's keys are source ids, so the copy's id is looked up first;
                    // DeleteAttachmentFile also queues removal of that copy's stored file.
                    var target = cloneResult.AttachmentFileIds[clonedTargetId];
                    DeleteAttachmentFile(newId, target, now, repo);
                }
            }

            // This upload covers only the kept copies: appended files were already queued by
            // CreateOrAppend, and deleted copies are left out.
            var remainAttachmentFiles = targetAttachmentFileIds
                                                   .Select(x => cloneResult.AttachmentFileIds[x])
                                                   .Select(x => cloneResult.ResultFiles.First(attachmentFile => attachmentFile.AttachmentFileId == x))
                                                   .ToArray();
            repo.RegisterAfterCompleteTransactionAction(
                () => { GarvivikApplication.Current.AttachmentFileOperator.RequestUpload(remainAttachmentFiles); }
            );

            return newId;
        }

        /// <summary>
        /// Returns null when there is no source set. If attachmentFileId is not in the source set,
        /// the full copy's id is returned with nothing deleted. Otherwise the copy of that file is
        /// removed and the remaining copies are queued for upload.
        /// </summary>
        [PublicAPI, CanBeNull]
        public ClientAttachmentFileSetId? CloneAndDelete([CanBeNull] ClientAttachmentFileSetId? originalAttachmentFileSetId,
            ClientAttachmentFileId attachmentFileId, JstClientDateTime now, [NotNull] IAttachmentFileRepository repo)
        {
            if (!TryCloneCore(originalAttachmentFileSetId, now, repo, out var cloneResult))
            {
                return null;
            }

            var newAttachmentFileSetId = cloneResult.ResultId;

            // attachmentFileId names a file of the source set, so it is translated through the
            // clone map before deleting.
            if (!cloneResult.AttachmentFileIds.TryGetValue(attachmentFileId, out var newAttachmentFileId))
            {
                return newAttachmentFileSetId;
            }

            var deleteResult = DeleteAttachmentFile(newAttachmentFileSetId, newAttachmentFileId, now, repo);
            repo.RegisterAfterCompleteTransactionAction(
                () => { GarvivikApplication.Current.AttachmentFileOperator.RequestUpload(deleteResult.ResultFiles); }
            );
            return newAttachmentFileSetId;
        }

        /// <summary>
        /// With a null id this behaves like Create. Otherwise attachmentFiles are added after the
        /// existing files, which are left unchanged. Only the new rows are queued for upload, while
        /// ResultFiles lists the existing rows followed by the new ones.
        /// </summary>
        [PublicAPI]
        public CreateOrAppendResult CreateOrAppend(
            [CanBeNull] ClientAttachmentFileSetId? id,
            AttachmentTargetType targetType,
            IReadOnlyList<IAttachmentFile> attachmentFiles,
            JstClientDateTime now,
            [NotNull] IAttachmentFileRepository repo
        )
        {
            if (id == null)
            {
                var result = Create(targetType, attachmentFiles, now, repo);
                repo.RegisterAfterCompleteTransactionAction(
                    () => { GarvivikApplication.Current.AttachmentFileOperator.RequestUpload(result.AttachmentFiles); }
                );
                return new CreateOrAppendResult(result.AttachmentFileSet.AttachmentFileSetId, result.AttachmentFiles);
            }
            else
            {
                var newFiles = new List<AttachmentFileData>();
                var resultFiles = new List<AttachmentFileData>();

                var bundle = repo.GetById(id.Value);
                // New positions continue after the highest existing one. With positions 0, 1 and
                // 2, two appended files get 3 and 4; an empty set uses -1, so they start at 0.
                var maxPosition = bundle.AttachmentFiles.Count > 0 ? bundle.AttachmentFiles.Max(x => x.Position) : -1;

                // The set row is touched so its update time reflects the append.
                bundle.AttachmentFileSet.ClientUpdatedAt = now;

                repo.Update(bundle.AttachmentFileSet);

                resultFiles.AddRange(bundle.AttachmentFiles);

                foreach (var (content, positionOffset) in attachmentFiles.Select((v, i) => (v, i)))
                {
                    var copyToLocalStorageTask = content.CopyToLocalStorage();

                    // Blocks until the local copy finishes; the result supplies the MIME type,
                    // image size and outbox file name stored on the row.
                    var additionalAttachmentFileInfo = copyToLocalStorageTask.Result;

                    var db = new AttachmentFileData
                    {
                        AttachmentFileSetId = id.Value,
                        UploaderUserId = this.UserId,
                        Name = content.Name,
                        MimeType = additionalAttachmentFileInfo.MimeType,
                        ImageWidth = additionalAttachmentFileInfo.ImageWidth,
                        ImageHeight = additionalAttachmentFileInfo.ImageHeight,
                        Position = (int?)(positionOffset + 1 + maxPosition),
                        ClientAttachedAt = now,
                        OutboxFileName = additionalAttachmentFileInfo.OutboxFileName,
                        ClientCreatedAt = now,
                        ClientUpdatedAt = now,
                        ClientDeletedAt = null,
                    };

                    repo.Insert(db);

                    resultFiles.Add(db);
                    newFiles.Add(db);
                }

                repo.RegisterAfterCompleteTransactionAction(
                    () => { GarvivikApplication.Current.AttachmentFileOperator.RequestUpload(newFiles); }
                );

                return new CreateOrAppendResult(id.Value, resultFiles);
            }
        }

        /// <summary>
        /// An id not found in the set is not an error: succeeded is false and the set's files come
        /// back unchanged. Otherwise the row is deleted through repo with time now, and removal of
        /// the stored file is deferred to the after-completion action. The returned list excludes
        /// the removed id.
        /// </summary>
        [PublicAPI]
        public DeleteAttachmentFileResult DeleteAttachmentFile(
            ClientAttachmentFileSetId id,
            ClientAttachmentFileId attachmentFileId,
            JstClientDateTime now,
            [NotNull] IAttachmentFileRepository repo
        )
        {
            var bundle = repo.GetById(id);
            var fileToRemove = bundle.AttachmentFiles.FirstOrDefault(x => x.AttachmentFileId == attachmentFileId);
            if (fileToRemove == null)
            {
                return new DeleteAttachmentFileResult(false, bundle.AttachmentFiles);
            }

            repo.Delete(fileToRemove.AttachmentFileId, now);

            repo.RegisterAfterCompleteTransactionAction(() => { GarvivikApplication.Current.AttachmentFileOperator.Delete(fileToRemove); });
            return new DeleteAttachmentFileResult(true,
                bundle.AttachmentFiles.Where(x => x.AttachmentFileId != attachmentFileId).ToArray());
        }

        /// <summary>
        /// Compares the ids of the stored files with the edited list; the private overload holds
        /// the rules.
        /// </summary>
        [PublicAPI]
        public bool IsDirty([NotNull, ItemNotNull] IReadOnlyList<AttachmentFileListItem> sourceAttachmentFiles,
            [NotNull, ItemNotNull] IReadOnlyList<IAttachmentFile> destinationAttachmentFiles)
        {
            return IsDirty(sourceAttachmentFiles.ConvertAll(x => x.AttachmentFileId), destinationAttachmentFiles);
        }

        /// <summary>
        /// The same comparison for domain AttachmentFile items, keyed by their Id.
        /// </summary>
        public bool IsDirty(
            [NotNull, ItemNotNull] IReadOnlyList<Domains.Calendar.AttachmentFile> sourceAttachmentFiles,
            [NotNull, ItemNotNull] IReadOnlyList<IAttachmentFile> destinationAttachmentFiles
        )
        {
            return IsDirty(sourceAttachmentFiles.ConvertAll(x => x.Id), destinationAttachmentFiles);
        }

        /// <summary>
        /// The set is dirty when the edit list is empty but the source is not, when any edited item
        /// has no id yet (a new file), when the counts differ, or when the ids differ in order.
        /// Example: source ids [1, 2] are clean against [1, 2], but dirty against [1] or against
        /// [1, 2, new]. Two empty lists return false.
        /// </summary>
        private bool IsDirty([NotNull] IReadOnlyCollection<ClientAttachmentFileId> sourceAttachmentFileIds, [NotNull] IReadOnlyCollection<IAttachmentFile> destinationAttachmentFiles)
        {
            if (destinationAttachmentFiles.IsEmpty())
            {
                return sourceAttachmentFileIds.Any();
            }

            if (destinationAttachmentFiles.Any(x => !x.AttachmentFileId.HasValue))
            {
                return true;
            }

            // Equal counts plus the same ids in the same order means nothing changed. Order is
            // compared, so a pure re-order reports dirty and Update applies it.
            if (sourceAttachmentFileIds.Count != destinationAttachmentFiles.Count)
            {
                return true;
            }

            // Value cannot be null here, because items without an id already returned true above.
            return !sourceAttachmentFileIds.SequenceEqual(destinationAttachmentFiles.Select(x => x.AttachmentFileId.Value));
        }

        /// <summary>
        /// All files are copied to local storage before any row is written, since ToArray forces
        /// the Select; positions are 0, 1, 2 and so on in list order. The set is inserted first,
        /// and each file then takes attachmentFileSet.AttachmentFileSetId as read after that
        /// insert. Callers register the upload of the returned rows.
        /// </summary>
        private CreateResult Create(AttachmentTargetType targetType, IReadOnlyList<IAttachmentFile> attachmentFiles, JstClientDateTime now,
            IAttachmentFileRepository repo)
        {
            var attachmentFileSet = new AttachmentFileSetData
            {
                TargetType = targetType,
                IsActive = true,
                ClientCreatedAt = now,
                ClientUpdatedAt = now,
                ClientDeletedAt = null,
            };

            var attachmentFileDbList = attachmentFiles
                                       .Select((x, i) =>
                                       {
                                           var copyToLocalStorageTask = x.CopyToLocalStorage();

                                           var additionalAttachmentFileInfo = copyToLocalStorageTask.Result;

                                           return new AttachmentFileData
                                           {
                                               UploaderUserId = UserId,
                                               Name = x.Name,
                                               MimeType = additionalAttachmentFileInfo.MimeType,
                                               ImageWidth = additionalAttachmentFileInfo.ImageWidth,
                                               ImageHeight = additionalAttachmentFileInfo.ImageHeight,
                                               Position = i,
                                               ClientAttachedAt = now,
                                               OutboxFileName = additionalAttachmentFileInfo.OutboxFileName,
                                               ClientCreatedAt = now,
                                               ClientUpdatedAt = now,
                                               ClientDeletedAt = null,
                                           };
                                       }).ToArray();

            repo.Insert(attachmentFileSet);
            foreach (var attachmentFileDb in attachmentFileDbList)
            {
                attachmentFileDb.AttachmentFileSetId = attachmentFileSet.AttachmentFileSetId;
                repo.Insert(attachmentFileDb);
            }

            return new CreateResult(attachmentFileSet, attachmentFileDbList);
        }

        /// <summary>
        /// idで指定されたセットに含まれるファイルが指定したファイルセットの内容と一致するように作り変える。
        ///
        /// * 同じ名前が複数指定された場合は、指定された数だけ重複して作られるものとする。
        /// * ファイルの順序については指定された順を優先する。
        /// * 指定にないファイルは同じ名前のものがあったとしても削除対象とする。
        /// </summary>
        private IReadOnlyList<AttachmentFileData> Update(ClientAttachmentFileSetId id,
            [NotNull] IEnumerable<IAttachmentFile> newAttachmentFiles, [NotNull] AttachmentFileDataBundle existingBundle, JstClientDateTime now,
            [NotNull] IAttachmentFileRepository repo
        )
        {
            var updateResult = new List<AttachmentFileData>();
            var newFiles = new List<AttachmentFileData>();

            // 削除対象のファイルを捉える為、登録されているファイルをリスト化する。こちらに存在しているファイルについて、"newAttachmentFiles"に指定されたファイルの情報をマッチさせたら、このリストから取り除く。
            var deleteTargets = new List<AttachmentFileData>();
            // Every id in newAttachmentFiles must be in the stored set and appear only once. Each
            // match is removed from this dictionary, so an unknown or repeated id makes the
            // indexer below throw KeyNotFoundException. Whatever is left after the loop is
            // deleted.
            var existingAttachments = existingBundle.AttachmentFiles.ToDictionary(x => x.AttachmentFileId);

            // setをwriteするので、変更された事にしてタッチ
            existingBundle.AttachmentFileSet.ClientUpdatedAt = now;
            repo.Update(existingBundle.AttachmentFileSet);

            var position = 0;
            foreach (var newFile in newAttachmentFiles)
            {
                // AttachmentFileIdがセットされていれば既存ファイルへの指定として扱う
                // nullの場合、新しいファイルの添付として扱い再度ファイルからデータを取り込む。
                if (newFile.AttachmentFileId != null)
                {
                    var attachment = existingAttachments[newFile.AttachmentFileId.Value];
                    existingAttachments.Remove(attachment.AttachmentFileId);

                    // Only rows whose position changed are written. Example: stored A0, B1, C2
                    // with the new list [C, new X, A] updates C to 0 and A to 2, inserts X at 1,
                    // and deletes B.
                    if (attachment.Position != position)
                    {
                        attachment.Position = position;
                        attachment.ClientUpdatedAt = now;

                        repo.Update(attachment);
                    }

                    updateResult.Add(attachment);
                }
                else
                {
                    var copyToLocalStorageTask = newFile.CopyToLocalStorage();

                    var additionalAttachmentFileInfo = copyToLocalStorageTask.Result;
                    var newAttachment = new AttachmentFileData
                    {
                        AttachmentFileSetId = id,
                        UploaderUserId = this.UserId,
                        Name = newFile.Name,
                        MimeType = additionalAttachmentFileInfo.MimeType,
                        ImageWidth = additionalAttachmentFileInfo.ImageWidth,
                        ImageHeight = additionalAttachmentFileInfo.ImageHeight,
                        Position = position,
                        ClientAttachedAt = now,
                        OutboxFileName = additionalAttachmentFileInfo.OutboxFileName,
                        ClientCreatedAt = now,
                        ClientUpdatedAt = now,
                        ClientDeletedAt = null,
                    };

                    repo.Insert(newAttachment);

                    updateResult.Add(newAttachment);
                    newFiles.Add(newAttachment);
                }

                position++;
            }

            foreach (var attachment in existingAttachments.Values)
            {
                repo.Delete(attachment.AttachmentFileId, now);
                deleteTargets.Add(attachment);
            }

            // Stored-file deletions and uploads of new rows are both deferred to the repository
            // hook; deleteTargets and newFiles are complete by this point.
            repo.RegisterAfterCompleteTransactionAction(
                () =>
                {
                    foreach (var attachment in deleteTargets)
                    {
                        GarvivikApplication.Current.AttachmentFileOperator.Delete(attachment);
                    }

                    GarvivikApplication.Current.AttachmentFileOperator.RequestUpload(newFiles);
                }
            );

            // Rows in the order of newAttachmentFiles, each carrying its new Position.
            return updateResult;
        }
    }
}
