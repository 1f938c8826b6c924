/*
 * Audits one bill for a remote caller and, when the audit passes, posts it. BillAudit reads the
 * JSON request from Param, resolves the company and account, and registers a login user for the
 * session. It then calls the audit service. On success it may build a batch-post request from a
 * stored procedure and add the post result to the reply text. IsAuditPassed reads the audit flag
 * that gates posting, and ModifyPType forwards to AddPTypeInfo. Every outcome, including
 * exceptions raised after parsing, comes back as an ExecuteResult with a code and a message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Input.BillAudit;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models;
using Microsoft.AspNetCore.Http;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using Newtonsoft.Json;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Versions;
using Microsoft.CSharp.RuntimeBinder;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Billings.Validation;
using Microsoft.AspNetCore.Cors;
using Galbenia;
using TelriDor.Web.BasicConfigModules.Domain;

namespace TelriDor.VelraLia.Invoker.WLT
{
    /// <summary>
    /// 网络通api接口实现
    /// </summary>
    public partial class WLTApiInvoker : TelriDor.VelraLia.Invoker.Basic.BasicInvoker, TelriDor.VelraLia.Invoker.Basic.IBasicInvoker
    {
        /// <summary>
        /// 单据审核
        /// </summary>
        /// <returns></returns>
        public ExecuteResult BillAudit()
        {
            // The whole call runs under lockObject. The session login set below, and the audit and
            // posting that follow, are not interleaved with another call that holds the same lock.
            lock (lockObject)
            {
                // Parsing happens before the try, so malformed JSON throws out of the method
                // instead of returning an ExecuteResult. The catch below also reads
                // jparams.BillNumberID.
                BillAuditReqData jparams = JsonConvert.DeserializeObject<BillAuditReqData>(this.Param.ToString());

                try
                {
                    // The caller gets these defaults when AuditBill returns null, or when it fails
                    // with an empty message.
                    ApiCode apiCode = ApiCode.Error;
                    string result = "单据审核失败！";

                    string companyId = string.Empty;
                    var isExCompany = false;
                    // GetCompanyID fills both values by ref. Only a recognised external company
                    // without an id returns early here. In any other case an empty companyId makes
                    // long.Parse below throw, and the catch turns that into the generic failure
                    // reply.
                    GetCompanyID(ref isExCompany, ref companyId, jparams.ZTDBName);
                    if (isExCompany && string.IsNullOrEmpty(companyId))
                    {
                        return new ExecuteResult(ApiCode.Error, "公司名称不正确，请检查");
                    }

                    //处理远程登录
                    var aGuid = "";
                    var yunCID = "";
                    GetAccountList(jparams.DBName, ref aGuid, ref yunCID);

                    // LoginID, the account id and companyId go through int.Parse and long.Parse. A
                    // non-numeric value throws FormatException, which ends in the catch.
                    TelriDor.Web.LoginUserInfo loginUser = new TelriDor.Web.LoginUserInfo
                    {
                        CompanyID = long.Parse(companyId),
                        UserID = int.Parse(jparams.LoginID),
                        AccountID = int.Parse(GetAccountID(jparams.DBName)),
                        AccountCode = GetAccountZTCode(jparams.DBName),
                        DataBase = jparams.DBName.Trim(),
                        ConnectionString = ConnectionUtils.GetConnectionString(jparams.DBName),
                        IsLoginOpManage = false,
                        AGuid = aGuid,
                        YunCID = yunCID
                    };
                    // The login user is registered before the audit service is created and called.
                    TelriDor.Web.SessionManager.SetLoginInfo(loginUser);

                    //审核
                    //调用系统审核方法
                    BillAuditPageParam iBillAuditPageParam = new BillAuditPageParam();
                    iBillAuditPageParam.BillNumberId = long.Parse(jparams.BillNumberID);
                    iBillAuditPageParam.BillType = int.Parse(jparams.BillTypeID);
                    // Only the exact string "1" maps to 1. "2", "", null or any other value
                    // becomes 0.
                    iBillAuditPageParam.AuditStatus = (jparams.AuditStatus == "1") ? 1 : 0;//1表示通过，2表示未通过
                    iBillAuditPageParam.AuditExplain = jparams.AuditExplain;
                    BillAuditService post = new BillAuditService();
                    BillHandleResult retu_Submit = post.AuditBill(iBillAuditPageParam);
                    // A null result leaves apiCode at Error and keeps the default failure text.
                    if (retu_Submit != null)
                    {
                        if (retu_Submit.Type == MsgType.Success)
                        {
                            apiCode = ApiCode.Success;
                            string aa = "单据审核完成！审核结果：{0}";
                            string bb = "审核通过！";
                            if (iBillAuditPageParam.AuditStatus == 0)
                            {
                                bb = "审核不通过！";
                            }
                            // The placeholder receives the pass or fail text followed directly by
                            // the service message. For example, AuditStatus 0 with the message
                            // "done" gives the not-passed text immediately followed by "done".
                            result = string.Format(aa, (bb + retu_Submit.Message));

                            //过账----只针对审核通过的单据
                            if (iBillAuditPageParam.AuditStatus == 1 && iBillAuditPageParam.BillType != (int)BillType.SALEORDER_VCHTYPE &&
                                iBillAuditPageParam.BillType != (int)BillType.BUYORDER_VCHTYPE
                                && iBillAuditPageParam.BillType != (int)BillType.ALLOT_APPLY_VCHTYPE
                                && this.GetUserLimit(jparams.ZTDBName, jparams.LoginID, 3620) && this.IsAuditPassed(jparams.ZTDBName, iBillAuditPageParam))
                            {
                                // Posting needs all of the following: a passed audit, a bill type
                                // other than the three order and apply types listed, right 3620
                                // granted by GetUserLimit to the login, and a stored audit flag of
                                // 1. The && operators short-circuit, so the two database checks
                                // run only after the cheaper tests pass.
                                BillBatchPassInfoDto m = new BillBatchPassInfoDto();
                                List<BillBatchPassInfoDetail> list = new List<BillBatchPassInfoDetail>();
                                string postBack = "单据过账失败！";
                                BillResultOutput output;
                                // The bill rows for the post come from PR_Wlt_Wms_GetBillInfo in
                                // the ZTDBName database. The operator, bill type and bill number
                                // are passed as strings straight from the request.
                                using (var context = Manger.Resolve<IDbContextFactory>().CreateString(jparams.ZTDBName))
                                {
                                    var ps = new SqlDbParameters();
                                    ps.Add("@OperatorID", jparams.LoginID);
                                    ps.Add("@BillTypeID", jparams.BillTypeID);
                                    ps.Add("@BillNumberID", jparams.BillNumberID);
                                    var dt = context.QueryDataTable("PR_Wlt_Wms_GetBillInfo", ps);
                                    if (dt.Rows.Count > 0)
                                    {
                                        foreach (DataRow dr in dt.Rows)
                                        {
                                            // A NULL BID, DealBID, DID, EID or NTotalMoney becomes
                                            // an empty string through ToString, and therefore 0.
                                            // BillType is taken from the request, not from the
                                            // row.
                                            list.Add(new BillBatchPassInfoDetail()
                                            {
                                                BillNumberID = long.Parse(dr["BillNumberID"].ToString()),
                                                BillType = (BillType)int.Parse(jparams.BillTypeID),
                                                BillCode = dr["BillCode"].ToString(),
                                                BillDate = Convert.ToDateTime(dr["BillDate"]),
                                                BillTime = Convert.ToDateTime(dr["BillTime"]),
                                                BID = string.IsNullOrEmpty(dr["BID"].ToString()) ? 0 : int.Parse(dr["BID"].ToString()),
                                                DealBID = string.IsNullOrEmpty(dr["DealBID"].ToString()) ? 0 : int.Parse(dr["DealBID"].ToString()),
                                                DID = string.IsNullOrEmpty(dr["DID"].ToString()) ? 0 : int.Parse(dr["DID"].ToString()),
                                                EID = string.IsNullOrEmpty(dr["EID"].ToString()) ? 0 : int.Parse(dr["EID"].ToString()),
                                                NTotalMoney = string.IsNullOrEmpty(dr["NTotalMoney"].ToString()) ? 0M : decimal.Parse(dr["NTotalMoney"].ToString()),
                                            });
                                        }
                                    }
                                }

                                // When the procedure returns no rows, BatchPass is still called,
                                // with an empty list.
                                m.BillInfos = list;

                                // BatchPass runs after the database context above has been
                                // disposed.
                                output = Manger.Resolve<TelriDor.Web.CoreModules.Application.Common.IPassVchBatch>().BatchPass(m);
                                if (output.Result != null)
                                {
                                    // The post counts as successful only when State and Type are
                                    // both Success and MetaData is null. Otherwise the serialized
                                    // MetaData is appended to the failure text. apiCode is already
                                    // Success from the audit, so a failed post changes only the
                                    // message, not the code.
                                    if (output.Result.State == BillHandleState.Success && output.Result.Type == MsgType.Success && output.Result.MetaData == null)
                                    {
                                        apiCode = ApiCode.Success;
                                        postBack = output.Result.Message;
                                    }
                                    else
                                        postBack += JsonConvert.SerializeObject(output.Result.MetaData);

                                }
                                // Each validation error is appended after the post text, on its
                                // own line.
                                if (output.Errors != null && output.Errors.Count > 0)
                                {
                                    foreach (ValidationError error in output.Errors)
                                    {
                                        postBack += error.ErrorMessage + "\r\n";
                                    }
                                }
                                // The reply is the audit text followed by the post text.
                                result += postBack;

                            }
                        }
                        else if (retu_Submit.Type == MsgType.Fail && retu_Submit.Message != "")
                        {
                            // A failed audit with a non-empty message replaces the reply. With an
                            // empty message, the default failure text stays.
                            apiCode = ApiCode.Error;
                            result = retu_Submit.Message;
                        }
                    }

                    return new ExecuteResult(apiCode, result);
                }
                catch (Exception ex)
                {
                    // Logger.Error returns an id, and the reply carries it when it is non-empty.
                    var errormsg = Logger.Error("wlt接口：BillAudit ,单据审核异常，BillNumberID：" + jparams.BillNumberID, ex);
                    return new ExecuteResult(ApiCode.Error, "单据审核失败，请确认后重试！" + (!string.IsNullOrEmpty(errormsg) ? "异常ID：" + errormsg : string.Empty));
                }
            }
        }

        /// <summary>
        /// Returns true only when IfAudit is 1 on the non-deleted Bill_Auditing row for this bill
        /// number and type. BillAudit calls it only after AuditBill has reported success.
        /// </summary>
        public bool IsAuditPassed(string ZTDBName, BillAuditPageParam input)
        {
            using (var context = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                int state = 0;
                string sql = "SELECT  IfAudit FROM Bill_Auditing WHERE BillNumberID=@BillNumberId AND BillType=@BillType AND IsDel=0";
                var ps = new SqlDbParameters();
                ps.Add("@BillNumberId", input.BillNumberId);
                ps.Add("@BillType", input.BillType);
                state = context.ExecuteScalar<int>(sql, ps);
                return (state == 1);

            }
        }


        /// <summary>
        /// 商品档案修改（与添加共用一个接口，不需要AddPType接口）
        /// </summary>
        /// <returns></returns>
        public ExecuteResult ModifyPType()
        {
            return AddPTypeInfo(3);//调用网络通公共函数添加，添加函数已经处理了添加的情况，出现ID主键会添加ID为修改单据
        }
    }
}
