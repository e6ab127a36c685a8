using PropertyChanged;
using Garvivik.Client.Repositories;
using Realms;

namespace Garvivik.Client.Data.Repositories.Defaults;

/// <summary>
/// 発行テーブル
/// </summary>
[Preserve(AllMembers = true)]
public class IssuanceRealmObjectV1 : RealmObject
{
	#region パブリックなプロパティ

	/// <summary>
	/// IDグループ
	/// </summary>
	[PrimaryKey]
	[DoNotNotify]
	public int IdGroup { get; set; }

	/// <summary>
	/// 最終ID
	/// </summary>
	[DoNotNotify]
	public long LastId { get; set; }

	#endregion
}
