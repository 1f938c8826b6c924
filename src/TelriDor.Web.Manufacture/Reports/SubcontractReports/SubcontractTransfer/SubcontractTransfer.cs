/*
 * Drives a report page that lists subcontract QC results, loaded by
 * SubcontractTransferDataProvider through the stored procedure Web_Subcontract_Transfer with the
 * filters in SubcontractTransferPageParams. Two web methods turn selected rows into subcontract
 * receive bills or reject bills through application services. Both methods share one static lock,
 * so only one generation runs at a time in the process, and each waits at most five seconds before
 * returning a failure entry. After an attempt that got the lock, the input is optionally recorded
 * through PublicAppService before the lock is released.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using Galbenia.AutoMappers;
using System;
using System.Collections.Generic;
using System.Threading;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractTransfer
{
    /// <summary>
    /// 委外加工质检结果转单
    /// </summary>
    public class SubcontractTransfer : ReportBaseController<SubcontractTransferPageParams>
    {
        /// <summary>
        /// Static, so the lock is shared by every controller instance in the process, and receive
        /// and reject generation also block each other.
        /// </summary>
        private static readonly object lockobj = new object();

        /// <summary>
        /// Resolved in the constructor and used only in the finally blocks to record generation
        /// inputs.
        /// </summary>
        public IPublicAppService PublicAppService;

        //AutoMappers
        public ICreateMapper mapper
        {
            get;set;
        }

        /// <summary>
        /// Dependencies are resolved at construction, so they are ready before any web method runs.
        /// </summary>
        public SubcontractTransfer()
        {
            this.PublicAppService = Resolve<IPublicAppService>();

            mapper = Resolve<ICreateMapper>();
        }

        public override void Initialize()
        {
            base.Initialize();
            
            // Permission settings that the page uses for its search, print and export buttons.
            Context["SearchButton"] = LimitSetting.LIMIT_SUBCONTRACT_QC_TRANSFER_SEARCH;
            Context["PrintButton"] = LimitSetting.LIMIT_SUBCONTRACT_QC_TRANSFER_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_SUBCONTRACT_QC_TRANSFER_EXPORT;
            // The default date range runs from the first day of the current month to today.
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["datasource"] = new SubcontractTransferDataProvider(this.pageParams);
            Context["PrintName"] = GetPrintTitle();
            Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
        }

        private string GetPrintTitle()
        {
            return "委外加工质检结果转单";
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SELFMADE_QC_TRANSFER_SEARCH",
                PageTitle = "委外加工质检结果转单"
            };
        }

        /// <summary>
        /// 转单生成委外加工收货单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GenBillOutputPro> AutoGenSubcontractReceiveBill(GenSubcontractReceiveBillInput input)
        {
            var data = new List<GenBillOutputPro>();
            // If the lock is not free within five seconds, a single failure entry is returned. The
            // service is never called, and because this return comes before the try, nothing is
            // recorded and Monitor.Exit is not reached.
            if (!Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5)))
            {
                data.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = "获取锁失败，请重新选择后重试" });
                return data;
            }
            try
            {
                var service = IocInstance.Resolve<ISubcontractReceiveAppService>();
                // The service result is returned directly, and the finally block still runs before
                // the caller gets it.
                return service.BatchSubcontractReceiveBillGenerateSave(input);
            }
            catch (Exception ex)
            {
                // Errors are not rethrown: they come back as one failure entry carrying the
                // exception message.
                Log.Error(ex.Message);
                data.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = ex.Message });
                return data;
            }
            finally
            {
                // The inner finally releases the lock even if recording throws; such an exception
                // would then leave the method in place of the result.
                try
                {
                    // Recording depends only on the input's Record flag, so it happens after both
                    // successful and failed generation.
                    if (input.Record)
                    {
                        // lowerproperty false keeps the property names in their original casing in
                        // the recorded object.
                        var inputObj = input.ToHashObject(lowerproperty: false);
                        PublicAppService.SetGenPQBillRecord(inputObj);
                    }
                }
                finally
                {
                    Monitor.Exit(lockobj);
                }
            }
        }

        /// <summary>
        /// 转单生成委外加工退货单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GenBillOutputPro> AutoGenSubcontractRejectBill(GenSubcontractQCRejectBillInput input)
        {
            var data = new List<GenBillOutputPro>();
            if (!Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5)))
            {
                data.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = "获取锁失败，请重新选择后重试" });
                return data;
            }
            try
            {
                var service = IocInstance.Resolve<ISubcontractQCRejectBillAppService>();

                // The service is bound to the reject bill type before the batch call that relies
                // on it.
                service.Bind(BillType.SUBCONTRACT_REJECTBILL_VCHTYPE);
                // If this call throws, data is still the empty list created above, so the catch
                // returns exactly one failure entry.
                data = service.BatchSubcontractQCRejectBillGenerateSave(input);
                return data;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                data.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = ex.Message });
                return data;
            }
            finally
            {
                try
                {
                    if (input.Record)
                    {
                        var inputObj = input.ToHashObject(lowerproperty: false);
                        PublicAppService.SetGenPQBillRecord(inputObj);
                    }
                }
                finally
                {
                    Monitor.Exit(lockobj);
                }
            }
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
           // Delegates to the selector service to get the URL used to open a bill of the given
           // type.
           return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }

    [Serializable]
    public class SubcontractTransferDataProvider : ReportMemoryDataSource<SubcontractTransferPageParams>
    {
        public SubcontractTransferDataProvider(SubcontractTransferPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            
        }
        /// <summary>
        /// Stores the arguments that Query reads its filter values from.
        /// </summary>
        public override void SetQueryParams(SubcontractTransferPageParams argument)
        {
            queryParams = argument;
        }
        protected override System.Data.DataTable Query()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            // The optional text filters go through AsEmptyIfNull, while the dates and the two
            // integer fields are passed as they are.
            parameters.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull());
            parameters.Add("@EID", queryParams.EID.AsEmptyIfNull());
            parameters.Add("@DID", queryParams.DID.AsEmptyIfNull());
            parameters.Add("@PID", queryParams.PID.AsEmptyIfNull());
            parameters.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            parameters.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            parameters.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyIfNull());
            parameters.Add("@SubcontractQCBillCode", queryParams.SubcontractQCBillCode.AsEmptyIfNull());
            parameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parameters.Add("@OrderBillCode", queryParams.OrderBillCode.AsEmptyIfNull());
            parameters.Add("@SubcontractTaskBillCode", queryParams.SubcontractTaskBillCode.AsEmptyIfNull());
            parameters.Add("@SubcontractPQSendBillCode", queryParams.SubcontractPQSendBillCode.AsEmptyIfNull());
            parameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            parameters.Add("@TransferType", queryParams.TransferType);
            parameters.Add("@TransferOp", queryParams.TransferOp);
            parameters.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());

            System.Data.DataTable dataSource;
            // The context is disposed right after the query, and the filled table is returned to
            // the base data source.
            using (var db = DbContextFactory.Create())
            {
                dataSource = db.QueryDataTable("Web_Subcontract_Transfer", parameters, commandType: System.Data.CommandType.StoredProcedure);
            }

            return dataSource;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // These names must match columns returned by Web_Subcontract_Transfer for their totals
            // to be shown.
            items.Add("qty");
            items.Add("floatqty");
            items.Add("transferqty");
            items.Add("transferfloatqty");

            // The base class adds its own summary items, controlled by two flags and the user
            // setting for summing defined text.
            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            return "委外加工质检结果转单";
        }
    }

    /// <summary>
    /// Filter values for the transfer report. Each property feeds the stored procedure parameter of
    /// the same name in Query, and DiyConditon is used with that spelling there.
    /// </summary>
    [Serializable]
    public class SubcontractTransferPageParams:PageBaseParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string DealBID { get; set; }
        public string EID { get; set; }
        public string DID { get; set; }
        public string PID { get; set; }
        public string PCID { get; set; }
        public string BrandID { get; set; }
        public string StockTypeID { get; set; }
        public string SubcontractQCBillCode { get; set; }
        public string OrderBillCode { get; set; }
        public string SubcontractTaskBillCode { get; set; }
        public string SubcontractPQSendBillCode { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// Plain ints that default to 0 when the client does not set them.
        /// </summary>
        public int TransferType { get; set; }
        public int TransferOp { get; set; }
        public string DiyConditon { get; set; }
    }

}
