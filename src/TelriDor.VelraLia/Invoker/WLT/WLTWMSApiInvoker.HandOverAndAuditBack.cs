/*
 * Exposes warehouse API entry points that take JSON bill payloads and hand them to the
 * manufacturing and billing services. HandOverBillData parses one hand-over bill, fills the tenant
 * and the current employee from the session, and saves it through the self-made bill manager.
 * HandOver parses a list of multi-hand-over entities and passes them to the domain service's
 * SaveAndHandOver. BillAuditBack reads its request from the inherited Param, builds a login
 * session for the named account database, and then asks the audit service to reverse the audit of
 * one bill, all under a shared lock.
 */
using TelriDor.VelraLia.Invoker.Basic;
using System;
using System.Collections.Generic;
using TelriDor.Web.Models.SelectorObject;
using TelriDor.Web.Utils;
using TelriDor.Web;
using TelriDor.Web.CommonModules.Selectors.Model;
using TelriDor.VelraLia.Dto.Input.Invouce;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.BillReceivables.Application;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeHandOverIndex;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Output;
using TelriDor.VelraLia.Extensions;
using TelriDor.Web.Models;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeNoteDelivery;
using TelriDor.Web.Manufacture.Core.Enums;
using TelriDor.Web.CommonModules.Service.Import;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeReceiveDelivery;
using TelriDor.Web.Manufacture.DeliverBills.Domain.SelfMadeStockIn;
using TelriDor.Web.Manufacture.DeliverBills.Domain.SelfMadeStockOut;
using Newtonsoft.Json;
using TelriDor.VelraLia.Dto.Input.FeeBill;
using TelriDor.VelraLia.Dto;
using TelriDor.Web.Manufacture.Modules.Selectors.Service.Forms;
using TelriDor.Web.Manufacture.Modules.Selectors.Model;
using BillSupplierDeliveryBill_EntryMap = TelriDor.Web.Manufacture.Core.Entitys.BillSupplierDeliveryBill_EntryMap;
using TelriDor.Web.Manufacture.Entitys.Basic;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeNoteDelivery;
using TelriDor.VelraLia.Dto.Input.BillAudit;
using TelriDor.DbConnection;
using TelriDor.Kernel;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using Galbenia.Dependency;
using TelriDor.VelraLia.Dto.Input.BillStatus;
using TelriDor.WebModel.Models;
using TelriDor.VelraLia.Dto.Input.BillOrderDownload;
using TelriDor.VelraLia.Dto.Input.BillOrderDownload.Mapper;
using Galbenia.Web.GalbeniaWebHelpers;
using TelriDor.VelraLia.Dto.Input.BillSupplierDelivery;

namespace TelriDor.VelraLia.Invoker.WLT
{
    public partial class WLTWMSApiInvoker : BasicInvoker, IBasicInvoker
    {
        #region 交接单
        /// <summary>
        /// 交接查询通知单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput HandOverBillData(SubmitHandOverData model)
        {
            // Set the inherited BillType first, because the mapper built below is given this
            // value.
            BillType = BillType.GenTrackingForm;
            // BillData is turned into a string, trimmed, and parsed as a single save DTO, so
            // BillData must not be null.
            SelfMadeHandOverBillIndex_SaveDto dObj = JsonConvert.DeserializeObject<SelfMadeHandOverBillIndex_SaveDto>(model.BillData.ToString().Trim());
            // A zero TenantId counts as unset and is replaced by the session tenant, while a
            // nonzero tenant from the payload is kept.
            if (dObj.TenantId == 0)
            {
                dObj.TenantId = SessionManager.TenantId;
            }
            //设置制单入员id
            dObj.CurrentEID = SessionManager.EID;
            string dataString = JsonConvert.SerializeObject(model.BillData);
            var srv = Manger.Resolve<ISelfMadeBillManager>();
            var mapper = new DefaultBillObjectMapper<SelfMadeHandOverBillIndex_SaveDto>(dObj, BillType);
            // The result is kept in the _BillResultOutput field as well as being returned.
            _BillResultOutput = srv.Save(mapper);
            return _BillResultOutput;
        }

