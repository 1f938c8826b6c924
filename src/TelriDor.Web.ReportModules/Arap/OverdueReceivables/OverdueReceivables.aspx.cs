/*
 * Runs the overdue receivables report page. Initialize puts the view's context in place: a default
 * date range, a data provider built over this request's page parameters, permission flags and a
 * title chosen by QueryType. GetPageInfo makes the same title choice for the page record. Two web
 * methods call the stored procedure Gp_OutDate_GatheringBillDeal with the same four arguments and
 * an output result code, and differ only in their messages. GetLoadUrl hands a bill type to the
 * selector service. The parameter class carries every filter, and its constructor takes the
 * operator id from the session.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor.Web.BaseModules.Utils;
using System;
using System.Web;
using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.Arap.OverdueReceivables
{
    public class OverdueReceivables :ReportBaseController<OverdueReceivablesPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The default range runs from the first day of the current month to the current date.
            this.Context["startDate"] = UserConfigSetting.MothFirstDay;
            this.Context["endDate"] = ApplicationUtil.GetCruDate();
            // The provider gets this request's pageParams, which supply both its filters and the
            // IsSkipFirstSearch flag it passes to its base.
            this.Context["OverdueReceivablesDataSource"] = new OverdueReceivablesDataProvider(this.pageParams);
            // These permission settings go to the view, which uses them to gate searching,
            // printing, exporting, cost price display, alert days and stopping collection.
            this.Context["SEARCH"] = LimitSetting.LIMIT_OUTDATE_GATHERING_SEARCH;
            this.Context["isPrint"] = LimitSetting.LIMIT_OUTDATE_GATHERING_PRINT;
            this.Context["isExport"] = LimitSetting.LIMIT_OUTDATE_GATHERING_EXPORT;
            this.Context["checkcostprice"] = LimitSetting.LIMIT_CHECKCOSTPRICE;
            this.Context["paycan"] = LimitSetting.LIMIT_SET_NO_ALERT_DAY;
            this.Context["gb"] = LimitSetting.LIMIT_STOPMONEY_GATHING;
            // The third-party-pay setting picks which of the two labels the view shows.
            if (UserConfigSetting.UsedThirdPartyPay)
            {
                this.Context["brains"] = "结算";
            }
            else
            {
                this.Context["brains"] = "往来";
            }

            // QueryType is nullable, and null != 3 is true, so a missing QueryType gets the
            // overdue title; only the value 3 selects the list of bills with no collection term.
            if (this.pageParams.QueryType != 3)
            {
                this.Context["title"] = "超期应收款列表";
            }
            else
            {
                this.Context["title"] = "无收款期限单据列表";
            }
        }

        /// <summary>
        /// Uses the same QueryType test as Initialize, so the title here matches the one in the
        /// context. PageID is the same in both branches.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            if (this.pageParams.QueryType != 3)
            {
                return new ReportPageInfo() { PageID = "LIMIT_OUTDATE_GATHERING", PageTitle = "超期应收款列表" };
            }
            return new ReportPageInfo() { PageID = "LIMIT_OUTDATE_GATHERING", PageTitle = "无收款期限单据列表" };
        }

        [WebMethod]
        public BillOutput StopGatheringBill(string nbillid, int dtype, string billtype, int detailId)
        {
            BillOutput _output = new BillOutput();
            TelriDor.DbConnection.SqlDbParameters parameters = new TelriDor.DbConnection.SqlDbParameters();
            parameters.Add("@Bid", nbillid);
            parameters.Add("@dType", dtype);
            parameters.Add("@billtype", billtype);
            parameters.Add("@detailId", detailId);
            // The output parameter has no input value. It is read back after the call, and 0
            // counts as success while any other value counts as failure.
            parameters.Add("@returnValue", "", System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            // The factory is resolved under an empty key. The using block disposes the context
            // even when the procedure throws.
            using (var db = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                try
                {
                    db.QueryDataTable("Gp_OutDate_GatheringBillDeal", parameters, commandType: System.Data.CommandType.StoredProcedure);
                    if (parameters.Get<int>("returnValue") == 0)
                    { _output.Result = true; _output.Message = "停止单据收款成功！"; }
                    else
                    { _output.Result = false; _output.Message = "停止单据收款失败！"; }

                }
                catch (Exception ex)
                {
                    // The full exception goes only to the log. The caller gets a new exception
                    // with a fixed message and no inner exception.
                    this.Log.Log(LogLevel.Error, ex.Message, ex);
                    throw new Exception("执行删除操作出错！");
                }
            }
            return _output;
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Delegates directly to the selector service with the numeric bill type.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        [WebMethod]
        public BillOutput doQxGatheringBill(string nbillid, int dtype, string billtype, int detailId)
        {
            BillOutput _output = new BillOutput();
            TelriDor.DbConnection.SqlDbParameters parameters = new TelriDor.DbConnection.SqlDbParameters();
            parameters.Add("@Bid", nbillid);
            parameters.Add("@dType", dtype);
            parameters.Add("@billtype", billtype);
            parameters.Add("@detailId", detailId);
            parameters.Add("@returnValue", "", System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            using (var db = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                try
                {
                    db.QueryDataTable("Gp_OutDate_GatheringBillDeal", parameters, commandType: System.Data.CommandType.StoredProcedure);
                    if (parameters.Get<int>("returnValue") == 0)
                    { _output.Result = true; _output.Message = "取消单据收款期限成功！"; }
                    else
                    { _output.Result = false; _output.Message = "取消单据收款期限失败！"; }

                }
                catch (Exception ex)
                {
                    // As in StopGatheringBill, the details are logged and a fixed-message
                    // exception replaces the original.
                    this.Log.Log(LogLevel.Error, ex.Message, ex);
                    throw new Exception("执行删除操作出错！");
                }
            }
            return _output;
        }
    }


    [Serializable]
    public class OverdueReceivablesPageParam : TelriDor.Web.Core.Pages.PageBaseParams
    {
        /// <summary>
        /// Defaults to true and is passed to the provider's base as its third argument.
        /// </summary>
        public bool IsSkipFirstSearch { get; set; } = true;
        public OverdueReceivablesPageParam()
            : base()
        {
            // Set at construction from the session, but the provider's Query reads the session EID
            // itself and does not use this value.
            this.OperatorId = TelriDor.Web.SessionManager.EID;
        }

        public int OperatorId { get; set; }
        public string BId { get; set; }
        public string BName { get; set; }
        public Nullable<int> Option { get; set; }
        public string Sid { get; set; }
        public string Did { get; set; }
        public string Cid { get; set; }

        public Nullable<int> Unit { get; set; }

        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// Starts as null rather than false.
        /// </summary>
        public Nullable<bool> IsShowAll { get; set; } = null;
        public Nullable<int> Includepre { get; set; }
        public Nullable<int> DtypeIsVisible { get; set; }
        public string LDDate1 { get; set; }
        public string LDDate2 { get; set; }
        public string XQDate1 { get; set; }
        public string XQDate2 { get; set; }
        public string KID { get; set; }
        public string EID { get; set; }
        public string SID { get; set; }
        public string BillCode { get; set; }
        public string Explain { get; set; }
        public string Note { get; set; }

        /// <summary>
        /// The value 3 switches the title to the no-term list. This value is also passed to the
        /// report procedure unchanged, null included.
        /// </summary>
        public Nullable<int> QueryType { get; set; }

        public Nullable<int> IncludeQc { get; set; }
        public Nullable<int> Pageno { get; set; }

        public string Tqyj { get; set; }
        public string Billtype { get; set; }

        public string IsLoginHit { get; set; }
        public bool IsUseDefaultConditon { get; set; }
    }
}
