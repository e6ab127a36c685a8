/*
 * Holds the state of a mail-address verification view, saved as JSON: whether the address is being
 * modified, and the new address held in a reactive property.
 */
using System;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.ViewModels
{
  public class AccountVerifyMailAddressViewModel : JsonViewModelBase<AccountVerifyMailAddressViewModel.SerializableData>
  {
    public class SerializableData
    {
      public required bool IsModifyAddress { get; init; }
      public required string NewEmailAddress { get; init; }
    }

    readonly Lazy<AccountModification> _accountModification;
    bool _isModifyAddress;
    string? _currentEmailAddress;

    public bool IsModifyAddress { get; private set; }

    public readonly ReactiveProperty<string?> NewEmailAddress;

    public string? CurrentEmailAddress { get; }

    #region ViewModelBase members

    /// <summary>
    /// A null NewEmailAddress value is saved as an empty string, because SerializableData requires
    /// a non-null string. After a restore, null and empty cannot be told apart.
    /// </summary>
    protected override SerializableData GetSerializableData()
    {
      return new SerializableData()
      {
        IsModifyAddress = IsModifyAddress,
        NewEmailAddress = NewEmailAddress.Value ?? string.Empty,
      };
    }

    #endregion
  }
}
