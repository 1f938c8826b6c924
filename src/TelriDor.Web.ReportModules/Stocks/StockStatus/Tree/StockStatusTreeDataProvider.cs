/*
 * Supplies the stock status tree report with paged rows and column totals. SetQueryParams copies
 * the filters from the page parameters into queryParams. SetOrders turns the grid's first sort
 * column into an OrderBy clause. Query sends all of these, with a page number worked out from the
 * offset, to the Web_Stock_TreeList stored procedure. It reads the row count and totals from
 * output parameters into sumData, and GetResultTable adds display columns to each row. DoSum and
 * AddSummaryItems then hand those stored totals to the pager, so they reflect the last Query call.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using DbParams = JalviTec.ORM.SqlParameters;
using TelriDor.Web.Core.DataProviderQuery;
using System.Transactions;
using TelriDor;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using Galbenia.Web.Script.UI;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.UI.Tools.Excel;

namespace TelriDor.Web.ReportModules.Stocks.StockStatus.Tree
{
    [Serializable]
    public class StockStatusTreeDataProvider : SpDataProviderBase<StockStatusTreePageParam>
    {
        public StockStatusTreeDataProvider(StockStatusTreePageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {

        }
        #region 重写基类的方法
        public override void SetQueryParams(StockStatusTreePageParam argument)
        {
            // Orders is cleared each time new filter arguments are applied. A later SetOrders call
            // sets it again.
            Orders = null;
            queryParams.SID = argument.SID;
            queryParams.KID = argument.KID;
            queryParams.DisplayStop = argument.DisplayStop;
            queryParams.DisplayTrueStockData = argument.DisplayTrueStockData;
            queryParams.ShowStockStop = argument.ShowStockStop;
            queryParams.DisplayAllot = argument.DisplayAllot;
            queryParams.PriceType = argument.PriceType;

            queryParams.DisplayZero = argument.DisplayZero;
            queryParams.PID = argument.PID;
            queryParams.BrandID = argument.BrandID;
            queryParams.StockTypeID = argument.StockTypeID;
            queryParams.SearchDate = argument.SearchDate;
            queryParams.PCID = argument.PCID;
            queryParams.UserCode = argument.UserCode;

            queryParams.PFullName = argument.PFullName;
            queryParams.pycode = argument.pycode;
            queryParams.EntryCode = argument.EntryCode;
            queryParams.ProducingArea = argument.ProducingArea;
            queryParams.ParId = argument.ParId;
        }
        /// <summary>
        /// 查询方法
        /// </summary>
        /// <param name="first">Limit 起点位置</param>
        /// <param name="count">Limit 跨度条数</param>
        /// <returns></returns>
        protected override DataTable Query(int first, int count)
        {

            var dbParams = new SqlDbParameters();
            // Converts the zero-based offset into a one-based page number. For example, first 40
            // and count 20 give ceil(41/20) = 3. A count of 0 keeps page 1 and avoids dividing by
            // zero.
            decimal decPageno = Decimal.One;
            if (count != 0)
            {
                decPageno = Math.Ceiling((first + Decimal.One) / count);
            }
            dbParams.Add("@OperatorId", queryParams.OperatorId);
            // Text filters that are null are sent as empty strings through AsEmptyIfNull.
            dbParams.Add("@Parid", queryParams.ParId.AsEmptyIfNull());
            dbParams.Add("@PID", queryParams.PID.AsEmptyIfNull());
            dbParams.Add("@SId", queryParams.SID.AsEmptyIfNull());
            dbParams.Add("@KId", queryParams.KID.AsEmptyIfNull());
            dbParams.Add("@DisplayActual", queryParams.DisplayTrueStockData);
            dbParams.Add("@DisplayStop", queryParams.DisplayStop);
            dbParams.Add("@PriceType", queryParams.PriceType);
            dbParams.Add("@Date", queryParams.SearchDate);
            dbParams.Add("@DisplayZero", queryParams.DisplayZero);
            dbParams.Add("@showstockstop", queryParams.ShowStockStop);
            dbParams.Add("@showallotonpassage", queryParams.DisplayAllot);
            dbParams.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            dbParams.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            dbParams.Add("@PFullName", queryParams.PFullName.AsEmptyIfNull());
            dbParams.Add("@pycode", queryParams.pycode.AsEmptyIfNull());
            dbParams.Add("@EntryCode", queryParams.EntryCode.AsEmptyIfNull());
            dbParams.Add("@Standard", queryParams.Standard.AsEmptyIfNull());
            dbParams.Add("@Type", queryParams.Type.AsEmptyIfNull());
            dbParams.Add("@ProducingArea", queryParams.ProducingArea.AsEmptyIfNull());
            dbParams.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            dbParams.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyIfNull());
            dbParams.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            dbParams.Add("@PageNo", decPageno);
            dbParams.Add("@PageSize", count);
            // StockColumnCount is an output parameter that carries the total row count. The sum_*
            // outputs are decimals with precision 28 and scale 8 and carry totals over the whole
            // result, not just this page.
            dbParams.Add("@StockColumnCount", 0, DbType.Int32, ParameterDirection.Output);
            dbParams.Add("@sum_qty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            dbParams.Add("@sum_kqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            dbParams.Add("@sum_allotqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            dbParams.Add("@sum_allotkqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            dbParams.Add("@sum_floatqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            dbParams.Add("@sum_allotfloatqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            dbParams.Add("@sum_total", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            var result = new DataTable();

            using (IDbContext dbcontext = DbContextFactory.Create())
            {
                // The returned table is decorated by GetResultTable while the context is still
                // open. The output parameters are read after disposal, from dbParams.
                result = GetResultTable(dbcontext.QueryDataTable("Web_Stock_TreeList", dbParams, commandType: CommandType.StoredProcedure));
            }

            // The pager's item count comes from the procedure's output, not from the rows in this
            // page.
            SetItemCount(dbParams.Get<int>("@StockColumnCount"));

            // sumData is rebuilt on every query. It is filled only when the page has rows, so an
            // empty result leaves it empty and AddSummaryItems then adds nothing.
            sumData.Clear();
            if (result.Rows.Count > 0)
            {
                sumData.Add("qty", dbParams.Get<decimal>("sum_qty"));
                sumData.Add("kqty", dbParams.Get<decimal>("sum_kqty"));
                sumData.Add("allotqty", dbParams.Get<decimal>("sum_allotqty"));
                sumData.Add("allotkqty", dbParams.Get<decimal>("sum_allotkqty"));
                sumData.Add("floatqty", dbParams.Get<decimal>("sum_floatqty"));
                sumData.Add("allotfloatqty", dbParams.Get<decimal>("sum_allotfloatqty"));
                sumData.Add("total", dbParams.Get<decimal>("sum_total"));
            }


            return result;
        }
        /// <summary>
        /// Adds the dwgx and kunitrate text columns. It also adds formatted string columns (jj, jc,
        /// sjczkc, wtwjs, stwjs, sjyykc) and matching decimal sum* columns, then fills them row by
        /// row. The incoming table must already hold sonnum, rate, qty, the unit name columns and
        /// the six quantity columns.
        /// </summary>
        public DataTable GetResultTable(DataTable dt)
        {
            dt.Columns.Add("dwgx", typeof(string));
            dt.Columns.Add("kunitrate", typeof(string));//如果是双单位的状态下，数量的显示问题
            bool checkDouble = UserConfigSetting.DoubleUnit;
            dt.Columns.Add("jj", typeof(string));
            dt.Columns.Add("jc", typeof(string));
            dt.Columns.Add("sjczkc", typeof(string));
            dt.Columns.Add("wtwjs", typeof(string));
            dt.Columns.Add("stwjs", typeof(string));
            dt.Columns.Add("sjyykc", typeof(string));

          
            dt.Columns.Add("sumjj", typeof(decimal));
            dt.Columns.Add("sumjc", typeof(decimal));
            dt.Columns.Add("sumsjczkc", typeof(decimal));
            dt.Columns.Add("sumwtwjs", typeof(decimal));
            dt.Columns.Add("sumstwjs", typeof(decimal));
            dt.Columns.Add("sumsjyykc", typeof(decimal));
            foreach (DataRow dr in dt.Rows)
            {
                // When double units are off, rows whose sonnum is not "0" lose bufullname before
                // dwgx is built from it.
                if (!checkDouble && dr["sonnum"].ToString() != "0")
                {
                    dr["bufullname"] = "";
                }
                // A rate of 0 leaves dwgx empty. Otherwise dwgx reads
                // "1{kufullname}={rate}{bufullname}". For example, units "box" and "pc" with rate
                // 12 give "1box=12pc", with the rate formatted by the TranslateRate digit setting.
                if (Convert.ToDouble(dr["rate"]) == 0)
                {
                    dr["dwgx"] = "";
                }
                else
                {
                    dr["dwgx"] = string.Format("1{0}={1}{2}",
                                               dr["kufullname"],
                                               DigitConfigSetting.FormaDigit(Convert.ToDecimal(dr["rate"]), DigitType.TranslateRate),
                                               dr["bufullname"]);
                }

                // kunitrate is 0 when either rate or qty is zero. Otherwise LimitConfig.Translate
                // turns qty and rate into text using both unit names.
                if (Convert.ToDouble(dr["rate"]) == 0 || Convert.ToDouble(dr["qty"]) == 0)
                {
                    dr["kunitrate"] = 0;
                }
                else
                {
                    dr["kunitrate"] =
                        ReportModules.Common.ReportCommonSettings.LimitConfig.Translate(Convert.ToDecimal(dr["qty"]), Convert.ToDecimal(dr["rate"]),
                        dr["bufullname"].ToString(), dr["kufullname"].ToString());
                }


                #region 统计
                // The sum* columns keep the raw decimal values so they can be added up. The same
                // quantities go into jj and the other text columns only as formatted strings.
                dr["sumjj"] = dr["borrowqty"];
                dr["sumjc"] = dr["lendqty"];
                dr["sumsjczkc"] = dr["sjczqty"];
                dr["sumwtwjs"] = dr["wnqty"];
                dr["sumstwjs"] = dr["snqty"];
                dr["sumsjyykc"] = dr["sjyyqty"];

                #endregion

                //如果是级次基础资料那么不显示单位。
                if (Convert.ToDecimal(dr["sonnum"]) != decimal.Zero)
                {
                    dr["dwgx"] = "";
                    dr["bufullname"] = "";
                    dr["kufullname"] = "";
                    dr["allotkufullname"] = "";
                    dr["kunitrate"] = "";
                    dr["asufullname"] = "";
                    dr["allotasufullname"] = "";
                }
                // Each quantity is formatted with the Qty digit setting into its display column.
                dr["jj"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(dr["borrowqty"]), DigitType.Qty);
                dr["jc"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(dr["lendqty"]), DigitType.Qty);
                dr["sjczkc"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(dr["sjczqty"]), DigitType.Qty);
                dr["wtwjs"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(dr["wnqty"]), DigitType.Qty);
                dr["stwjs"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(dr["snqty"]), DigitType.Qty);
                dr["sjyykc"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(dr["sjyyqty"]), DigitType.Qty);
            }

            return dt;
        }

        /// <summary>
        /// Only the first sort entry is used. kunitrate sorts by rate and dwgx sorts by kufullname;
        /// both store Orders directly and skip base.SetOrders. Base-info-expand or report-formula
        /// columns clear OrderBy and leave sorting to the base class. Any other field is
        /// bracket-quoted with "]" doubled, so "a]b" descending becomes " [a]]b] desc".
        /// </summary>
        public override void SetOrders(DataOrder[] orders)
        {
            string strOrder = orders[0].Ascending ? "asc" : "desc";
            if (orders[0].DataField.IndexOf("kunitrate") >= 0)
            {

                queryParams.OrderBy = "rate " + strOrder;
                Orders = orders;
                return;
            }
            if (orders[0].DataField.IndexOf("dwgx") >= 0)
            {
                queryParams.OrderBy = "kufullname " + strOrder;
                Orders = orders;
                return;

            }
            if (orders[0].BaseInfoExpand || orders[0].ReportFormlula)
            {
                queryParams.OrderBy = "";
                base.SetOrders(orders);
            }
            else
            {
                queryParams.OrderBy = " [" + orders[0].DataField.Replace("]", "]]") + "] " + strOrder;
                base.SetOrders(orders);
            }
        }

        /// <summary>
        /// Adds the seven totals only when Query found rows. Each key must match a key written into
        /// sumData by Query.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);//数量
                items.Add("kqty", sumData["kqty"]);//库存单位数量
                items.Add("allotqty", sumData["allotqty"]);//调拨在途数量
                items.Add("allotkqty", sumData["allotkqty"]);//调拨在途库存单位支数
                items.Add("floatqty", sumData["floatqty"]);//已过帐未确认浮动数量
                items.Add("allotfloatqty", sumData["allotfloatqty"]);//调拨在途浮动数量
                items.Add("total", sumData["total"]);//总数量
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // The item count is taken from rowCount's "intRowCount", with 0 when it is absent. The
            // totals returned are those from the most recent Query.
            itemCount = rowCount.GetValue<int>("intRowCount", 0);

            return sumData;
        }



        #endregion
    }
}
