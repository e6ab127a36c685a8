/*
 * After a schedule response is applied, clears the same attachment file set ID from any other
 * local schedule, so that only one schedule holds it.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared.Responses.Synchronization;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class ScheduleResponseReceptor : ScheduleResponseReceptorBase
    {
        public ScheduleResponseReceptor(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository) { }

        protected override ScheduleData CorrectUpdatedDataOrNull(ScheduleData updatedData, ScheduleResponse response, ScheduleData originalData)
        {
            // Without an attachment set nothing can collide, so the data passes through unchanged.
            if (updatedData.AttachmentFileSetId == null) return updatedData;

            // NOTE: ScheduleData を参照するのは「Update 直前に指定されているローカルデータ」であり「Updateの結果、ローカルデータに保存されるデータ」では無い。
            // NOTE: そもそもからして、Writer 側で Update(upatedData) する前の状態なので。
            // NOTE: 今回は、Update 直後の、ローカルのデータを参照したいので、新しく生成して取得する。
            var gotData = Repository.GetScheduleDataByAttachmentFileSetIdOrNull(updatedData.AttachmentFileSetId.Value, false);
            // No local schedule holds this set, so there is no duplicate to clear.
            if (gotData == null) return updatedData;
            // The holder is this same schedule, so there is no conflict.
            if (gotData.ScheduleId == updatedData.ScheduleId) return updatedData;

            // NOTE: アタッチメントセットの重複を解消する為に、自身が持つアタッチメントセットIDを解除する
            gotData.AttachmentFileSetId = null;
            // Only the other schedule is written; updatedData itself is returned unmodified.
            Repository.Update(gotData);

            return updatedData;
        }
    }
}
