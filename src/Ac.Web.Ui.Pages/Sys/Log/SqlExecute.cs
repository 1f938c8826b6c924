/*
 * Provides pages over the SQL execution log. SqlExecute installs a paged source filtered from a
 * fixed creation date, and SqlExecuteDataSource reads the whole log table. SqlExecuteNew seeds
 * both the filter form and the grid with the current date as start and end, supplies sort options,
 * and offers Clear, which truncates the log table. SqlExecutePagerDataSourceNew applies only the
 * filters that have values and keeps the total row count for DoSum.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Models;

namespace Ac.Web.Ui.Pages.Sys.Log
{
    public class SqlExecute : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["GridDataSource"] = new SqlExecutePagerDataSource(new Ac_Log_Sql_Execute_Dto() { CreateDate = "2022-04-16".ToDateTime()});
        }
    }
    
    [Serializable]
     public class SqlExecuteDataSource : DbPagerDataSource
    {
         protected override DataTable DoQuery()
         {
            
             return DbManger.Ado.GetDataTable("SELECT * FROM dbo.Ac_Log_Sql_Execute");
         }
    }
    public class SqlExecuteNew : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // Uses the same start and end dates as the grid source below, so the form and the
            // first grid load cover the same day.
            Context["obj"] = obj();
            Context["orderListItems"] = GetOrderListItems();
            Context["GridDataSource"] = new SqlExecutePagerDataSourceNew(new Ac_Log_Sql_Execute_Dto()
            {
               CreateDate = DateExtension.CurrentDate,
                CreateDateEnd=DateExtension.CurrentDate,
            });
        }
        public HashObject obj()
        {
            var obj = new HashObject();
            obj["CreateDate"] = DateExtension.CurrentDate;
            obj["CreateDateEnd"] = DateExtension.CurrentDate;
            return obj;
        }

        [WebMethod]
        public ObjResult<bool> Clear()
        {
            return new ObjResult<bool>(DbManger.TruncateTable<Ac_Log_Sql_Execute_Db>());
        }


        private string GetOrderListItems()
        {
            // Entries have the form field=caption and are separated by commas; nameof keeps the
            // field names in step with the Dto's properties.
            return $"{nameof(Ac_Log_Sql_Execute_Dto.CreateDate)}=创建时间,{nameof(Ac_Log_Sql_Execute_Dto.Timer)}=执行时间,{nameof(Ac_Log_Sql_Execute_Dto.MethodName)}=方法名,{nameof(Ac_Log_Sql_Execute_Dto.FileName)}=文件名";
        }
    }
    [Serializable]
    public class SqlExecutePagerDataSourceNew : SpPagerDataSource<Ac_Log_Sql_Execute_Dto>
    {
        int totalCount;
        public SqlExecutePagerDataSourceNew(Ac_Log_Sql_Execute_Dto par)
        {
            queryParams = par;
        }

        protected override DataTable DoQuery(int first, int count)
        {

            // Turns a zero-based row offset into a one-based page: first 40 with count 20 gives
            // page 3; count must not be zero.
            var page = first / count + 1;
            var rows = count;
            var par = queryParams;
            var createDateEnd = par.CreateDateEnd;
            // Moving the end date forward one day makes the bound exclusive, so the < comparison
            // still includes every entry on the chosen end day.
            if (par.CreateDateEnd != DateTime.MinValue)
                createDateEnd = par.CreateDateEnd.AddDays(1);
            // Each WhereIF applies only when its value is set, meaning a date other than MinValue,
            // a positive Timer or FirstLine, or a non-empty name fragment. ToPageList writes the
            // total match count into totalCount.
            return DbManger
                .Queryable<Ac_Log_Sql_Execute_Db>()
               .WhereIF(par.CreateDate != DateTime.MinValue, it => it.CreateDate >= par.CreateDate)
               .WhereIF(par.CreateDateEnd != DateTime.MinValue, it => it.CreateDate < createDateEnd)
               .WhereIF(par.Timer > 0, it => it.Timer >= par.Timer)
               .WhereIF(!par.FileName.IsNullOrEmpty(), it => it.FileName.Contains(par.FileName))
               .WhereIF(!par.MethodName.IsNullOrEmpty(), it => it.MethodName.Contains(par.MethodName))
               .WhereIF(par.FirstLine > 0, it => it.FirstLine >= par.FirstLine)
                .ToPageList(page, rows, ref totalCount).ToDataTable();
        }

        /// <summary>
        /// Reports the count stored by the latest DoQuery, so it is only current after DoQuery has
        /// run; the returned sums are always empty.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = totalCount;
            return new HashObject();
        }
    }

}
