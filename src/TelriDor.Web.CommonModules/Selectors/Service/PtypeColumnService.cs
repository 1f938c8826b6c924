/*
 * Turns what a user typed into a product column of a bill into product rows. QueryExactly runs
 * GP_PtypeExactMatchInfoQuery, narrows the rows with QueryAbsolutelyExactly when strict matching
 * is configured, and returns a single row only if DealBuyModule does not reject it for the bill
 * type. QueryExactlyPB returns the full result of Web_QueryColumnPtypeMultiCode for a BID, PID and
 * bill type, with no count check. RefreshRowPBUserCode reads one PBUserCode for a pid and bid
 * pair.
 */
using System;
using System.Linq;
using Galbenia.Web.Ajax;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.PageParam;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using JalviTec.ORM;
using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    public class PtypeColumnService : WebService
    {

        protected IDbContextFactory DbContextFactory
        {
            get { return IocInstance.Resolve<IDbContextFactory>(""); }
        }


        /// <summary>
        /// 精确查询商品
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable QueryExactly(PTypeColumnSelectorPageParam queryParams)
        {

            // The page can bypass exact matching entirely; null then means no row is
            // auto-selected.
            if (queryParams.IsSkipExactQuery)
            {
                return null;
            }

            if (queryParams.Filter.IsNotNullOrEmpty())
            {

                SqlDbParameters parameters = new SqlDbParameters();

                parameters.Add("@Flag", 1);
                parameters.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                parameters.Add("@OperatorId", SessionManager.EID);
                // IsService and IsCombination pass straight from the page param to the procedure.
                parameters.Add("@IsService", queryParams.IsService);
                parameters.Add("@IsCombination", queryParams.IsCombination);
                //mode  不传       两个选择器一起才用到
                //usercode:编码
                //fullname:商品
                parameters.Add("@chvMode", queryParams.Mode);
                // DealBId goes to @BID, the same value QueryExactlyPB sends under that name.
                parameters.Add("@BID", queryParams.DealBId);


                using (IDbContext dbContext = this.DbContextFactory.Create())
                {

                    // The raw procedure result is filtered first. The count check below therefore
                    // sees the narrowed table when strict matching found exactly one row, and the
                    // untouched procedure result otherwise.
                    DataTable dbPtype = QueryAbsolutelyExactly(dbContext.QueryDataTable("GP_PtypeExactMatchInfoQuery", parameters, commandType: CommandType.StoredProcedure), queryParams);

                    if (dbPtype.Rows.Count == 1)
                    {

                        // Even with one match, DealBuyModule can still drop the row for certain
                        // bill types, so the caller may get null here.
                        return DealBuyModule(dbPtype, queryParams);
                    }

                }
            }
            return null;

        }


        /// <summary>
        /// 精确查询商品-二次精确匹配
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable QueryExactlyPB(PBUserCodeColumnSelectorPageParam queryParams)
        {

            // This method has no skip check and no filter check, so the procedure runs even when
            // Filter is empty.
            SqlDbParameters parameters = new SqlDbParameters();

            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@BID", queryParams.DealBId);
            parameters.Add("@BFullName", queryParams.BFullName);  //往来单位全称
            parameters.Add("@PID", queryParams.PID);              //商品ID
            parameters.Add("@Filter", queryParams.Filter);
            parameters.Add("@BillType", queryParams.BillType);

            // @intRowCount is declared as an Int32 output parameter, and its value is not read
            // back here.
            parameters.Add("@intRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);


            DataTable dbPtype = null;
            using (IDbContext dbContext = this.DbContextFactory.Create())
            {

                // Whatever the procedure returns is passed on unchanged, including zero or many
                // rows; the table stays null only if QueryDataTable returns null.
                dbPtype = dbContext.QueryDataTable("Web_QueryColumnPtypeMultiCode", parameters, commandType: CommandType.StoredProcedure);

            }

            return dbPtype;

        }


        /// <summary>
        /// 完全匹配商品条码等
        /// </summary>
        /// <param name="orginalTable"></param>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        private DataTable QueryAbsolutelyExactly(DataTable orginalTable, PTypeColumnSelectorPageParam queryParams)
        {
            // With BillPtypeExactMatching off, the procedure's rows are returned as they are.
            if (UserConfigSetting.BillPtypeExactMatching)
            {
                // Clone copies only the schema, so dtNew starts empty. It collects rows where the
                // filter equals one of the configured fields exactly.
                var dtNew = orginalTable.Clone();
                for (int k = 0; k < orginalTable.Rows.Count; k++)
                {
                    DataRow drEach = orginalTable.Rows[k];
                    // Mode decides which configured field list applies. A Mode other than usercode
                    // or fullname adds no rows, so the original table is returned.
                    if (queryParams.Mode == "usercode")
                    {
                        // The configured value is a comma list of field names, with empty entries
                        // dropped. Each test lowercases both sides, so 'AB1' equals 'ab1'. Because
                        // && binds tighter than ||, each field test pairs a list check with a
                        // comparison. For entrycode, multentrycode is split on ';' and the filter
                        // must equal one part: 'k1;k2' matches 'K2'. customercode is compared only
                        // when IfMultiCode is also on.
                        var array = UserConfigSetting.BillFilterPtypeCode.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        //编码
                        if (array.Contains("usercode") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(drEach["usercode"]).ToLower() ||
                            //助记符
                           (array.Contains("entrycode") && Convert.ToString(drEach["multentrycode"]).ToLower().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Contains(queryParams.Filter.AsEmptyIfNull().ToLower())) ||
                           //规格型号
                           (array.Contains("standard") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(drEach["standard"]).ToLower()) ||
                           //首拼
                           (array.Contains("pycode") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(drEach["pycode"]).ToLower()) ||
                           //批次码
                           ((UserConfigSetting.IfMultiCode && array.Contains("customercode") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(drEach["customercode"]).ToLower())) ||
                           //全称
                           (array.Contains("fullname") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(drEach["fullname"]).ToLower()) ||
                           //型号
                           array.Contains("type") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(drEach["type"]).ToLower())
                        {
                            // The whole condition is one test per row, so a row that matches
                            // several fields is still imported only once.
                            dtNew.ImportRow(drEach);
                        }
                    }
                    // Fullname mode reads BillFilterPtypeName instead, and it has no customercode
                    // test.
                    if (queryParams.Mode == "fullname")
                    {
                        var array = UserConfigSetting.BillFilterPtypeName.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (array.Contains("usercode") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(drEach["usercode"]).ToLower() ||
                           //助记符
                           (array.Contains("entrycode") && Convert.ToString(drEach["multentrycode"]).ToLower().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Contains(queryParams.Filter.AsEmptyIfNull().ToLower())) ||
                           //规格型号
                           (array.Contains("standard") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(drEach["standard"]).ToLower()) ||
                           //首拼
                           (array.Contains("pycode") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(drEach["pycode"]).ToLower()) ||
                           //全称
                           (array.Contains("fullname") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(drEach["fullname"]).ToLower()) ||
                           //型号
                           array.Contains("type") && queryParams.Filter.AsEmptyIfNull().ToLower() == Convert.ToString(drEach["type"]).ToLower())
                        {
                            dtNew.ImportRow(drEach);
                        }
                    }
                }
                // Narrowing only wins if it leaves exactly one row. For example, three fuzzy rows
                // with two exact hits still return all three rows, and QueryExactly then gives
                // null.
                if (dtNew.Rows.Count == 1)
                {
                    return dtNew;
                }
            }
            return orginalTable;
        }

        private DataTable DealBuyModule(DataTable orginalTable, PTypeColumnSelectorPageParam queryParams)
        {
            // For these bill types, and for Store bills with InOrOut 2, a row whose stopbuy column
            // is true makes the whole result null. All other bill types pass the table through.
            if (queryParams.BillType == BillType.Quote_Buy || queryParams.BillType == BillType.WithinBuy || queryParams.BillType == BillType.WithinOut
                || queryParams.BillType == BillType.WithinAssemble || (queryParams.BillType == BillType.Store && queryParams.InOrOut == 2))
            {
                // QueryExactly calls this only with a one-row table, so in practice the loop
                // checks that single product.
                foreach (var item in orginalTable.Rows)
                {
                    //采购停用商品
                    if (Convert.ToBoolean((item as DataRow)["stopbuy"]))
                    {
                        return null;
                    }
                }

            }
            return orginalTable;
        }




        /// <summary>
        /// 一键切换辅助编码刷新表格编码
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public string RefreshRowPBUserCode(int pid, int bid)
        {
            // pid and bid are bound as parameters and never concatenated into the SQL.
            string strSql = "select PBUserCode from Bas_PType_PBUsercode where pid=@pid and bid=@bid ";


            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@pid", pid);
            parameters.Add("@bid", bid);
            using (IDbContext dbContext = this.DbContextFactory.Create())
            {
                var dt = dbContext.Select(strSql, parameters);
                // Only a single row yields a code; no row or several rows give an empty string.
                if (dt.Count == 1)
                {
                    return dt[0].GetValue<string>("pbusercode");
                }
            }

            return "";
        }
    }
}
