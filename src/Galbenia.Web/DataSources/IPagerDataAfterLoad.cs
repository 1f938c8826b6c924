/*
 * Declares a hook that takes a DbHelper and a loaded DataTable and returns a table.
 */
using Galbenia.Web.Script;
using System;
using System.Data;
using System.Web;

namespace Galbenia.Web.DataSources {
    [Obsolete("5.0版本考虑移除，暂时没有使用")]
    public interface IPagerDataAfterLoad {
        DataTable AfterLoad(DbHelper dbHelper, DataTable table);
    }
}
