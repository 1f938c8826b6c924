/*
 * Supports a selector page that finds subcontract fee bills. Initialize sets a default date range,
 * running from the stock month-end processing date up to today, on the shared pageParams object.
 * It then passes that object to a new LoadSubcontractFeeBillDataProvider, whose Query sends those
 * values to the stored procedure Web_QuerySubcontractFeeBill. Initialize also puts into Context
 * the currency list, with a blank first row, the currency and third-party-pay flags, and the
 * audit-status options. SetQueryParams later swaps in a whole new parameter object for later
 * queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SubcontractFee.Dto;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractFee
{
    public class LoadSubcontractFeeBill : SelectBillBaseController<LoadSubcontractFeeBilPageParams>
    {
        /// <summary>
        /// 公开服务类
        /// </summary>
        public IPublicAppService PublicAppService { get; private set; }

        public LoadSubcontractFeeBill()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();

            // The default start of the search range is the current stock month-end processing
            // date, not the first day of the month.
            var startDate = StypeMonthProcSetting.MonthProcDate;  //开始日期        

            // The dates must be written onto pageParams before the data provider is built on the
            // next lines, because the provider keeps that same object and reads StartDate and
            // EndDate from it when it queries.
            pageParams.StartDate = startDate;
            pageParams.EndDate = DateTime.Now.FormatCN();          

            // The provider holds pageParams and runs the query later; it does not fetch rows at
            // this point.
            Context["DataSource"] =new LoadSubcontractFeeBillDataProvider(pageParams);
            Context["Currencies"] = SetMoneyType();//币别
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;  
            Context["auditlist"] = auditBindList();

        }

        /// <summary>
        /// Reads every currency not marked deleted, ordered by CID from highest to lowest, then
        /// adds an empty row in front so that a drop-down can offer "no currency". For example,
        /// currencies with CID 3 and 1 come back as blank, 3, 1. The blank row uses the same six
        /// keys as the query columns, with empty strings as values.
        /// </summary>
        protected IHashObjectList SetMoneyType()
        {
            IHashObjectList all = new HashObjectList();
            var sql = @"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
            // The database context is disposed as soon as the select finishes; the returned list
            // is used after that.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                all = db.Select(sql);
            }
           
            var dict = new Dictionary<string, object>();
            dict.Add("cid", "");
            dict.Add("usercode", "");
            dict.Add("fullname", "");
            dict.Add("Sysrow", "");
            dict.Add("basistype", "");
            dict.Add("rate", "");
            all.Insert(0, new HashObject(dict));       
            return all;
        }      

        /// <summary>
        /// Sends the same default start and end dates that Initialize uses, plus the stock
        /// month-end setting, to the page context.
        /// </summary>
        protected override void InitializeContext(InitializeContextList item)
        {
            //开始日期
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate, false);
            //结束日期
            item.AddContext("endDate", DateTime.Now.FormatCN(), false);
            //使用库存月结  
            item.AddContext("IfSType", UserConfigSetting.IfSType, false);         
        }

        /// <summary>
        /// 加载查询URL地址
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Looks up the load URL for the given bill type through the shared selector service.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        #region 审核下拉条件绑定
        /// <summary>
        /// 审核条件绑定
        /// </summary>
        /// <returns></returns>
        private IHashObjectList auditBindList()
        {
            // Builds the audit-status drop-down items through the shared draft-bill audit helper.
            return AuditStatusOfDraftBillHelper.BindAuditStatus(false);
        }
        #endregion
    }

    [Serializable]
    public class LoadSubcontractFeeBillDataProvider : ReportMemoryDataSource<LoadSubcontractFeeBilPageParams>
    {
        /// <summary>
        /// The base class gets the session's connection string and the parameter object that Query
        /// reads later.
        /// </summary>
        public LoadSubcontractFeeBillDataProvider(LoadSubcontractFeeBilPageParams queryParams) : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams)
        {
        }
        /// <summary>
        /// Replaces the whole parameter object, so the next Query uses only the values in the new
        /// argument.
        /// </summary>
        public override void SetQueryParams(LoadSubcontractFeeBilPageParams argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            var dt = new DataTable();
            var paraters = new SqlDbParameters();
            paraters.Add("@OperatorId", SessionManager.EID);                    //操作员ID
            paraters.Add("@BeginDate", queryParams.StartDate);                  //开始时间
            paraters.Add("@EndDate", queryParams.EndDate);                      //结束时间
            paraters.Add("@SId", queryParams.SID);                              //SID;//部门ID或经手人ID或客户ID
            paraters.Add("@CId", queryParams.CID);                              //客户Id
            paraters.Add("@DealBId", queryParams.DealBID);                      //供应商ID或交易客户ID
            paraters.Add("@BId", queryParams.BID);                              //经手人ID
            paraters.Add("@EId", queryParams.EID);                              //制单人
            paraters.Add("@DId",queryParams.DID);                               //部门ID
            paraters.Add("@CheckeId",queryParams.CheckeId);                     //审核人ID
            paraters.Add("@AId", queryParams.AID);                              //结算账户ID（资金账户，非结算账户）
            paraters.Add("@FeeType", queryParams.FeeType);                      //费用类型
            paraters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());    //单号
            paraters.Add("@explain", queryParams.Explain);                      //摘要
            paraters.Add("@comment", queryParams.Comment);                      //备注
            paraters.Add("@Remarks", queryParams.Remarks);                      //摘要和备注
            paraters.Add("@IfAudit", queryParams.IfAudit);                      //是否已审核            
            paraters.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());//自定义条件           
            using (var db = base.DbContextFactory.Create())
            {
                // The procedure's result set is returned whole as a DataTable; the context is
                // disposed before the table is returned.
                dt = db.QueryDataTable("Web_QuerySubcontractFeeBill", paraters, commandType: System.Data.CommandType.StoredProcedure);
            }
            return dt;
        }

        /// <summary>
        /// Returns a fixed report identifier, bill type and type code that the report base class
        /// uses.
        /// </summary>
        public override string reportName()
        {
            return "806";
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }
    }
}
