/*
 * Handles an audit request for a single bill and, when the approval allows it, posts that bill
 * right away; ModifyPType only forwards to AddPTypeInfo with status 3. BillAudit reads its request
 * from Param and looks up the company, account and cloud identifiers for the named databases. It
 * stores them as session login info before calling BillAuditService. If the bill is approved and
 * the checks pass, it loads posting details through a stored procedure, hands them to
 * PassVchBatch, and adds the posting messages to the audit message. Every call runs under the
 * shared obj lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using TelriDor.DbConnection;
using TelriDor.Versions.SDK;
using TelriDor.Web;
using TelriDor.Web.Core.Billings;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Input.BillAudit;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;

namespace TelriDor.VelraLia.Invoker.RALMEVEL
{
    /// <summary>
    /// 威拓数据调用
    /// </summary>
    // ReSharper disable once CheckNamespace
    public partial class RALMEVELApiInvoker : BasicInvoker
    {
        #region 审核单据  Function ExecuteResult BillAudit()
        /// <summary>
        /// 审核单据
        /// </summary>
        /// <returns></returns>
        public ExecuteResult BillAudit()
        {
            // The lock covers everything from deserialization to posting, so concurrent calls on
            // the same lock object wait for each other. One call's session login info therefore
            // cannot be replaced by another call in the middle of its audit.
            lock(obj)
            {
                //针对高频调用,添加锁机制，以确保每次只有一个线程执行该方法
                //反序列化
                BillAuditReqData content = JsonConvert.DeserializeObject<BillAuditReqData>(Param.ToString());
                // Param is deserialized before this try, so malformed JSON reaches the caller as
                // an exception instead of an ExecuteResult, and the catch below can rely on
                // content.
                try
                {
                    // These defaults are returned unchanged when the audit result is null, or when
                    // it is an error with an empty message.
                    var resultCode = ApiCode.Error;
                    var plt = "单据审核失败！";
                    var compangid = string.Empty;
                    bool error = false;
                    // GetCompanyID fills compangid and the error flag by reference, using the
                    // database name given in ZTDBName.
                    GetCompanyID(ref error, ref compangid, content.ZTDBName);
                    // A request is rejected here only when both conditions hold. An empty id with
                    // error still false goes on to Int64.Parse below, throws, and ends in the
                    // generic failure message from the catch.
                    if (error && string.IsNullOrEmpty(compangid))
                    {
                        return new ExecuteResult(ApiCode.Error, "公司名称不正确，请检查");
                    }
                    string aguid = "";
                    string ycid = "";
                    // GetAccountList fills aguid and ycid by reference, using DBName.
                    GetAccountList(content.DBName, ref aguid, ref ycid);
                    // LoginID and the account id are parsed as numbers, so a non-numeric value
                    // throws FormatException and is handled by the catch.
                    SessionManager.SetLoginInfo(new TelriDor.Web.LoginUserInfo()
                        {
                            CompanyID = Int64.Parse(compangid),
                            UserID = int.Parse(content.LoginID),
                            AccountID = int.Parse(GetAccountID(content.DBName)),
                            AccountCode = GetAccountZTCode(content.DBName),
                            DataBase = content.DBName.Trim(),
                            ConnectionString = TelriDor.DbConnection.ConnectionUtils.GetConnectionString(content.DBName),
                            IsLoginOpManage = false,
                            AGuid = aguid,
                            YunCID = ycid
                        });

                    //审核参数
                    var auditParam = new BillAuditPageParam()
                    {
                        BillNumberId = long.Parse(content.BillNumberID),
                        BillType     = Int32.Parse(content.BillTypeID),
                        AuditStatus  = content.AuditStatus == "1" ? 1 : 0,
                        AuditExplain = content.AuditExplain
                    };
                    //审核单据
                    var result = new BillAuditService().AuditBill(auditParam);
                    // A null audit result skips every branch and returns the default failure.
                    if (result != null)
                    {
                        if (result.Type == MsgType.SUCCEED)
                        {
                            resultCode = ApiCode.Success;
                            // For approval the text reads the completion prefix, then the passed
                            // label, then the service message. AuditStatus is 1 only for the
                            // string "1", so any other value counts as not approved.
                            plt = $"单据审核完成！审核结果：{((auditParam.AuditStatus == 1 ? "审核通过！" : "审核不通过！") + result.Message)}";
                            //如果审核通过，情况允许的话，执行过账操作
                            if (auditParam.AuditStatus == 1 && auditParam.BillType != 300 && auditParam.BillType != 301 && auditParam.BillType != 204 && auditParam.BillType != 22 && GetUserLimit(content.ZTDBName, content.LoginID, 3620) && IsAuditPassed(content.ZTDBName, auditParam))
                            {

                                // Reached only when the bill is approved, its type is none of 300,
                                // 301, 204 or 22, GetUserLimit grants 3620 for this login, and
                                // IsAuditPassed finds IfAudit equal to 1.
                                BillBatchPassInfoDto param = new BillBatchPassInfoDto();
                                var BillInfos = new List<BillBatchPassInfoDetail>();
                                // This posting-failure prefix stays in place unless BatchPass
                                // reports full success.
                                var msg = "单据过账失败！";
                                // The connection is opened on ZTDBName and disposed once the rows
                                // are read, before posting starts.
                                using (IDbContext dbc = Manger.Resolve<IDbContextFactory>().CreateString(content.ZTDBName))
                                {
                                    SqlDbParameters pms = new SqlDbParameters();
                                    pms.Add("@OperatorID", content.LoginID);
                                    pms.Add("@BillTypeID", content.BillTypeID);
                                    pms.Add("@BillNumberID", content.BillNumberID);
                                    // Each returned row becomes one posting detail. If no rows
                                    // come back, BatchPass still runs, with an empty list.
                                    DataTable dt = dbc.QueryDataTable("PR_Belrator_GetBillInfo", pms, null, null, CommandType.StoredProcedure);
                                    if (dt.Rows.Count > 0)
                                    {
                                        foreach (DataRow row in dt.Rows)
                                        {
                                            // BillType comes from the request, not from the row.
                                            // DBNull turns into an empty string through ToString,
                                            // so null BID, DealBID, DID, EID and NTotalMoney
                                            // values become zero.
                                            BillInfos.Add(new BillBatchPassInfoDetail
                                            {
                                                BillNumberID = Int64.Parse(row["BillNumberID"].ToString()),
                                                BillType     = (BillType)int.Parse(content.BillTypeID),
                                                BillCode     = row["BillCode"].ToString(),
                                                BillDate     = Convert.ToDateTime(row["BillDate"]),
                                                BillTime     = Convert.ToDateTime(row["BillTime"]),
                                                BID          = string.IsNullOrEmpty(row["BID"].ToString()) ? 0 : int.Parse(row["BID"].ToString()),
                                                DealBID      = string.IsNullOrEmpty(row["DealBID"].ToString()) ? 0 : int.Parse(row["DealBID"].ToString()),
                                                DID          = string.IsNullOrEmpty(row["DID"].ToString()) ? 0 : int.Parse(row["DID"].ToString()),
                                                EID          = string.IsNullOrEmpty(row["EID"].ToString()) ? 0 : int.Parse(row["EID"].ToString()),
                                                NTotalMoney  = string.IsNullOrEmpty(row["NTotalMoney"].ToString()) ? decimal.Zero : decimal.Parse(row["NTotalMoney"].ToString())
                                            });
                                        }
                                    }
                                }
                                param.BillInfos = BillInfos;
                                //开始过账
                                var total = new PassVchBatch().BatchPass(param, 0);
                                if (total.Result != null)
                                {
                                    // Posting counts as successful only when the state, the
                                    // message type and an empty MetaData all agree.
                                    if (total.Result.State == BillHandleState.Successful && total.Result.Type == MsgType.SUCCEED && total.Result.MetaData == null)
                                    {
                                        // resultCode is already Success from the audit, so posting
                                        // can only keep that code, never change it to an error.
                                        resultCode = ApiCode.Success;
                                        msg = total.Result.Message;
                                    }
                                    else
                                    {
                                        // When posting fails, the failure prefix is followed by
                                        // the serialized MetaData, which may be the string null.
                                        msg = msg + Newtonsoft.Json.JsonConvert.SerializeObject(total.Result.MetaData);
                                    }
                                }
                                // Per-item errors are appended, each ending in CRLF, whatever the
                                // overall Result said.
                                if (total.Errors != null && total.Errors.Count > 0)
                                {
                                    foreach (var item in total.Errors)
                                    {
                                        msg = msg + item.ErrorMessage + "\r\n";
                                    }
                                }
                                // The posting outcome is added to the audit text, so a failed
                                // posting still returns Success, with the failure described in the
                                // message.
                                plt = plt + msg;
                            }
                        }
                        else if (result.Type == MsgType.ERROR && result.Message != "")
                        {
                            // Only an error that has a non-empty message replaces the default
                            // text. Any other outcome keeps the defaults.
                            resultCode = ApiCode.Error;
                            plt = result.Message;
                        }
                    }

                    // Every path that completes without an exception ends here, with the code and
                    // text built above.
                    return new ExecuteResult(resultCode, plt);

                }
                catch (Exception ex)
                {
                    // Logger.Error returns an id, which is added to the reply only when it is not
                    // empty, so the caller can match the reply to the log entry.
                    var errorID = Logger.Error($"wlt接口：BillAudit ,单据审核异常，BillNumberID：{content.BillNumberID}", ex);
                    return new ExecuteResult(ApiCode.Error, "单据审核失败，请确认后重试！" + (!string.IsNullOrEmpty(errorID) ? "异常ID：" + errorID : string.Empty));
                }
            }
        }
        /// <summary>
        /// 单据是否需审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public bool IsAuditPassed(string ZTDBName, BillAuditPageParam input)
        {
            // The context is opened on the account-set database passed in, not on DBName.
            using (var dbc = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                // Only rows that are not deleted and match both the bill number and the bill type
                // are considered.
                string sql = $@"SELECT  IfAudit 
                                FROM Bill_Auditing
                                WHERE BillNumberID=@BillNumberId
                                    AND BillType=@BillType
                                    AND IsDel=0";
                SqlDbParameters pms = new SqlDbParameters();
                pms.Add("@BillNumberId", input.BillNumberId);
                pms.Add("@BillType", input.BillType);
                // Returns true only when the scalar IfAudit value is exactly 1.
                return dbc.ExecuteScalar<int>(sql, pms) == 1;
            }
        }
        #endregion
        #region 新增/修改商品信息  Function ExecuteResult ModifyPType()
        /// <summary>
        /// 新增/修改商品信息
        /// </summary>
        /// <returns></returns>
        public ExecuteResult ModifyPType()
        {
            //Status=3
            return AddPTypeInfo(3);
        }
        #endregion



    }
}
