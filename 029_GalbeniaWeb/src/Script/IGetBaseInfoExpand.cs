using System.Data;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Adds the configured base-information columns to a grid's rows.
    /// </summary>
    public interface IGetBaseInfoExpand
    {
        object JoinBaseInfo(object ItemList, string KeyId);

        DataTable JoinBaseInfo(DataTable table, string KeyId);
    }
}
