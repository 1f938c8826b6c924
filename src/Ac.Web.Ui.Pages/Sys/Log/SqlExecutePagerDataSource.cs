/*
 * Pages through the SQL execution log with two optional filters: a minimum creation date and a
 * file name fragment. DoQuery turns the row offset into a one-based page number (first 40 with
 * count 20 gives page 3). ToPageList stores the total match count, and DoSum reports that count,
 * so DoSum relies on DoQuery having run first.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using Ac.IBusiness;
using Models;
namespace Ac.Web.Ui.Pages.Sys.Log
{
    [Serializable]
    public class SqlExecutePagerDataSource : SpPagerDataSource<Ac_Log_Sql_Execute_Dto>
    {
        int totalCount;
        public SqlExecutePagerDataSource(Ac_Log_Sql_Execute_Dto dto)
        {
            queryParams = dto;
        }

        protected override DataTable DoQuery(int first, int count)
        {
           
            var page = first / count + 1;
            var rows = count;
            var par = queryParams;
            return DbManger
                .Queryable<Ac_Log_Sql_Execute_Db>()
               .WhereIF(par.CreateDate != DateTime.MinValue, it => it.CreateDate >= par.CreateDate)
               .WhereIF(!par.FileName.IsNullOrEmpty(), it => it.FileName.Contains(par.FileName))
                .ToPageList(page, rows, ref totalCount).ToDataTable();
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = totalCount;
            return new HashObject();
        }
    }
}
