/*
 * Serves a report page of production-task bills and their product lines, and exposes web methods
 * that act on the bills a user selects. Initialize puts three data providers and a set of
 * permission and configuration flags into Context for the page. GetSelfMadeTaskBills loads one
 * page of bill headers, then fetches their product lines with a second call to the same stored
 * procedure. Delete, audit, reverse-audit, stop and free-stop each join the selected bill ids into
 * a comma list and send it to a batch procedure, along with the session user and the client
 * address from GetIP. GenerateBillData and the three AutoGe methods turn selected tasks into
 * downstream bills, and the AutoGe methods can record each run through PublicAppService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Newtonsoft.Json;
using System.Data;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.ReportModules.Common.GenerateBillConditions.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill;


namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeTask
{
    /// <summary>
    /// Report controller typed on SelfMadeTaskDetailPageParams; every web method reads the operator
    /// from SessionManager.EID, which is why the page requires a login.
    /// </summary>
    [NeedLogin]
    public class SelfMadeTaskDetail : ReportBaseController<SelfMadeTaskDetailPageParams>
    {
        /// <summary>
        /// Resolved once per controller instance in the constructor and used only by the AutoGe
        /// methods, to record a generation run when input.Record is set.
        /// </summary>
        public TelriDor.Web.BillPublicService.Common.IPublicAppService PublicAppService;

        public SelfMadeTaskDetail()
        {
            this.PublicAppService = Resolve<TelriDor.Web.BillPublicService.Common.IPublicAppService>();
        }
        public override void Initialize()
        {
            // The base initialization runs first because the providers below are built from
            // pageParams.
            base.Initialize();
            // The bill, material and procedure grids each get their own provider, built from the
            // same page parameters, so all three filter on the same conditions.
            Context["DataSource"] = new SelfMadeTaskDetailDataProvider(pageParams);
            Context["MaterialDataSource"] = new SelfMadeTaskDetailMateDataProvider(pageParams);
            Context["ProcedureDataSource"] = new SelfMadeTaskProcedureDataProvider(pageParams);
            Context["isExport"] = TelriDor.Web.Config.LimitSetting.LIMIT_SELFMADETASKDETAIL_EXPORT;
            Context["isuseitems"] = TelriDor.Web.Config.UserConfigSetting.IsFreeItem;
            // Produce date, valid date and goods number are shown only when the user setting is on
            // and Costing is not 1. For example, IfUseProduceDate true with Costing 1 gives false.
            Context["IfUseProduceDate"] = TelriDor.Web.Config.UserConfigSetting.IfUseProduceDate && !(TelriDor.Web.Config.UserConfigSetting.Costing == 1);
            Context["IfUseValidDate"] = TelriDor.Web.Config.UserConfigSetting.IfUseValidDate && !(TelriDor.Web.Config.UserConfigSetting.Costing == 1);
            Context["isPrint"] = TelriDor.Web.Config.LimitSetting.LIMIT_SELFMADETASKDETAIL_PRINT;
            Context["billtype"] = TelriDor.Web.Models.BillType.SELFMADE_TASKBILL_VCHTYPE;
            Context["isauditbill"] = TelriDor.Web.Config.LimitSetting.LIMIT_AUDIT_MAKETASK;
            Context["isstopbill"] = TelriDor.Web.Config.LimitSetting.LIMIT_STOP_CANCELSTOP_MAKETASK;
            Context["isdeletebill"] = TelriDor.Web.Config.LimitSetting.LIMIT_SELFMADETASK_BILL_DELETE;
            Context["IfUseGoodsNumber"] = TelriDor.Web.Config.UserConfigSetting.IfUseGoodsNumber && !(TelriDor.Web.Config.UserConfigSetting.Costing == 1);
            Context["isallowprocessfunction"] = TelriDor.Web.Config.UserConfigSetting.allowprocessfunction;
            // The material and material-back generation buttons are fixed off here, even though
            // AutoGeSelfMadeMaterialBill and AutoGeSelfMadeMaterialBackBill remain callable.
            Context["ShowGenerateSelfMadeMaterialBill"] = false;
            Context["ShowGenerateSelfMadeMaterialBackBill"] = false;
            // Dispatch generation needs all three: IsS3Version, allowprocessfunction and the
            // dispatch bill limit. If any one is false, the button is hidden.
            Context["ShowGenerateSelfMadeDispatchBill"] = TelriDor.Web.Core.VersionInfo.IsS3Version() && TelriDor.Web.Config.UserConfigSetting.allowprocessfunction && TelriDor.Web.Config.LimitSetting.LIMIT_SELFMADEDISPATCH_BILL;
            Context["ShowGenerateSelfMadePQSendBill"] = TelriDor.Web.Core.VersionInfo.IsS3Version() && TelriDor.Web.Config.UserConfigSetting.AllowSelfMadeQC && TelriDor.Web.Config.LimitSetting.LIMIT_SELFMADE_PQSEND_BILL;
            Context["ShowGenerateSelfMadeTicketBill"] = TelriDor.Web.Config.LimitSetting.LIMIT_SELFMADETICKET_BILL;
            // An empty string lets salary prices show; "****" is the mask used when the user lacks
            // LIMIT_CHECKPROCEDURESALARY.
            Context["salaryprice"] = TelriDor.Web.Config.LimitSetting.LIMIT_CHECKPROCEDURESALARY ? "" : "****";
            Context["AllowSelfMadeQC"] = TelriDor.Web.Config.UserConfigSetting.AllowSelfMadeQC;
            // Floating is allowed only when self-made QC is enabled and DoubleUnit is on, matching
            // the existing note above.
            Context["IsSelfPQFloat"] = TelriDor.Web.Config.UserConfigSetting.AllowSelfMadeQC && TelriDor.Web.Config.UserConfigSetting.DoubleUnit; //允许浮动（仅在基础配置中启用自制下游允许浮动 && 小计引用系数时才有效）
        }

        [WebMethod]
        public object GetSelfMadeTaskBills(int EID, int pageNo, int pageSize, string pageParams)
        {
            // pageParams arrives as a JSON string and is parsed here; the grid's paging values
            // come separately as pageNo and pageSize.
            SelfMadeTaskDetailPageParams p = JsonConvert.DeserializeObject<SelfMadeTaskDetailPageParams>(pageParams);

            // Both queries share one context, which is disposed when the method returns.
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create()) {
                SqlDbParameters dbPar = new SqlDbParameters();

                // First pass, with ShowType 1: one page of bill headers only, filtered by bill
                // code, maker and audit state. This is what makes paging count bills rather than
                // product lines.
                dbPar.Add("@OperatorId", SessionManager.EID);
                dbPar.Add("@StartDate", p.StartDate);
                dbPar.Add("@EndDate", p.EndDate);
                // AsEmptyIfNull turns a missing code into an empty string before Trim, so Trim is
                // never called on null.
                dbPar.Add("@BillCode", p.BillCode.AsEmptyIfNull().Trim());

                dbPar.Add("@WIDs", "");
                dbPar.Add("@EIDs", p.EID.AsEmptyIfNull());
                dbPar.Add("@MakerIDs", p.MakerID.AsEmptyIfNull());
                dbPar.Add("@PIDs", p.PID.AsEmptyIfNull());
                dbPar.Add("@PCIDs", "");
                dbPar.Add("@BrandIDs", "");
                dbPar.Add("@AuditStatus", p.AuditState);
                // The value "99" is passed for the abort and done status filters here, and for
                // audit status in the second pass.
                dbPar.Add("@AbortStatus", "99");
                dbPar.Add("@DoneStatus", "99");
                dbPar.Add("@SelfMadeType", "");
                dbPar.Add("@DiyConditon", "");
                dbPar.Add("@Comment", "");
                dbPar.Add("@Explain", "");
                dbPar.Add("@OrderBy", "");
                dbPar.Add("@ShowType", 1);//只显示单据，用于完成分页
                dbPar.Add("@subtask", 0);
                dbPar.Add("@RedoState", "");
                dbPar.Add("@ProcedureType", p.ProcedureType);
                dbPar.Add("@procedureid", "");


                dbPar.Add("@PageNo", pageNo);
                dbPar.Add("@PageSize", pageSize);
                dbPar.Add("@PlanStartDate", p.PlanStartDate);
                dbPar.Add("@PlanEndDate", p.PlanEndDate);
                dbPar.Add("@Filter", p.Filter.AsEmptyIfNull().Trim());

                // Each returned header carries a BillNumberID, which the second pass uses to fetch
                // its lines.
                var billdata = ctx.Query<SelfMadeTaskOrderIndex_LoadBillDto>("Web_SearchSelfMadeTaskBillList", dbPar, null, true, null, CommandType.StoredProcedure).ToList();

                var billnumberids = billdata.Select(t => t.BillNumberID).ToList();

                // With no headers on this page, the second query is skipped and the method returns
                // an empty list.
                if (billnumberids.Count > 0) {
                    dbPar = new SqlDbParameters();

                    // Second pass, with ShowType 0: product lines for only the headers just found,
                    // passed as a comma list in @billnumberids. This pass also filters by WID,
                    // DetailStop and DetailDone.
                    dbPar.Add("@OperatorId", SessionManager.EID);
                    dbPar.Add("@StartDate", p.StartDate);
                    dbPar.Add("@EndDate", p.EndDate);
                    dbPar.Add("@BillCode", "");

                    dbPar.Add("@WIDs", p.WID.AsEmptyIfNull());
                    dbPar.Add("@EIDs", p.EID.AsEmptyIfNull());
                    dbPar.Add("@MakerIDs", "");
                    dbPar.Add("@PIDs", p.PID.AsEmptyIfNull());
                    dbPar.Add("@PCIDs", "");
                    dbPar.Add("@BrandIDs", "");
                    dbPar.Add("@AuditStatus", "99");
                    dbPar.Add("@AbortStatus", "99");
                    dbPar.Add("@DoneStatus", "99");
                    dbPar.Add("@SelfMadeType", "");
                    dbPar.Add("@DiyConditon", "");
                    dbPar.Add("@Comment", "");
                    dbPar.Add("@Explain", "");
                    dbPar.Add("@OrderBy", "");
                    dbPar.Add("@ShowType", 0);
                    dbPar.Add("@subtask", 0);
                    dbPar.Add("@RedoState", "");
                    dbPar.Add("@ProcedureType", p.ProcedureType);
                    dbPar.Add("@procedureid", "");


                    // Page 1 with a size of 999999999 fetches every matching line for those bills
                    // in one result set.
                    dbPar.Add("@PageNo", 1);
                    dbPar.Add("@PageSize", 999999999);
                    dbPar.Add("@PlanStartDate", p.PlanStartDate);
                    dbPar.Add("@PlanEndDate", p.PlanEndDate);
                    dbPar.Add("@Filter", p.Filter.AsEmptyIfNull().Trim());
                    // For example, headers 12 and 40 give "12,40".
                    dbPar.Add("@billnumberids", string.Join(",", billnumberids));
                    dbPar.Add("@DetailStop", p.DetailStop);
                    dbPar.Add("@DetailDone", p.DetailDone);

                    var productsdata = ctx.Query<SelfMadeTaskBill_Product_LoadBillDto>("Web_SearchSelfMadeTaskBillList", dbPar, null, true, null, CommandType.StoredProcedure);

                    // Each line is attached to the header with the same BillNumberID, and the
                    // header's Products list is created on first use.
                    foreach (var item in productsdata) {
                        var index = billdata.Find(t => t.BillNumberID == item.BillNumberID);
                        if (index.Products == null) index.Products = new List<SelfMadeTaskBill_Product_LoadBillDto>();
                        index.Products.Add(item);
                    }

                    // Lines within a bill are ordered by ShowOrder, whatever order the procedure
                    // returned them in.
                    foreach (var index in billdata) {
                        if (index.Products != null)
                            index.Products = index.Products.OrderBy(t => t.ShowOrder).ToList();
                    }

                    // Headers are re-sorted by BillDate and then BillCode, both newest first, so
                    // the page displays in that order.
                    billdata = billdata.OrderByDescending(t => t.BillDate).ThenByDescending(t => t.BillCode).ToList();

                }
                // Headers with no lines left after the second pass's filters are dropped, so a
                // page can hold fewer than pageSize bills. If the second pass was skipped, nothing
                // has Products and the result is empty.
                return billdata.Where(t => t.Products != null && t.Products.Count > 0).ToList();
            }

        }

        public override ReportPageInfo GetPageInfo()
        {
            // Supplies the page id and title to the report base for this page.
            return new ReportPageInfo
            {
                PageID = "LIMIT_SELFMADETASKDETAIL_SEARCH",
                PageTitle = "生产任务明细表"
            };
        }

        [WebMethod]
        public ResultInfo DeleteBill(List<string> BillNumberIDList, int BillType, int ShowType) {
            int effectRow = 0;
            ResultInfo result = new ResultInfo();
            // Bill ids are sent as one comma-separated string; for example, ["3","8"] becomes
            // "3,8".
            string billnumberids = string.Join(",", BillNumberIDList);
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create()) {
                try {
                    SqlDbParameters dbPar = new SqlDbParameters();
                    dbPar.Add("@BillNumberIDs", billnumberids);
                    dbPar.Add("@BillType", BillType);
                    dbPar.Add("@OperateEID", SessionManager.EID);
                    dbPar.Add("@IP", this.GetIP());
                    // The procedure's return value is read as the number of bills deleted.
                    effectRow = ctx.ExecuteReturnValueProcedure("Gp_BatchDelManufactureOrderBill", dbPar, ctx.Transaction);

                    // Example: 5 bills selected and 3 returned gives SUCCESS with "5 / 3 / 2". A
                    // return of 0 gives ERROR, with all 5 counted as failed.
                    if (effectRow > 0) {
                        result.Code = "SUCCESS";
                        result.Msg = string.Format("本次删除共操作了{0}张单据，删除成功{1}张单据,失败{2}张单据！", BillNumberIDList.Count, effectRow, BillNumberIDList.Count - effectRow);
                    } else {
                        result.Code = "ERROR";
                        result.Msg = string.Format("本次删除共操作了{0}张单据，删除成功{1}张单据，失败{2}张单据！", BillNumberIDList.Count, effectRow, BillNumberIDList.Count - effectRow);
                    }
                } catch (Exception ex) {
                    result.Code = "ERROR";
                    result.Msg = "单据操作失败!";
                    Log.Log(LogLevel.Error, ex.Message, ex);
                }
                return result;
            }
        }

        [WebMethod]
        public List<string> BatchReverseAuditingBill(List<string> BillNumberIDList, int BillType) {
            string billnumberids = string.Join(",", BillNumberIDList);
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create()) {
                try {
                    SqlDbParameters dbPar = new SqlDbParameters();
                    dbPar.Add("@BillNumberIDs", billnumberids);
                    dbPar.Add("@BillType", BillType);
                    dbPar.Add("@Auditor", SessionManager.EID);
                    dbPar.Add("@Ip", GetIP());
                    // The rows are read as plain strings and passed straight back to the caller.
                    var result = ctx.Query<string>("Gp_BatchReverseAuditeManufactureBill", dbPar, ctx.Transaction, true, null, CommandType.StoredProcedure).ToList();
                    return result;
                } catch (Exception ex) {
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    return null;

                }
            }
        }

        [WebMethod]
        public IHashObject GetBillByCode(string billcode) {
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create()) {
                SqlDbParameters dbPar = new SqlDbParameters();
                dbPar.Add("@billcode", billcode);
                var result = ctx.SelectFirstRow("select * from Bill_SelfMadeOrderIndex where BillCode=@billcode", dbPar);
                return result;
            }
        }

        [WebMethod]
        public List<string> BatchAuditingBill(List<string> BillNumberIDList, int BillType)
        {
            string billnumberids = string.Join(",", BillNumberIDList);
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters dbPar = new SqlDbParameters();
                    dbPar.Add("@BillNumberIDs", billnumberids);
                    // The audit time is the server's local time, turned into a string with the
                    // current culture's format.
                    dbPar.Add("@AuditTime", DateTime.Now.ToString());
                    dbPar.Add("@BillType", BillType);
                    dbPar.Add("@Auditor", SessionManager.EID);
                    dbPar.Add("@Ip", GetIP());
                    // Only the Error field of each ResultMessage row is kept, giving one string
                    // per returned row.
                    return ctx.Query<TelriDor.Web.ReportModules.BillCenter.ResultMessage>("Gp_BatchAuditeManufactureBill", dbPar, ctx.Transaction, true, null, CommandType.StoredProcedure).ToList().Select(s => s.Error).ToList();
                }
                catch (Exception ex)
                {
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    return null;

                }
            }
        }

        [WebMethod]
        public IHashObjectList StopBill(List<string> BillNumberIDList, string Reason, int BillType, int ShowType)
        {
            string billnumberids = string.Join(",", BillNumberIDList);
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters dbPar = new SqlDbParameters();
                    dbPar.Add("@BillNumberIDs", billnumberids);
                    dbPar.Add("@BillType", BillType);
                    dbPar.Add("@ShowType", ShowType);
                    dbPar.Add("@Reason", Reason);
                    dbPar.Add("@OperatorID", SessionManager.EID);
                    dbPar.Add("@ip", GetIP());
                    return ctx.Select("Gp_BatchStopManufactureBill", dbPar, ctx.Transaction, null, CommandType.StoredProcedure);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        [WebMethod]
        public IHashObjectList FreeStopBill(List<string> BillNumberIDList, int BillType, int ShowType)
        {
            string billnumberids = string.Join(",", BillNumberIDList);
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters dbPar = new SqlDbParameters();
                    dbPar.Add("@OperatorID", SessionManager.EID);
                    dbPar.Add("@BillNumberIDs", billnumberids);
                    dbPar.Add("@BillType", BillType);
                    dbPar.Add("@ShowType", ShowType);
                    dbPar.Add("@ip", GetIP());
                    return ctx.Select("Gp_BatchFreeStopManufactureBill", dbPar, null, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    return null;
                }
            }
        }
        /// <summary>
        /// Finds the client address: the X-Forwarded-For header first, then REMOTE_ADDR, then
        /// UserHostAddress. With no HttpContext or request, it returns an empty string.
        /// </summary>
        private string GetIP()
        {
            if (HttpContext.Current == null)
            {
                return string.Empty;
            }
            var request = HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }

            string result = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(result))
            {
                result = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(result))
            {
                result = request.UserHostAddress;
            }
            string IPCheck = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(result) && System.Text.RegularExpressions.Regex.IsMatch(result, IPCheck))
            {
                return result;
            }
            else
            {
                return "127.0.0.1";
            }
        }

        /// <summary>
        /// 生成生产工单单据
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="billtype"></param>
        /// <param name="showtype"></param>
        /// <returns></returns>
        [WebMethod]
        public HashObject GenerateBillData(List<HashObject> ids, int billtype, int showtype)
        {
            // The result holds two lists, "success" and "error", each made of the caller's items
            // with a "message" added.
            HashObject outcome = new HashObject();
            IHashObjectList success = new HashObjectList();
            IHashObjectList error = new HashObjectList();
            // showtype 1 generates per bill through the application service. Any other showtype
            // sends all ids to GP_GenerateProc in one call.
            if (showtype == 1)
            {
                foreach (HashObject item in ids)
                {
                    BillResultOutput output;
                    // The service is resolved again for each item in the loop.
                    ISelfMadeTaskAppService service = IocInstance.Resolve<ISelfMadeTaskAppService>();
                    if (billtype == (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE) //派工单
                    {
                        // The madetaskauditedworkbill setting is passed as 1 or 0, and the third
                        // argument is true in both calls.
                        output = service.GenerateSelfMadeDispatchBill(item.GetValue<int>("billnumberid", 0), TelriDor.Web.Config.UserConfigSetting.madetaskauditedworkbill ? 1 : 0, true);
                    }
                    else //产品督导单
                    {
                        output = service.GenerateSelfMadeTicketBill(item.GetValue<int>("billnumberid", 0), true);
                    }
                    // a generation that fails comes back with its errors and no result
                    if (output.Result != null && output.Result.Type == MsgType.Success)
                    {
                        // The message is prefixed with the bill code in brackets; for example,
                        // code "T001" gives "【T001】" followed by the service's message.
                        item["message"] = "【" + item.GetValue<string>("billcode", "") + "】" + output.Result.Message;
                        success.Add(item);
                    }
                    else
                    {
                        // With no Result, the first error message is used. If that is missing too,
                        // only the bracketed code remains.
                        item["message"] = "【" + item.GetValue<string>("billcode", "") + "】" + (output.Result?.Message ?? output.Errors?.FirstOrDefault()?.ErrorMessage);
                        error.Add(item);
                    }
                }
                outcome["success"] = success;
                outcome["error"] = error;
            }
            else
            {
                string billids = "";
                // Each "id" is followed by a comma, so ids 5 and 7 give "5,7,"; the log line below
                // trims the trailing comma.
                ids.ForEach(v => billids = billids + v.GetValue<string>("id", "") + ",");
                using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    try
                    {
                        SqlDbParameters dbPar = new SqlDbParameters();
                        dbPar.Add("@ids", billids);
                        // The source type is always the task bill type, and the requested billtype
                        // is the target.
                        dbPar.Add("@billtype", (int)BillType.SELFMADE_TASKBILL_VCHTYPE);
                        dbPar.Add("@tobilltype", billtype);
                        dbPar.Add("@showtype", showtype);
                        dbPar.Add("@OperatorID", SessionManager.EID);
                        dbPar.Add("@ip", GetIP());
                        var tables = ctx.ExecuteProcedureEx("GP_GenerateProc", dbPar, null, null, CommandType.StoredProcedure);
                        // The procedure's first result table becomes the success list and its
                        // second the error list.
                        outcome["success"] = tables[0];
                        outcome["error"] = tables[1];
                    }
                    catch (Exception ex)
                    {
                        Log.Info("ids:" + billids.Trim(',') + "  billtype:" + billtype + " showtype:" + showtype);
                        Log.Log(LogLevel.Error, ex.Message, ex);
                        // On failure, the ids and types are logged for tracing and null is
                        // returned instead of an outcome.
                        return null;
                    }
                }
            }
            return outcome;
        }

        /// <summary>
        /// 自动生成生产委外单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GenBillOutputPro> AutoGeSelfMadePQSendBill(GenSelfMadeTaskBillInput input)
        {
            // Starts empty, so a failure before the service call returns a list with just one Fail
            // entry.
            List<GenBillOutputPro> result = new List<GenBillOutputPro>();

            try
            {
                // GenScope is a comma list of rule codes combined into flags. For example, "0,4"
                // gives 生产任务 | 步骤, and "3" alone gives 工序.
                CollectType genScope = CollectType.没有;
                // An empty or non-numeric part makes Convert.ToInt32 throw, which ends up as a
                // Fail entry below.
                foreach (var item in input.GenScope.Split(',').Select(a => Convert.ToInt32(a)))
                {
                    switch (item)
                    {
                        case 0:
                            genScope |= CollectType.生产任务;
                            break;
                        case 3:
                            genScope |= CollectType.工序;
                            break;
                        case 4:
                            genScope |= CollectType.步骤;
                            break;
                        default:
                            // Any code other than 0, 3 or 4 (for example, "1") aborts the whole
                            // request before anything is generated.
                            throw new ArgumentOutOfRangeException("不存在的汇总规则值");
                    }
                }
                // GenType 0 means one bill per task, and any other value means collected bills.
                // GenBillIsPass must equal exactly 1 to auto-audit.
                result = IocInstance.Resolve<ISelfMadeTaskAppService>().GenerateSelfMadePQSendBill(new SelfMadeTaskToSelfMadePQSendParams
                {
                    EID = input.EID,
                    EFullName = input.EFullName,
                    CollectCount = input.GridCount,
                    CollectType = genScope,
                    DID = input.DID,
                    DFullName = input.DFullName,
                    GenBillType = input.GenType == 0 ? TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill.GenBillType.OneByOne : TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill.GenBillType.Collect,
                    IsAutoAudit = input.GenBillIsPass == 1,
                    UserId = SessionManager.EID,
                    UserName = SessionManager.UserName,
                    ShowType = input.ShowType,
                    Details = input.Details.Select(a => new SelfMadeTaskToSelfMadePQSendDetail
                    {
                        BillNumberID = a.BillNumberID,
                        BillCode = a.BillCode,
                        ID = a.ID
                    }).ToList()
                });
                // 如果是转生产委外单还需要决定是否要记录日志
                if (input.Record)
                {
                    // The record is the whole input turned into a HashObject, tagged with the
                    // transfer-to-outsourcing bill type.
                    var dataInput = input.ToHashObject(false);
                    dataInput["billtype"] = BillType.生产任务转委外明细;
                    PublicAppService.SetGenPQBillRecord(dataInput);
                }
                return result;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = ex.Message });
            }
            return result;
        }

        /// <summary>
        /// 生产工单转生产领料单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GenBillOutputPro> AutoGeSelfMadeMaterialBill(GenSelfMadeTaskBillInput input)
        {
            // Mirrors AutoGeSelfMadePQSendBill, but targets material bills and also passes the
            // KOutID and KOutFullName fields.
            List<GenBillOutputPro> result = new List<GenBillOutputPro>();

            try
            {
                CollectType genScope = CollectType.没有;
                // Uses the same GenScope rules: codes 0, 3 and 4 map to flags, and anything else
                // throws and produces a single Fail entry.
                foreach (var item in input.GenScope.Split(',').Select(a => Convert.ToInt32(a)))
                {
                    switch (item)
                    {
                        case 0:
                            genScope |= CollectType.生产任务;
                            break;
                        case 3:
                            genScope |= CollectType.工序;
                            break;
                        case 4:
                            genScope |= CollectType.步骤;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException("不存在的汇总规则值");
                    }
                }
                // GenType 0 maps to OneByOne and any other value to Collect. IsAutoPass is true
                // only when GenBillIsPass is 1.
                result = IocInstance.Resolve<ISelfMadeTaskAppService>().GenerateSelfMadeMaterialBill(new SelfMadeTaskToSelfMadeMaterialParams
                {
                    EID = input.EID,
                    EFullName = input.EFullName,
                    CollectCount = input.GridCount,
                    CollectType = genScope,
                    KoutID = input.KOutID,
                    KoutFullName = input.KOutFullName,
                    DID = input.DID,
                    DFullName = input.DFullName,
                    GenBillType = input.GenType == 0 ? TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill.GenBillType.OneByOne : TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill.GenBillType.Collect,
                    IsAutoPass = input.GenBillIsPass == 1,
                    UserId = SessionManager.EID,
                    UserName = SessionManager.UserName,
                    ShowType = input.ShowType,
                    Details = input.Details.Select(a => new SelfMadeTaskToSelfMadeMaterialDetail
                    {
                        BillNumberID = a.BillNumberID,
                        BillCode = a.BillCode,
                        ID = a.ID
                    }).ToList()
                });
                if (input.Record)
                {
                    // The record is tagged with the task-to-material bill type, so it can be told
                    // apart from the other two generation kinds.
                    var dataInput = input.ToHashObject(false);
                    dataInput["billtype"] = BillType.生产任务转生产领料;
                    PublicAppService.SetGenPQBillRecord(dataInput);
                }
                return result;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = ex.Message });
            }
            return result;
        }

        /// <summary>
        /// 生产工单转生产退料单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GenBillOutputPro> AutoGeSelfMadeMaterialBackBill(GenSelfMadeTaskBillInput input)
        {
            // Mirrors the material method, but calls GenerateSelfMadeMaterialBackBill and fills
            // KinID and KinFullName from input.KID and input.KFullName.
            List<GenBillOutputPro> result = new List<GenBillOutputPro>();

            try
            {
                CollectType genScope = CollectType.没有;
                // The same GenScope parsing as the other two generators; for example, "0,3" gives
                // 生产任务 | 工序.
                foreach (var item in input.GenScope.Split(',').Select(a => Convert.ToInt32(a)))
                {
                    switch (item)
                    {
                        case 0:
                            genScope |= CollectType.生产任务;
                            break;
                        case 3:
                            genScope |= CollectType.工序;
                            break;
                        case 4:
                            genScope |= CollectType.步骤;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException("不存在的汇总规则值");
                    }
                }
                // It reuses SelfMadeTaskToSelfMadeMaterialParams; only the Kin fields are set
                // here, where the material method sets the Kout fields.
                result = IocInstance.Resolve<ISelfMadeTaskAppService>().GenerateSelfMadeMaterialBackBill(new SelfMadeTaskToSelfMadeMaterialParams
                {
                    EID = input.EID,
                    EFullName = input.EFullName,
                    CollectCount = input.GridCount,
                    CollectType = genScope,
                    KinID = input.KID,
                    KinFullName = input.KFullName,
                    DID = input.DID,
                    DFullName = input.DFullName,
                    GenBillType = input.GenType == 0 ? TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill.GenBillType.OneByOne : TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill.GenBillType.Collect,
                    IsAutoPass = input.GenBillIsPass == 1,
                    UserId = SessionManager.EID,
                    UserName = SessionManager.UserName,
                    ShowType = input.ShowType,
                    Details = input.Details.Select(a => new SelfMadeTaskToSelfMadeMaterialDetail
                    {
                        BillNumberID = a.BillNumberID,
                        BillCode = a.BillCode,
                        ID = a.ID
                    }).ToList()
                });
                if (input.Record)
                {
                    var dataInput = input.ToHashObject(false);
                    // The record is tagged with the task-to-material-back bill type.
                    dataInput["billtype"] = BillType.生产任务转生产退料;
                    PublicAppService.SetGenPQBillRecord(dataInput);
                }
                return result;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = ex.Message });
            }
            return result;
        }
    }
}
