/*
 * Paged data source for the bill-type selector, mirroring the page's Query but driven by the
 * pager's first-row index and page size. For opening-balance types it runs inline SQL over a fixed
 * id list and reports the row count itself. For normal types it calls Web_QueryNormalBillType for
 * one page and takes the total from the procedure's RowCount output. SetQueryParams lets later
 * requests change only the filter.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportBillTypeSelector
{
    [Serializable]
    public class ReportBillTypeSelectorDataProvider : SelectorSpDataProviderBase<ReportBillTypeSelectorPageParam>
    {
        public ReportBillTypeSelectorDataProvider(ReportBillTypeSelectorPageParam queryParams)
               : base(queryParams)
        {
        }


        protected override DataTable Query(int first, int count)
        {
            DataTable dt = new DataTable();
            if (queryParams.IsIniBillType)
            {
                // The opening list is not paged: first and count are ignored, every matching row
                // is returned, and the item count set below is that table's row count.
                dt = QueryIniBilltypes();
            }
            else
            {
                dt = QueryNormalBilltypes(first, count);
                return dt;
            }
            this.SetItemCount(dt.Rows.Count);
            return dt;
        }

        public override void SetQueryParams(ReportBillTypeSelectorPageParam queryParams)
        {
            // Only Filter is copied from the incoming parameters; IsIniBillType, InCludeBillType
            // and the rest keep the values given to the constructor. A null Filter becomes empty,
            // which skips the like clause.
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }


        #region 私有



        private DataTable QueryIniBilltypes()
        {
            // Unlike the page version, this list always includes 130, 131 and 181 plus 450, 12 and
            // 46, every name gets the same opening prefix, and the IsSpecial override does not
            // apply.
            string includeBillTypes = "11,45,160,141,34,6,161,145,167,168,170,172,116,115,128,129,130,131,189,190,148,149,151,150,36,93,84,85,181,450,4,66,12,46";

            if (UserConfigSetting.Assets == 1)//如果不启用固定资产，不能录入期初采购卡片（201）
                includeBillTypes = includeBillTypes + ",212,213";


            if (UserConfigSetting.IsInvoice == true)
                includeBillTypes += ",400,401,402,403,404,405,406";//，期初开票，期初负数开票，期初收票，期初负数收票，期初已开票未收款，期初已开票收款单，期初已开票收款金额


            string sql = string.Format(@" SELECT BillType,'期初'+BillName as billname FROM dbo.Sys_BillName
                                                            where billtype in ({0})", includeBillTypes);

            SqlDbParameters param = null;
            if (!string.IsNullOrEmpty(queryParams.Filter))
            {
                // The first two characters of Filter are dropped before matching, so "xyab"
                // becomes "%ab%"; a one-character Filter makes Substring throw
                // ArgumentOutOfRangeException.
                string f = queryParams.Filter.Substring(2, queryParams.Filter.Length - 2);
                param = new SqlDbParameters();
                param.Add("@Filter", "%" + f + "%");
                sql += " And billname like @Filter";
            }

            using (IDbContext db = this.DbContextFactory.Create())
            {
                return db.QueryDataTable(sql, param, null, null, CommandType.Text);
            }
        }

        private DataTable QueryNormalBilltypes(int first, int count)
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);
            param.Add("@PageSize", count);
            // Pages are 1-based: first 20 with count 10 gives ceiling(21/10) = 3, the page holding
            // rows 20 to 29. count must be above zero, since decimal division by zero throws.
            param.Add("@PageNo", Math.Ceiling((first + 1M) / count));
            param.Add("@InCludeBillType", queryParams.InCludeBillType.AsEmptyIfNull());
            param.Add("@Filter", queryParams.Filter.AsEmptyIfNull());

            using (IDbContext db = this.DbContextFactory.Create())
            {
                var tmp = db.QueryDataTable("Web_QueryNormalBillType", param, null, null);
                // The output is read after the query and inside the using block, giving the pager
                // the full match count rather than this page's size.
                SetItemCount(param.Get<int>("@RowCount"));
                return tmp;
            }
        }

        #endregion
    }
}
