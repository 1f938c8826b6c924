/*
 * Handles the bill-audit API by sending a method name and a JSON parameter to one of five
 * handlers: count pending bills, list order bills, list other bills, audit a bill, or reverse an
 * audit. Each handler deserializes Param into its own request type and opens a database context
 * for the account database named in ZTDBName. Each then wraps its outcome in an ExecuteResult, so
 * callers get a code and message instead of an exception. The audit handlers first install a login
 * identity through SessionManager, then call BillAuditService and write a submit-log row on
 * success; approved bills may then be posted through the batch posting service. Audit and
 * reverse-audit share a lock on an instance field, so on one invoker object they never run at the
 * same time.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.BillAudit;
using TelriDor.VelraLia.Dto.Output.BillAudit;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.VelraLia.Invoker.MainBill.Domain;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.VelraLia.Invoker.BillAudit
{
    /// <summary>
    /// The constructor hands the service type, method name and parameter object to BasicInvoker,
    /// and the handlers read them back through MethodName and Param; Invoke is the single entry
    /// point that picks a handler.
    /// </summary>
    public class BillAuditApiInvoker:BasicInvoker,IBasicInvoker
    {
        /// <summary>
        /// BillType
        /// </summary>
        protected BillType BillType { get; set; }

        /// <summary>
        /// BillResultOutput
        /// </summary>
        public BillResultOutput BillResultOutput { get; private set; }

        /// <summary>
        /// The lock belongs to one instance, so it keeps BillAudit and BillAuditBack from
        /// overlapping only for calls made on this same object.
        /// </summary>
        private object lockObject = new object();
        /// <summary>
        /// Nothing is validated here; a bad method name or parameter shows up only when Invoke
        /// runs.
        /// </summary>
        public BillAuditApiInvoker(Type serviceType, string methodName, object param)
           : base(serviceType, methodName, param)
        {
        }
          

        /// <summary>
        /// Picks the handler by comparing the lower-cased MethodName with fixed names, so
        /// "BillAudit", "billaudit" and "BILLAUDIT" all reach BillAudit().
        /// </summary>
        public ExecuteResult Invoke()
        {
            // Returned unchanged when no case matches: an unknown method name gives an Error
            // result with an empty message.
            ExecuteResult executeResult = new ExecuteResult(ApiCode.Error, "");
            // This runs outside any try block, so a null MethodName throws NullReferenceException
            // straight to the caller.
            switch (this.MethodName.ToLower())
            {
                case "getauditbillqty"://查询AID工作台申请数量
                    executeResult = GetAuditBillQty();
                    break;
                case "getauditorderbilllist"://查询AID工作台订单列表
                    executeResult = GetAuditOrderBillList();
                    break;
                case "getauditcommonbilllist"://查询AID工作台其他单据列表
                    executeResult = GetAuditCommonBillList();
                    break;
                // The audit and reverse-audit cases are the only ones that change data; the three
                // query cases only read.
                case "billaudit":
                    executeResult = BillAudit();
                    break;
                case "billauditback":
                    executeResult = BillAuditBack();
                    break;
                    
            }
            return executeResult; 
        }


        /// <summary>
        /// 查询AID工作台申请数量
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetAuditBillQty()
        {
            // Any failure below, including bad JSON in Param, is caught and turned into a fixed
            // failure message.
            try
            {
                //默认查询0条数据
                IList<GetAuditBillQtyResModel> res = new List<GetAuditBillQtyResModel>();
                // Param.ToString() must produce the JSON text of the request; a malformed string
                // throws inside the try.
                GetAuditBillQtyModel request = JsonConvert.DeserializeObject<GetAuditBillQtyModel>(Param.ToString());
                // The context is built from the request's ZTDBName and disposed when the using
                // block ends, so results must be materialized before then.
                using (DbContext dbContext = (DbContext)Manger.Resolve<IDbContextFactory>().CreateString(request.ZTDBName))
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    // Only OperatorID and SID carry request values; type, date, employee,
                    // department and bill-code filters are sent as empty strings, so the count
                    // covers every pending bill for that operator and SID.
                    parameters.Add("@OperatorID", request.LoginID).Add("@BillType", "")
                        .Add("@StartDate","")
                        .Add("@EndDate", "").Add("@SID", request.SID)
                        .Add("@EIDs", "").Add("@DIDs", "").Add("@BillCode", "");
                    // ToList reads all rows while the context is still open.
                    var data = dbContext.Query<GetAuditBillQtyResModel>("Wlt_Web_GetAuditBillQty", parameters, commandType: CommandType.StoredProcedure).ToList();
                    // With zero rows the preset empty list is kept, so the Data of a successful
                    // result is never null.
                    if(data.Count > 0)
                    {
                        res = data;
                    }
                }
                return new ExecuteResult(ApiCode.Success, "",res);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the caller gets the fixed text, not
                // the exception details.
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }

        /// <summary>
        /// 查询AID工作台订单列表
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetAuditOrderBillList()
        {
            // Failures of deserialization, parameter building or the query all end in the generic
            // failure result below.
            try
            {
                //默认查询0条数据
                IList<GetAuditOrderBillResData> res = new List<GetAuditOrderBillResData>();
                // The same request type serves both list handlers; only the IsOrder flag and the
                // row type differ.
                GetAuditBillReqData request = JsonConvert.DeserializeObject<GetAuditBillReqData>(Param.ToString());
                using (DbContext dbContext = (DbContext)Manger.Resolve<IDbContextFactory>().CreateString(request.ZTDBName))
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    // The employee and department ID lists come from GetTypeID, given the table
                    // name and the request's ETypeID or DTypeID. PageSize is fixed at 50, and
                    // IsOrder 1 asks the shared procedure for order bills.
                    parameters.Add("@OperatorID", request.LoginID).Add("@QueryMode", request.QueryMode)
                        .Add("@BeginDate", request.BeginDate)
                        .Add("@EndDate", request.EndDate).Add("@BillType", (int)request.BillType)
                        .Add("@BillTypeName", "").Add("@SID", request.SID)
                     .Add("@EIDs", GetTypeID(request.ZTDBName, "Bas_Employee", request.ETypeID))
                        .Add("@DIDs", GetTypeID(request.ZTDBName, "Bas_Department", request.DTypeID))
                        .Add("@BillCode", request.BillCode).Add("@Comment", request.Comment)
                        .Add("@SearchValue", request.SearchValue).Add("@SortParam", request.SortParam)
                        .Add("@SortType", request.SortType).Add("@Page", request.Page)
                        .Add("@PageSize", 50).Add("@IsOrder", 1);
                    // The same stored procedure as GetAuditCommonBillList, told apart only by the
                    // IsOrder parameter.
                    var data = dbContext.Query<GetAuditOrderBillResData>("Wlt_Web_GetAuditBillList", parameters, commandType: CommandType.StoredProcedure).ToList();
                    // No rows leaves the empty list in place, so callers can tell an empty page
                    // from a failure by the code.
                    if (data.Count > 0)
                    {
                        res = data;                      
                    }
                }
                return new ExecuteResult(ApiCode.Success, "", res);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }

        /// <summary>
        /// 查询AID工作台其他单据列表
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetAuditCommonBillList()
        {
            // Mirrors GetAuditOrderBillList step for step; a change to one usually needs the same
            // change in the other.
            try
            {
                //默认查询0条数据
                IList<GetAuditCommonBillResData> res = new List<GetAuditCommonBillResData>();
                GetAuditBillReqData request = JsonConvert.DeserializeObject<GetAuditBillReqData>(Param.ToString());
                using (DbContext dbContext = (DbContext)Manger.Resolve<IDbContextFactory>().CreateString(request.ZTDBName))
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    // Same parameters as the order list except IsOrder 0, which asks the procedure
                    // for non-order bills; page size is again fixed at 50.
                    parameters.Add("@OperatorID", request.LoginID).Add("@QueryMode", request.QueryMode)
                        .Add("@BeginDate", request.BeginDate)
                        .Add("@EndDate", request.EndDate).Add("@BillType", (int)request.BillType)
                        .Add("@BillTypeName", "").Add("@SID", request.SID)
                     .Add("@EIDs", GetTypeID(request.ZTDBName, "Bas_Employee", request.ETypeID))
                        .Add("@DIDs", GetTypeID(request.ZTDBName, "Bas_Department", request.DTypeID))
                        .Add("@BillCode", request.BillCode).Add("@Comment", request.Comment)
                        .Add("@SearchValue", request.SearchValue).Add("@SortParam", request.SortParam)
                        .Add("@SortType", request.SortType).Add("@Page", request.Page)
                        .Add("@PageSize", 50).Add("@IsOrder", 0);
                    // The rows map to GetAuditCommonBillResData instead of the order row type.
                    var data = dbContext.Query<GetAuditCommonBillResData>("Wlt_Web_GetAuditBillList", parameters, commandType: CommandType.StoredProcedure).ToList();
                    if (data.Count > 0)
                    {
                        res = data;
                    }
                }
                return new ExecuteResult(ApiCode.Success, "", res);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }

        /// <summary>
        /// 单据审核
        /// </summary>
        /// <returns></returns>
        public ExecuteResult BillAudit()
        {
            // Held for the whole audit, including the optional posting, so a second audit or
            // reverse-audit on this instance waits until this one returns.
            lock (lockObject)
            {
                // Deserialized before the try, so malformed JSON throws out of the method
                // uncaught; the catch below needs request to log its BillNumberID.
                BillAuditReqData request = JsonConvert.DeserializeObject<BillAuditReqData>(Param.ToString());
                try
                {
                    // Error and the generic failure text are the defaults; they are returned
                    // unchanged when the service gives null or a result that is neither a success
                    // nor an error with a message.
                    ApiCode code = ApiCode.Error;
                    string message = "单据审核失败！";
                    // Keeps the numeric form of the enum as a string, so an enum value of 11
                    // becomes "11"; the log name and the posting detail type are later derived
                    // from it.
                    request.BillTypeID= ((int)request.BillType).ToString();
                    //设置登录信息
                    TelriDor.Web.LoginUserInfo loginUserInfo = new TelriDor.Web.LoginUserInfo
                    {
                        CompanyID = long.Parse(request.CompanyID),
                        UserID = int.Parse(request.LoginID),
                        AccountID = int.Parse(GetAccountID(request.ZTCode)),
                        AccountCode = request.ZTCode,
                        DataBase = request.ZTDBName.Trim(),
                        ConnectionString = ConnectionUtils.GetConnectionString(request.ZTDBName),
                        IsLoginOpManage = false
                    };

                    // The identity is installed before BillAuditService is called. Non-numeric
                    // CompanyID, LoginID or account ID make the parses above throw, and the catch
                    // turns that into a failure result.
                    SessionManager.SetLoginInfo(loginUserInfo);

                    BillAuditPageParam model = new BillAuditPageParam();
                    //审核实体赋值
                    model.BillNumberId = int.Parse(request.BillNumberID);
                    model.BillType = (int)request.BillType;
                    // Only the exact string "1" means approve; any other value, including null or
                    // "0", gives 0, which is a rejection.
                    model.AuditStatus = request.AuditStatus == "1" ? 1 : 0;
                    model.AuditExplain = request.AuditExplain;

                    // The outcome of this call decides everything that follows: logging, possible
                    // posting and the final message.
                    BillHandleResult handleResult = new BillAuditService().AuditBill(model);
                    if (handleResult != null)
                    {

                        // Success covers both approval and rejection; the status is reported in
                        // the message, not in the code.
                        if (handleResult.Type == MsgType.Success)
                        {
                            code = ApiCode.Success;
                            // For an approval whose service message is empty, this yields
                            // "单据审核完成！审核结果：审核通过！"; the service message is appended after the
                            // status text.
                            message = string.Format("单据审核完成！审核结果：{0}", (model.AuditStatus == 1 ? "审核通过！" : "审核不通过！") + handleResult.Message);
                            // Records the audit with SubmitBillStatus 3. BillType holds the
                            // BillTypeToId name for the numeric type; when that enum has no such
                            // value, Enum.GetName gives null.
                            BillSubmitLogEntity checkModel = new BillSubmitLogEntity
                            {
                                //用户编号
                                LoginID = int.Parse(request.LoginID),
                                //提交的大平台单据ID
                                AppBillID = request.BillNumberID,
                                //单据类型
                                BillType = Enum.GetName(typeof(BillTypeToId), Convert.ToInt32(request.BillTypeID)),
                                //生成的管家婆单据单号
                                BillCode = "",
                                //生成的管家婆单据日期
                                BillDate = "",
                                //提交日志状态1-提交，2-过账，3-审核，4-关闭
                                SubmitBillStatus = 3,
                                //操作时间
                                CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                Comment = message + "，管家婆单据编号：" + request.BillNumberID,

                            };

                            // The log is written before any posting attempt. Posting then runs
                            // only when all of these hold: the bill is approved, its type is not a
                            // sale order, buy order or allot apply, GetUserLimit grants code 3620,
                            // and IsAuditPassed sees IfAudit = 1.
                            SaveBillSubmitLog(checkModel, request.ZTDBName);
                            //已审核状态且单据类型允许过账
                            if (model.AuditStatus == 1 && model.BillType != (int)BillType.SALEORDER_VCHTYPE && model.BillType != (int)BillType.BUYORDER_VCHTYPE && model.BillType != (int)BillType.ALLOT_APPLY_VCHTYPE)
                            {
                                //检查用户是否具有过账权限

                                if (GetUserLimit(request.ZTDBName, request.LoginID, 3620))
                                {
                                    //检查是否满足过账条件
                                    if (IsAuditPassed(request.ZTDBName, model))
                                    {
                                        // billInfos collects one detail per row from
                                        // Wlt_Web_GetBillInfo, and msgAudit starts as the
                                        // posting-failure text that later steps replace or extend.
                                        BillBatchPassInfoDto billInfo = new BillBatchPassInfoDto();
                                        List<BillBatchPassInfoDetail> billInfos = new List<BillBatchPassInfoDetail>();
                                        string msgAudit = "单据过账失败！";
                                        using (DbContext dbContext = (DbContext)Manger.Resolve<IDbContextFactory>().CreateString(request.ZTDBName))
                                        {
                                            SqlDbParameters parameters = new SqlDbParameters();
                                            // The bill is located by operator, numeric type string
                                            // and bill number ID, the same values the audit used.
                                            parameters.Add("@OperatorID", request.LoginID).Add("@BillTypeID", request.BillTypeID)
                                                .Add("@BillNumberID", request.BillNumberID);
                                            //查询出单据信息
                                            DataTable dt = dbContext.QueryDataTable("Wlt_Web_GetBillInfo", parameters);
                                            // With no rows, billInfos stays empty and is still
                                            // passed to BatchPass.
                                            if (dt.Rows.Count > 0)
                                            {
                                                foreach(DataRow dr in dt.Rows)
                                                {
                                                    // Empty BID, DealBID, DID, EID and NTotalMoney
                                                    // become 0. BillNumberID, BillDate and BillTime have
                                                    // no such fallback, so an empty value there throws
                                                    // into the catch.
                                                    billInfos.Add(new BillBatchPassInfoDetail
                                                    {
                                                        BillNumberID = long.Parse(dr["BillNumberID"].ToString()),
                                                        BillType = (BillType)int.Parse(request.BillTypeID),
                                                        BillCode = dr["BillCode"].ToString(),
                                                        BillDate = Convert.ToDateTime(dr["BillDate"]),
                                                        BillTime = Convert.ToDateTime(dr["BillTime"]),
                                                        BID = string.IsNullOrEmpty(dr["BID"].ToString()) ? 0 : int.Parse(dr["BID"].ToString()),
                                                        DealBID = string.IsNullOrEmpty(dr["DealBID"].ToString()) ? 0 : int.Parse(dr["DealBID"].ToString()),
                                                        DID = string.IsNullOrEmpty(dr["DID"].ToString()) ? 0 : int.Parse(dr["DID"].ToString()),
                                                        EID = string.IsNullOrEmpty(dr["EID"].ToString()) ? 0 : int.Parse(dr["EID"].ToString()),
                                                        NTotalMoney = string.IsNullOrEmpty(dr["NTotalMoney"].ToString()) ? 0 : decimal.Parse(dr["NTotalMoney"].ToString())
                                                    });
                                                }
                                            }
                                        }
                                        // The list is attached only after the reader context is
                                        // disposed; BatchPass works from these copied values.
                                        billInfo.BillInfos = billInfos;
                                        //单据过账
                                        var res = Manger.Resolve<TelriDor.Web.CoreModules.Application.Common.IPassVchBatch>().BatchPass(billInfo, 0);
                                        // A null Result leaves msgAudit as the failure text,
                                        // although any Errors are still appended below.
                                        if (res.Result != null)
                                        {
                                            // Posting counts as done only when State and Type are
                                            // both Success and MetaData is null; any MetaData
                                            // means some part was not posted.
                                            if (res.Result.State == BillHandleState.Success &&
                                                res.Result.Type == MsgType.Success && res.Result.MetaData == null)
                                            {
                                                // code was already set to Success by the audit, so
                                                // the outcome of posting shows only in the message
                                                // text.
                                                code = ApiCode.Success;
                                                // The service's own message replaces the failure
                                                // text.
                                                msgAudit = res.Result.Message;

                                                // A second log row with SubmitBillStatus 2 records
                                                // the posting. Unlike the audit log, BillType here
                                                // is the numeric string, not the enum name.
                                                SaveBillSubmitLog(new BillSubmitLogEntity
                                                {                                              
                                                    //用户编号
                                                    LoginID = int.Parse(request.LoginID),
                                                    //提交的大平台单据ID
                                                    AppBillID = request.BillNumberID,
                                                    //单据类型
                                                    BillType = request.BillTypeID.ToString(),
                                                    //生成的管家婆单据单号
                                                    BillCode = "",
                                                    //生成的管家婆单据日期
                                                    BillDate = "",
                                                    //提交日志状态1-提交，2-过账，3-审核，4-关闭
                                                    SubmitBillStatus = 2,
                                                    //操作时间
                                                    CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                                    Comment = "该数据由独立过账接口生成"

                                                }, request.ZTDBName);
                                            }
                                            else
                                            {
                                                // MetaData is serialized to JSON and appended after
                                                // the failure text, so the caller can see what
                                                // blocked posting.
                                                msgAudit = msgAudit + JsonConvert.SerializeObject(res.Result.MetaData);
                                            }
                                        }

                                        // Each error message is appended followed by CRLF, whether
                                        // or not Result was null or successful.
                                        if (res.Errors != null && res.Errors.Count > 0)
                                        {
                                            foreach (var error in res.Errors)
                                            {
                                                msgAudit = msgAudit + error.ErrorMessage+"\r\n";
                                            }
                                        }
                                        // The final text is the audit message followed directly by
                                        // the posting text, for example "…审核通过！" + the service's
                                        // posting message.
                                        message = message + msgAudit;
                                    }
                                   
                                }
                               
                            }
                        }
                        else if (handleResult.Type == MsgType.Error && handleResult.Message != "")
                        {
                            // Only an error with a non-empty message replaces the default; an
                            // error with an empty message keeps the generic failure text.
                            code = ApiCode.Error;
                            message = handleResult.Message;
                        }
                    }
                    // Every audit path ends here except an exception, which goes to the catch
                    // instead.
                    return new ExecuteResult(code, message);
                }
                catch (Exception ex)
                {
                   // Logger.Error returns an ID for the logged entry; when that ID is non-empty it
                   // is appended so the caller can quote it.
                   string id= Logger.Error("wlt接口：BillAudit ,单据审核异常，BillNumberID：" + request.BillNumberID, ex);
                    return new ExecuteResult(ApiCode.Error, "单据审核失败，请确认后重试！"+(!string.IsNullOrEmpty(id) ? "异常ID：" + id : string.Empty));
                }
            }
        }


        /// <summary>
        /// 检查对应单据是否符合过账的条件
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public bool IsAuditPassed(string ZTDBName, BillAuditPageParam input)
        {
            // Reads the audit flag straight from Bill_Auditing on the account database, ignoring
            // rows where IsDel is set.
            using (DbContext dbContext = (DbContext)Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                string sql = "SELECT  IfAudit FROM Bill_Auditing WHERE BillNumberID=@BillNumberId AND BillType=@BillType AND IsDel=0";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@BillNumberId", input.BillNumberId);
                parameters.Add("@BillType", input.BillType);
                // True only when the scalar equals 1.
                return dbContext.ExecuteScalar<int>(sql, parameters) == 1;
            }
        }


        /// <summary>
        /// 单据反审核
        /// </summary>
        /// <returns></returns>
        public ExecuteResult BillAuditBack()
        {
            // Shares the lock with BillAudit, so an audit and a reverse-audit on this instance
            // never overlap.
            lock (lockObject)
            {
                // As in BillAudit, deserialization happens before the try, so bad JSON is not
                // caught here.
                BillAuditBackReqData request = JsonConvert.DeserializeObject<BillAuditBackReqData>(Param.ToString());
                try
                {
                    // These failure defaults remain when the service returns null or an Error.
                    ApiCode code = ApiCode.Error;
                    string message = "单据反审核失败！";
                    //设置登录信息
                    TelriDor.Web.LoginUserInfo loginUserInfo = new TelriDor.Web.LoginUserInfo
                    {
                        CompanyID = long.Parse(request.CompanyID),
                        UserID = int.Parse(request.LoginID),
                        AccountID = int.Parse(GetAccountID(request.ZTCode)),
                        AccountCode = request.ZTCode,
                        DataBase = request.ZTDBName.Trim(),
                        ConnectionString = ConnectionUtils.GetConnectionString(request.ZTDBName),
                        IsLoginOpManage = false
                    };

                    // Same login setup as BillAudit; the parses above throw into the catch on
                    // non-numeric input.
                    SessionManager.SetLoginInfo(loginUserInfo);


                    // Here the request carries the bill type as a string, unlike the enum used by
                    // BillAudit; a non-numeric value throws.
                    int BillType = int.Parse(request.BillType);

                    BillAuditPageParam input = new BillAuditPageParam();
                    //审核实体赋值
                    input.BillNumberId = int.Parse(request.BillNumberID);
                    input.BillType = BillType;
                    // A reverse audit sends an empty explanation, and AuditStatus is left at its
                    // default.
                    input.AuditExplain = "";

                    BillHandleResult handleResult = new BillAuditService().ReverseAuditing(input);
                    // Any result type other than Error counts as success, so a warning or similar
                    // non-error outcome is reported and logged as a successful reverse audit.
                    if (handleResult != null && handleResult.Type != MsgType.Error)
                    {
                        code = ApiCode.Success;
                        message = "单据反审核成功！";
                        // Logged with the same SubmitBillStatus 3 as a forward audit; only the
                        // Comment text shows that it was a reversal.
                        BillSubmitLogEntity checkModel = new BillSubmitLogEntity
                        {
                            //用户编号
                            LoginID = int.Parse(request.LoginID),
                            //提交的大平台单据ID
                            AppBillID = request.BillNumberID,
                            //单据类型
                            BillType = Enum.GetName(typeof(BillTypeToId), BillType),
                            //生成的管家婆单据单号
                            BillCode ="",
                            //生成的管家婆单据日期
                            BillDate = "",
                            //提交日志状态1-提交，2-过账，3-审核，4-关闭
                            SubmitBillStatus = 3,
                            //操作时间
                            CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                            Comment = message + "，管家婆单据编号：" + request.BillNumberID,
                        };

                        // The log is written only on the success path; failed reverse audits leave
                        // no submit-log row.
                        SaveBillSubmitLog(checkModel, request.ZTDBName);

                    }
                    

                    return new ExecuteResult(code, message);
                }
                catch (Exception ex)
                {
                   // Errors are logged with the bill number ID, and the returned ID is appended
                   // when present, the same way as in BillAudit.
                   string id= Logger.Error("wlt接口：BillAuditBack ,单据反审核异常，BillNumberID：" + request.BillNumberID, ex);
                    return new ExecuteResult(ApiCode.Error, "单据反审核失败，请确认后重试！"+(!string.IsNullOrEmpty(id) ? "异常ID：" + id : string.Empty));
                }
            }
        }

    }
}
