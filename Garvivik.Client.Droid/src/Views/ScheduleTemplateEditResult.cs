/*
 * Result returned from schedule template editing and serialized with MessagePack: IsCanceled is
 * stored at key 0, and the base Result is Canceled only when editing was canceled, otherwise Ok.
 */
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    [MessagePackObject]
    public class ScheduleTemplateEditResult : Infrastructures.ViewResult
    {
        [JetBrains.Annotations.UsedImplicitly]
        public ScheduleTemplateEditResult() { }

        public ScheduleTemplateEditResult(bool isCanceled)
        {
            IsCanceled = isCanceled;

            // 現状 Result の評価は成功しかないため、キャンセルされた時のみ Result.Canceled になるように制御する
            Result = isCanceled
                ? Android.App.Result.Canceled
                : Android.App.Result.Ok;
        }

        [Key(0)]
        public bool IsCanceled { get; set; }
    }
}
