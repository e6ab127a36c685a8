/*
 * Shows a loading layout and at once hands off to the system content picker for one or more
 * openable images, then converts the returned URIs and finishes with an ImagePickerResult. Callers
 * pass optional serialized parameters through the launching intent, and the success, cancel and
 * conversion-failure outcomes all carry them back unchanged. A saved-state flag stops a recreated
 * instance from launching the picker a second time. Application-switch suspension flags are raised
 * before leaving the app.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.AppCompat.App;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// 画像選択アクティビティ.
    /// </summary>
    [Activity(Theme = "@style/AppTheme.NoActionBar", Label = "画像ピッカー", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ImagePickerActivity : AppCompatActivity
    {
        /// <summary>
        /// Request code for the inner picker call, checked in OnActivityResult; the static Show
        /// methods use 0 for their own callers instead.
        /// </summary>
        private const int _requestCode = 10000;
        private const string _parametersKey = nameof(ImagePickerActivity) + ".Parameters";

        /// <summary>
        /// Written in OnSaveInstanceState and read in OnCreate to detect recreation.
        /// </summary>
        private const string _alreadyCalledKey = "_alreadyCalledKey";

        /// <summary>
        /// インテントを生成します.
        /// </summary>
        /// <param name="context">コンテキスト.</param>
        /// <param name="serializedParameters">引数.</param>
        /// <returns>インテント.</returns>
        public static Intent CreateIntent(Context context, byte[] serializedParameters = null)
        {
            var intent = new Intent(context, typeof(ImagePickerActivity));

            if (serializedParameters != null)
            {
                intent.PutExtra(_parametersKey, serializedParameters);
            }

            return intent;
        }

        /// <summary>
        /// 表示します.
        /// </summary>
        /// <param name="activity"> アクティビティ.</param>
        /// <param name="serializedParameters">引数.</param>
        [Obsolete("ImageSelectionDialogを介して呼ぶようにするから直呼びは無くなる予定")]
        public static void Show(Activity activity, byte[] serializedParameters = null)
        {
            var intent = new Intent(activity.BaseContext, typeof(ImagePickerActivity));

            if (serializedParameters != null)
            {
                intent.PutExtra(_parametersKey, serializedParameters);
            }

            // The caller receives the result in its own OnActivityResult with request code 0.
            activity.StartActivityForResult(intent, 0);
        }

        /// <summary>
        /// 表示します.
        /// </summary>
        /// <param name="fragment">フラグメント.</param>
        /// <param name="serializedParameters">引数.</param>
        [Obsolete("ImageSelectionDialogを介して呼ぶようにするから直呼びは無くなる予定")]
        public static void Show(AndroidX.Fragment.App.Fragment fragment, byte[] serializedParameters = null)
        {
            var intent = new Intent(fragment.Context, typeof(ImagePickerActivity));

            if (serializedParameters != null)
            {
                intent.PutExtra(_parametersKey, serializedParameters);
            }

            fragment.StartActivityForResult(intent, 0);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Activity_LoadingProgress);

            // A saved state holding the flag means the picker was already started before
            // recreation, so the pending result will arrive here without starting it again.
            if (savedInstanceState?.ContainsKey(_alreadyCalledKey) ?? false)
            {
                return;
            }
            
            // ロック画面からのアプリケーション遷移でのパスコード画面を抑止する.
            PlatformGarvivikApplication.Current.SuspendSyncOnApplicationSwitch = true;
            
            // パスコード無効化ユーザー(DSR、退院後以外)はサスペンド無効化を行わない
            if (GarvivikApplication.Current?.UserContext?.IsPasscodeEnabled?.Value == true)
            {
                // Raised only when the current user has passcode enabled; a null user context or
                // flag leaves it untouched.
                PlatformGarvivikApplication.Current.SuspendPasscodeLockOnApplicationSwitch = true;
            }

            var intent = new Intent(Intent.ActionGetContent);
            intent.AddCategory(Intent.CategoryOpenable);
            intent.SetType("image/*");
            // ExtraAllowMultiple lets the picker return several URIs in ClipData instead of a
            // single Data URI.
            intent.PutExtra(Intent.ExtraAllowMultiple, true);
            
            StartActivityForResult(intent, _requestCode);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutBoolean(_alreadyCalledKey, true);
        }

        /// <summary>
        /// 結果をセットします.
        /// </summary>
        /// <param name="requestCode">リクエストコード.</param>
        /// <param name="resultCode">結果コード.</param>
        /// <param name="data">結果データ.</param>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode != _requestCode)
            {
                return;
            }

            // A cancelled picker or missing data still finishes with a cancelled result, so the
            // caller gets a reply rather than a silent return.
            if (resultCode != Result.Ok || data is null)
            {
                FinishWithResult(CreateUnselectedImagePickerResult());
                return;
            }

            // Conversion runs asynchronously; the activity stays on its loading layout until the
            // task calls FinishWithResult.
            ProcessNewVideoAsync().Forget();
            return;

            // 受けっとたURIをメモリ上で扱える形式に変換して結果として返す.
            async Task ProcessNewVideoAsync()
            {
                try
                {
                    var uris = GetUris();

                    var converted = new List<PickedAttachmentFile>();
                    foreach (var uri in uris)
                    {
                        // URIs are converted one at a time in selection order;
                        // ConfigureAwait(true) resumes on the captured context between files.
                        var imageFile = await PickedImageConverter.ToPickedAttachmentFile(uri, ContentResolver).ConfigureAwait(true);                        
                        converted.Add(imageFile);
                    }

                    // Null conversions are dropped, so Files can be shorter than the selection,
                    // e.g. three picked with one null gives two files, while IsCanceled stays
                    // false.
                    var result = new ImagePickerResult
                    {
                        IsCanceled = false,
                        Files = converted.WhereNotNull().ToArray(),
                        SerializedParameters = GetSerializedParameters()
                    };

                    // Finishing touches the activity, so the task switches to the main thread
                    // first.
                    await UIDispatcher.OnMainThread();

                    FinishWithResult(result);
                }
                catch (Exception ex)
                {
                    // 処理途中に端末の言語切り替えで例外が起きて投げることがあるので抑止する.
                    Logger.Warn($"画像ピッカーの処理に失敗しました。{ex}");

                    // Any failure during conversion is reported to the caller as a cancellation,
                    // not rethrown.
                    FinishWithResult(CreateUnselectedImagePickerResult());
                    return;
                }
            }

            // 選択された Uri の集合を返します.
            IEnumerable<Android.Net.Uri?> GetUris()
            {
                // Multiple selection arrives as ClipData; null items and null URIs are filtered
                // out.
                if (!(data!.ClipData is null))
                {
                    return data!.ClipData.AsEnumerable().Select(x => x?.Uri).WhereNotNull();
                }

                // A single selection may arrive only in Data; with neither, the result has no
                // files.
                if (!(data?.Data is null))
                {
                    return new Android.Net.Uri[] {data.Data};
                }

                return System.Array.Empty<Android.Net.Uri?>();
            }

            // 未選択状態の ImagePickerResult を生成します.
            ImagePickerResult CreateUnselectedImagePickerResult()
            {
                return new ImagePickerResult
                {
                    IsCanceled = true,
                    Files = System.Array.Empty<PickedAttachmentFile>(),
                    SerializedParameters = GetSerializedParameters()
                };
            }

            // Intent からシリアライズされた引数を取得します.
            byte[]? GetSerializedParameters()
            {
                // Reads the intent that launched this activity, not the picker's result intent.
                if (!Intent.HasExtra(_parametersKey))
                {
                    return null;
                }

                return Intent.GetByteArrayExtra(_parametersKey);
            }
        }

        /// <summary>
        /// リクエスト結果をセットします.
        /// </summary>
        /// <param name="result">画像ピッカー結果.</param>
        private void FinishWithResult(ImagePickerResult result)
        {
            // Finish hands the result code and intent back to whoever started this activity.
            var intent = result.ToIntent();
            SetResult(result.Result, intent);
            Finish();
        }
    }
}
