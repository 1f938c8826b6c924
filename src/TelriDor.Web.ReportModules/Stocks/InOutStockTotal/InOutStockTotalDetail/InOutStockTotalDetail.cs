/*
 * Builds the detail view of the in/out stock summary report for one goods, warehouse and handler
 * filter over a date range. Initialize fills the page Context with column visibility flags, a data
 * provider built from the page parameters, echoed filter values and display names, and the opening
 * quantity and amount. The opening figures come from GetPreDateQtyOrTotal, which calls a stored
 * procedure. The amount is rendered through FormatNumberZero, which masks it unless cost-price
 * viewing is permitted. GetLoadUrl is a web method that returns the load URL for a bill type.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using System;
using System.Web;
using System.Data;
using TelriDor.Web.CommonModules.Selectors;

namespace TelriDor.Web.ReportModules.Stocks.InOutStockTotal.InOutStockTotalDetail
{
    public class InOutStockTotalDetail : ReportBaseController<InOutStockTotalDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            //绑定列表
            if (pageParams.Sonnum > 0)
            {
                // A positive Sonnum hides the number and bill-type columns and shows the
                // goods-type column. Zero or a negative value does the reverse.
                Context["showNum"] = false;
                Context["showbilltype"] = false;
                Context["showptype"] = true;
            }
            else
            {
                Context["showNum"] = true;
                Context["showbilltype"] = true;
                Context["showptype"] = false;
            }
            // The sort field is set to bill time before pageParams is handed to the data provider,
            // so the provider receives it with that ordering.
            this.pageParams.SortField = "billtime";
            Context["DataSource"] = new InOutStockTotalDetailDataProvider(pageParams);
            Context["pid"] = pageParams.PID;
            Context["kid"] = pageParams.KID;
            Context["eid"] = pageParams.EID;
            Context["Categoryid"] = pageParams.Categoryid;
            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            Context["pfullname"] = pageParams.PFullName;
            // Only an exact empty string selects the "all warehouses" label. A null KID falls to
            // the else branch and uses KFullName. EID below follows the same rule.
            if (pageParams.KID == "")
            {
                Context["kfullname"] = "全部仓库";
            }
            else
            {
                Context["kfullname"] = pageParams.KFullName;
            }
            if (pageParams.EID == "")
            {
                Context["efullname"] = "全部经手人";
            }
            else
            {
                Context["efullname"] = pageParams.EFullName;
            }
            //获取进销存期初数量、初期初金额
            var dtable = this.GetPreDateQtyOrTotal();
            // These entries are always decimals set by GetPreDateQtyOrTotal, and both are zero
            // when the procedure returns no rows.
            decimal dcQty = Convert.ToDecimal(dtable["dcQty"]); //进销存期初数量转换
            decimal dcTotal = Convert.ToDecimal(dtable["dcTotal"]);//进销存期初金额转换
            Context["iniqty"] = DigitConfigSetting.FormaDigit(dcQty, TelriDor.DigitType.Qty);
            // The opening amount uses two decimals and shows as "****" when cost-price viewing is
            // not allowed.
            Context["initotal"] = this.FormatNumberZero(dcTotal, 2);
            Context["isExport"] = LimitSetting.LIMIT_GOODS_COLLECT_EXPORT; //导出限制
            Context["isPrint"] = LimitSetting.LIMIT_GOODS_COLLECT_PRINT; //打印限制
        }

        /// <summary>
        /// 页面信息
        /// </summary>
        /// <returns></returns>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo() { PageTitle = "进销存汇总明细表" };
        }

        /// <summary>
        /// 获取进销存期初
        /// </summary>
        /// <returns></returns>
        private IHashObject GetPreDateQtyOrTotal()
        {
            decimal dcqty = 0;
            decimal dctotal = 0;
            IHashObject queryDic = new HashObject();
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@OperatorID", SessionManager.EID); 
                p.Add("@StartDate", pageParams.StartDate);
                p.Add("@PID", pageParams.PID.AsEmptyIfNull());
                p.Add("@KID", pageParams.KID.AsEmptyIfNull());
                p.Add("@EID", pageParams.EID.AsEmptyIfNull());
                // The operator, start date and filter IDs are passed to the stored procedure, and
                // the end date is not.
                var dRows = context.QueryDataTable("Gp_GetPreDateQtyOrTotal", p, null, null, System.Data.CommandType.StoredProcedure, true).Rows;
                // Each row overwrites the previous values, so only the last row's qty and total
                // are kept. With no rows, both stay 0.
                foreach (DataRow dr in dRows)
                {
                    dcqty = Convert.ToDecimal(dr["qty"]);
                    dctotal = Convert.ToDecimal(dr["total"]);

                }
                //进销存期初数量
                queryDic["dcQty"] = dcqty;
                //进销存期初金额
                queryDic["dcTotal"] = dctotal;

            }
            return queryDic;
        }
        /// <summary>
        /// 格式化数值，保留2位或4位小数
        /// </summary>
        /// <param name="number"></param>
        /// <param name="zero"></param>
        /// <returns></returns>
        private string FormatNumberZero(object number, int zero)
        {
            // Without cost-price permission the value is masked and no formatting is done.
            if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                return "****";
            }
            // Any precision other than 2 or 4 is treated as 4.
            switch (zero)
            {
                case 2:
                    break;
                case 4:
                    break;
                default:
                    zero = 4;
                    break;
            }

            if (number == DBNull.Value)
            {
                return "0";
            }
            // Values that round to zero at the chosen precision are shown as "0". For example,
            // 0.004 with zero=2 formats as "0.00" and returns "0".
            if ((zero == 2 && Convert.ToDecimal(number).ToString("N") == "0.00") || (zero == 4 && Convert.ToDecimal(number).ToString("N4") == "0.0000"))
            {
                return "0";
            }
            // "N" uses the current culture's default decimal digits with group separators. For
            // example, 1234.5 gives "1,234.50" under en-US.
            if (zero == 2)
                return Convert.ToDecimal(number).ToString("N");
            else
                return Convert.ToDecimal(number).ToString("N4");
        }

        /// <summary>
        /// Callable from the page as a web method. It delegates entirely to SelectorUtilsService.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
