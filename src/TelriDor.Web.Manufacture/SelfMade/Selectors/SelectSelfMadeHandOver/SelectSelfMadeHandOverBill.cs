/*
 * Backs a selector page for hand-over bills. InitializeContext puts the dates and config flags
 * into Context. Initialize reads StartDate and EndDate back from Context, so those keys must exist
 * by then, and builds the page's data source with fixed filter values. The SelectHandOverBill web
 * method works on its own: it takes JSON filters from the client, runs a stored procedure
 * directly, and adds an image URL to each row that has a picture before returning the rows.
 * GetLoadUrl hands a bill type to the shared selector service.
 */
using System;
using System.Data;
using System.Linq;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using Galbenia.Web.Script;
using Newtonsoft.Json;
using JalviTec.ORM;
using Galbenia.Web;
using TelriDor.DbConnection;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeHandOver
{
    public class SelectSelfMadeHandOverBill: SelectBillBaseController<SelectSelfMadeHandOverBillPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            // The first load always uses these fixed filters, whatever the page parameters hold.
            // ProcedureType goes as a single comma-separated string, "2,3", not as a list.
            Context["DataSource"] = new SelectSelfMadeHandOverBillDataProvider(new SelectSelfMadeHandOverBillPageParams()
            {
                StartDate = Context["StartDate"].ToString(),
                EndDate = Context["EndDate"].ToString(),
                ProcedureType = "2,3",
                ReportState = "1",
                IntroduceMode = 1
            });
           
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            // StartDate and EndDate are read back in Initialize with ToString, so they must be
            // added here.
            item.AddContext("StartDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("EndDate", DateTime.Now.FormatCN(), false);
            item.AddContext("StypeVisible", UserConfigSetting.IfSType, false);
            item.AddContext("BillType", pageParams.BillType, false);
            item.AddContext("IsFreeItem", UserConfigSetting.IsFreeItem, false);
            item.AddContext("IfUseGoodsNumber", UserConfigSetting.IfUseGoodsNumber ,false);

        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        [WebMethod]
        public object SelectHandOverBill(int pageNo, int pageSize, string pageParams)
        {
            SqlDbParameters pars = new SqlDbParameters();
            // Every filter in this method comes from the client's JSON string, not from the
            // pageParams field used by InitializeContext.
            var data = JsonConvert.DeserializeObject<SelectSelfMadeHandOverBillPageParams>(pageParams);

            pars.Add("@OperatorId", SessionManager.EID);
            pars.Add("@BillType", data.BillType);
            pars.Add("@StartDate", data.StartDate);
            pars.Add("@EndDate", data.EndDate);
            pars.Add("@WIDs", data.WIDs);
            // Only these four text filters are turned into empty strings when null. The remaining
            // values reach the procedure exactly as deserialized.
            pars.Add("@EIDs", data.EIDs.AsEmptyIfNull());
            pars.Add("@BillCode", data.BillCode.AsEmptyIfNull());
            pars.Add("@Comment", data.Comment.AsEmptyIfNull());
            pars.Add("@Explain", data.Explain.AsEmptyIfNull());
            pars.Add("@ProcedureType", data.ProcedureType);
            pars.Add("@Pids", data.Pids);
            pars.Add("@ProcedureId", data.ProcedureId);
            pars.Add("@ReportState", data.ReportState);
            pars.Add("@IntroduceMode", data.IntroduceMode);
            pars.Add("@Filter", data.Filter);
            pars.Add("@DetailID", data.DetailID);
            // This path always marks the call as coming from the app.
            pars.Add("@IsApp", true);

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var qdt = dbContext.Select("Web_LoadSelfMadeHandOverBillIndex",
                    pars,
                    commandType: CommandType.StoredProcedure);

                foreach (var item in qdt)
                {
                    // The flag is compared as lower-cased text, so "True" and "true" both match
                    // and any other value leaves the row without an image URL.
                    if (item["withpic"].ToString().ToLower() == "true")
                    {
                        // int.Parse throws FormatException if the pid column is not a plain
                        // integer. A new BillUISearchUtil is created for each matching row.
                        var pid = int.Parse(item["pid"].ToString());
                        BillUISearchUtil uiSearchUtil = new BillUISearchUtil();
                        item["imageurl"] = uiSearchUtil.GetImageUrl(pid);
                    }
                }

                // The imageurl values were written into the same rows that are returned here.
                return qdt;
            }
        }
    }
}
