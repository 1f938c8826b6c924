/*
 * Backs the subcontract task detail report page and the batch actions taken on its bills.
 * Initialize fills the page Context with two data providers built from the same page parameters
 * and with permission and configuration flags. Each web method opens its own database context,
 * which is disposed when the method returns. Batch methods join the selected bill number IDs into
 * one comma-separated string and pass it to a stored procedure, together with the session user and
 * a client IP from GetIP. AutoGenPQSendBill instead maps the request onto the subcontract task
 * application service and can save the request as a record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask.Dtos.GenBill;
using TelriDor.Web.Models;
using TelriDor.Web.ReportModules.BillCenter;
using TelriDor.Web.ReportModules.Common.GenerateBillConditions;
using TelriDor.Web.ReportModules.Common.GenerateBillConditions.Dtos;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractTask
{
    /// <summary>
    /// 委外加工任务明细表
    /// </summary>
    [NeedLogin]
    public class SubcontractTaskDetail : ReportBaseController<SubcontractTaskDetailPageParams>
    {
        /// <summary>
        /// PublicAppService
        /// </summary>
        public TelriDor.Web.BillPublicService.Common.IPublicAppService PublicAppService;
        /// <summary>
        /// 构造函数
        /// </summary>
        public SubcontractTaskDetail() { this.PublicAppService = Resolve<IPublicAppService>(); }
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Both providers receive the same pageParams, so the main grid and the material grid
            // are filtered by identical page parameters.
            Context["DataSource"] = new SubcontractTaskDetailDataProvider(pageParams);
            Context["MaterialDataSource"] = new SubcontractTaskDetailMateDataProvider(pageParams);
            Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACTTASKDETAIL_EXPORT;
            Context["isuseitems"] = UserConfigSetting.IsFreeItem;
            Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACTTASKDETAIL_PRINT;
            Context["billtype"] = BillType.SUBCONTRACT_TASKBILL_VCHTYPE;
            Context["isdeletebill"] = LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_DELETE;
            // HasTax is true only when Gridtype is 1 or 4; for example, Gridtype 2 gives false.
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4 ? true : false;
            Context["ishasstopright"] = LimitSetting.LIMIT_STOP_CANCELSTOP_SUBCONTRACTASK;
            Context["isauditbill"] = LimitSetting.LIMIT_AUDIT_SUBCONTRACTTASK;
            // This flag and the next two need the matching setting to be on and Costing to differ
            // from 1; Costing 1 turns off all three whatever the settings say.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && (UserConfigSetting.Costing != 1);
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && (UserConfigSetting.Costing != 1);
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && (UserConfigSetting.Costing != 1);
            Context["AllowSubcontractQC"] = UserConfigSetting.AllowSubcontractQC;
            // Needs both subcontract QC and double unit to be enabled.
            Context["IsSubcontractPQFloat"] = UserConfigSetting.AllowSubcontractQC && UserConfigSetting.DoubleUnit;
            // True only when the version check, subcontract QC and the PQ send permission all
            // hold.
            Context["ShowGeneratePQSendBill"] = TelriDor.Web.Core.VersionInfo.IsS3Version() && UserConfigSetting.AllowSubcontractQC && TelriDor.Web.Config.LimitSetting.LIMIT_SUBCONTRACT_PQSEND_BILL;
        }
        /// <summary>
        /// 页面参数
        /// </summary>
        /// <returns></returns>
        public override ReportPageInfo GetPageInfo() { return new ReportPageInfo { PageID = "LIMIT_SUBCONTRACTBACK_BILL", PageTitle = "委外加工任务明细表" }; }
        /// <summary>
        /// 任务单删除
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public TelriDor.ResultInfo DeleteBill(List<String> BillNumberIDList, int BillType, int ShowType)
        {
            // Stays 0 if the procedure throws; the catch block then builds its own error message.
            int locallDelCount = 0;
            var result = new TelriDor.ResultInfo();
            // The IDs are joined as text, e.g. ["12","15"] becomes "12,15"; an empty list gives an
            // empty string, and a null list throws here, outside the try.
            string billNumberIDs = string.Join(",", BillNumberIDList);
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillNumberIDs", billNumberIDs);
                    parameters.Add("@BillType", BillType);
                    parameters.Add("@OperateEID", SessionManager.EID);
                    parameters.Add("@IP", this.GetIP());
                    // The procedure's return value is taken as the number of bills actually
                    // deleted; ShowType is not passed to it.
                    locallDelCount = dbCtx.ExecuteReturnValueProcedure("Gp_BatchDelManufactureOrderBill", parameters, dbCtx.Transaction);
                    // Any positive count reports SUCCESS, even a partial one: 5 bills sent and 3
                    // deleted gives SUCCESS with 3 succeeded and 2 failed.
                    if (locallDelCount > 0)
                    {
                        result.Code = "SUCCESS";
                        result.Msg = string.Format("本次删除共操作了{0}张单据，删除成功{1}张单据,失败{2}张单据！", BillNumberIDList.Count, locallDelCount, BillNumberIDList.Count - locallDelCount);
                    }
                    else
                    {
                        // A count of zero or below reports ERROR, using the same message layout.
                        result.Code = "ERROR";
                        result.Msg = string.Format("本次删除共操作了{0}张单据，删除成功{1}张单据，失败{2}张单据！", BillNumberIDList.Count, locallDelCount, BillNumberIDList.Count - locallDelCount);
                    }
                }
                catch (Exception ex)
                {
                    result.Code = "ERROR";
                    result.Msg = "单据操作失败!";
                    // The exception detail goes only to the log; the caller sees the generic
                    // message.
                    this.Log.Log(LogLevel.Error, ex.Message, ex);
                }
                // Returning inside the using block disposes dbCtx after the result is built.
                return result;
            }
        }
        /// <summary>
        /// 批量反审
        /// </summary>
        /// <param name="BillNumberIDList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<string> BatchReverseAuditingBill(List<String> BillNumberIDList, int BillType)
        {
            var result = new TelriDor.ResultInfo();
            string billNumberIDs = string.Join(",", BillNumberIDList);
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillNumberIDs", billNumberIDs);
                    parameters.Add("@BillType", BillType);
                    parameters.Add("@Auditor", SessionManager.EID);
                    parameters.Add("@Ip", this.GetIP());
                    // Returns one string per row the procedure yields; on an exception the method
                    // returns null, so callers must tell null apart from an empty list.
                    return dbCtx.Query<string>("Gp_BatchReverseAuditeManufactureBill",
                        parameters,
                        dbCtx.Transaction,
                        true, null, CommandType.StoredProcedure).ToList();
                }
                catch (Exception ex)
                {
                    this.Log.Log(LogLevel.Error, ex.Message, ex);
                    return null;
                }
            }
        }
        /// <summary>
        /// 根据单据编码查询
        /// </summary>
        /// <param name="billcode"></param>
        /// <returns></returns>
        [WebMethod()]
        public IHashObject GetBillByCode(string billcode)
        {
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@billcode", billcode);
                // The code is bound as a parameter, and only the first matching index row is
                // returned.
                return dbCtx.SelectFirstRow("select * from Bill_SubcontractOrderIndex where BillCode=@billcode", parameters, null, null, CommandType.Text);
            }
        }
        /// <summary>
        /// 任务单审核
        /// </summary>
        /// <returns></returns>
        [WebMethod()]
        public List<string> BatchAuditingBill(List<String> BillNumberIDList, int BillType)
        {
            var result = new TelriDor.ResultInfo();
            string billNumberIDs = string.Join(",", BillNumberIDList);
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillNumberIDs", billNumberIDs);
                    // The audit time is sent as text, formatted by DateTime.ToString under the
                    // server's current culture.
                    parameters.Add("@AuditTime", DateTime.Now.ToString());
                    parameters.Add("@BillType", BillType);
                    parameters.Add("@Auditor", SessionManager.EID);
                    parameters.Add("@Ip", this.GetIP());
                    // Each ResultMessage row is reduced to its Error field, giving one entry per
                    // returned row.
                    return dbCtx.Query<ResultMessage>("Gp_BatchAuditeManufactureBill",
                        parameters,
                        dbCtx.Transaction,
                        true, null, CommandType.StoredProcedure).ToList().Select(s => s.Error).ToList();
                }
                catch (Exception ex)
                {
                    this.Log.Log(LogLevel.Error, ex.Message, ex);
                    return null;
                }
            }
        }
        /// <summary>
        /// 任务单关闭
        /// </summary>
        /// <returns></returns>
        [WebMethod()]
        public IHashObjectList StopBill(List<String> BillNumberIDList, string Reason, int BillType, int ShowType)
        {
            string billNumberIDs = string.Join(",", BillNumberIDList);
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillNumberIDs", billNumberIDs);
                    parameters.Add("@BillType", BillType);
                    parameters.Add("@ShowType", ShowType);
                    parameters.Add("@Reason", Reason);
                    parameters.Add("@OperatorID", SessionManager.EID);
                    parameters.Add("@ip", this.GetIP());
                    // The close reason is passed through unchanged; any exception makes the method
                    // return null.
                    return dbCtx.Select("Gp_BatchStopManufactureBill", parameters, dbCtx.Transaction, null, CommandType.StoredProcedure);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// 任务单取消关闭
        /// </summary>
        /// <returns></returns>
        [WebMethod()]
        public IHashObjectList FreeStopBill(List<String> BillNumberIDList, int BillType, int ShowType)
        {
            string billNumberIDs = string.Join(",", BillNumberIDList);
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@OperatorID", SessionManager.EID);
                    parameters.Add("@BillNumberIDs", billNumberIDs);
                    parameters.Add("@BillType", BillType);
                    parameters.Add("@ShowType", ShowType);
                    parameters.Add("@ip", this.GetIP());
                    // Same call shape as StopBill without a reason; failures are logged and return
                    // null.
                    return dbCtx.Select("Gp_BatchFreeStopManufactureBill", parameters, dbCtx.Transaction, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    this.Log.Log(LogLevel.Error, ex.Message, ex);
                    return null;
                }
            }
        }
        /// <summary>
        /// 获取IP
        /// </summary>
        /// <returns></returns>
        private string GetIP()
        {
            var context = HttpContext.Current;
            // Outside an HTTP request the result is an empty string, and the loopback fallback
            // below is never reached.
            if (context == null) return string.Empty;
            var request = context.Request;
            if (request == null) return string.Empty;
            // Sources are tried in order: forwarded header, then REMOTE_ADDR, then
            // UserHostAddress; the first non-empty value wins.
            string ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip)) ip = request.ServerVariables["REMOTE_ADDR"];
            if (string.IsNullOrEmpty(ip)) ip = request.UserHostAddress;
            // Accepts only a single dotted IPv4 value with every octet from 0 to 255. A
            // comma-separated forwarded chain, an IPv6 value or an octet such as 256 fails the
            // match and yields the loopback address.
            string isIP = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, isIP)) return ip;
            return "127.0.0.1";
        }
        #region 委外送检
        /// <summary>
        /// 按委外加工任务生成委外PQ送检单
        /// </summary>
        /// <param name="input">按委外加工任务生成委外PQ送检单输入参数</param>
        /// <returns>按委外加工任务生成委外PQ送检单输出结果</returns>
        [WebMethod]
        public List<GenBillOutputPro> AutoGenPQSendBill(GenSubcontractTaskBillInput input)
        {
            // Stays empty unless the service returns results; on failure it receives one Fail
            // entry.
            var resultList = new List<GenBillOutputPro>();
            // 根据表单生成器参数构造出服务参数
            try
            {
                // 构造汇总类型枚举
                CollectType collectType = CollectType.None;
                // GenScope is a comma-separated list of codes, and each code adds a flag, so "5,3"
                // gives Row | Supplier. An empty GenScope splits to one empty item, and
                // Convert.ToInt32 then throws FormatException, which the catch turns into a Fail
                // entry.
                foreach (var item in input.GenScope.Split(',').Select(a => Convert.ToInt32(a)))
                {
                    switch (item)
                    {
                        case 5: // 委外加工任务
                            collectType = collectType | CollectType.Row;
                            break;
                        case 3: // 委外商
                            collectType = collectType | CollectType.Supplier;
                            break;
                        case 4: // 操作人员
                            collectType = collectType | CollectType.Operator;
                            break;
                        default:
                            // Unknown codes throw and are caught below, so the caller receives a
                            // Fail entry carrying this message.
                            throw new ArgumentOutOfRangeException("不存在的汇总规则值");
                    }
                }
                var appService = IocInstance.Resolve<ISubcontractTaskAppService>();
                // GenType 0 selects one-by-one generation and any other value selects collected
                // generation; GenBillIsPass must be exactly 1 to turn on auto-audit.
                resultList = appService.GeneratePQSendBill(new SubcontractTaskToSubcontractPQSendParams()
                {
                    EID = input.EID,
                    EFullName = input.EFullName,
                    CollectCount = input.GridCount,
                    CollectType = collectType,
                    DID = input.DID,
                    DFullName = input.DFullName,
                    GenBillType = input.GenType == 0 ? GenBillType.OneByOne : GenBillType.Collect,
                    IsAutoAudit = input.GenBillIsPass == 1,
                    UserId = SessionManager.EID,
                    UserName = SessionManager.UserName,
                    ShowType = input.ShowType,
                    Details = input.Details.Select(a => new SubcontractTaskToSubcontractPQSendDetail
                    {
                        BillNumberID = a.BillNumberID,
                        BillCode = a.BillCode,
                        ID = a.ID
                    }).ToList(),
                });
                // The record is written only after generation returns; if GeneratePQSendBill
                // throws, nothing is recorded.
                if (input.Record)
                {
                    // 将参数对象映射成哈希对象
                    var post = input.ToHashObject();
                    // Any billtype already in the mapped object is overwritten with the PQ send
                    // value before saving.
                    post["billtype"] = BillType.GenPQSendBill;
                    this.PublicAppService.SetGenPQBillRecord(post);
                }
                return resultList;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                // If the record step throws, resultList already holds the generated results, and
                // the Fail entry is appended after them.
                resultList.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = ex.Message });
                return resultList;
            }
        }
        #endregion
    }
}
