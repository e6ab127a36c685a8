/*
 * Writes a diary for one day in the inbox diarybook, reads it back by day and diarybook, then
 * rewrites it through the same CreateOrUpdateAsync call. A null id creates a diary, and the
 * existing diary's id updates it. The final single-entry check shows the update replaced the entry
 * rather than adding a second one.
 */
using System;
using System.Threading.Tasks;
using Garvivik.Client;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Diary;
using Garvivik.Shared;
using Xunit;

namespace Garvivik.Tests.App
{
    [Collection(CurrentApplication.Name)]
    public class DiaryTests : IClassFixture<PlannerApp>
    {
        [Fact]
        public async Task Diary_written_for_a_day_is_read_back_for_that_day_and_rewritten_in_place()
        {
            var diarybook = GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxDiarybookId;
            var day = new UserDate(2026, 12, 24);
            var edit = new DiaryEdit();
            Assert.True((await edit.CreateOrUpdateAsync(null, day, new DiaryEdit.Input("Snow all day", "Body"), diarybook, Array.Empty<IAttachmentFile>())).IsSucceeded);

            var written = edit.GetByDateAndDiarybookId(day, diarybook);
            Assert.Equal("Snow all day", written.Diary.Body);
            // The written day must also appear among the dates that have a diary.
            Assert.Contains(day, edit.GetDatesHasDiary());
            // The following day has no diary, so the lookup by date returns null rather than a
            // nearby entry.
            Assert.Null(edit.GetByDateAndDiarybookId(new UserDate(2026, 12, 25), diarybook));

            Assert.True((await edit.CreateOrUpdateAsync(written.Diary.DiaryId, day, new DiaryEdit.Input("Snow, then sun", "Body"), diarybook, Array.Empty<IAttachmentFile>())).IsSucceeded);
            var detail = Assert.Single(new DiaryDetail().GetAll());
            Assert.Equal("Snow, then sun", detail.Diary.Body);
        }
    }
}
