/*
 * Backs a password-reset screen with no view state and passes the entered mail address to
 * PasswordConfirmation to request a reset.
 */
using System.Reactive;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.User;

namespace Garvivik.Client.Droid.ViewModels
{
    public class PasswordResetViewModel : MessagePackViewModelBase<Unit>
    {
        public PasswordResetViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }
        public Task InitializeAsync()
        {
            return PrepareAsync(Unit.Default);
        }
        protected override Unit GetSerializableData()
        {
            // The default Unit carries no data, the same as the Unit.Default that InitializeAsync
            // passes.
            return default;
        }

        protected override Task PrepareCoreAsync(Unit data)
        {
            return Task.CompletedTask;
        }
        public Task<LogicResult> RequestResetAsync(string mailAddress)
        {
            return new PasswordConfirmation().RequestResetAsync(mailAddress);
        }
    }
}
