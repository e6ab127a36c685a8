/*
 * Loads the account's current e-mail address when prepared and sends change requests to
 * AccountModification. No view state is kept, so saving and restoring carry only Unit.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class AccountModifyMailAddressViewModel : MessagePackViewModelBase<Unit>
    {
        public string EmailAddress { get; private set; } = "";
        public AccountModifyMailAddressViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }
        protected override Unit GetSerializableData() => Unit.Default;
        public Task InitializeAsync() => PrepareAsync(Unit.Default);
        /// <summary>
        /// The lookup runs inside ProfilerHelper.Run with the base's ProfilerSession, and
        /// EmailAddress stays empty until it finishes.
        /// </summary>
        protected override Task PrepareCoreAsync(Unit data) => ProfilerHelper.Run(new Action(() => EmailAddress = new AccountModification().GetCurrentEmailAddress()), ProfilerSession);
        public Task<LogicResult> ChangeEmailAddressAsync(string input) => new AccountModification().ChangeEmailAddressAsync(input);
    }
}
