/*
 * A serializable pager data source. Its constructor ignores the connection string it is given, and
 * its query step, DoQuery, throws NotSupportedException whenever it is called.
 */
using Galbenia.Web.Script;
using System;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Base.CodeTable
{
    [Serializable]
    public class CodeTablePagerDataSourceProvider : DbPagerDataSource
    {
        public CodeTablePagerDataSourceProvider(string connectionString)
        { }

        protected override DataTable DoQuery()
        {
            throw new NotSupportedException();
        }
    }
}
