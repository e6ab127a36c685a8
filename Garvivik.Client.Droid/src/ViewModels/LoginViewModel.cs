/*
 * Keeps the screen name or email address typed on a login screen across a saved and restored view
 * state, and starts a login through the application. Only that one field is serialized; the
 * password is passed straight to LoginAsync and never stored in this object.
 */
using MessagePack;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;

namespace Garvivik.Client.Droid.ViewModels
{
    public class LoginViewModel : MessagePackViewModelBase<LoginViewModel.SerializableData>
    {
        /// <summary>
        /// Empty rather than null so the field is usable before initialization.
        /// </summary>
        public string ScreenNameOrEmailAddress { get; set; } = "";
        
        public LoginViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
        }

        protected override SerializableData GetSerializableData()
        {
            return new SerializableData { ScreenNameOrEmailAddress = ScreenNameOrEmailAddress };
        }

        public Task InitializeAsync(string screenNameOrEmailAddress)
        {
            // A null argument becomes an empty string so the stored value starts non-null.
            return PrepareAsync(new SerializableData { ScreenNameOrEmailAddress = screenNameOrEmailAddress ?? "" });
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            this.ScreenNameOrEmailAddress = data.ScreenNameOrEmailAddress;
            return Task.CompletedTask;
        }

        public Task<LogicResult> LoginAsync(string screenNameOrEmailAddress, string password)
        {
            // Creates a fresh user-creation object from the current application for each attempt
            // and wraps the raw password in a Password before handing it on.
            return GarvivikApplication.Current.CreateUserCreation().LoginAsync(screenNameOrEmailAddress, new Garvivik.Shared.Password(password));
        }
        
        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public string ScreenNameOrEmailAddress { get; set; }
        }
    }
}
