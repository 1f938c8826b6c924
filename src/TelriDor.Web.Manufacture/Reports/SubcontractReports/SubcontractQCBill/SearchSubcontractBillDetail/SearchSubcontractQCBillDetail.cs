/*
 * Serves the subcontract QC detail report page and its two bill-generation actions. Initialize
 * fixes the bill type on the shared page parameters and publishes them to the page context,
 * together with the user's date range, print and export permissions and display settings. It also
 * builds the main detail grid provider and the fail-detail grid provider from that same parameter
 * object. The two web methods generate receive bills and reject bills. Both share one static lock,
 * turn any exception into a Fail result, and optionally record the request before releasing the
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractQCBill.SearchSubcontractBillDetail;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Common;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractQCBill.SearchSubcontractBillDetail
{
    [NeedLogin]
    public class SearchSubcontractQCBillDetail : ReportBaseController<SubcontractQCBillDetailPageParam>, FrameWorks.ControlsEx.IGridConfigColumns
    {
        /// <summary>
        /// Resolved in the constructor and used only in the finally blocks, to store the generation
        /// request when the caller asks for a record.
        /// </summary>
        public IPublicAppService PublicAppService;
        public override void Initialize()
        {
            base.Initialize();
            // Set before the context entries and providers are built, so the page, both grid
            // providers and the fail provider's report name all see this value.
            pageParams.BillType = 828;
            Context["billtype"] = pageParams.BillType;
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACT_QC_DETAIL_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACT_QC_DETAIL_EXPORT;
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;

            // The discount flag is true only for grid types 2 and 4; every other grid type hides
            // it.
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // Both providers receive the same pageParams instance, so the BillType set above
            // reaches their queries.
            Context["SubcontractQcDataSource"] = new SubcontractQCBillDetailQueryDataProvider(pageParams);
            Context["SubcontractQcDataDetailSource"] = new SubcontractQCFailBillDetailQueryDataProvider(pageParams);
            
        }
        public SearchSubcontractQCBillDetail()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// Static, so both generation methods, on every controller instance in the process, run one
        /// at a time.
        /// </summary>
        private static readonly object lockobj = new object();
        /// <summary>
        /// 生成委外入库单
        /// </summary>
        [WebMethod]
        public List<GenBillOutputPro> AutoGenSubcontractReceiveBill(GenSubcontractReceiveBillInput input)
        {
            var list = new List<GenBillOutputPro>();

            // Waits at most five seconds for the other generation to finish. On timeout it returns
            // a one-item list with a Fail result and a retry message, and nothing is recorded.
            if (!Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5)))
            {
                list.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = "获取锁失败，请重新选择后重试" });
                return list;
            }

            try
            {
                var iSubcontractQCBillAppService = IocInstance.Resolve<ISubcontractReceiveAppService>("");
                // The service's list is returned as is; the finally block below still runs before
                // the caller gets it.
                return iSubcontractQCBillAppService.BatchSubcontractReceiveBillGenerateSave(input);
            }
            catch (Exception e)
            {
                // Failures become a one-item Fail list carrying the exception message, so the web
                // caller always gets a list and never an exception.
                Log.Error(e.Message);
                list.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = e.Message });
                return list;
            }
            finally
            {
                // The inner try/finally releases the lock even if recording throws. Without it,
                // every later generation call would time out after five seconds.
                try
                {
                    // Recording runs whether generation succeeded, failed or threw, as long as
                    // input.Record is set.
                    if (input.Record)
                    {
                        var obj = input.ToHashObject(false, true);
                        PublicAppService.SetGenPQBillRecord(obj);
                    }
                }
                finally
                {
                    Monitor.Exit(lockobj);
                }
            }
        }

        /// <summary>
        /// 生成委外质检退回单
        /// </summary>
        [WebMethod]
        public List<GenBillOutputPro> AutoGenSubcontractRejectBill(GenSubcontractQCRejectBillInput input)
        {
            var list = new List<GenBillOutputPro>();
            if (!Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5)))
            {
                list.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = "获取锁失败，请重新选择后重试" });
                return list;
            }
            try
            {
                var iSubcontractQCBillAppService = IocInstance.Resolve<ISubcontractQCRejectBillAppService>("");

                // The reject service is bound to the reject bill type before generating; the
                // receive path above does no binding.
                iSubcontractQCBillAppService.Bind(BillType.SUBCONTRACT_REJECTBILL_VCHTYPE, null);
                list = iSubcontractQCBillAppService.BatchSubcontractQCRejectBillGenerateSave(input);
                return list;
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                list.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = e.Message });
                return list;
            }
            finally
            {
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
                    Monitor.Exit(lockobj);
                }
            }
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SUBCONTRACT_QC_DETAIL_SEARCH",
                PageTitle = "委外质检明细表"
            };
        }
    }
}
