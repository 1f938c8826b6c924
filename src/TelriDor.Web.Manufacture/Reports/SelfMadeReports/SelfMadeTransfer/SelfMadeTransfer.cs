/*
 * Serves the production QC result transfer report page and runs its batch bill generation.
 * Initialize fills the page Context with permission settings, a default date range and a
 * SelfMadeTransferDataProvider built from the page parameters. That provider turns
 * SelfMadeTransferPageParams into parameters for the Web_SelfMade_Transfer stored procedure and
 * returns the whole result table with four summed quantity columns. Two web methods generate
 * receive bills or QC reject bills in batch through application services. Both run under one
 * static lock, and each can optionally store a generation record afterwards. GetLoadUrl passes
 * bill type lookups on to SelectorUtilsService.
 */
using Galbenia.AutoMappers;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQCReject;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQCReject.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.Selectors;
using System;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeTransfer
{
    public class SelfMadeTransfer : ReportBaseController<SelfMadeTransferPageParams>
    {
        /// <summary>
        /// The lock is static, so one object serves every controller instance in the process. Both
        /// batch methods take it, so a receive batch and a reject batch never overlap in this
        /// process, and two requests of the same kind wait on each other as well.
        /// </summary>
        private static readonly object lockobj = new object();

        /// <summary>
        /// Resolved in the constructor and used by both batch methods to write the generation
        /// record after the batch.
        /// </summary>
        public IPublicAppService PublicAppService;

        public ICreateMapper mapper { get; set; }

        /// <summary>
        /// Both dependencies come from the container at construction, so they are set before any
        /// web method on this controller runs.
        /// </summary>
        public SelfMadeTransfer()
        {
            PublicAppService = Resolve<IPublicAppService>();
            mapper = Resolve<ICreateMapper>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // The three permission settings for search, print and export reach the page under
            // these keys. The date range defaults to UserConfigSetting.MothFirstDay through
            // NowDate.
            Context["SearchButton"] = LimitSetting.LIMIT_SELFMADE_QC_TRANSFER_SEARCH;
            Context["PrintButton"] = LimitSetting.LIMIT_SELFMADE_QC_TRANSFER_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_SELFMADE_QC_TRANSFER_EXPORT;
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            // The data source is built from pageParams as they stand when Initialize runs.
            // SelfMadeTransferDataProvider.SetQueryParams can replace them later.
            Context["datasource"] = new SelfMadeTransferDataProvider(this.pageParams);
            Context["PrintName"] = this.GetPrintTitle();
            Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;

        }

        private string GetPrintTitle()
        {
            return "生产质检结果转单";
        }


        public override ReportPageInfo GetPageInfo()
        {
            // PageID uses the same name as the search permission stored in Context above.
            return new ReportPageInfo
            {
                PageID = "LIMIT_SELFMADE_QC_TRANSFER_SEARCH",
                PageTitle = "生产质检结果转单"
            };
        }

        //批量生产收货单生成
        [WebMethod]
        public List<GenBillOutputPro> AutoGenSelfMadeReceiveBill(GenSelfMadeReceiveBillInput input)
        {

            List<GenBillOutputPro> retValue = new List<GenBillOutputPro>();

            // Waits at most five seconds for the shared lock. If another batch still holds it, the
            // caller gets a list with one Fail entry instead of blocking longer.
            bool isLock = System.Threading.Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5));
            if (!isLock)
            {
                retValue.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = "获取锁失败，请重新选择后重试" });
                // This return sits before the try, so the finally that calls Monitor.Exit only
                // runs once the lock is actually held. Exiting a monitor that is not owned throws
                // SynchronizationLockException.
                return retValue;
            }

            try
            {
                // On success the service's own list is returned unchanged. The local retValue is
                // only filled on failure.
                return IocInstance.Resolve<ISelfMadeReceiveAppService>("").BatchSelfMadeReceiveBillGenerateSave(input);
            }
            catch (Exception ex)
            {
                // An exception from the batch becomes a single Fail entry carrying its message, so
                // the caller gets a list rather than an error from the batch itself.
                Log.Error(ex.Message);
                retValue.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = ex.Message });
                return retValue;
            }
            finally
            {
                // The generation record is written in finally, so it is saved whether the batch
                // succeeded or threw. It is written while the lock is still held. If writing the
                // record throws, Exit below still runs.
                try
                {
                    // Record decides whether the request is stored. ToHashObject converts the
                    // input into the hash object that SetGenPQBillRecord takes.
                    if (input.Record)
                    {
                        var obj = input.ToHashObject(false, true);
                        PublicAppService.SetGenPQBillRecord(obj);
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(lockobj);
                }
            }
        }
        //批量生成生产质检退货单
        [WebMethod]
        public List<GenBillOutputPro> AutoGenSelfMadeRejectBill(GenSelfMadeQCRejectBillInput input)
        {

            var retValue = new List<GenBillOutputPro>();
            // This uses the same lock object and the same five-second wait as the receive batch.
            bool isLock = System.Threading.Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5));
            if (!isLock)
            {
                retValue.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = "获取锁失败，请重新选择后重试" });
                return retValue;
            }
            try
            {
                var bll = IocInstance.Resolve<ISelfMadeQCRejectAppService>("");
                // Bind is called on the resolved service with the QC reject bill type before the
                // batch save runs.
                bll.Bind(BillType.SELFMADE_REJECTBILL_VCHTYPE, null);
                retValue =  bll.BatchSelfMadeQCRejectBillGenerateSave(input);
                return retValue;
            }
            catch (Exception ex)
            {
                // If Bind or the save throws, retValue is still the empty list created above, so
                // exactly one Fail entry comes back.
                Log.Error(ex.Message);
                retValue.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = ex.Message });
                return retValue;
            }
            finally
            {
                // This follows the receive batch's order: store the record first, then release the
                // lock in the inner finally.
                try
                {
                    if (input.Record)
                    {
                        var obj = input.ToHashObject(false, true);
                        PublicAppService.SetGenPQBillRecord(obj);
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(lockobj);
                }
            }
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Passes the bill type straight to SelectorUtilsService and returns its result.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeTransfer
{
    [System.Serializable()]
    public class SelfMadeTransferDataProvider : ReportMemoryDataSource<SelfMadeTransferPageParams>
    {
        public SelfMadeTransferDataProvider(SelfMadeTransferPageParams param) : base(ConnectionUtils.GetSessionConnectionString, param, true) { }

        /// <summary>
        /// Replaces the filter set that the next Query call reads.
        /// </summary>
        public override void SetQueryParams(SelfMadeTransferPageParams argument)
        {
            this.queryParams = argument;
        }

        /// <summary>
        /// No page number or page size is sent, so the procedure's whole result comes back in one
        /// table.
        /// </summary>
        protected override DataTable Query()
        {
            var paramters = new SqlDbParameters();
            // The operator id comes from the session. The @EID filter below is the operator chosen
            // in the page parameters.
            paramters.Add("@OperatorId", SessionManager.EID);
            // StartDate and EndDate are passed as they are, without AsEmptyIfNull, unlike the
            // other string filters.
            paramters.Add("@StartDate", queryParams.StartDate);
            paramters.Add("@EndDate", queryParams.EndDate);
            paramters.Add("@WID", this.queryParams.WID.AsEmptyIfNull());
            paramters.Add("@EID", this.queryParams.EID.AsEmptyIfNull());
            paramters.Add("@DID", this.queryParams.DID.AsEmptyIfNull());
            paramters.Add("@PID", this.queryParams.PID.AsEmptyIfNull());
            paramters.Add("@PCID", this.queryParams.PCID.AsEmptyIfNull());
            paramters.Add("@BrandID", this.queryParams.BrandID.AsEmptyIfNull());
            paramters.Add("@StockTypeID", this.queryParams.StockTypeID.AsEmptyIfNull());
            paramters.Add("@SelfMadeQCBillCode", this.queryParams.SelfMadeQCBillCode.AsEmptyIfNull());
            paramters.Add("@Explain", this.queryParams.Explain.AsEmptyIfNull());
            paramters.Add("@Comment", this.queryParams.Comment.AsEmptyIfNull());
            paramters.Add("@OrderBillCode", this.queryParams.OrderBillCode.AsEmptyIfNull());
            paramters.Add("@SelfMadeTaskBillCode", this.queryParams.SelfMadeTaskBillCode.AsEmptyIfNull());
            paramters.Add("@SelfMadePQSendBillCode", this.queryParams.SelfMadePQSendBillCode.AsEmptyIfNull());
            paramters.Add("@Remarks", this.queryParams.Remarks.AsEmptyIfNull());
            // TransferType and TransferOp are ints, so they are 0 when the client does not set
            // them.
            paramters.Add("@TransferType", this.queryParams.TransferType);
            paramters.Add("@TransferOp", this.queryParams.TransferOp);
            paramters.Add("@DiyConditon", this.queryParams.DiyConditon.AsEmptyIfNull());

            DataTable table;
            using (var dbContext = this.DbContextFactory.Create())
            {
                // The context is disposed right after the call. The DataTable it filled stays
                // usable after that.
                table = dbContext.QueryDataTable("Web_SelfMade_Transfer", paramters, null, 120, CommandType.StoredProcedure);
            }
          
            return table;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Totals are requested by column name for these four quantity columns. The base
            // overload then adds its own items according to IsUseDefineTextSum.
            items.Add("qty");            
            items.Add("floatqty");
            items.Add("transferqty");
            items.Add("transferfloatqty");
            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            return "生产质检结果转单";
        }
    }
}

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeTransfer
{
    /// <summary>
    /// 生产质检结果转单报表查询条件实体
    /// </summary>
    [System.Serializable()]
    public class SelfMadeTransferPageParams : PageBaseParams
    {
        /// <summary>
        ///  业务日期开始
        /// </summary>
        public string StartDate
        {
            // Both dates are kept as strings and reach the procedure as @StartDate and @EndDate
            // without conversion.
            get;set;
        }
        /// <summary>
        ///  业务日期结束
        /// </summary>
        public string EndDate
        {
            get;set;
        }
        /// <summary>
        ///  仓库
        /// </summary>
        public string WID
        {
            get;set;
        }
        /// <summary>
        ///  操作员
        /// </summary>
        public string EID
        {
            get;set;
        }
        /// <summary>
        ///  部门
        /// </summary>
        public string DID
        {
            get;set;
        }
        /// <summary>
        ///  品名
        /// </summary>
        public string PID
        {
            get;set;
        }
        /// <summary>
        ///  品类
        /// </summary>
        public string PCID
        {
            get;set;
        }
        /// <summary>
        ///  品牌
        /// </summary>
        public string BrandID
        {
            get;set;
        }
        /// <summary>
        ///  存储类型
        /// </summary>
        public string StockTypeID
        {
            get;set;
        }    
        /// <summary>
        ///  生产质检结果单
        /// </summary>
        public string SelfMadeQCBillCode
        {
            get;set;
        }   
        /// <summary>
        ///  生产订单
        /// </summary>
        public string OrderBillCode
        {
            get;set;
        }    
        /// <summary>
        ///  生产任务单
        /// </summary>
        public string SelfMadeTaskBillCode
        {
            get;set;
        }       
        /// <summary>
        ///  生产派工单
        /// </summary>
        public string SelfMadePQSendBillCode
        {
            get;set;
        }
        /// <summary>
        ///  摘要
        /// </summary>
        public string Explain
        {
            get;set;
        }
        
        /// <summary>
        ///  备注
        /// </summary>
        public string Comment
        {
            get;set;
        }
        /// <summary>
        ///  生产备注
        /// </summary>
        public string Remarks
        {
            get;set;
        }

        /// <summary>
        ///  转单类型
        /// </summary>
		public int TransferType
		{
			get;set;
		}
        /// <summary>
        ///  转单操作
        /// </summary>
		public int TransferOp
		{
			get;set;
		}
        /// <summary>
        ///  自定义条件
        /// </summary>
        public string DiyConditon
        {
            get;set;

        }       
    }
}
