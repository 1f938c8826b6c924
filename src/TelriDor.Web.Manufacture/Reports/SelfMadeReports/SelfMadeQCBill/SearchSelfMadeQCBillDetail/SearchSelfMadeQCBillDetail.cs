/*
 * Serves the QC bill detail report page and its batch actions for generating receive bills and
 * reject bills. Initialize sets the QC bill type on pageParams, then builds two data providers
 * from that same object. The main provider runs the Web_SelfMadeQcBillDetail procedure with every
 * filter. The fail provider runs Web_SelfMadeQcFailDetailSearch with only the bill type and ids.
 * Both generation web methods share one static lock with a five-second wait. Each turns an
 * exception into a Fail result item, and can write a generation record before the lock is
 * released.
 */
using System;
using System.Collections.Generic;
using AutoMapper.Configuration;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQC;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQC.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQCReject;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQCReject.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Config;
using System.Data;
using TelriDor.Web.Models;
using System.Threading;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeQCBill.SearchSelfMadeQCBillDetail
{
    /// <summary>
    /// 生产质检明细表查询
    /// </summary>
    [NeedLogin]
    public class SearchSelfMadeQCBillDetail : ReportBaseController<SelfMadeQCBillDetailPageParam>, IGridConfigColumns
    {
        /// <summary>
        /// Resolved in the constructor. Both generation methods use it to write the generation
        /// record when input.Record is set.
        /// </summary>
        public IPublicAppService PublicAppService;

        public SearchSelfMadeQCBillDetail() : base()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }
        /// <summary>
        /// Static, so it is shared by every instance of this page in the process. A receive
        /// generation and a reject generation therefore never run at the same time, even across
        /// different requests.
        /// </summary>
        private static readonly object lockobj = new object();

        public override void Initialize()
        {
            
            base.Initialize();
            

            // Set before the two providers below are constructed from pageParams, so they receive
            // the QC bill type with it.
            pageParams.BillType = (int)BillType.SELFMADE_QCBILL_VCHTYPE;
            Context["billtype"]     = pageParams.BillType;
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            /*************权限*****************/
            Context["isPrint"] = LimitSetting.LIMIT_SELFMADE_QC_DETAIL_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_SELFMADE_QC_DETAIL_EXPORT;
            
            /*********其它settings************/
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            // HasDiscount is true only when Gridtype is 2 or 4.
            Context["HasDiscount"] = (UserConfigSetting.Gridtype == 2)
                || (UserConfigSetting.Gridtype == 4);
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["SelfMadeQcDataSource"] = new SelfMadeQCBillDetailQueryDataProvider(this.pageParams);
            Context["SelfMadeQcDataDetailSource"] = new SelfMadeQCFailBillDetailQueryDataProvider(this.pageParams);
        }

        [WebMethod]
        public List<GenBillOutputPro> AutoGenSelfMadeReceiveBill(GenSelfMadeReceiveBillInput input)
        {
            List<GenBillOutputPro> result = new List<GenBillOutputPro>();
            //尝试获取锁，如果获取不到返回提示
            bool flag = Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5));
            // TryEnter waits up to five seconds for the lock. If the lock is not free, one Fail
            // item is returned and the service is never called. Monitor.Exit is only reached on
            // the path where the lock was taken.
            if (!flag)
            {
                result.Add(new GenBillOutputPro() { Result = GenBillOutputStatus.Fail, data = "获取锁失败，请重新选择后重试" });
                return result;
            }

            try
            {
                ISelfMadeReceiveAppService appService = IocInstance.Resolve<ISelfMadeReceiveAppService>("");
                result = appService.BatchSelfMadeReceiveBillGenerateSave(input);
                // Returning inside try still runs the finally block below, so a successful call
                // also writes the record and releases the lock.
                return result;
            }
            catch (Exception e)
            {
                // Only the message is logged. The same text goes back to the caller as the data of
                // a single Fail item added to the original empty list.
                this.Log.Error(e.Message);
                result.Add(new GenBillOutputPro() { Result = GenBillOutputStatus.Fail, data = e.Message });
                return result;
            }
            finally
            {
                // Monitor.Exit runs even if the record write throws, so the lock is always
                // released by this thread.
                try
                {
                    // The record step runs in finally, so it follows both a successful generation
                    // and a caught failure.
                    if (input.Record)
                    {
                        HashObject jobj = input.ToHashObject(false,true);
                        this.PublicAppService.SetGenPQBillRecord(jobj);
                    }
                }
                finally
                {
                    Monitor.Exit(lockobj);
                }
            }

        }

        [WebMethod]
        public List<GenBillOutputPro> AutoGenSelfMadeRejectBill(GenSelfMadeQCRejectBillInput input)
        {
            List<GenBillOutputPro> result = new List<GenBillOutputPro>();
            //尝试获取锁，如果获取不到返回提示
            bool flag = Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5));
            if (!flag)
            {
                result.Add(new GenBillOutputPro() { Result = GenBillOutputStatus.Fail, data = "获取锁失败，请重新选择后重试" });
                return result;
            }

            try
            {
                ISelfMadeQCRejectAppService appService = IocInstance.Resolve<ISelfMadeQCRejectAppService>("");
                // Unlike the receive path, the reject service is bound to the reject bill type
                // before the batch save is called.
                appService.Bind(BillType.SELFMADE_REJECTBILL_VCHTYPE);
                result = appService.BatchSelfMadeQCRejectBillGenerateSave(input);
                return result;
            }
            catch (Exception e)
            {
                this.Log.Error(e.Message);
                result.Add(new GenBillOutputPro() { Result = GenBillOutputStatus.Fail, data = e.Message });
                return result;
            }
            finally
            {
                // The same nested try/finally as the receive path: Monitor.Exit still runs if
                // writing the record throws.
                try
                {
                    if (input.Record)
                    {
                        HashObject jobj = input.ToHashObject(false, true);
                        this.PublicAppService.SetGenPQBillRecord(jobj);
                    }
                }
                finally
                {
                    Monitor.Exit(lockobj);
                }
            }
        }

        /// <summary>
        /// Supplies the page ID and title for this report.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SELFMADE_QC_DETAIL_SEARCH",
                PageTitle = "生产质检明细表",
            };
        }
    }
    #region 单据页面请求参数 SelfMadeQCBillDetailPageParam
    /// <summary>
    /// 单据页面请求参数，包括GRID类型，页大小，排序字段，起始页
    /// </summary>
    [Serializable]
    public class SelfMadeQCBillDetailPageParam : PageBaseParams
    {
        /// <summary>
        /// 操作员
        /// </summary>
        public int OperatorID { get; set; }
        /// <summary>
        /// 公司
        /// </summary>
        public int SID { get; set; } = 2;
        /// <summary>
        /// 单据类型
        /// </summary> 
        public int BillType { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillNumberID { get; set; }  
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 公司ID(ERP用)
        /// </summary>
        public string SIDs { get; set; }
        /// <summary>
        /// 生产质检单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 生产开工单号
        /// </summary>
        public string OrderBillCode { get; set; }
        /// <summary>
        /// 生产领料单号
        /// </summary>
        public string PQSendBillCode { get; set; }
        /// <summary>
        /// 生产任务单号
        /// </summary>
        public string TaskBillCode { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public string EIDs { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public string DIDs { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string WIDs { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public string StockTypeIds { get; set; }
        /// <summary>
        /// 商品类别ID
        /// </summary>
        public string PTypeIDs { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string PIDs { get; set; }
        /// <summary>
        /// 品牌ID
        /// </summary>
        public string BrandIDs { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 商品摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 单据状态 类型是查询条件类型sysBillType426QueryStatus
        /// </summary>
        public int OrderState { get; set; } 
        /// <summary>
        /// 数据来源 类型是查询条件类型sysSelfMadeQcDataSourceType
        /// </summary>
        public int PQType { get; set; }
        /// <summary>
        /// 明细类型:0-明细;1-总体 类型是查询条件类型sysDetailType
        /// </summary>
        public int PQStatistics { get; set; }
        /// <summary>
        /// 合格率大于等于
        /// </summary> 
        public decimal? MinPassRate { get; set; }
        /// <summary>
        /// 合格率小于等于
        /// </summary>
        public decimal? MaxPassRate { get; set; }

        /// <summary>
        /// 单据明细ID  拆分时使用
        /// </summary>
        public string ids { get; set; }
        /// <summary>
        /// 是否跳过第一次查询
        /// </summary>
        public bool IsSkipFirstSearch { get; set; } = true;
        /// <summary>
        /// 是否菜单查询添加初始条件
        /// </summary>
        public bool IsMenu { get; set; } = true;

        /// <summary>
        /// 附加查询 ExtendSearch
        /// </summary>
        public string DiyConditon { get; set; } = "";  

        /// <summary>
        /// 单据审核状态
        /// </summary>
        public int AuditState { get; set; } = 1;

    }
    #endregion

    #region 请求数据实现类，继承系统基类 ReportMemoryDataSource
    /// <summary>
    /// 生产质检明细表
    /// </summary>
    [Serializable]
    public class SelfMadeQCBillDetailQueryDataProvider : ReportMemoryDataSource<SelfMadeQCBillDetailPageParam>
    {
        /// <summary>
        /// The base constructor gets true as its third argument, and IsFirstSkipQuery is then set
        /// explicitly. IsMenu defaults to true, which skips the first query. A page opened with
        /// IsMenu false runs the query at once.
        /// </summary>
        public SelfMadeQCBillDetailQueryDataProvider(SelfMadeQCBillDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            IsFirstSkipQuery = true;
            if (!queryParams.IsMenu)
            {
                IsFirstSkipQuery = false;
            }

        }
        /// <summary>
        /// Builds the parameter set for the detail stored procedure. Each string filter that is
        /// null or empty is sent as "", so the procedure receives an empty string rather than null.
        /// </summary>
        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // The operator comes from the session EID, not from the OperatorID on queryParams.
            parameters.Add("@OperatorID"        , SessionManager.EID);
            parameters.Add("@BillType"	        , this.queryParams.BillType);
            parameters.Add("@BillDateEnd"	    , queryParams.EndDate.IsNullOrEmpty() ? "" : queryParams.EndDate);
            parameters.Add("@BillDateStart"     , queryParams.StartDate.IsNullOrEmpty() ? "" : queryParams.StartDate);
            parameters.Add("@WIDs"              , queryParams.WIDs.IsNullOrEmpty() ? "" : queryParams.WIDs);
            parameters.Add("@EIDs"              , queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
            parameters.Add("@DIDs"              , queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);
            parameters.Add("@PIDs"              , queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs);
            parameters.Add("@BrandIDs"          , queryParams.BrandIDs.IsNullOrEmpty() ? "" : queryParams.BrandIDs);
            parameters.Add("@PTypeIDs"          , queryParams.PTypeIDs.IsNullOrEmpty() ? "" : queryParams.PTypeIDs);
            parameters.Add("@BillCode"          , queryParams.BillCode.IsNullOrEmpty() ? "" : queryParams.BillCode);
            parameters.Add("@OrderBillCode"     , queryParams.OrderBillCode.IsNullOrEmpty() ? "" : queryParams.OrderBillCode);
            parameters.Add("@PQSendBillCode"    , queryParams.PQSendBillCode.IsNullOrEmpty() ? "" : queryParams.PQSendBillCode);
            parameters.Add("@TaskBillCode"      , queryParams.TaskBillCode.IsNullOrEmpty() ? "" : queryParams.TaskBillCode);
            parameters.Add("@StockTypeIds"        ,queryParams.StockTypeIds.IsNullOrEmpty() ? "" : queryParams.StockTypeIds);
            // @SIDs is filled from the integer SID, which defaults to 2, not from the SIDs string.
            parameters.Add("@SIDs"                ,queryParams.SID);
            parameters.Add("@PQStatistics"      , queryParams.PQStatistics);
            parameters.Add("@PQType"            , queryParams.PQType);
            // The pass rate bounds are nullable and are passed without normalizing, so an unset
            // bound stays null.
            parameters.Add("@MaxPassRate"       , queryParams.MaxPassRate);
            parameters.Add("@MinPassRate"       , queryParams.MinPassRate);
            parameters.Add("@DiyConditon"       , queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);
            parameters.Add("@AuditState"        , queryParams.AuditState);

            // A connection is created for each query and disposed once the DataTable has been
            // read.
            using (var conn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return conn.QueryDataTable("Web_SelfMadeQcBillDetail", parameters, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// A null argument is ignored and the current parameters stay. Otherwise the argument
        /// replaces queryParams, and each non-empty date is reparsed with Convert.ToDateTime and
        /// rewritten as yyyy-MM-dd. Any time part is dropped and month and day are zero-padded. A
        /// string that cannot be parsed makes Convert.ToDateTime throw FormatException.
        /// </summary>
        public override void SetQueryParams(SelfMadeQCBillDetailPageParam argument)
        {
            if (argument == null) return;
            this.queryParams = argument;
            if (!string.IsNullOrEmpty(this.queryParams.StartDate))
            {
                queryParams.StartDate = Convert.ToDateTime(queryParams.StartDate).ToString("yyyy-MM-dd");
            }
            if (!string.IsNullOrEmpty(this.queryParams.EndDate))
            {
                queryParams.EndDate = Convert.ToDateTime(queryParams.EndDate).ToString("yyyy-MM-dd");
            }
        }
        /// <summary>
        /// 设置指定列需要合计
        /// </summary>
        /// <param name="items"></param>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Ten columns are summed, as a quantity and a float quantity for each of: pq, qc,
            // qualified, fail and reach.
            items.Add("pqqty");
            items.Add("pqfloatqty");
            items.Add("qcqty");
            items.Add("qcfloatqty");
            items.Add("qualifiedqty");
            items.Add("qualifiedfloatqty");
            items.Add("failqty");
            items.Add("failfloatqty");
            items.Add("reachqty");
            items.Add("reachfloatqty"); 
            // The base overload is called with true, true and the user's defined-text-sum setting.
            // The fail provider passes false as the second flag instead.
            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }
        /// <summary>
        /// 报表名称
        /// </summary>
        public override string reportName()
        {
            return "生产质检明细表";
        }
    }
    #endregion
    #region 请求数据实现类，继承系统基类 ReportMemoryDataSource
    /// <summary>
    /// 生产质检不合格明细查询
    /// </summary>
    [Serializable]
    public class SelfMadeQCFailBillDetailQueryDataProvider : ReportMemoryDataSource<SelfMadeQCBillDetailPageParam>
    {
        /// <summary>
        /// The skip-first-query flag comes straight from IsSkipFirstSearch, which defaults to true.
        /// The IsMenu adjustment of the main provider is not applied here.
        /// </summary>
        public SelfMadeQCFailBillDetailQueryDataProvider(SelfMadeQCBillDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {
        }
        /// <summary>
        /// Sends only the bill type and ids. Unlike the main provider, ids is passed without
        /// turning null into "".
        /// </summary>
        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@BillType"	        ,this.queryParams.BillType);
            parameters.Add("@ids"               ,this.queryParams.ids);  
            
            using (var conn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return conn.QueryDataTable("Web_SelfMadeQcFailDetailSearch", parameters, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Empty on purpose: incoming arguments are ignored, so this provider keeps the parameters
        /// it was constructed with.
        /// </summary>
        public override void SetQueryParams(SelfMadeQCBillDetailPageParam argument)
        {
        }
        /// <summary>
        /// 设置指定列需要合计
        /// </summary>
        /// <param name="items"></param>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Sums the quantity, float quantity and the two reach columns.
            items.Add("qty");
            items.Add("floatqty");
            items.Add("reachqty");
            items.Add("reachfloatqty");  
            base.AddSummaryItems(items, false, true, UserConfigSetting.IsUseDefineTextSum);
        }
        /// <summary>
        /// 报表名称
        /// </summary>
        public override string reportName()
        {
            // The report name is the numeric QC bill type written as a string, not a display
            // title.
            return ((int)BillType.SELFMADE_QCBILL_VCHTYPE).ToString();
        }
        public override string GetReportType()
        {
            return "bill";
        }
        /// <summary>
        /// Overrides the base class's int-returning GetType, not object.GetType, and always returns
        /// 3.
        /// </summary>
        public override int GetType()
        {
            return 3;
        }
    }
    #endregion
}
