/*
 * Backs a password prompt that keeps no view state. It checks the entered password and requests a
 * reset through PasswordConfirmation, and it pushes outbound changes through OutboundSynchronizer.
 * Each call creates a new logic object, so nothing is shared between calls.
 */
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Client.Logics.Procedures.User;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
    public class PasswordPromptViewModel : MessagePackViewModelBase<Unit>
    {
        public PasswordPromptViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }

        /// <summary>
        /// Fragmentなどの参照カウントが0になると、破棄されて生成しなおさなくてはいけない。
        /// そのために初期化系の処理は明示的に呼び出してもらう
        /// </summary>
        public Task InitializeAsync()
        {
            return PrepareAsync(Unit.Default);
        }
        protected override Unit GetSerializableData()
        {
            return Unit.Default;
        }

        /// <summary>
        /// There is nothing to restore, since the state is Unit.
        /// </summary>
        protected override Task PrepareCoreAsync(Unit data)
        {
            return Task.CompletedTask;
        }

        public Task<LogicResult> CheckPasswordAsync(string password)
        {
            // The raw string is wrapped in Password before the check, and the outcome comes back
            // as a LogicResult.
            return new PasswordConfirmation().CheckAsync(new Password(password));
        }

        public Task<LogicResult> RequestResetAsync()
        {
            // Takes no address, unlike PasswordResetViewModel's overload.
            return new PasswordConfirmation().RequestResetAsync();
        }

        /// <summary>
        /// Pushes the outbound changes as the after-password-check sync, forced and with no
        /// cancellation, so the caller cannot abort it.
        /// </summary>
        public Task<IOutboundSynchronizationResult> SynchronizeAsync()
        {
            return new OutboundSynchronizer().RunAsync(Shared.OutboundSyncType.AfterCheckPassword, forced: true, cancellationToken: CancellationToken.None);
        }
    }
}
