/*
 * A memory-backed data provider for the VIP card list. The constructor gives the base class the
 * session connection string and the page parameters. Query maps those parameters onto the stored
 * procedure Web_nVipcardExtend and returns the table it produces, with paging handled through the
 * page number, page size and row count arguments.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.VipModules.UI.VipCardSign.DataSource
{
    [Serializable]
    public class VipCardSignDataSource : MemoryDataProviderBase<VipCardSignPageParams>
    {
        public VipCardSignDataSource(VipCardSignPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        public override void SetQueryParams(VipCardSignPageParams argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            //使用SqlDbParameters（负责处理字段名前后带中括号问题）
            SqlDbParameters parms = new SqlDbParameters();

            parms.Add("@chvOperatorId", SessionManager.EID);
            parms.Add("@VipCardCode", queryParams.VipCardCode);
            parms.Add("@Bname", queryParams.Bname);
            parms.Add("@CreateDate", queryParams.CreateDate);
            // The end date is moved forward one day, so a date-only upper bound still covers the
            // whole last day. An empty value stays empty. A non-empty value that is not a valid
            // date makes DateTime.Parse throw.
            parms.Add("@EndDate", string.IsNullOrEmpty(queryParams.EndDate) ? "" : DateTime.Parse(queryParams.EndDate).AddDays(1).ToString("yyyy-MM-dd"));
            parms.Add("@EID", queryParams.EId);
            parms.Add("@DID", queryParams.DId);
            parms.Add("@Cardset", queryParams.Cardset);
            parms.Add("@Comment", queryParams.Comment);
            string OrderBy = queryParams.OrderBy;
            //前端排序字符串有个分号，要去掉 
            if (!OrderBy.IsNullOrEmpty())
            {
                // Removes the last character, which is the semicolon the client appends. Null or
                // empty sort strings are passed through unchanged.
                OrderBy = OrderBy.Substring(0, OrderBy.Length - 1);
            }
            parms.Add("@OrderBy", OrderBy);
            parms.Add("@tel", queryParams.Btel);
            parms.Add("@typename", queryParams.Typename);
            parms.Add("@czyeV", queryParams.CzyeV);
            parms.Add("@jfyeV", queryParams.JfyeV);
            parms.Add("@intPageNo", queryParams.IntPageNo);
            parms.Add("@intPageSize", queryParams.IntPageSize);
            parms.Add("@intRowCount", queryParams.IntRowCount);
            parms.Add("@jkStypeId", queryParams.JkStypeId);
            //SqlDbParameters是继承自SqlParameters的
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The DataTable is fully loaded before the context is disposed, so returning it
                // from inside the using block is fine.
                DataTable table = context.QueryDataTable("Web_nVipcardExtend", parms, null, null, System.Data.CommandType.StoredProcedure);
                return table;
            }

        }
    }
}
