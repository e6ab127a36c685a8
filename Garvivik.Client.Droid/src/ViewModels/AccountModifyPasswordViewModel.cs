/*
 * Keeps the three password fields of a change-password screen as view state and sends change and
 * reset requests to the logic layer. The view pushes field text in through SetState.
 * GetSerializableData copies the fields into a SerializableData, and PrepareCoreAsync copies such
 * an object back. InitializeAsync passes an empty SerializableData, whose string properties are
 * null.
 */
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Logics.Procedures.User;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class AccountModifyPasswordViewModel : MessagePackViewModelBase<AccountModifyPasswordViewModel.SerializableData>
    {
        public string CurrentPassword { get; private set; } = "";
        public string NewPassword { get; private set; } = "";
        public string ConfirmPassword { get; private set; } = "";

        public AccountModifyPasswordViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }

        public Task InitializeAsync() => PrepareAsync(new SerializableData());

        protected override SerializableData GetSerializableData() 
        {
            return new SerializableData {
                CurrentPassword = CurrentPassword,
                NewPassword = NewPassword,
                ConfirmPassword = ConfirmPassword
            };
        }
        protected override Task PrepareCoreAsync(SerializableData data)
        {
            CurrentPassword = data.CurrentPassword;
            NewPassword = data.NewPassword;
            ConfirmPassword = data.ConfirmPassword;
            return Task.CompletedTask;
        }
        /// <summary>
        /// Takes no address, unlike the reset screen's overload that takes one.
        /// </summary>
        public Task<LogicResult> RequestResetAsync() => new PasswordConfirmation().RequestResetAsync();
        /// <summary>
        /// Uses the values passed in, not the stored fields, so callers need not call SetState
        /// first.
        /// </summary>
        public Task<LogicResult> ChangePasswordAsync(string currentPassword, string newPassword, string confirmPassword) => new AccountModification().ChangePasswordAsync(currentPassword, newPassword, confirmPassword);
        public void SetState(string currentPassword, string newPassword, string confirmPassword)
        {
            CurrentPassword = currentPassword;
            NewPassword = newPassword;
            ConfirmPassword = confirmPassword;
        }

        /// <summary>
        /// The key numbers fix each field's position in the MessagePack data, so renumbering them
        /// breaks reading state that was saved earlier.
        /// </summary>
        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public string CurrentPassword { get; set; }
            [Key(1)]
            public string NewPassword { get; set; }
            [Key(2)]
            public string ConfirmPassword { get; set; }
        }
    }
}