        /// <summary>
        /// 自制交接单：保存并提交，送检
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput HandOver(SubmitHandOverData model)
        {

            // Here the same BillData field is parsed as a list of hand-over entities rather than
            // as a single DTO.
            List<Bill_SelfMadeHandOverBill_MultiHandOver_Entity> models = JsonConvert.DeserializeObject<List<Bill_SelfMadeHandOverBill_MultiHandOver_Entity>>(model.BillData.ToString().Trim());
            var srv = Manger.Resolve<SelfMadeHandOverDomainService>();
            var ddd = JsonConvert.SerializeObject(models);
            return srv.SaveAndHandOver(models, false);

        }

        /// <summary>
        /// 单据反审核
        /// </summary>
        /// <returns></returns>
        public ExecuteResult BillAuditBack()
        {
            //lock锁定，防止并发执行反审操作发生数据源不一致问题
            lock (obj)
            {
                // The request is parsed outside the try block, so malformed JSON throws out of the
                // method instead of reaching the catch below.
                BillAuditBackReqData txtobj = JsonConvert.DeserializeObject<BillAuditBackReqData>(Param.ToString());

                try
                {
                    // The status defaults to failure and only switches to success when the audit
                    // service returns a non-null result.
                    ApiCode statusCode = ApiCode.Error;
                    string message = "单据反审核失败！";

                    // 获取公司ID
                    bool isSuccess = false;
                    string id = string.Empty;
                    // GetCompanyID fills isSuccess and id through ref. The early return fires only
                    // when the lookup succeeded but gave an empty id; if the lookup fails, id
                    // stays empty and long.Parse below throws into the catch.
                    GetCompanyID(ref isSuccess, ref id, txtobj.ZTDBName);

                    if (isSuccess && string.IsNullOrEmpty(id))
                    {
                        return new ExecuteResult(ApiCode.Error, "公司名称不正确，请检查");
                    }

                    // 获取用户SessionId
                    string AGuid = "";
                    string YunCID = "";
                    // Fills AGuid and YunCID for the account database, and both are copied into
                    // the login info.
                    GetAccountList(txtobj.DBName, ref AGuid, ref YunCID);

                    // LoginID, the account ID and the company id are parsed here, so any
                    // non-numeric value throws a FormatException and ends in the generic failure
                    // reply.
                    LoginUserInfo LoginInfo = new LoginUserInfo
                    {
                        CompanyID = long.Parse(id),                             //公司编号
                        UserID = int.Parse(txtobj.LoginID),                     //操作员编号
                        AccountID = int.Parse(GetAccountID(txtobj.DBName)),     //账套编号
                        AccountCode = GetAccountZTCode(txtobj.DBName),          //账套帐号
                        DataBase = txtobj.DBName.Trim(),                        //账套数据库名
                        ConnectionString = ConnectionUtils.GetConnectionString(txtobj.DBName),      //连接数据库字符串
                        IsLoginOpManage = false,
                        //以下不构造，执行过程Session会失效导致程序错误
                        AGuid = AGuid,
                        YunCID = YunCID
                    };

                    // The session login is set before the audit service is created and called.
                    SessionManager.SetLoginInfo(LoginInfo);

                    BillAuditPageParam Param = new BillAuditPageParam();
                    // Both BillNumberID and BillTypeID must be numeric strings, otherwise parsing
                    // throws into the catch.
                    Param.BillNumberId = Int64.Parse(txtobj.BillNumberID);
                    Param.BillType = int.Parse(txtobj.BillTypeID);
                    Param.AuditExplain = txtobj.AuditExplain;

                    
                    BillAuditService srv = new BillAuditService();

                    var result = srv.ReverseAuditing(Param);

                    // Any non-null result counts as success, and its contents are not inspected.
                    if (result != null)
                    {
                        statusCode = ApiCode.Success;

                        message = "单据反审核成功！";
                    }
                    return new ExecuteResult(statusCode, message);
                }
                catch (Exception ex)
                {
                    // The logger returns a work number, which is added to the reply only when it
                    // is not empty, so the caller can quote it when the failure is looked up.
                    string workNo = LoggerExtension.Error(Logger, "wlt接口：BillAuditBack ,单据反审核异常，BillNumberID：" + txtobj.BillNumberID,ex);
                    return new ExecuteResult(ApiCode.Error, $"单据反审核失败，请确认后重试！" + (!string.IsNullOrEmpty(workNo) ? $"异常ID：" + workNo : string.Empty));
                }

            }
        }




        #endregion
    }
}
