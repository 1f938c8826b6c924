/*
 * Backs the detail report page for SUBCONTRACT_PQSENDBILL_VCHTYPE bills. Initialize fixes
 * pageParams.BillType, copies it into Context along with permission flags, date defaults and a
 * data provider built from pageParams, and then runs the base initialisation last.
 * GenerateSubcontractQCBill follows the same route as the search page: it checks the input, stamps
 * the session user, calls ISubcontractPQSendBillAppService and optionally stores a record. It
 * differs in sending IsAllDetail as false and in its empty-input message.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos;
using TelriDor.Web.BillPublicService.Common;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractPQSendBill.SearchSubcontractPQSendBillDetail
{
    /// <summary>
    /// 委外送检单明细表
    /// </summary>
    public class SubcontractPQSendBillDetail : ReportBaseController<SubcontractPQSendBillDetailPageParam>, IGridConfigColumns
    {
        /// <summary>
        /// Resolved in the constructor and used only when a generation request has Record set.
        /// </summary>
        public IPublicAppService PublicAppService;
        public SubcontractPQSendBillDetail()
        {
            PublicAppService = Resolve<IPublicAppService>();

        }
        public override void Initialize()
        {

            // This is set before the provider is built below, so the params object the provider
            // receives already carries the bill type, whatever the client sent.
            pageParams.BillType = (int)BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE;
            Context["billtype"] = pageParams.BillType;
            Context["isDelete"] = LimitSetting.LIMIT_SUBCONTRACT_PQSEND_DELETE;
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACT_PQSEND_DETAIL_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACT_PQSEND_DETAIL_EXPORT;
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            Context["SubcontractPQSendDataSource"] = new SubcontractPQSendBillDetailQueryDataProvider(pageParams);
            Context["allowSubcontractQC"] = LimitSetting.LIMIT_SUBCONTRACT_QC_BILL;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // The base runs last here, so any Context keys it writes under the same names would
            // replace the values set above.
            base.Initialize();
        }
        #region [生成委外品检单]
        /// <summary>
        /// 生成委外品检单
        /// </summary>
        [WebMethod]
        public List<GenBillOutputPro> GenerateSubcontractQCBill(GenerateSubcontractQCBillInput input)
        {
            List<GenBillOutputPro> genBillOutputProList = new List<GenBillOutputPro>();
            // A null input, a null list or an empty list returns one Fail entry without calling
            // the service.
            if (input == null || input.GenQCBillParams == null || !input.GenQCBillParams.Any())
            {
                genBillOutputProList.Add(
                    new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = "参数不能为空" }
                );
                return genBillOutputProList;
            }

            var subSQPIBillService = IocResolver.Resolve<ISubcontractPQSendBillAppService>();
            input.UserId = SessionManager.EID;
            input.UserName = SessionManager.UserName;
            // The detail page sends false here, while the search page sends true for the same
            // service call.
            input.IsAllDetail = false;

            genBillOutputProList = subSQPIBillService.GenerateSubcontractQCBill(input);

            if (input.Record)
            {
                // The stored record's billtype is overwritten with the QC bill type, and saving
                // happens regardless of the generated results.
                var tempObject = input.ToHashObject(false);
                tempObject["billtype"] = BillType.SUBCONTRACT_QCBILL_VCHTYPE;
                PublicAppService.SetGenPQBillRecord(tempObject);
            }
            return genBillOutputProList;
        }
        #endregion
        /// <summary>
        /// 获取页面表头
        /// </summary>
        /// <returns>表头</returns>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SUBCONTRACT_PQSEND_DETAIL_SEARCH",
                PageTitle = "委外送检明细表"
            };
        }
    }
}
