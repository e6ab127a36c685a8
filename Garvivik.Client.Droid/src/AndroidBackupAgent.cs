/*
 * Records whether a restore has finished, and when the agent is destroyed kills the app's own
 * process if a restore completed on a device below Android 9 (P). Otherwise teardown is left to
 * the base class.
 */
using Android.App.Backup;
using Android.OS;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid
{
    [global::Android.Runtime.Register("jp/co/garvivik/AndroidBackupAgent")]
    [UsedImplicitly]
    public class AndroidBackupAgent : BackupAgentHelper
    {
        /// <summary>
        /// Set only by OnRestoreFinished. It stays false when the agent ran for a backup, so
        /// OnDestroy then leaves the process alive.
        /// </summary>
        private bool _isRestoreFinished;
        public override void OnRestoreFinished()
        {
            base.OnRestoreFinished();
            _isRestoreFinished = true;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Android: Android 9.0 (P)で再現
            // 1. 復元する前のデータで起動している
            // 2. 他のアプリケーション上で利用者に復元テストを促す通知を出す
            // 3. アプリケーション起動状態から通知をタップしてアプリケーションへの切り替え
            // 4. このアプリケーションのOnRestoreFinishedが呼ばれて復元が始まる
            // 5. バックアップエージェントを破棄し、このOnDestroy() が呼ばれる。メインスレッドが止まる事がある (再現しない場合もある)
            // 6. アプリケーションが応答なしになる
            // 7. アプリケーションを操作するとbindWorkingPssになったと出力される。
            // 8. 応答なしのままログなしでアプリケーションが破棄される (2分8秒タイムアウト？)
            // 9. 起動しようとするとandroid.os.DeadObjectExceptionが発生して0.1 秒後に起動失敗
            if (!_isRestoreFinished || Build.VERSION.SdkInt >= BuildVersionCodes.P) return;

            // Runs only after base.OnDestroy has completed, ending this process.
            Process.KillProcess(Process.MyPid());
        }
    }
}
