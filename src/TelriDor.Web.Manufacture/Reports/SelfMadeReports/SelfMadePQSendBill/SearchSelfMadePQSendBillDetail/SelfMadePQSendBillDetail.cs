/*
 * Page controller for the 生产送检明细表 report. Initialize fills Context with the bill type, the default
 * date range, the permission flags and the detail data provider that the page uses.
 * GenerateSelfMadeQCBill is an Ajax web method: it checks the input, stamps it with the session
 * user, delegates bill generation to ISelfMadePQSendBillAppService and can record the request
 * through IPublicAppService.
 */
using TelriDor;
using TelriDor.Web.Models;
using System.Collections.Generic;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQC.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend;
using TelriDor.Web.Core.Billings;
using System.Linq;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadePQSendBill.SearchSelfMadePQSendBillDetail
{
    public class SelfMadePQSendBillDetail : ReportBaseController<SelfMadePQSendBillDetailPageParam>, IGridConfigColumns
    {
        /// <summary>
        /// Resolved once in the constructor; it is used only to record generation requests when
        /// input.Record is set.
        /// </summary>
        public IPublicAppService PublicAppService;
        public SelfMadePQSendBillDetail()
        {
            PublicAppService = Resolve<IPublicAppService>();
            
        }

        public override void Initialize()
        {
            
            // Set before the data provider is created. The provider shares this pageParams object,
            // so this bill type is what it sends as @BillType until SetQueryParams replaces the
            // object.
            pageParams.BillType = (int)TelriDor.Web.Models.BillType.SELFMADE_PQSENDBILL_VCHTYPE;
            Context["billtype"] = pageParams.BillType;
            Context["isDelete"] = LimitSetting.LIMIT_SELFMADE_PQSEND_DELETE;
            // The default range runs from the first day of the current month to today.
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["isPrint"] = LimitSetting.LIMIT_SELFMADE_PQSEND_DETAIL_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_SELFMADE_PQSEND_DETAIL_EXPORT;
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            Context["SelfMadePQSendDataSource"] = new SelfMadePQSendBillDetailQueryDataProvider(pageParams);
            Context["allowSelfMadeQC"] = LimitSetting.LIMIT_SELFMADE_QC_BILL;
            Context["IfDoubleUnit"]= UserConfigSetting.DoubleUnit;
            // Runs after all Context entries are set, whereas SelfMadePlanList calls
            // base.Initialize first.
            base.Initialize();
        }
        [WebMethod]
        public List<GenBillOutputPro> GenerateSelfMadeQCBill(GenerateSelfMadeQCBillInput input)
        {
            var genBillResults = new List<GenBillOutputPro>();
            // A null input, a null list or an empty list returns one Fail result with a message
            // and never calls the service.
            if (input == null || input.GenQCBillParams == null || !input.GenQCBillParams.Any())
            {
                genBillResults.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Fail,
                    data = "参数不能为空"
                });
                return genBillResults;
            }
            var generateSelfMadeQCBillService = IocResolver.Resolve<ISelfMadePQSendBillAppService>();
            // User identity comes from the session, overwriting any values the client sent.
            // IsAllDetail is forced to false.
            input.UserId = SessionManager.EID;
            input.UserName = SessionManager.UserName;
            input.IsAllDetail = false;
            genBillResults = generateSelfMadeQCBillService.GenerateSelfMadeQCBill(input);
            if (input.Record)
            {
                // The recorded copy is tagged with the QC bill type, not the send bill type set in
                // Initialize.
                var hashObj = input.ToHashObject(false, true);
                hashObj["billtype"] = TelriDor.Web.Models.BillType.SELFMADE_QCBILL_VCHTYPE;
                PublicAppService.SetGenPQBillRecord(hashObj);
            }
            return genBillResults;
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_SELFMADE_PQSEND_DETAIL_SEARCH",
                PageTitle = "生产送检明细表"
            };
        }
    }
}
