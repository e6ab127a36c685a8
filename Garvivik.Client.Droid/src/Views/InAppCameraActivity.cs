/*
 * Launches the system camera to write a photo into an empty file created under the app cache, then
 * converts that file and finishes with an InAppCameraResult. The file path is kept in a field and
 * in saved instance state, so it survives recreation while the camera app is in front. Every way
 * out through Close deletes the temporary file, attaches the caller's serialized parameters from
 * the launching intent and finishes. Application-switch suspension flags are raised before the
 * camera starts and rolled back if launching fails.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using AndroidX.AppCompat.App;
using Garvivik.Client.Droid.ContentProviders;
using Garvivik.Shared;
using Mio.Destructive;
using System.IO;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Attachment;
using Mio;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// アプリ内カメラアクテビティ.
    /// </summary>
    [Activity(Theme = "@style/AppTheme.NoActionBar", ScreenOrientation = ScreenOrientation.Portrait)]
    public class InAppCameraActivity : AppCompatActivity
    {
        /// <summary>
        /// Checked in OnActivityResult; results with any other code are passed to the base class.
        /// </summary>
        private const int _requestCode = 10010;

        private const string _parametersKey = nameof(InAppCameraActivity) + ".Parameters";

        /// <summary>
        /// Set by CreateFileUri on first start or restored from saved state; null until one of
        /// these has run.
        /// </summary>
        private FilePath? _imagePath;

        /// <summary>
        /// インテントを生成します.
        /// </summary>
        /// <param name="context">コンテキスト.</param>
        /// <param name="serializedParameters">引数.</param>
        /// <returns>インテント.</returns>
        public static Intent CreateIntent(Context context, byte[]? serializedParameters = null)
        {
            var intent = new Intent(context, typeof(InAppCameraActivity));

            if (serializedParameters != null)
            {
                intent.PutExtra(_parametersKey, serializedParameters);
            }

            return intent;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Activity_LoadingProgress);

            // Captured before being overwritten so the catch block can restore the sync flag to
            // its earlier value.
            var suspendSyncOnApplicationSwitch = PlatformGarvivikApplication.Current.SuspendSyncOnApplicationSwitch;
            // A null bundle means a fresh start, so only then is a new file created and the camera
            // launched.
            if (savedInstanceState == null)
            {
                try
                {
                    // パスコード無効化ユーザー(DSR、転院後以外)はサスペンド無効化を行わない
                    PlatformGarvivikApplication.Current.SuspendSyncOnApplicationSwitch = true;
                    if (GarvivikApplication.Current?.UserContext?.IsPasscodeEnabled?.Value == true)
                    {
                        PlatformGarvivikApplication.Current.SuspendPasscodeLockOnApplicationSwitch = true;
                    }

                    var intent = new Intent(MediaStore.ActionImageCapture);
                    // The camera writes its image to this URI instead of returning it in the
                    // result data.
                    intent.PutExtra(MediaStore.ExtraOutput, CreateFileUri());

                    StartActivityForResult(intent, _requestCode);
                }
                catch (Exception ex)
                {
                    // On failure the sync flag goes back to its captured value and the passcode
                    // flag is cleared, then Close finishes with a cancelled result.
                    PlatformGarvivikApplication.Current.SuspendSyncOnApplicationSwitch = suspendSyncOnApplicationSwitch;
                    PlatformGarvivikApplication.Current.SuspendPasscodeLockOnApplicationSwitch = false;
                    GarvivikApplication.Current.GarvivikNotification.PushCritical("カメラの起動に失敗しました");
                    Logger.Warn($"カメラの起動に失敗しました Exception={ex}");
                    Close();
                }
            }
            else
            {
                // 回転操作などでActivityが再生成された場合.

                // 保存した画像パスを復元する.
                var savedImagePathString = savedInstanceState.GetString(nameof(InAppCameraActivity) + "_imagePath");

                // The key matches the one written by OnSaveInstanceState.
                _imagePath = new FilePath(savedImagePathString);
            }
        }

        /// <summary>
        /// 書き込み可能な URI を生成します.
        /// </summary>
        /// <returns>生成された URI.</returns>
        private Android.Net.Uri? CreateFileUri()
        {
            // 画像を保存するファイルを生成する.
            FilePath GenerateImageFile(DirectoryPath targetDir)
            {
                // A millisecond timestamp plus a dash-free GUID keeps names distinct even for
                // captures in the same millisecond.
                var imageFileName = $"{GarvivikApplication.Current.Clock.RealNow().DateTimeOffset:yyyyMMddHHmmssfff}_{Guid.NewGuid():N}.jpg";
                var imageFile = targetDir.ChildFile(imageFileName);
                
                // 上書き不可のファイルストリームを開くだけしてファイルを作る.
                using var imageFileStream = imageFile.AsDestructive().Create(FileShare.Read, 4096, FileOptions.Asynchronous);
                imageFileStream.Close();

                return imageFile;
            }

            var cacheDir = GarvivikApplication.Current.Directories.Cache;
            var inAppCameraDir = cacheDir.ChildDirectory("InAppCamera");
            // The directory is created if absent before each capture.
            inAppCameraDir.EnsureCreated();
            
            // 画像を保存するファイルパスを取得して空のファイルを作る.
            _imagePath = GenerateImageFile(inAppCameraDir);
            // The URI is built from the same path stored in the field, so the result handler can
            // find the file again.
            return this.GetUriForInAppCamera(_imagePath);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Nothing is saved when no file was created.
            if (_imagePath is null)
            {
                return;
            }

            outState.PutString("InAppCameraActivity_imagePath", _imagePath.AsDestructive().FullName);
        }

        /// <summary>
        /// 結果をセットします.
        /// </summary>
        /// <param name="requestCode">リクエストコード.</param>
        /// <param name="resultCode">結果コード.</param>
        /// <param name="data">結果データ.</param>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode != _requestCode)
            {
                base.OnActivityResult(requestCode, resultCode, data);
                return;
            }

            // A missing file or a non-OK result ends as a cancellation through Close.
            if (!(_imagePath?.Exists() ?? false) || resultCode != Result.Ok)
            {
                Close();
                return;
            }

            ProcessImageAsync().Forget();
            return;

            // 受けっとた URI をメモリ上で扱える形式に変換して結果として返す.
            async Task ProcessImageAsync()
            {
                try
                {
                    // The URI is rebuilt from the stored path, since the camera result data is not
                    // used.
                    var uri = this.GetUriForInAppCamera(_imagePath);

                    var returnResult = new InAppCameraResult
                    {
                        Result = Result.Ok,
                        File = await PickedImageConverter.ToPickedAttachmentFile(uri, ContentResolver).ConfigureAwait(true),
                    };

                    // Close deletes the temporary file only after the awaited conversion has
                    // finished.
                    Close(returnResult);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"撮影結果の処理に失敗しました。ResultCode={resultCode}");
                    // Errors are logged with the result code and reported as a cancellation.
                    Close();
                }
            }
        }

        /// <summary>
        /// 結果をセットします.
        /// </summary>
        /// <param name="result">アプリ内カメラ結果.</param>
        private void Close(InAppCameraResult? result = null)
        {
            try
            {
                // A deletion failure is logged and ignored so the result is still returned.
                _imagePath?.AsDestructive().Delete();
            }
            catch (Exception ex)
            {
                Logger.Warn($"撮影画像の削除に失敗しました。 Exception={ex}");
            }

            // With no result given, a cancelled one is built with Result.Canceled and IsCanceled
            // set.
            var returnResult = result ?? new InAppCameraResult
            {
                Result = Result.Canceled,
                IsCanceled = true,
            };

            // Parameters are attached here, so success and cancel both carry them.
            returnResult.SerializedParameters = GetSerializedParameters();

            var intent = returnResult.ToIntent();
            SetResult(returnResult.Result, intent);
            Finish();
        }

        /// <summary>
        /// パラメータの取得.
        /// </summary>
        private byte[]? GetSerializedParameters()
        {
            if (!Intent.HasExtra(_parametersKey))
            {
                return null;
            }

            return Intent.GetByteArrayExtra(_parametersKey);
        }
    }
}
