using Galbenia.Web.Script;

namespace Galbenia.Dress
{
    /// <summary>
    /// The size list of a dress grid's data, keyed by style id, and the largest number of sizes.
    /// </summary>
    public interface IDressGridPagerData
    {
        IHashObject GetSizeInfoList();

        int GetMaxSizeCount();
    }
}
