/*
 * Serves a web page that lists business draft bills, and exposes the web methods the page calls to
 * check, delete, audit, submit, print and renumber drafts. The constructor resolves the public app
 * service with an initial-period flag taken from the query string and loads the operator's visible
 * grid columns. Initialize then puts default dates, a data provider and permission flags into
 * Context for the view. Most web methods create a DB context for the call, dispose it at the end,
 * and run queries or stored procedures through it; the rest hand off to audit, print or code
 * services. A separate validator decides page access and binds the delete, pass and copy
 * permission flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor.Web.CoreModules.UI.Tools;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using System.Globalization;
using Newtonsoft.Json;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BasicConfigModules.Application;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.PushMessageSDK;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService.Auditing;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script.UI;
using Galbenia.Dependency;
using Galbenia;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill
{
    /// <summary>
    /// Page access is decided by BusinessPageLimitValidator for the SeePage item, whose Invoke
    /// requires the draft search permission.
    /// </summary>
    [AuthorityProvider(typeof(BusinessPageLimitValidator), BusinessPagePowerItem.SeePage)]
    public class BusinessDraftBill : ReportBaseController<DraftBillPageParam>
    {
        /// <summary>
        /// Assigned once in the constructor, resolved with the isInitial value taken from the ini
        /// query parameter.
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Resolved from the IoC container when the controller instance is built.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();

        private List<string> errorMsg { get; set; } = new List<string>();

        public BusinessDraftBill()
        {
            var ini = this.Request.QueryString["ini"];
            var isInitial = false;
            // Only the exact string "1" makes isInitial true; a missing ini value or any other
            // text leaves it false.
            if (ini == "1")
            {
                isInitial = true;
            }

            this.PublicAppService = base.Resolve<IPublicAppService>(new { isInitial });

            // Column visibility is loaded under the "draftList" grid key for the current operator,
            // so different operators can see different columns.
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("draftList", SessionManager.EID);
        }


        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_VCH_DRAFT",
                PageTitle = "业务草稿"
            };
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            var pageId = "LIMIT_VCH_DRAFT";
            // The entity argument is not consulted, so the id is always "LIMIT_VCH_DRAFT_0".
            return string.Format("{0}_0", pageId);
        }

        public override void Initialize()
        {
            base.Initialize();
            // Both the query parameters and the view's Context dates default the search range to
            // today.
            pageParams.StartDate = DateTime.Now.ToString("yyyy-MM-dd");
            pageParams.EndDate = DateTime.Now.ToString("yyyy-MM-dd");
            this.Context["startDate"] = this.GetCruDate();
            this.Context["endDate"] = this.GetCruDate();
            // The provider is built after the dates are set and receives the same pageParams
            // object.
            Context["DraftBillDataSource"] = new DraftBillDataProvider(pageParams);
            Context["orderListItems"] = GetDropOrderList();
            // The remaining entries are setting or permission values that the view reads to show
            // or hide features.
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999";
            Context["PrintButton"] = LimitSetting.LIMIT_VCH_DRAFT_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_VCH_DRAFT_EXPORT;
            Context["ImportData"] = LimitSetting.LIMIT_BILL_BATCH_EXPORT;
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["BatchAuditVisible"] = LimitSetting.LIMIT_BILLBACTHREVIEW;
        }

        /// <summary>
        /// 获取当前日期
        /// </summary>
        /// <returns></returns>
        private string GetCruDate()
        {
            // Invariant culture keeps the output as yyyy-MM-dd no matter what the thread culture
            // is.
            return DateTime.Today.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// 获取下拉框列表
        /// </summary>
        /// <returns></returns>
        private string GetDropOrderList()
        {
            // Comma-separated key=label pairs for the sort dropdown. The {0} placeholder directly
            // after the dealbtype entry is filled only at the end of the method.
            string OrderListItems = "billdate=单据日期,billcode=单据编号,printcount=打印次数,billtype=单据类型,etype=职员,dtype=部门,dealbtype=往来单位{0},totalqty=合计数量,atype=银行账户,ntotalinmoney=收付款金额,"
                                    + "makername=制单人,createdate=制单时间,revisername=修改人,lastupdatetime=修改时间,comment=摘要,explain=说明,mtotalmoney=原币合计金额,mtotalinmoney=原币收付款金额,currencyname=币种";
            // Optional entries are appended before string.Format runs, so the placeholder is still
            // in the text when it is replaced.
            if (UserConfigSetting.IfSType)
            {
                OrderListItems += ",stype=分支机构";
            }

            if (UserConfigSetting.IsForeignCurrency)
            {
                OrderListItems += ",totalmoney=合计金额";
            }
            // With third-party pay on, a ",btype=..." pair is inserted right after the dealbtype
            // pair. With it off, the placeholder becomes empty and dealbtype is followed directly
            // by totalqty.
            OrderListItems = string.Format(OrderListItems, UserConfigSetting.UsedThirdPartyPay ? ",btype=结算单位" : "");

            return OrderListItems;
        }

        /// <summary>
        /// 判断单据是否存在
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        [WebMethod]

        public bool IsBillExist(long billnumberid, int billtype)
        {
            // Counts index rows that match both the id and the type; any count above zero gives
            // true.
            string strSQL = "SELECT COUNT(*) FROM V_BillIndexTable WHERE BillNumberId = @BillNumberID AND BillType = @BillType";
            using (var _dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters Parameters = new SqlDbParameters();
                Parameters.Add("@BillNumberID", billnumberid);
                Parameters.Add("@BillType", billtype);
                if (_dbContext.ExecuteScalar<int>(strSQL, Parameters) == 0)
                {
                    return false;
                }

                return true;
            }
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        [WebMethod, NeedSyncProxy]
        public bool IsContainAudit(long BillnumberID, int BillType)
        {
            // True when at least one audit event row exists for this bill id and type.
            string sql =
                "SELECT COUNT(*) FROM Bill_AuditingEvent WHERE BillNumberId = @BillNumberID AND BillType = @BillType";
            using (var _dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters Parameters = new SqlDbParameters();
                Parameters.Add("@BillNumberID", BillnumberID);
                Parameters.Add("@BillType", BillType);
                if (_dbContext.ExecuteScalar<int>(sql, Parameters) == 0)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// 批量弃审
        /// </summary>
        /// <param name="BillInfo"></param>
        /// <returns>BillResultOutput</returns>
        [WebMethod]
        public BillResultOutput BatchReverseAuditingBill(ReverseAuditingParams BillInfo, int errorCount = 0)
        {
            // Passes errorCount through unchanged to the auditing provider.
            return this.Resolve<IBillAuditingProvider>().BatchReverseAuditingBill(BillInfo, errorCount);
        }

        [WebMethod, NeedSyncProxy]
        public bool IsContainSerial(string nbillids)
        {
            int count = 0;
            using (var _dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters Parameters = new SqlDbParameters();
                Parameters.Add("@BILLNUMBERIDS", nbillids);
                // The id list goes to Web_CheckContainSerial as one string parameter, and the
                // procedure's return value becomes the count.
                count = _dbContext.ExecuteReturnValueProcedure("Web_CheckContainSerial", Parameters);
            }

            // A nonzero return value gives false and zero gives true, so callers must read the
            // result with that polarity.
            if (count != 0)
            {
                return false;
            }

            return true;
        }

        [WebMethod]
        public BillOutput doBatDelDraft(List<BillTypeIdDto> dtos)
        {
            int successcount = 0;
            BillOutput output = new BillOutput();
            // The size check runs before any database work. For example, with a limit of 50, a
            // request for 51 bills returns a failure and nothing is written.
            if (dtos.Count > UserConfigSetting.DraftDelBillCount)
            {
                output.Result = false;
                output.Message = $"一次最多能删除{UserConfigSetting.DraftDelBillCount}张单据！";
                return output;
            }
            // Rows are sent to Web_BatchDelBill as the @DelData table parameter, one row per
            // selected bill, with IsIni fixed at 0.
            DataTable dt = new DataTable();
            dt.Columns.Add("BillNumberId", typeof(int));
            dt.Columns.Add("BillType", typeof(int));
            dt.Columns.Add("IsIni", typeof(int));
            foreach (var item in dtos)
            {
                var dr = dt.NewRow();
                dr["BillNumberId"] = item.BillNumberId;
                dr["BillType"] = item.BillType;
                dr["IsIni"] = 0;
                dt.Rows.Add(dr);
            }
            using (var _dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var billDeleteService = new BillDeleteService();
                // A history entry is written for every selected bill before the procedure runs,
                // not only for the bills it ends up deleting.
                foreach (var item in dtos)
                {
                    billDeleteService.InsertHistoryBill(item.BillNumberId, item.BillType, "", 1, 0,
                        SessionManager.EID, _dbContext);
                }

                // Only purchase and sale bill types get plan-state handling; the Any check skips
                // the filtered loop when neither type is present.
                if (dtos.Any(a => a.BillType == (int)Models.BillType.BUY_VCHTYPE || a.BillType == (int)Models.BillType.SALE_VCHTYPE))
                {
                    foreach (var item in dtos.Where(a => a.BillType == (int)Models.BillType.BUY_VCHTYPE || a.BillType == (int)Models.BillType.SALE_VCHTYPE))
                    {
                        billDeleteService.HandleBuyRequestPlanState((BillType)item.BillType, item.BillNumberId,
                            item.BillCode, _dbContext);
                    }
                }
                SqlDbParameters Parameters = new SqlDbParameters();
                Parameters.Add("@DelData", dt);
                Parameters.Add("@OperateEID", SessionManager.EID);
                Parameters.Add("@IP", GetIP());
                // The rows the procedure returns are treated as the deleted bills, and their count
                // becomes successcount.
                var result = _dbContext.QueryDataTable("Web_BatchDelBill", Parameters,
                    commandType: CommandType.StoredProcedure);
                successcount = result.Rows.Count;
                if (successcount > 0)
                {
                    // Push messages are sent only when the isallchannel setting is on, and only
                    // for returned rows.
                    if (UserConfigSetting.isallchannel)
                    {
                        var sendmsg = new SendPostMessage();
                        foreach (DataRow dr in result.Rows)
                        {
                            int BillNumberID = Convert.ToInt32(dr["BillNumberID"].ToString());
                            int BillType = Convert.ToInt32(dr["BillType"].ToString());
                            // This type list is rebuilt for every row; a message goes out only for
                            // types in it, with deleteType 1 for types 45 and 36 and 0 otherwise.
                            List<int> list = new List<int> { 300, 11, 45, 36 };
                            var deleteType = 0;
                            if (BillType == 45 || BillType == 36)
                            {
                                deleteType = 1;
                            }

                            // The import tag is found by matching id and type back in the request.
                            // It is 0 only when the matching item has ImportType 1030; a missing
                            // match keeps 1.
                            var billtype = dtos.Where(S => S.BillNumberId == BillNumberID && S.BillType == BillType).FirstOrDefault();
                            int importtag = 1;
                            if (billtype != null)
                            {
                                if (billtype.ImportType == 1030)
                                {
                                    importtag = 0;
                                }
                            }
                            if (BillNumberID > 0 && list.Contains(BillType))
                            {
                                sendmsg.QQDSendMessage(BillNumberID, "draft", "delete", BillType, deleteType, importtag);
                            }
                        }
                    }

                    // Groups deleted ids by bill type for HandleCommitAfter. For example, returned
                    // rows (5,A), (7,A), (9,B) become {A:[5,7], B:[9]}.
                    Dictionary<BillType, List<long>> numberids = new Dictionary<BillType, List<long>>();
                    foreach (System.Data.DataRow dr in result.Rows)
                    {
                        long billid = Convert.ToInt32(dr["BillNumberID"].ToString());
                        BillType billtype = Convert.ToInt32(dr["BillType"].ToString()).ToBillType();

                        if (numberids.ContainsKey(billtype))
                            numberids[billtype].Add(billid);
                        else
                            numberids.Add(billtype, new List<long> { billid });
                    }

                    billDeleteService.HandleCommitAfter(numberids);
                    // Failures are counted as requested bills minus returned rows. For example, 10
                    // requested and 8 returned reports 8 succeeded and 2 failed. Result is true
                    // when at least one bill was deleted.
                    output.Result = true;
                    output.Message =
                        $"本次操作共删除了{dtos.Count}张单据，删除成功{successcount}张单据,失败{dtos.Count - successcount}张单据！";
                }
                else
                {
                    // Zero returned rows means no bill was deleted, so every requested bill is
                    // reported as failed.
                    output.Result = false;
                    output.Message =
                        $"本次操作共删除了{dtos.Count}张单据，删除成功{successcount}张单据，失败{dtos.Count - successcount}张单据！";
                }
            }

            return output;
        }

        /// <summary>
        /// 判断所选单据是否存在串号明细
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsSerialBill(List<BillTypeIdDto> dtos)
        {
            using (var _dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Bills are grouped by type and each group's ids are joined with commas. For
                // example, (1,A), (2,A), (3,B) gives "1,2" for A and "3" for B, so one lookup runs
                // per type.
                foreach (var item in (dtos.AsEnumerable().GroupBy(c => new { c.BillType })
                    .Select(s => new
                    {
                        BillType = s.Select(p => p.BillType).First(),
                        BillIds = string.Join(",", s.Select(p => p.BillNumberId))
                    })).ToList())
                {
                    StringBuilder sql = new StringBuilder();
                    // SYS_BILLNAME supplies the name of the serial detail table for this bill
                    // type.
                    sql.AppendFormat("SELECT TOP 1 SerialDetailTable FROM SYS_BILLNAME WHERE BILLTYPE={0}", item.BillType);
                    var serialtable = _dbContext.ExecuteFirstRowSQL(sql.ToString());
                    // A missing row or an empty table name means that type has no serial detail
                    // table to check, so the group is skipped.
                    if (serialtable != null)
                    {
                        var serial = serialtable[0].ToString();
                        if (serial != "")
                        {
                            StringBuilder sql1 = new StringBuilder();
                            sql1.AppendFormat($@"IF EXISTS (SELECT  TOP 1 BILLNUMBERID FROM {serial}  WHERE  BILLNUMBERID IN ({item.BillIds}))
                                                                                                                        SELECT 1  AS RET  ELSE SELECT 0  AS RET ");

                            var b = _dbContext.ExecuteFirstRowSQL(sql1.ToString());
                            // Returns true on the first group with a matching id. It returns false
                            // when no group matches, including when the list is empty.
                            if (b != null && b[0].ToString() == "1")
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        #region 重构

        //批量审核
        [WebMethod]
        public BillResultOutput AuditingBill(BillBatchPassInfoDto bills, int errorcount = 0)
        {
            PassVchBatch auditbatch = new PassVchBatch();
            // Batch pass is delegated to PassVchBatch with null as the third argument.
            return auditbatch.BatchPass(bills, errorcount, null);
        }

        [WebMethod]
        public BillResultOutput AuditingBillByApp(string bills)
        {
            var errorcount = 0;
            // The app variant receives the batch as a JSON string and always starts with an error
            // count of 0.
            BillBatchPassInfoDto billinfo = JsonConvert.DeserializeObject<BillBatchPassInfoDto>(bills);
            PassVchBatch auditbatch = new PassVchBatch();
            return auditbatch.BatchPass(billinfo, errorcount, null);
        }

        [WebMethod]
        public List<BillCodeDto> doGetNewBillCode(List<BillCodeDto> bills)
        {
            // newdto is the same list as bills, so the new codes are written into the caller's
            // objects and the same list is returned.
            var newdto = bills;
            for (int i = 0; i < bills.Count; i++)
            {
                newdto[i].BillCode = this.PublicAppService.GetBillCode(bills[i]);
            }

            return newdto;
        }

        #endregion

        #region 业务草稿批量打印

        /// <summary>
        /// Takes the first non-empty value among X-Forwarded-For, REMOTE_ADDR and UserHostAddress.
        /// With no current request it returns an empty string.
        /// </summary>
        private string GetIP()
        {
            string userIP = "";
            if (HttpContext.Current == null ||
                HttpContext.Current.Request == null)
            {
                return string.Empty;
            }
            else
            {
                HttpRequest Request = HttpContext.Current.Request;
                userIP = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (string.IsNullOrEmpty(userIP))
                    userIP = Request.ServerVariables["REMOTE_ADDR"];
                if (string.IsNullOrEmpty(userIP))
                    userIP = Request.UserHostAddress;
                if (!string.IsNullOrEmpty(userIP) && Regex.IsMatch(userIP, @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$"))
                {
                    return userIP;
                }
                return "127.0.0.1";
            }
        }

        /// <summary>
        /// 批量打印单据
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        [WebMethod]
        public CoreModules.UI.Tools.BacthPrint.BacthPrintHelper.ResultMsg BacthPrintBill(CoreModules.Application.Application.Common.Dtos.BillNumberIdDto dtos, int BillType)
        {
            // Printing is delegated to the report service container using the bill type and the id
            // set.
            return ReportServiceContainer.PacketDataPrint(BillType, dtos);
        }
        #endregion


        #region 批量提交审核

        [WebMethod]
        public BacthAuditOutput doBacthAduitBill(List<BillTypeIdDto> dtos)
        {
            // Bills are submitted one at a time in request order, all sharing one DB context.
            using (var _dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                BacthAuditOutput output = new BacthAuditOutput();
                List<AuditOutput> auditOutput = new List<AuditOutput>();
                try
                {
                    var CommonManger = base.Resolve<ICommonBasInfoManger>();
                    foreach (var dto in dtos)
                    {
                        // BillNumberId is narrowed to int here; a value beyond the int range
                        // throws and is handled by the catch block.
                        var auditInfo = CommonManger.BacthAduitBill(Convert.ToInt32(dto.BillNumberId),
                            dto.BillType, dto.BillCode, _dbContext);
                        if (auditInfo.Issuccess)
                        {
                            // A successful submission counts as no-need-audit or waiting-audit
                            // depending on AuditType; any other AuditType value is counted
                            // nowhere.
                            if (auditInfo.AuditType == "NoNeedAudit")
                            {
                                output.NoNeedAuditCount++;
                            }
                            else if (auditInfo.AuditType == "WaitAudit")
                            {
                                output.WaitAuditCount++;
                            }
                        }
                        else
                        {
                            // Each failure adds one error entry carrying the manager's message and
                            // increases ErrorCount.
                            AuditOutput output1 = new AuditOutput();
                            output.ErrorCount++;
                            output1.data = auditInfo.Message;
                            auditOutput.Add(output1);
                        }
                    }

                    output.AuditOutput = auditOutput;
                    return output;
                }
                catch (Exception ex)
                {
                    // An exception stops the loop. Counts already gathered are kept, and one
                    // generic error entry is added for the bill that threw.
                    AuditOutput output1 = new AuditOutput();
                    output1.data = "单据数据存在错误，无法提交审核!";
                    output.ErrorCount++;
                    auditOutput.Add(output1);
                    output.AuditOutput = auditOutput;
                    return output;
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// 验证页面主节点权限 
    /// </summary>
    public class BusinessPageLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        /// <summary>
        /// Binds three permission flags under the keys the page uses to enable delete, pass and
        /// copy.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            var rs = new BinderLimitList();
            rs.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_VCHMNG_DRAFT_DELETE);
            rs.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_BILL_PASS);
            rs.AddItems("LimitSetting_COPY", LimitSetting.LIMIT_VCHMNG_DRAFT_COPY);
            return rs;
        }

        public bool Invoke(ILimitData data)
        {
            // Any limit item other than SeePage passes; SeePage passes only when the draft search
            // permission is set.
            return (BusinessPagePowerItem)data.LimitEnum != BusinessPagePowerItem.SeePage || LimitSetting.LIMIT_VCH_DRAFT_SEARCH;
        }
    }
}
