/*
 * A MessagePack-serializable view result that reports how a schedule edit ended: whether it was
 * canceled, the date that was set, and an optional message to show. The Cancel and Save factories
 * both go through the three-argument constructor, which also sets the inherited Result from the
 * cancel flag. The parameterless constructor sets nothing, so Result keeps the base type's default
 * there.
 */
using Android.App;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    [MessagePackObject]
    public class ScheduleEditResult : ViewResult
    {
        /// <summary>
        /// 編集がキャンセルされたことを示す値を取得する。
        /// </summary>
        [Key(0)]
        public bool IsCanceled { get; set; }

        /// <summary>
        /// 予定日として設定された日付を取得する。
        /// </summary>
        [Key(1)]
        public UserDate? DateOfInterest { get; set; }

        /// <summary>
        /// 編集が完了した場合に表示するメッセージを取得する。
        /// </summary>
        [Key(2)]
        public string? Message { get; set; }

        /// <summary>
        /// インスタンスを初期化する。
        /// </summary>
        [UsedImplicitly]
        public ScheduleEditResult()
        {
        }

        /// <summary>
        /// インスタンスを初期化する。
        /// </summary>
        /// <param name="isCanceled">編集がキャンセルされたことを示す値。</param>
        /// <param name="dateOfInterest">予定日として設定された日付。</param>
        /// <param name="message">編集が完了した場合に表示するメッセージ。</param>
        public ScheduleEditResult(
            bool isCanceled,
            UserDate? dateOfInterest,
            string? message)
        {
            IsCanceled = isCanceled;
            DateOfInterest = dateOfInterest;
            Message = message;
            // Result is derived only here (true gives Canceled, false gives Ok); changing
            // IsCanceled later through its setter does not update it.
            Result = isCanceled ? Result.Canceled : Result.Ok;
        }

        /// <summary>
        /// 編集がキャンセルされたことを示すインスタンスを生成する。
        /// </summary>
        public static ScheduleEditResult Cancel()
        {
            // A canceled result carries no date and no message.
            return new ScheduleEditResult(true, null, null);
        }

        /// <summary>
        /// 編集に成功したことを示すインスタンスを生成する。
        /// </summary>
        /// <param name="dateOfInterest">予定日。</param>
        /// <param name="message">編集が完了した場合に表示するメッセージ。</param>
        public static ScheduleEditResult Save(UserDate dateOfInterest, string? message)
        {
            // Save always passes false, so Result is Ok even when message is null.
            return new ScheduleEditResult(false, dateOfInterest, message);
        }
    }
}
