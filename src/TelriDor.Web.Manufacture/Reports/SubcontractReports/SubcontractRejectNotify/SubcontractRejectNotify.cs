/*
 * Drives the subcontract quality-inspection rejection notice report page. Initialize puts
 * permission flags, a default date range, the print title, a brand setting and a data source built
 * from the page parameters into Context, and two Ajax web methods serve the page. DeleteAll
 * removes a batch of bills in four steps: it refuses batches above the configured limit, writes a
 * history entry for every requested bill, and runs the batch-delete stored procedure in one
 * database context. It then passes the bills the procedure reports as deleted, grouped by type, to
 * the post-commit handler. GetLoadUrl forwards a bill type to the shared selector service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.DbConnection;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractRejectNotify
{
    public partial class SubcontractRejectNotify : ReportBaseController<SubcontractRejectNotifyPageParams>
    {
        #region 构造函数
        /// <summary>
        /// Resolved in the constructor; DeleteAll uses it to read the caller's IP for the delete
        /// procedure.
        /// </summary>
        public IPublicAppService PublicAppService;
        public SubcontractRejectNotify()
        {
            this.PublicAppService = this.Resolve<IPublicAppService>();
        }
        #endregion

        #region Load
        public override void Initialize()
        {
            base.Initialize();

            //权限
            Context["SearchButton"] = LimitSetting.LIMIT_SUBCONTRACT_REJECTIONNOTICE_SEARCH;
            Context["PrintButton"] = LimitSetting.LIMIT_SUBCONTRACT_REJECTIONNOTICE_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_SUBCONTRACT_REJECTIONNOTICE_EXPORT;

            //日期
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            // The data source receives base.pageParams as its query arguments.
            Context["datasource"] = new SubcontractRejectNotifyDataProvider(base.pageParams);
            Context["PrintName"] = GetPrintTitle();
            Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
        }
        #endregion
        private string GetPrintTitle()
        {
            return "委外加工质检退回通知";
        }
        public override TelriDor.Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            return new TelriDor.Web.Core.Pages.ReportPageInfo
            {
                PageID = "LIMIT_SUBCONTRACT_REJECTIONNOTICE_SEARCH",
                PageTitle = "委外加工质检退回通知",
            };
        }

        [Galbenia.Web.Ajax.WebMethod]
        public TelriDor.Web.CoreModules.UI.ReportCommon.PageParam.BillOutput DeleteAll(List<TelriDor.Web.CoreModules.UI.ReportCommon.PageParam.BillTypeIdDto> dtos)
        {
            int successNum = 0;
            TelriDor.Web.CoreModules.UI.ReportCommon.PageParam.BillOutput billoutput = new TelriDor.Web.CoreModules.UI.ReportCommon.PageParam.BillOutput();
            // Batch size guard: with a limit of 20, a request for 21 bills returns Result false
            // and the limit message without touching the database.
            if (dtos.Count > UserConfigSetting.DraftDelBillCount)
            {
                billoutput.Result = false;
                billoutput.Message = string.Format("一次最多能删除{0}张单据！", UserConfigSetting.DraftDelBillCount);
                return billoutput;
            }
            // Table-valued input for the procedure, with one row per requested bill and IsIni
            // fixed at 0.
            DataTable dtDelBill = new DataTable();
            dtDelBill.Columns.Add("BillNumberId", typeof(int));
            dtDelBill.Columns.Add("BillType", typeof(int));
            dtDelBill.Columns.Add("IsIni", typeof(int));
            foreach (var item in dtos)
            {
                DataRow dr = dtDelBill.NewRow();
                dr["BillNumberId"] = item.BillNumberId;
                dr["BillType"] = item.BillType;
                dr["IsIni"] = 0;
                dtDelBill.Rows.Add(dr);
            }
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                TelriDor.Web.CommonModules.BillHelper.BillDeleteService service = new TelriDor.Web.CommonModules.BillHelper.BillDeleteService();
                // A history record is written for every requested bill before the procedure runs,
                // so bills the procedure then fails to delete also get one.
                foreach (var item in dtos)
                {
                    service.InsertHistoryBill(item.BillNumberId, item.BillType, "", 1, 0, SessionManager.EID, dbContext);
                }
                var param = new TelriDor.DbConnection.SqlDbParameters();
                param.Add("@DelData", dtDelBill);
                param.Add("@OperateEID", SessionManager.EID);
                param.Add("@IP", PublicAppService.GetIP());
                var dt = dbContext.QueryDataTable("Web_BatchDelBill", param, commandType: System.Data.CommandType.StoredProcedure);
                // Each row the procedure returns counts as one deleted bill, and the rest of the
                // request counts as failed. The result must carry billnumberid and billtype
                // columns for the grouping below.
                successNum = dt.Rows.Count;

                if (successNum > 0)
                {
                    // Groups the deleted ids by bill type. For example, rows (101, A), (102, A)
                    // and (205, B) become A: [101, 102] and B: [205], and HandleCommitAfter
                    // receives them in a single call.
                    Dictionary<BillType, List<long>> billTypeIds = new Dictionary<BillType, List<long>>();
                    foreach (DataRow row in dt.Rows)
                    {
                        var billNumberId = Convert.ToInt32(row["billnumberid"].ToString());
                        var type = Convert.ToInt32(row["billtype"].ToString()).ToBillType();
                        if (billTypeIds.ContainsKey(type))
                        {
                            billTypeIds[type].Add(billNumberId);
                        }
                        else
                        {
                            billTypeIds.Add(type, new List<long> { billNumberId });
                        }
                    }
                    service.HandleCommitAfter(billTypeIds);
                    billoutput.Result = true;
                    // Example: 5 requested and 3 returned gives Result true, with totals of 5
                    // requested, 3 succeeded and 2 failed.
                    billoutput.Message = string.Format("本次操作共删除了{0}张单据，删除成功{1}张单据,失败{2}张单据！", dtos.Count, successNum, dtos.Count - successNum);
                }
                else
                {
                    // Nothing returned means nothing was deleted: Result is false and the same
                    // counts are reported, e.g. 5, 0, 5.
                    billoutput.Result = false;
                    billoutput.Message = string.Format("本次操作共删除了{0}张单据，删除成功{1}张单据，失败{2}张单据！", dtos.Count, successNum, dtos.Count - successNum);
                }
            }
            return billoutput;
        }
        [Galbenia.Web.Ajax.WebMethod]
        public TelriDor.Web.CommonModules.Selectors.BillLoadUrl GetLoadUrl(int billtype)
        {
            return TelriDor.Web.CommonModules.Selectors.SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
