using Galbenia.Web.Script;

namespace Galbenia.Dress
{
    /// <summary>
    /// The size list maps each style id to its size names. Call it before GetMaxSizeCount.
    /// </summary>
    public interface IDressGrid2PagerData
    {
        /// <summary>
        /// 返回尺码数据集
        /// </summary>
        /// <returns>尺码信息数据集，以款号为Key</returns>
        IHashObject GetSizeInfoList();

        /// <summary>
        /// 返回数据集中最大的尺码个数
        /// </summary>
        /// <returns>最大尺码个数</returns>
        int GetMaxSizeCount();
    }
}
