using Android.Content;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;
using System.Collections.Generic;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// 画像選択結果.
    /// </summary>
    [MessagePackObject(keyAsPropertyName: false)]
    public class ImagePickerResult : ViewResult
    {
        /// <summary>
        /// 選択が取り消されたか.
        /// </summary>
        [Key(0)]
        public bool IsCanceled { get; set; }

        /// <summary>
        /// 選択された画像ファイル.
        /// </summary>
        [Key(1)]
        public IReadOnlyList<PickedAttachmentFile> Files { get; set; } = default!;

        /// <summary>
        /// シリアライズされた引数.
        /// </summary>
        [Key(2)]
        public byte[]? SerializedParameters { get; set; }
    }

    /// <summary>
    /// アプリ内カメラ結果
    /// </summary>
    [MessagePackObject(keyAsPropertyName: false)]
    public class InAppCameraResult : ViewResult
    {
        /// <summary>
        /// 選択が取り消されたか.
        /// <c>true</c> の場合は other プロパティは null になります.
        /// </summary>
        [Key(0)]
        public bool IsCanceled { get; set; }

        /// <summary>
        /// 撮影した画像ファイル.
        /// </summary>
        [Key(1)]
        public PickedAttachmentFile File { get; set; } = default!;

        /// <summary>
        /// シリアライズされた引数.
        /// </summary>
        [Key(2)]
        public byte[]? SerializedParameters { get; set; }
    }
    
    /// <summary>
    /// 画像詳細画面の結果.
    /// </summary>
    [MessagePackObject(keyAsPropertyName: false)]
    public class ImageDetailResult : ViewResult
    {
        /// <summary>
        /// 削除.
        /// </summary>
        [Key(0)]
        public bool IsDelete { get; set; }

        /// <summary>
        /// 削除対象ファイル.
        /// </summary>
        [Key(1)]
        public IIntermediateAttachmentFile DeleteTargetFile { get; set; } = default!;

        /// <summary>
        /// シリアライズされた引数.
        /// </summary>
        [Key(2)]
        public byte[]? SerializedParameters { get; set; }
    }
    
    /// <summary>
    /// 削除呼び出し画像ファイル削除対象ダイアログ
    /// </summary>
    public class DeleteDialog : OkCancelDialog
    {
        /// <summary>
        /// 生成する.
        /// </summary>
        /// <param name="context">コンテキスト.</param>
        public static DeleteDialog Create(Android.Content.Context context)
        {
            // The question is the title, with no message; Delete confirms, Cancel is the
            // negative button.
            return Create<DeleteDialog, Result>(
                context.GetString(Resource.String.Dialog_PostPicturesConfirmation),
                null,
                context.GetString(Resource.String.Dialog_Delete),
                context.GetString(Resource.String.Common_Cancel));
        }

        /// <summary>
        /// ダイアログの結果.
        /// </summary>
        public class Result : OkCancelDialog<System.Reactive.Unit>.AnonymousResult
        {
        }
    }
}
