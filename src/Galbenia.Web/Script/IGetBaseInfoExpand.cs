using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Adds the configured base-information columns to a grid's rows.
    /// </summary>
    public interface IGetBaseInfoExpand
    {
        object JoinBaseInfo(object ItemList, string KeyId);

        DataTable JoinBaseInfo(DataTable table, string KeyId);

        /// <summary>
        /// The base-information fields of each record, under the expansion column prefix that keys it.
        /// </summary>
        IHashObject GetBaseInfoExpand(Dictionary<string, BaseInfoExpandEntity> entity);
    }
}
