/*
 * Saves self-made handover bills and reverse-audits existing bills. HandOverBillData parses the
 * payload into one save DTO, fills its tenant and employee from the session, and saves it through
 * ISelfMadeBillManager, keeping the result in the shared _BillResultOutput field. HandOver parses
 * a list of multi-handover entities and returns whatever
 * SelfMadeHandOverDomainService.SaveAndHandOver returns. BillAuditBack reads its request from the
 * Param field and sets the login info for the target database before it calls
 * BillAuditService.ReverseAuditing. It holds lockObject for that whole sequence, so calls on the
 * same lock never interleave their login setup and audit.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeHandOverIndex;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Input.BillAudit;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TelriDor.VelraLia.Invoker.WLT
{
    public partial class WLTApiInvoker : BasicInvoker, IBasicInvoker
    {
        public BillResultOutput HandOverBillData(SubmitHandOverData model)
        {
            #region 赋值单据类型
            // BillType is set first because the mapper built below takes it as its bill type.
            BillType = TelriDor.Web.Models.BillType.SELFMADE_HANDOVERBILL_VCHTYPE;
            #endregion
            #region 加载单据
            // BillData is converted to text and trimmed before parsing, so a null BillData throws
            // here before anything is saved.
            var dtoBill = JsonConvert.DeserializeObject<SelfMadeHandOverBillIndex_SaveDto>(model.BillData.ToString().Trim());

            // A TenantId of 0 counts as unset and is replaced by the session tenant; any non-zero
            // tenant from the payload is kept. CurrentEID, by contrast, is always taken from the
            // session.
            if (dtoBill.TenantId == 0)
            {
                dtoBill.TenantId = SessionManager.TenantId;
            }
            dtoBill.CurrentEID = SessionManager.EID;

            string billJson = JsonConvert.SerializeObject(model.BillData);

            var Bill = new DefaultBillObjectMapper<SelfMadeHandOverBillIndex_SaveDto>(dtoBill, BillType);

            // The save result is stored in _BillResultOutput, the same field that CashExpenseBill
            // and ExpenseBill overwrite.
            _BillResultOutput = Manger.Resolve<ISelfMadeBillManager>().Save(Bill);
            
            #endregion

            return _BillResultOutput;
        }

      

        public BillResultOutput HandOver(SubmitHandOverData model)
        {
            #region 加载单据
            // This method expects a JSON array of handover entities rather than a single bill
            // object.
            var dtoMultiHandOverEntities = JsonConvert.DeserializeObject<List<Bill_SelfMadeHandOverBill_MultiHandOver_Entity>>(model.BillData.ToString().Trim());

            // Unlike HandOverBillData, this path leaves BillType and _BillResultOutput untouched
            // and returns the domain service result directly.
            var _BillResult = Manger.Resolve<SelfMadeHandOverDomainService>().SaveAndHandOver(dtoMultiHandOverEntities, false);
            var dtoBill = JsonConvert.SerializeObject(dtoMultiHandOverEntities);
            #endregion

            return _BillResult;
        }

        /// <summary>
        /// 单据反审核
        /// </summary>
        public ExecuteResult BillAuditBack()
        {
            lock (lockObject)
            {
                // Param is parsed before the try block, so malformed Param propagates to the
                // caller. It also guarantees that param is assigned when the catch block logs
                // param.BillNumberID.
                BillAuditBackReqData param = JsonConvert.DeserializeObject<BillAuditBackReqData>(Param.ToString());
                try
                {
                    // The result defaults to failure and is switched to success only by the check
                    // after ReverseAuditing.
                    var apiCode = ApiCode.Error;
                    var message = "单据反审核失败！";
                    var companyId = string.Empty;
                    bool isEnter = false;
                    // The request is rejected early only when isEnter is true and no company ID
                    // came back. An empty companyId with isEnter false reaches long.Parse below,
                    // throws, and ends in the catch block.
                    GetCompanyID(ref isEnter, ref companyId, param.ZTDBName);
                    if (isEnter && string.IsNullOrEmpty(companyId)) { return new ExecuteResult(ApiCode.Error, "公司名称不正确，请检查"); }
                    string aguid = "";
                    string yuncId = "";
                    GetAccountList(param.DBName, ref aguid, ref yuncId);
                    // The login info must be in place before the audit service runs. Any parse
                    // failure in these fields, for example a non-numeric LoginID, is caught below
                    // and reported as a generic failure.
                    Web.SessionManager.SetLoginInfo(new TelriDor.Web.LoginUserInfo
                    {
                        CompanyID = long.Parse(companyId),
                        UserID = int.Parse(param.LoginID),
                        AccountID = int.Parse(GetAccountID(param.DBName)),
                        AccountCode = GetAccountZTCode(param.DBName),
                        DataBase = param.DBName.Trim(),
                        ConnectionString = ConnectionUtils.GetConnectionString(param.DBName),
                        IsLoginOpManage = false,
                        AGuid = aguid,
                        YunCID = yuncId
                    });

                    var pageParam = new BillAuditPageParam();
                    pageParam.BillNumberId = long.Parse(param.BillNumberID);
                    pageParam.BillType = int.Parse(param.BillTypeID);
                    pageParam.AuditExplain = param.AuditExplain;

                    var result = new BillAuditService().ReverseAuditing(pageParam);
                    // A null result or an Error message type counts as failure. Every other
                    // MsgType counts as success.
                    if (result != null && result.Type != MsgType.Error)
                    {
                        apiCode = ApiCode.Success;
                        message = "单据反审核成功！";
                    }
                    return new ExecuteResult(apiCode, message);
                }
                catch (Exception ex)
                {
                    // Logger.Error returns an error id, which is appended to the message only when
                    // it is non-empty.
                    var errorGuid = Logger.Error($"wlt接口：{nameof(BillAuditBack)} ,单据反审核异常，{nameof(param.BillNumberID)}：" + param.BillNumberID, ex);
                    return new ExecuteResult(ApiCode.Error, "单据反审核失败，请确认后重试！" + (!string.IsNullOrEmpty(errorGuid) ? "异常ID：" + errorGuid : string.Empty));
                }
            }
        }
    }
}
