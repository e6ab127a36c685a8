using System.Threading.Tasks;

using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views.Components;

/// <summary>
/// <see cref="WebContentsAction"/> をハンドルするコンポーネントサービスに使われます。
/// </summary>
public interface IWebContentsActionHandler
{
	/// <summary>
	/// <see cref="WebContentsAction"/> をハンドルします。
	/// </summary>
	/// <param name="action"> ハンドルするアクションオブジェクト。 </param>
	/// <returns>  <paramref name="action"/>  を処理できた場合は <see langword="true" />。 </returns>
	public Task<bool> InvokeAsync(WebContentsAction action);

	/// <summary>
	/// ログインアクションの結果、それに伴う情報を含んだ <see cref="ViewResult"/> 型です。
	/// </summary>
	public class LoginResult : ViewResult
	{
		/// <summary>
		/// Identifies the user who logged in through the web content action.
		/// </summary>
		public UserId UserId { get; set; }

		/// <summary>
		/// Temporary token issued with the login, passed back to the caller together with the user
		/// id.
		/// </summary>
		public LoginTemporaryEntryToken Token { get; set; }
	}
}

/// <summary>
/// <see cref="WebContentsAction"/> フルスクリーン表示のAndroidDialogの対応するハンドラーです。
/// </summary>
class WebContentsFullscreenDialogActionHandler : WebContentsActionHandlerBase
{
	private readonly IWebContentsFragmentActionResultReceiver _dialog;

	/// <summary>
	/// Returning false reports that this handler did not process the stamp shop detail action.
	/// </summary>
	protected override bool OnStampShopDetail(WebContentsAction.StampShopDetail stampShopDetail)
	{
		return false;
	}

	/// <summary>
	/// The full-screen dialog does not handle built-in stamp shop details, so it reports false.
	/// </summary>
	protected override bool OnBuiltinStampShopDetail(WebContentsAction.BuiltinStampShopDetail builtinStampShopDetail)
	{
		return false;
	}

	protected override bool OnThemeShopDetail(WebContentsAction.ThemeShopDetail themeShopDetail)
	{
		return false;
	}

	/// <summary>
	/// Plan guidance is not handled here either; false lets the caller treat the action as
	/// unprocessed.
	/// </summary>
	protected override bool OnPlanGuidance()
	{
		return false;
	}
}
