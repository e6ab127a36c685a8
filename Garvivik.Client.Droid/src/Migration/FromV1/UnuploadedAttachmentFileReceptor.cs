/*
 * Moves images that were attached in the old app but never uploaded into the new attachment store.
 * For each set response, UpdateByResponse copies the legacy image files into the outbox directory
 * with CopyFileFromLegacyStorage. It then gets or creates the owning attachment file set with
 * GetOrCreateAttachmentFileSet and merges the new file rows into that set's existing files in
 * attach-time order. A newly created set is inserted before the deferred action links its
 * schedule, note or diary to it. Files or sets that cannot be resolved are logged as warnings and
 * skipped, so the rest of the batch still runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Migration.Android;
using Mio.Destructive;

namespace Garvivik.Client.Droid.Migration.FromV1
{
    public class UnuploadedAttachmentFileReceptor
    {
        /// <summary>
        /// Stamped as the uploader on every inserted file row and as the owner of every preference
        /// row.
        /// </summary>
        private readonly UserId _userId;

        public UnuploadedAttachmentFileReceptor(UserId userId)
        {
            _userId = userId;
        }

        /// <summary>
        /// Returns true only when at least one file row was inserted; position-only updates don't
        /// count. A null or empty list returns false before the outbox directory is touched.
        /// </summary>
        public bool UpdateByResponse(IReadOnlyList<AndroidV1ToV4MigrationUnuploadedAttachmentFileSetResponse> responses, IFromV1MigratorRepository repository, JstClientDateTime now)
        {
            if (responses == null)
            {
                return false;
            }

            if (responses.Count <= 0)
            {
                return false;
            }

            // The outbox directory must exist before any copy, because CopyFileFromLegacyStorage
            // writes straight into it.
            AttachmentFileOperator.OutboxDirPath.EnsureCreated();

            var anyFileSetInserted = false;

            foreach (var setResponse in responses)
            {
                // A set with no files is skipped before any lookup, so its target never gets an
                // empty set created for it.
                if (setResponse.AttachmentFiles == null || setResponse.AttachmentFiles.Length == 0)
                {
                    continue; // 処理不要
                }

                // ToList forces every copy to run now. Failed copies are logged and dropped, so a
                // set with only some readable files still migrates those files.
                var copyResults = setResponse.AttachmentFiles.Select(fileResponse =>
                {
                    var result = CopyFileFromLegacyStorage(fileResponse);
                    if (result == null)
                    {
                        Ignore($"AncientId '{fileResponse.AncientId}' の未アップロード画像をコピーできませんでした。");
                    }

                    return result;
                }).Where(result => result != null).ToList();

                if (copyResults.Count <= 0)
                {
                    continue; // 成功して残ったもののなかった場合は処理不要。
                }

                // A null result means the set or its target could not be found, or the target type
                // is unknown; that set's files get no rows.
                var setWithAction = GetOrCreateAttachmentFileSet(setResponse, repository, now);

                if (setWithAction == null)
                {
                    continue;
                }

                // A default id marks a set built by GetOrCreateAttachmentFileSet that has no row
                // yet. It is inserted first so that the id read back from it, and not the default,
                // is what the link action writes onto the target.
                if (setWithAction.AttachmentFileSet.AttachmentFileSetId == default)
                {
                    repository.Insert(setWithAction.AttachmentFileSet);

                    if (setWithAction.UpdateAttachedTargetAction == null)
                    {
                        throw new InvalidOperationException("新規なのに添付先の更新メソッドがないのは実装ミス。");
                    }

                    setWithAction.UpdateAttachedTargetAction(new UpdateAttachedTargetArguments(setWithAction.AttachmentFileSet.AttachmentFileSetId, now, repository));
                }

                // Keyed by outbox file name, so files within one set must have distinct names. Two
                // responses with the same AncientId and extension would make ToDictionary throw.
                var copyResultDic = copyResults.ToDictionary(x => x.OutboxFileName);

                // Position starts as int.MaxValue only as a placeholder. The renumbering loop
                // below always overwrites it before the insert, because new rows still have a
                // default AttachmentFileId.
                var newFiles = copyResults.Select(x => new AttachmentFileData
                {
                    AttachmentFileSetId = setWithAction.AttachmentFileSet.AttachmentFileSetId,
                    UploaderUserId = _userId,
                    Name = "",
                    MimeType = x.MimeType,
                    ImageWidth = x.Width,
                    ImageHeight = x.Height,
                    Position = int.MaxValue,
                    ClientAttachedAt = x.ClientAttachedAt,
                    // UploadRemoteFileFileNameは基本入力しない
                    OutboxFileName = x.OutboxFileName,
                    ClientCreatedAt = x.ClientCreatedAt,
                    ClientUpdatedAt = x.ClientUpdatedAt,
                    ClientDeletedAt = x.ClientDeletedAt,
                }).ToArray();

                var attachedFiles = repository.GetAttachmentFiles(setWithAction.AttachmentFileSet.AttachmentFileSetId);

                // The merge works on the existing files in Position order, not in ClientAttachedAt
                // order.
                var attachedFileList = attachedFiles.OrderBy(x => x.Position).ToList();

                foreach (var file in newFiles)
                {
                    // This finds the first file attached strictly later, not at the same time, so
                    // a new file goes after any file that has an equal timestamp. For example,
                    // with existing times 10, 20 and 30, a new file at 20 lands before 30, giving
                    // 10, 20, 20(new), 30. If no file is later, the new file is appended.
                    var sameAttachedAtFile = attachedFileList.FirstOrDefault(x => x.ClientAttachedAt > file.ClientAttachedAt);

                    if (sameAttachedAtFile == null)
                    {
                        attachedFileList.Add(file);
                    }
                    else
                    {
                        var index = attachedFileList.IndexOf(sameAttachedAtFile);
                        attachedFileList.Insert(index, file);
                    }
                }

                // Positions are rewritten densely from 0 in list order. For example, existing
                // A(pos 0, t=10) and B(pos 1, t=30) plus new N(t=20) give A, N, B. N is inserted
                // at 1, B is updated to 2, and A is left alone.
                foreach (var (sortedFile, i) in attachedFileList.Select((x, i) => (x, i)))
                {
                    if (sortedFile.AttachmentFileId == default)
                    {
                        sortedFile.Position = i;
                        repository.Insert(sortedFile);
                        anyFileSetInserted = true;

                        // ここはファイル読み込み順になので、nullの可能性はない
                        var copyResult = copyResultDic[sortedFile.OutboxFileName];

                        // CopyResult turns a null key into an empty string, so a preference row is
                        // written only when the response carried a non-empty key.
                        if (!string.IsNullOrEmpty(copyResult.AdditionalInformationKey))
                        {
                            repository.Insert(new UserAttachmentFilePreferenceData
                            {
                                UserId = _userId,
                                AttachmentFileId = sortedFile.AttachmentFileId,
                                AdditionalInformationKey = copyResult.AdditionalInformationKey,
                                ClientCreatedAt = sortedFile.ClientCreatedAt,
                                ClientUpdatedAt = sortedFile.ClientUpdatedAt,
                                ClientDeletedAt = default,
                            });
                        }
                    }
                    // 位置が変わらつていない場合は、見る必要も更新する必要もない。
                    else if (sortedFile.Position != i)
                    {
                        sortedFile.Position = i;
                        repository.Update(sortedFile);
                    }
                }
            }

            return anyFileSetInserted;
        }

        private CopyResult CopyFileFromLegacyStorage(AndroidV1ToV4MigrationUnuploadedAttachmentFileResponse fileResponse)
        {
            // The ".jpeg" name is tried before ".jpg", and a null result means neither exists. The
            // name that matched is reused for the outbox copy, and both extensions are reported as
            // image/jpeg.
            var oldFileName = fileResponse.AncientId + ".jpeg";
            var oldFile = Locations.LargeAttachmentsDirectory.ChildFile(oldFileName).AsDestructive();

            if (!oldFile.Exists())
            {
                oldFileName = fileResponse.AncientId + ".jpg";
                oldFile = Locations.LargeAttachmentsDirectory.ChildFile(oldFileName).AsDestructive();

                if (!oldFile.Exists())
                {
                    return null;
                }
            }

            try
            {
                int width, height;

                // The bitmap is decoded only to read its size. If BitmapFactory cannot decode the
                // file it returns null, the Width access then throws, and the catch skips this
                // file.
                using (var bitmap = BitmapFactory.DecodeFile(oldFile.FullName))
                {
                    width = bitmap.Width;
                    height = bitmap.Height;
                }

                var outboxFile = AttachmentFileOperator.OutboxDirPath.ChildFile(oldFileName).AsDestructive();

                // The copy runs after decoding, so an undecodable file is never placed in the
                // outbox.
                oldFile.CopyTo(outboxFile);

                return new CopyResult(fileResponse, outboxFile.Name, "image/jpeg", width, height);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// A server-side set id takes priority. Only when it is absent is the set found or created
        /// through the schedule, note or diary named by TargetType and TargetId. Sets that already
        /// exist come back without a link action; new ones come back with a default id and an
        /// action that links the target.
        /// </summary>
        private AttachmentFileSetWithUpdateTargetAction GetOrCreateAttachmentFileSet(
            AndroidV1ToV4MigrationUnuploadedAttachmentFileSetResponse setResponse,
            IFromV1MigratorRepository repository,
            JstClientDateTime now)
        {
            if (setResponse.AttachmentFileSetId.HasValue)
            {
                var fileSet = repository.GetAttachmentFileSetDataOrNull(setResponse.AttachmentFileSetId.Value, false);

                if (fileSet == null)
                {
                    Ignore($"サーバー側の {nameof(AttachmentFileSetId)} '{setResponse.AttachmentFileSetId.Value}' に該当する {nameof(AttachmentFileSetData)} が見つかりませんでした。");
                    return null;
                }

                return AttachmentFileSetWithUpdateTargetAction.FromExisting(fileSet);
            }

            switch (setResponse.TargetType)
            {
                case AttachmentTargetType.Schedule:
                {
                    var scheduleId = setResponse.TargetId.Cast(ObjectId.Schedule);
                    var scheduleData = repository.GetScheduleDataOrNull(scheduleId, false);

                    if (scheduleData == null)
                    {
                        Ignore($"サーバー側の {nameof(ScheduleId)} '{scheduleId}' に該当する {nameof(ScheduleData)} が見つかりませんでした。");
                        return null;
                    }

                    // If the target points at a set that cannot be found on the client, control
                    // falls through. A new set is then created and the target is relinked to it.
                    if (scheduleData.AttachmentFileSetId.HasValue)
                    {
                        var existingSet = GetFileSet(scheduleData.AttachmentFileSetId.Value);

                        if (existingSet != null)
                        {
                            return AttachmentFileSetWithUpdateTargetAction.FromExisting(existingSet);
                        }
                    }

                    var attachmentFileSet = new AttachmentFileSetData
                    {
                        TargetType = AttachmentTargetType.Schedule,
                        IsActive = true,
                        ClientCreatedAt = now,
                        ClientUpdatedAt = now,
                        ClientDeletedAt = default,
                    };

                    // The lambda holds on to scheduleData and runs only after the new set has been
                    // inserted, so it writes the assigned set id.
                    return AttachmentFileSetWithUpdateTargetAction.FromCreated(attachmentFileSet,
                        arguments =>
                        {
                            scheduleData.AttachmentFileSetId = arguments.AttachmentFileSetId;
                            scheduleData.ClientUpdatedAt = arguments.Now;
                            arguments.Repository.Update(scheduleData);
                        });
                }

                case AttachmentTargetType.Note:
                {
                    var noteId = setResponse.TargetId.Cast(ObjectId.Note);
                    var noteData = repository.GetNoteDataOrNull(noteId, false);

                    if (noteData == null)
                    {
                        Ignore($"サーバー側の {nameof(NoteId)} '{noteId}' に該当する {nameof(NoteData)} が見つかりませんでした。");
                        return null;
                    }

                    if (noteData.AttachmentFileSetId.HasValue)
                    {
                        var existingSet = GetFileSet(noteData.AttachmentFileSetId.Value);

                        if (existingSet != null)
                        {
                            return AttachmentFileSetWithUpdateTargetAction.FromExisting(existingSet);
                        }
                    }

                    var attachmentFileSet = new AttachmentFileSetData
                    {
                        TargetType = AttachmentTargetType.Note,
                        IsActive = true,
                        ClientCreatedAt = now,
                        ClientUpdatedAt = now,
                        ClientDeletedAt = default,
                    };

                    return AttachmentFileSetWithUpdateTargetAction.FromCreated(attachmentFileSet,
                        arguments =>
                        {
                            noteData.AttachmentFileSetId = arguments.AttachmentFileSetId;
                            noteData.ClientUpdatedAt = arguments.Now;
                            arguments.Repository.Update(noteData);
                        });
                }

                // Unlike schedules and notes, a diary is linked through UpdateDiaryData, which
                // handles a diary that has been logically deleted.
                case AttachmentTargetType.Diary:
                {
                    var diaryId = setResponse.TargetId.Cast(ObjectId.Diary);
                    var diaryData = repository.GetDiaryDataOrNull(diaryId, false);

                    if (diaryData == null)
                    {
                        Ignore($"サーバー側の {nameof(DiaryId)} '{diaryId}' に該当する {nameof(DiaryData)} が見つかりませんでした。");
                        return null;
                    }

                    if (diaryData.AttachmentFileSetId.HasValue)
                    {
                        var existingSet = GetFileSet(diaryData.AttachmentFileSetId.Value);

                        if (existingSet != null)
                        {
                            return AttachmentFileSetWithUpdateTargetAction.FromExisting(existingSet);
                        }
                    }

                    var attachmentFileSet = new AttachmentFileSetData
                    {
                        TargetType = AttachmentTargetType.Diary,
                        IsActive = true,
                        ClientCreatedAt = now,
                        ClientUpdatedAt = now,
                        ClientDeletedAt = default,
                    };

                    return AttachmentFileSetWithUpdateTargetAction.FromCreated(attachmentFileSet,
                        arguments => { UpdateDiaryData(diaryData, arguments); });
                }

                default:
                    Ignore($"未知の {nameof(AttachmentTargetType)} '{setResponse.TargetType}' が指定されました。");
                    return null;
            }

            // A logically deleted diary is not revived. A fresh DiaryData row for the same
            // diarybook, creator and date is inserted with an empty body and the new set. The
            // deleted row is left untouched, and the new row's timestamps come from the captured
            // now.
            void UpdateDiaryData(DiaryData diaryData, UpdateAttachedTargetArguments arguments)
            {
                // 日記は一日一個なので、重複が発生した時はなかったことにする

                if (diaryData.ClientDeletedAt.HasValue)
                {
                    // 急に削除されるのは依然おかしいのでいったん論理削除だけど再度書き始める
                    var newData = new DiaryData
                    {
                        DiarybookId = diaryData.DiarybookId,
                        CreatorUserId = diaryData.CreatorUserId,
                        Date = diaryData.Date,
                        Body = "",
                        AttachmentFileSetId = arguments.AttachmentFileSetId,
                        ClientCreatedAt = now,
                        ClientUpdatedAt = now,
                        ClientDeletedAt = default,
                    };
                    arguments.Repository.Insert(newData);
                    return;
                }

                diaryData.AttachmentFileSetId = arguments.AttachmentFileSetId;
                diaryData.ClientUpdatedAt = arguments.Now;
                arguments.Repository.Update(diaryData);
            }

            // Looks the set up by its client-side id, unlike the server-id lookup at the top. A
            // miss is only logged, and the caller then creates a new set.
            AttachmentFileSetData GetFileSet(ClientAttachmentFileSetId id)
            {
                var attachmentFileSet = repository.GetAttachmentFileSetOrNull(id, false);

                if (attachmentFileSet == null)
                {
                    Ignore($"クライアント側の {nameof(ClientAttachmentFileSetId)} '{id}' に該当する {nameof(AttachmentFileSetData)} が見つかりませんでした。");
                    return null;
                }

                return attachmentFileSet;
            }
        }

        /// <summary>
        /// Used for every skip path, so a skipped file or set appears only as a warning and never
        /// stops the migration.
        /// </summary>
        private static void Ignore(string message)
        {
            Logger.Warn(message);
        }

        /// <summary>
        /// Pairs a file set with the action that links it to its target. UpdateByResponse decides
        /// whether the set is new from its default id, not from which factory built it, and throws
        /// if that new set carries no action.
        /// </summary>
        private class AttachmentFileSetWithUpdateTargetAction
        {
            [NotNull]
            public AttachmentFileSetData AttachmentFileSet { get; }

            public Action<UpdateAttachedTargetArguments> UpdateAttachedTargetAction { get; }

            private AttachmentFileSetWithUpdateTargetAction([NotNull] AttachmentFileSetData attachmentFileSet, Action<UpdateAttachedTargetArguments> updateAttachedTargetAction)
            {
                AttachmentFileSet = attachmentFileSet;
                UpdateAttachedTargetAction = updateAttachedTargetAction;
            }

            public static AttachmentFileSetWithUpdateTargetAction FromExisting([NotNull] AttachmentFileSetData existingAttachmentFileSet)
            {
                // Existing sets get no action, because their target already refers to them.
                return new AttachmentFileSetWithUpdateTargetAction(existingAttachmentFileSet, null);
            }

            public static AttachmentFileSetWithUpdateTargetAction FromCreated([NotNull] AttachmentFileSetData existingAttachmentFileSet, Action<UpdateAttachedTargetArguments> updateAttachedTargetAction)
            {
                return new AttachmentFileSetWithUpdateTargetAction(existingAttachmentFileSet, updateAttachedTargetAction);
            }
        }

        /// <summary>
        /// Bundles what a link action needs. It is built only after the set insert, so
        /// AttachmentFileSetId holds the id read back from the inserted set.
        /// </summary>
        private class UpdateAttachedTargetArguments
        {
            public ClientAttachmentFileSetId AttachmentFileSetId { get; }

            public JstClientDateTime Now { get; }

            public IFromV1MigratorRepository Repository { get; }

            public UpdateAttachedTargetArguments(ClientAttachmentFileSetId attachmentFileSetId, JstClientDateTime now, IFromV1MigratorRepository repository)
            {
                AttachmentFileSetId = attachmentFileSetId;
                Now = now;
                Repository = repository;
            }
        }

        /// <summary>
        /// Holds the outbox name, MIME type and pixel size from a successful copy. Timestamps and
        /// the preference key are read through from the original response.
        /// </summary>
        private class CopyResult
        {
            private readonly AndroidV1ToV4MigrationUnuploadedAttachmentFileResponse _response;

            public string OutboxFileName { get; }

            public string MimeType { get; }

            public int Width { get; }

            public int Height { get; }

            public string AdditionalInformationKey => _response.AdditionalInformationKey ?? "";

            public JstClientDateTime ClientAttachedAt => _response.ClientAttachedAt;
            public JstClientDateTime ClientCreatedAt => _response.ClientCreatedAt;
            public JstClientDateTime ClientUpdatedAt => _response.ClientUpdatedAt;
            public JstClientDateTime? ClientDeletedAt => _response.ClientDeletedAt;

            public CopyResult(AndroidV1ToV4MigrationUnuploadedAttachmentFileResponse response, string outboxFileName, string mimeType, int width, int height)
            {
                _response = response;
                OutboxFileName = outboxFileName;
                MimeType = mimeType;
                Width = width;
                Height = height;
            }
        }
    }
}
