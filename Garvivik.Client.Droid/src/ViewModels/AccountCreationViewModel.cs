/*
 * Holds the email address and password entered during sign-up and serializes both through
 * MessagePack so the screen state can be restored. Availability checks and registration are each
 * passed to a new AccountCreation instance. InitializeAsync seeds only the email through
 * PrepareAsync, and PrepareCoreAsync then copies the data into the properties. The PrepareSave
 * methods update the properties as input arrives, so the next GetSerializableData snapshot carries
 * them.
 */
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Shared;
using MessagePack;
using System.Reactive;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.ViewModels;

public class AccountCreationViewModel : MessagePackViewModelBase<AccountCreationViewModel.SerializableData>
{
    public string EmailAddress { get; private set; } = "";

    public string Password { get; private set; } = "";

    public AccountCreationViewModel(IViewStateLifecycle lifecycle)
        : base(lifecycle)
    { }

    protected override SerializableData GetSerializableData()
    {
        return new SerializableData
        {
            EmailAddress = this.EmailAddress,
            Password = this.Password,
        };
    }

    public Task InitializeAsync(string emailAddress)
    {
        // Password is not set in this initializer, so PrepareCoreAsync copies the SerializableData
        // default, null, into the Password property.
        return PrepareAsync(new SerializableData { EmailAddress = emailAddress });
    }

    protected override Task PrepareCoreAsync(SerializableData data)
    {
        this.EmailAddress = data.EmailAddress;
        this.Password = data.Password;
        return Task.CompletedTask;
    }

    public void PrepareSaveMainAddress(string mailAddress)
    {
        this.EmailAddress = mailAddress;
    }

    public void PrepareSavePassword(string password)
    {
        this.Password = password;
    }

    /// <summary>メールアドレスの重複ユーザ有無チェック</summary>
    /// <param name="input">新しいメールアドレス</param>
    public Task<LogicResult> CheckEmailAddressAvailabilityAsync(string input)
    {
        var model = new AccountCreation();
        return model.CheckEmailAddressAvailabilityAsync(input);
    }

    public Task<LogicResult> AccountCreateAsync(string input)
    {
        var password = new Password(input);

        //会員登録
        var model = new AccountCreation();
        // The email comes from the stored property rather than a parameter, so InitializeAsync or
        // PrepareSaveMainAddress must have set it before this call; the raw input is wrapped in a
        // Password value first.
        return model.RegisterAccountInfoAsync(this.EmailAddress, password);
    }

    [MessagePackObject]
    public class SerializableData
    {
        /// <summary>
        /// The Key indices fix each field's position in the MessagePack payload, so renumbering
        /// them would stop previously saved state from reading back into the same properties.
        /// </summary>
        [Key(0)]
        public string EmailAddress { get; set; }

        [Key(1)]
        public string Password { get; set; }
    }
}
