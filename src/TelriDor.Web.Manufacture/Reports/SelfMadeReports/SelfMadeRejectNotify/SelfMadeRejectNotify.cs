/*
 * Serves the rejection-notice report page and a batch delete of the bills it lists. Initialize
 * fills Context with permission flags, default dates, the print title and a data provider built
 * from the page parameters. DeleteAll first checks the request against the per-call limit. It then
 * writes a history record for each bill and passes all of them to the Web_BatchDelBill stored
 * procedure in one table parameter. Finally it groups the returned rows by bill type for follow-up
 * handling and reports how many succeeded and failed. GetLoadUrl hands a bill type straight to the
 * selector service.
 */
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.CommonModules;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CoreModules.UI.ReportCommon.PageParam;
using TelriDor.Web.Models;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeRejectNotify
{
    public class SelfMadeRejectNotify : ReportBaseController<SelfMadeRejectNotifyPageParams>
    {

        /// <summary>
        /// Resolved once in the constructor; within this class it is read only by DeleteAll, to
        /// pass the caller's IP to the delete procedure.
        /// </summary>
        public IPublicAppService PublicAppService;

        public SelfMadeRejectNotify()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["SearchButton"] = TelriDor.Web.Config.LimitSetting.LIMIT_SELFMADE_REJECTIONNOTICE_SEARCH;
            Context["PrintButton"] = TelriDor.Web.Config.LimitSetting.LIMIT_SELFMADE_REJECTIONNOTICE_PRINT;
            Context["ExportButton"] = TelriDor.Web.Config.LimitSetting.LIMIT_SELFMADE_REJECTIONNOTICE_EXPORT;
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            // The provider is given the controller's current pageParams object, so it queries with
            // whatever filters the page holds.
            Context["datasource"] = new SelfMadeRejectNotifyDataProvider(pageParams);
            // Gives the same fixed title that GetPageInfo uses as PageTitle.
            Context["PrintName"] = GetPrintTitle();
            Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;

        }

        private string GetPrintTitle()
        {
            return "生产质检退回通知";
        }

        public override ReportPageInfo GetPageInfo()
        {
            ReportPageInfo info = new ReportPageInfo()
            {
                PageID = "LIMIT_SELFMADE_REJECTIONNOTICE_SEARCH",
                PageTitle = "生产质检退回通知"
            };
            return info;
        }

        [WebMethod]
        public BillOutput DeleteAll(List<BillTypeIdDto> dtos)
        {
            int count = 0;
            BillOutput mRResult = new BillOutput();
            // Checked before any database work. With a limit of 50, a request for 51 bills returns
            // Result false at once, while exactly 50 passes because the test is a strict
            // greater-than.
            if (dtos.Count > UserConfigSetting.DraftDelBillCount)
            {
                mRResult.Result = false;
                mRResult.Message = string.Format("一次最多能删除{0}张单据！", UserConfigSetting.DraftDelBillCount);
                return mRResult;
            }

            // Rows built here go to the procedure as @DelData, one per requested bill, with
            // BillNumberId, BillType and IsIni as ints and IsIni always 0.
            DataTable dsTable = new DataTable();
            dsTable.Columns.Add("BillNumberId", typeof(Int32));
            dsTable.Columns.Add("BillType", typeof(Int32));
            dsTable.Columns.Add("IsIni", typeof(Int32));
            foreach (var item in dtos)
            {
                System.Data.DataRow dr = dsTable.NewRow();
                dr["BillNumberId"] = item.BillNumberId;
                dr["BillType"] = item.BillType;
                dr["IsIni"] = 0;
                dsTable.Rows.Add(dr);
            }

            // One context carries both the history inserts and the batch delete call.
            using (TelriDor.DbConnection.IDbContext dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                TelriDor.Web.CommonModules.BillHelper.BillDeleteService deleteService = new TelriDor.Web.CommonModules.BillHelper.BillDeleteService();

                // A history record is written for every requested bill before the delete runs,
                // including bills the procedure then fails to delete.
                foreach (var item in dtos)
                {
                    deleteService.InsertHistoryBill(item.BillNumberId, item.BillType, "", 1, 0, SessionManager.EID, dbContext);
                }

                var param = new SqlDbParameters
                    {
                        {"@DelData",dsTable},
                        {"@OperateEID",SessionManager.EID},
                        {"@IP",PublicAppService.GetIP()}
                    };

                // The number of returned rows counts as the number of bills deleted. If 10 are
                // requested and 7 rows come back, the message reports 10 in total, 7 succeeded and
                // 3 failed.
                var ds = dbContext.QueryDataTable("Web_BatchDelBill", param, commandType: System.Data.CommandType.StoredProcedure);
                count = ds.Rows.Count;
                if (count > 0)
                {
                    // Groups the returned ids by bill type. Rows (12, A), (15, A) and (20, B) give
                    // A → [12, 15] and B → [20]. Each id is parsed as an int and stored as a long.
                    Dictionary<BillType, List<long>> billtypeIds = new Dictionary<BillType, List<long>>();

                    foreach (DataRow id in ds.Rows)
                    {
                        Int32 billnumberid = Convert.ToInt32(id["billnumberid"].ToString());
                        BillType billtype = Convert.ToInt32(id["billtype"].ToString()).ToBillType();

                        if (billtypeIds.ContainsKey(billtype))
                        {
                            billtypeIds[billtype].Add(billnumberid);
                        }
                        else
                        {
                            billtypeIds.Add(billtype, new List<long> { billnumberid });
                        }
                    }

                    // Runs only when at least one row came back, so nothing follows up on an empty
                    // result.
                    deleteService.HandleCommitAfter(billtypeIds);
                    mRResult.Result = true;
                    mRResult.Message = string.Format("本次操作共删除了{0}张单据，删除成功{1}张单据,失败{2}张单据！", dtos.Count, count, dtos.Count - count);
                }
                else
                {
                    // With zero rows the call reports failure, and every requested bill counts as
                    // failed.
                    mRResult.Result = false;
                    mRResult.Message = string.Format("本次操作共删除了{0}张单据，删除成功{1}张单据，失败{2}张单据！", dtos.Count, count, dtos.Count - count);
                }
            }

            return mRResult;

        }

        [WebMethod]
        public TelriDor.Web.CommonModules.Selectors.BillLoadUrl GetLoadUrl(int billtype)
        {
            return TelriDor.Web.CommonModules.Selectors.SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
