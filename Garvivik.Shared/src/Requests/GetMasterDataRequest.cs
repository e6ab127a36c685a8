
namespace Garvivik.Shared.Requests
{
    /// <summary>
    /// マスターデータが更新された後に利用できる。(Syncと矛盾した呼び出し順は、この限りではない。)
    /// Can be used after MasterData update is complete.(Does not cover the wrongly ordered usage with sync.)
    /// </summary>
    public class GetMasterDataRequest
    {
        /// <summary>
        /// マスターと矛盾したデータが存在したとき、クライアント側以下のすべてをリセットするかどうか
        /// When data is found inconsistent with the master, it should reset this and all of its below in client
        /// </summary>
        public bool ForceAll { get; set; }
    }
}
