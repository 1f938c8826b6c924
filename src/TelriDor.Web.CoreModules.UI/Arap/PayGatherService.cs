/*
 * Runs a balance query for a page. PayGatherQueryPageParams carries the filters, and
 * PayGatherService.DoQuery turns them into stored-procedure parameters and returns the rows as a
 * DataTable. SettleStyle decides which of two procedures is called. Both branches fill nearly the
 * same parameter set, default missing dates, and use GetBillType to build a comma-separated bill
 * type list. A database context is created for each call and disposed when the query returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor.Web.CoreModules.UI.Arap;
using TelriDor.Web.Core.Pages;
using TelriDor.Runtime;
using TelriDor.DbConnection;
using TelriDor;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Models;
namespace TelriDor.Web.CoreModules.UI.Arap
{
    public class PayGatherQueryPageParams : DiyConditionPamras
    {
        public int BillType { get; set; }
        /// <summary>
        /// 销售1/采购2/费用3 搜索区分类型
        /// </summary>
        public int SettleStyle { get; set; }
        public int CID { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 单据开始时间
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 单据结束时间
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 短类标识 0表示"应收单" 其他表示"应付单"
        /// </summary>
        public int IsCheckAccount { get; set; }
        public int IsInvoiceDone { get; set; }
        /// <summary>
        /// 单据类别(“9、11、14”)
        /// </summary>
        public string SearchBillType { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string QueryBillCode { get; set; }
        /// <summary>
        /// 发票号码
        /// </summary>
        public string QueryInvoice { get; set; }
        /// <summary>
        /// 经办人
        /// </summary>
        public string QueryDealBID { get; set; }
        /// <summary>
        /// 申请人
        /// </summary>
        public string QueryEID { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public string QueryMaker { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string QueryKID { get; set; }
        /// <summary>
        /// 合同号
        /// </summary>
        public string QueryExplain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string QueryComment { get; set; }
        /// <summary>
        /// 项目ID
        /// </summary>
        public string PID { get; set; }
        public long BillNumberID { get; set; }
        /// <summary>
        /// 全部下钻 true,代表全部,false代表只显示结余单据
        /// </summary>
        public bool IsAllModify { get; set; }
        /// <summary>
        /// 显示核销完毕单据 1,显示,0不显示
        /// </summary>
        public bool ShowOverBill { get; set; }

        /// <summary>
        /// The procedures never receive this list directly, only the joined DiyConditonDetail
        /// string.
        /// </summary>
        public List<string> DiyConditonDetailList { get; set; }
        public string DiyConditonDetail
        {
            get
            {
                // Joins with '|', so ["a","b"] becomes "a|b"; a null or empty list yields an empty
                // string rather than null, so @DiyConditonDetail always gets a string.
                if (DiyConditonDetailList != null && DiyConditonDetailList.Any())
                    return string.Join("|", DiyConditonDetailList);
                return string.Empty;
            }
        }
    }
}

namespace TelriDor.Web.CoreModules.UI.Arap
{
    public class PayGatherService
    {
        public static DataTable DoQuery(PayGatherQueryPageParams par)
        {
            // The DataTable is returned from inside the using block, so the context is disposed
            // only after the query has run.
            using (var constx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters proinpars = new SqlDbParameters();
                if (par.SettleStyle == 2)
                {
                    proinpars.Add("@OperatorId", SessionManager.EID);
                    proinpars.Add("@BillNumberID", par.BillNumberID);
                    // In this branch the derived list goes to @BillType, while @BillTypeList gets
                    // SearchBillType exactly as given, even when it is empty.
                    proinpars.Add("@BillType", GetBillType((BillType)par.BillType, par.SettleStyle, par.CID));
                    // @PID is sent only in this branch; the other procedure gets @SID instead.
                    proinpars.Add("@PID", par.PID);
                    // Null or empty dates fall back: StartDate to
                    // StypeMonthProcSetting.MonthProcDate and EndDate to
                    // ApplicationUtil.GetCruDate(), so the procedure always gets both bounds.
                    proinpars.Add("@StartDate", string.IsNullOrEmpty(par.StartDate) ? StypeMonthProcSetting.MonthProcDate : par.StartDate);
                    proinpars.Add("@EndDate", string.IsNullOrEmpty(par.EndDate) ? ApplicationUtil.GetCruDate() : par.EndDate);
                    proinpars.Add("@BID", par.BID);
                    proinpars.Add("@EID", par.QueryEID);
                    proinpars.Add("@KID", par.QueryKID);
                    proinpars.Add("@BillTypeList", par.SearchBillType);
                    proinpars.Add("@BillCode", par.QueryBillCode.AsEmptyIfNull());
                    proinpars.Add("@cid", par.CID);
                    proinpars.Add("@flag", par.BillType == 66 ? 0 : 1);//明细过滤 0表示应收1表示应付
                    proinpars.Add("@comment", par.QueryComment.AsEmptyIfNull());
                    proinpars.Add("@ischeckaccount", par.IsCheckAccount);//短类标识 0表示"应收单" 其他表示"应付单"
                    proinpars.Add("@IsInvoiceDone", par.IsInvoiceDone);
                    proinpars.Add("@Invoice", par.QueryInvoice);
                    proinpars.Add("@DealBID", par.QueryDealBID);
                    proinpars.Add("@BalanceType", par.SettleStyle);
                    proinpars.Add("@ShowOverBill", par.ShowOverBill);//显示核销完毕单据 1,显示,0不显示
                    proinpars.Add("@IsAllModify", par.IsAllModify);//全部下钻 true,代表全部,false代表只显示结余单据
                    proinpars.Add("@Explain", par.QueryExplain);
                    proinpars.Add("@maker", par.QueryMaker);
                    proinpars.Add("@DiyConditon", par.DiyConditon);
                    proinpars.Add("@DiyConditonDetail", par.DiyConditonDetail);

                    return constx.QueryDataTable("Web_QueryBalanceGoodAll", proinpars, commandType: CommandType.StoredProcedure);

                }
                else
                {
                    proinpars.Add("@OperatorId", SessionManager.EID);
                    proinpars.Add("@BillNumberID", par.BillNumberID);
                    proinpars.Add("@StartDate", string.IsNullOrEmpty(par.StartDate) ? StypeMonthProcSetting.MonthProcDate : par.StartDate);
                    proinpars.Add("@EndDate", string.IsNullOrEmpty(par.EndDate) ? ApplicationUtil.GetCruDate() : par.EndDate);
                    proinpars.Add("@BID", par.BID);
                    proinpars.Add("@EID", par.QueryEID);
                    proinpars.Add("@KID", par.QueryKID);
                    // Here the derived list is only a fallback: a non-empty SearchBillType such as
                    // "9,11,14" is sent as is, otherwise GetBillType builds the list.
                    proinpars.Add("@BillTypeList", string.IsNullOrEmpty(par.SearchBillType) ? GetBillType((BillType)par.BillType, par.SettleStyle, par.CID) : par.SearchBillType);
                    proinpars.Add("@BillCode", par.QueryBillCode.AsEmptyIfNull());
                    // @SID is fixed at 2 for this procedure and follows no field of par.
                    proinpars.Add("@SID", 2);
                    proinpars.Add("@cid", par.CID);
                    proinpars.Add("@flag", par.BillType == 66 ? 0 : 1);//明细过滤 0表示应收1表示应付
                    proinpars.Add("@comment", par.QueryComment.AsEmptyIfNull());
                    proinpars.Add("@ischeckaccount", par.IsCheckAccount);//短类标识 0表示"应收单" 其他表示"应付单"
                    proinpars.Add("@IsInvoiceDone", par.IsInvoiceDone);
                    proinpars.Add("@Invoice", par.QueryInvoice);
                    proinpars.Add("@DealBID", par.QueryDealBID);
                    proinpars.Add("@BalanceType", par.SettleStyle);
                    proinpars.Add("@ShowOverBill", par.ShowOverBill);//显示核销完毕单据 1,显示,0不显示
                    proinpars.Add("@IsAllModify", par.IsAllModify);//全部下钻 true,代表全部,false代表只显示结余单据
                    proinpars.Add("@Explain", par.QueryExplain);
                    proinpars.Add("@maker", par.QueryMaker);
                    proinpars.Add("@DiyConditon", par.DiyConditon);
                    proinpars.Add("@DiyConditonDetail", par.DiyConditonDetail);

                    return constx.QueryDataTable("Web_BalanceQuery_NewBillAll", proinpars, commandType: CommandType.StoredProcedure);
                }

            }

        }
        /// <summary>
        /// Reduces the entry string from IPublicAppService.GenSelecttionBillTypeEntries to its
        /// keys. A comma-separated entry is kept only if it is non-empty and contains '=', and only
        /// its text before the first '=' is used. For example "9=A,11=B,,C" gives "9,11". If no
        /// entry qualifies, the result is an empty string.
        /// </summary>
        private static string GetBillType(BillType billtype, int SettleStyle, int CID)
        {
            var globalBillType = IocInstance.Resolve<IPublicAppService>();
            string billTypeEntries =
           globalBillType.GenSelecttionBillTypeEntries(billtype, SettleStyle, CID);
            var entries = billTypeEntries.Split(',');
            var BillTypeValueList = new List<string>();
            foreach (var entry in entries)
            {
                if (!string.IsNullOrEmpty(entry) && entry.IndexOf("=") >= 0)
                {
                    var parts = entry.Split('=');
                    BillTypeValueList.Add(parts[0]);
                }
            }

            return string.Join(",", BillTypeValueList);
        }
    }
}
