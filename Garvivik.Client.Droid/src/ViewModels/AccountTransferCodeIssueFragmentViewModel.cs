/*
 * Keeps a password and an email address as view-model state that is saved as JSON.
 * GetSerializableData copies the two private fields into a SerializableData snapshot, and
 * PrepareCoreAsync writes a restored snapshot back into the same fields. Both methods are
 * overrides of base-class hooks.
 */
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;

namespace Garvivik.Client.Droid.ViewModels
{
  public class AccountTransferCodeIssueFragmentViewModel : JsonViewModelBase<AccountTransferCodeIssueFragmentViewModel.SerializableData>
  {
    public class SerializableData
    {
      public string? Password { get; init; }
      public required string EmailAddress { get; init; }
    }

    string? _password;
    string? _emailAddress;

    public string? Password { get; private set; }
    public string? EmailAddress { get; private set; }

    public AccountTransferCodeIssueFragmentViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
    {
    }

    #region ViewModelBase members

    /// <summary>
    /// The snapshot is taken from the private fields, not from the public properties, so it holds
    /// exactly the values that PrepareCoreAsync restored.
    /// </summary>
    protected override SerializableData GetSerializableData()
    {
      return new SerializableData()
      {
        Password = _password,
        EmailAddress = _emailAddress,
      };
    }

    /// <summary>
    /// Restores the fields that GetSerializableData saves.
    /// </summary>
    protected override Task PrepareCoreAsync(SerializableData data)
    {
      _password = data.Password;
      _emailAddress = data.EmailAddress;
      return Task.CompletedTask;
    }

    #endregion
  }
}
