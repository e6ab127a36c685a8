/*
 * Holds the state of the screen that changes the account mail address. EmailAddress has a private
 * setter, and the nested SerializableData carries the same address when the view state is saved
 * through the JSON view model base.
 */
using System;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// パスワードを入力してメールアドレスを変更する、アカウント情報変更のうちの１つのViewModelです。携帯用アプリケーションにしか利用できません。
/// </summary>
public partial class AccountReInputMailAddressViewModel : JsonViewModelBase<AccountReInputMailAddressViewModel.SerializableData>
{
	/// <summary>
	/// Lazy builds the account modification logic the first time it is read, and only once.
	/// </summary>
	private readonly Lazy<AccountModification> _accountModification;

	/// <summary>
	/// メールアドレスを取得もしくは設定します。
	/// </summary>
	public string EmailAddress { get; private set; } = null!;

	/// <summary>
	/// アカウント情報変更の状態保存に使用する情報を定義します。
	/// </summary>
	public class SerializableData
	{
		/// <summary>
		/// メールアドレスを取得もしくは設定します。
		/// </summary>
		public required string EmailAddress { get; set; }
	}
}
