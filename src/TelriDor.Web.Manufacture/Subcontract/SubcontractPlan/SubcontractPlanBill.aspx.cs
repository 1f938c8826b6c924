/*
 * Drives the subcontract plan bill page. Initialize loads the bill named by the page parameters,
 * or builds a new one, and puts it in Context along with several settings the page script reads.
 * Save, audit and load go through a bill manager, using a mapper built from the dto and BillTypes.
 * Stopping, resuming, reverse audit and delete call stored procedures directly, each through its
 * own database context, and turn the procedure's return code into a message. Most other web
 * methods pass straight through to PublicAppService, which the constructor resolves once per page
 * instance.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPlan;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using JalviTec.ORM;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractPlan
{
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Every page request must pass the SeePage check of SubcontractPlanBillLimitValidator before
    /// any member runs; individual actions are checked again against their own power items.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SubcontractPlanBillLimitValidator), SubcontractPlanBillPagePowerItem.SeePage)]
    public class SubcontractPlanBill : BillBaseController<SubcontractPlanBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// The plan's bill type, under which the bill managers find the plan's application service.
        /// </summary>
        public BillType BillTypes => BillType.SUBCONTRACT_PLAYBILL_VCHTYPE;

        /// <summary>
        /// Used by the grid configuration, by Initialize and by the pass-through web methods, so it
        /// must be set before any of them run.
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// 新建页面模块构造方法
        /// </summary>
        public SubcontractPlanBill()
        {
            // Resolved in the constructor rather than per call, so every web method on this page
            // instance shares the same service.
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// Builds column visibility from the per-user rights table: column 0 is the field code,
        /// column 1 the status. Status 0 hides the column, 1 shows it editable, 2 shows it
        /// read-only; any other value adds nothing. An empty table yields an empty collection.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            var configuration = new FxGridColumnsConfigCollection();
            // The rights table is looked up by the grid's ConfigID and the session operator, so
            // two users can see different column sets for the same grid.
            var listCtrlRst = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // Read but not used in the loop below.
            var isPtypeVirtualStock = UserConfigSetting.PtypeVirtualStock;//虚仓启用
            // With zero rows the loop is skipped and the empty collection from above is returned
            // as is.
            if (listCtrlRst.Rows.Count > 0)
            {
                #region
                for (int i = 0; i < listCtrlRst.Rows.Count; i++)
                {
                    // Only the first two columns of each row are read, by position, so the column
                    // order of the rights query must stay field code then status.
                    string ctrlFiledCode = listCtrlRst.Rows[i][0].ToString();
                    string ctrlFiledStatus = listCtrlRst.Rows[i][1].ToString();
                    // Rows with no status are skipped rather than defaulted, so those columns keep
                    // whatever the grid already does.
                    if (string.IsNullOrEmpty(ctrlFiledStatus)) continue;

                    // A non-numeric status throws here and aborts the whole configuration.
                    int ctrlStatus = Convert.ToInt32(ctrlFiledStatus);
                    #region 不显示
                    // Status 0 uses AddVisible, while statuses 1 and 2 use Add. For example, a row
                    // ("Price", "2") adds Price with Hidden and ReadOnly, and a row ("Price", "0")
                    // only marks Price as not visible.
                    if (ctrlStatus == 0)
                        configuration.AddVisible(ctrlFiledCode, false);//不显示
                    #endregion
                    #region 显示
                    else if (ctrlStatus == 1)
                        configuration.Add(ctrlFiledCode, DatafieldStatus.Hidden, DatafieldStatus.Hidden);//显示/可录入
                    #endregion
                    #region 只读
                    else if (ctrlStatus == 2)
                        configuration.Add(ctrlFiledCode, DatafieldStatus.Hidden, DatafieldStatus.ReadOnly);
                    #endregion
                }
                #endregion
            }

            return configuration;
        }

        /// <summary>
        /// Runs when the page is built. A positive BillNumberId loads that bill, and any other
        /// value creates a new one; either way the result is stored as Context["Bill"] for the
        /// page.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Initialize uses ISubcontractBillManager, while the web methods below use
            // ISelfMadeBillManager.
            var billManager = Resolve<ISubcontractBillManager>();
            // The same input dto serves both the load and the new-bill branch, so a new bill still
            // carries the page's BillNumberId (zero or negative).
            var loadParams = new LoadBillInputDto() { BillNumberID = pageParams.BillNumberId, BillType = BillTypes };
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(loadParams, BillTypes);
            // A BillNumberId of 0 or less, for example 0 when the page is opened without a bill,
            // goes to the new-bill branch.
            if (pageParams.BillNumberId > 0)
            {
                // Any load failure is reported as "bill missing or deleted", and the original
                // exception is dropped.
                try
                {
                    Context["Bill"] = billManager.LoadBill<SubcontractPlanOrderIndex_LoadBillDto, LoadBillInputDto>(mapper);
                }
                catch
                {
                    throw new System.Exception("单据不存在或者被删除！");
                }
            }
            else
            {
                // No try/catch here, so a failure while building a new bill is thrown unchanged,
                // unlike the load branch.
                Context["Bill"] = billManager.NewBill<SubcontractPlanOrderIndex_LoadBillDto, LoadBillInputDto>(mapper);
            }

            //标准权限.上传文件
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            //从基本设置取得的单位转换公式的控制信息.
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            //是否使用双计量单位
            Context["isUseDoubleUnit"] = UserConfigSetting.DoubleUnit;
            //是否使用序列号
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber&&this.PublicAppService.AllowDateGoodsnumberCosting();
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SubcontractPlanOrderIndexDto dto)
        {
            // A plain save. The bill type always comes from BillTypes, not from anything the
            // client sends.
            var billManager = Resolve<ISelfMadeBillManager>();
            var mapper = new DefaultBillObjectMapper<SubcontractPlanOrderIndexDto>(dto, BillTypes);
            return billManager.Save<SubcontractPlanOrderIndexDto>(mapper);
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.AuditedPass)]
        public BillResultOutput Audit(SubcontractPlanOrderIndexDto dto)
        {
            // Auditing is the same save as Save but with the audit fields filled in on the dto. It
            // is logged as AuditedPass instead of Add.
            var billManager = Resolve<ISelfMadeBillManager>();
            var mapper = new DefaultBillObjectMapper<SubcontractPlanOrderIndexDto>(dto, BillTypes);
            dto.IfAudit = 1;
            // The audit time is the web server's local clock, not a time sent by the client.
            dto.AuditTime = DateTime.Now;
            // The auditor is recorded as the session operator ID.
            dto.Auditor = SessionManager.EID;
            return billManager.Save<SubcontractPlanOrderIndexDto>(mapper);
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractPlanOrderIndex_LoadBillDto LoadBill(long billnumberID)
        {
            // Loads through ISelfMadeBillManager. As in Initialize, every exception becomes the
            // same "missing or deleted" message and its details are lost.
            try
            {
                var billManager = Resolve<ISelfMadeBillManager>();
                var loadParams = new LoadBillInputDto() { BillNumberID = billnumberID, BillType = BillTypes };
                var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(loadParams, BillTypes);
                return billManager.LoadBill<SubcontractPlanOrderIndex_LoadBillDto, LoadBillInputDto>(mapper);
            }
            catch
            {
                throw new System.Exception("单据不存在或者被删除！");
            }
        }

        /// <summary>
        /// 业务流水号获取
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 【弹出自定义类型后】根据主键查询自定义详细信息
        /// </summary>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>        
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        /// <summary>
        /// 中止
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="ID"></param>
        /// <param name="Reason"></param>
        /// <returns></returns>
        [WebMethod]
        public string StopBill(long BillNumberID, long ID, string Reason)
        {
            // Each call opens and disposes its own database context. No transaction is started
            // here, so the procedure decides its own atomicity.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int intRes = 0;
                try
                {
                    string billcode = string.Empty;
                    var dbParams = new SqlDbParameters();
                    dbParams.Add("@BillNumberID", BillNumberID);
                    dbParams.Add("@ID", ID);
                    dbParams.Add("@Reason", Reason);
                    dbParams.Add("@OperatorID", SessionManager.EID);
                    dbParams.Add("@ip", BillOperationLogHandler.GetIP());
                    // The procedure's return value picks the message. The operator and client IP
                    // are passed so the procedure can record who stopped the bill.
                    intRes = dbContext.ExecuteReturnValueProcedure("Gp_StopSubcontractPlanBill", dbParams);
                    // -4 means the plan already has issued subcontract tasks.
                    if (intRes == -4) return "系统不允许中止已下达委外加工任务的委外加工计划单";
                    switch (intRes)
                    {
                        case 1: return "计划单已被引用不允许中止！";
                        case 2: return "计划单已是中止订单，不用再中止！";
                        case 3: return "计划单已完成，不用再中止！";
                    }

                    // An empty string tells the client the stop succeeded. Any code not matched
                    // above, such as 0 or 5, also returns empty.
                    return "";
                }
                catch (System.Exception ex)
                {
                    // Exceptions are not thrown to the client. The exception message is returned
                    // in place of a result, and the client cannot tell it apart from the messages
                    // above.
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// 解除中止
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public string FreeStopBill(int BillNumberID, long ID)
        {
            // BillNumberID is an int here, unlike the long used by StopBill and the other methods.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int intRes = 0;
                try
                {
                    string billcode = string.Empty;
                    var dbParams = new SqlDbParameters();
                    dbParams.Add("@BillNumberID", BillNumberID);
                    dbParams.Add("@ID", ID);
                    dbParams.Add("@OperatorID", SessionManager.EID);
                    dbParams.Add("@ip", BillOperationLogHandler.GetIP());
                    intRes = dbContext.ExecuteReturnValueProcedure("Gp_FreeStopSubcontractPlanBill", dbParams);
                    // Only return code 4, meaning the plan is not stopped, has its own message.
                    // Every other code is reported as success with an empty string.
                    if (intRes == 4) return "非已中止计划单，无法解除中止！";
                    return "";
                }
                catch (System.Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// 反审核
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo ReturnAudit(long billnumberID)
        {
            // The result is shaped by ResultInfo: a failure carries the procedure's message, an
            // error carries the exception message, and success carries a fixed text.
            ResultInfo resultInfo = new ResultInfo();
            try
            {
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var dbParams = new SqlDbParameters();
                    dbParams.Add("@BillNumberID", billnumberID);
                    // The procedure is given SUBCONTRACT_TASKBILL_VCHTYPE and IfAudit 0. The log
                    // call below uses the same type.
                    dbParams.Add("@billtype", BillType.SUBCONTRACT_TASKBILL_VCHTYPE);
                    dbParams.Add("@IfAudit", 0);
                    // Both outputs are declared before execution so the procedure can fill them.
                    // They are read back from dbParams after the call.
                    dbParams.AddOutParams("@intReturn", 0, DbType.Int32);
                    dbParams.AddOutParams("@strMsg", "", DbType.String);
                    dbContext.ExecuteNonQueryProcedure("GP_SubContractPlanBill_ReturnAudit", dbParams);
                    // A nonzero @intReturn ends the method with the procedure's own message, and
                    // no operation log is written.
                    var intRes = dbParams.Get<int>("@intReturn");
                    if (intRes != 0)
                    {
                        var strMSg = dbParams.Get<string>("@strMsg");
                        resultInfo.Failure(strMSg);
                        return resultInfo;
                    }
                }

                // Logging runs outside the database context, so a failure here reaches the catch
                // and is reported as an error even though the reversal already happened.
                BillOperationLogHandler.RecordBillOperationLog(billnumberID, (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE,
                      "dbo.Bill_SubcontractOrderIndex", true, BillOperationType.ReverseAudit);
                // Reached only after the procedure returned 0 and the log was recorded.
                resultInfo.Success("反审核操作成功!");
                return resultInfo;
            }
            catch (System.Exception ex)
            {
                // The exception is logged on the server before its message is returned, so no
                // exception reaches the client.
                IocInstance.Log.Error(ex);
                resultInfo.Error(ex.Message);
                return resultInfo;
            }
        }

        /// <summary>
        /// 单据保存后UI刷新
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public SubcontractPlanOrderIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // The refreshparams argument is not read. The result comes from NewBill, so after a
            // save the page gets a fresh bill built from the page's BillNumberId instead of the
            // saved bill.
            var billManager = Resolve<ISelfMadeBillManager>();
            var loadParams = new LoadBillInputDto() { BillNumberID = pageParams.BillNumberId, BillType = BillTypes };
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(loadParams, BillTypes);
            return billManager.NewBill<SubcontractPlanOrderIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }

        /// <summary>
        /// 获取纳税人信息
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            // Pass-through. The bid and eid values go to PublicAppService unchanged.
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 获取基本资料Title值
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            // Returned as object, so the shape of the result is whatever PublicAppService gives
            // for this type string.
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 获取仓库的单头字段
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            // The bill type is taken from the argument, not from BillTypes, so the caller picks
            // whose header fields come back.
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 更新单据助记信息
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            // Pass-through. The returned BillAssist is the one built by PublicAppService.
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 按主集页新增时加载模块
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public SubcontractPlanOrderIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            // The param argument is not read. BillNumberID is fixed at 0, so the new bill does not
            // depend on the bill the page currently shows.
            var billManager = Resolve<ISelfMadeBillManager>();
            var loadParams = new LoadBillInputDto() { BillNumberID = 0, BillType = BillTypes };
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(loadParams, BillTypes);
            return billManager.NewBill<SubcontractPlanOrderIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }

        /// <summary>
        /// 获取上一张/下一张/第一张/最后一张单据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Defaults: billNumberID -1 and "falg" 1 when absent. The key names must match what
            // the client sends, including the "falg" spelling.
            var billnumberID = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            // IsIni is read without an explicit default, unlike the two keys above.
            var isInit = param.GetValue<bool>("IsIni");
            // The navigation query always uses this page's BillTypes, whatever the client sends.
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billnumberID, falg, isInit);
        }

        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="billcode"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo DeleteBill(long billnumberid, int billtype, string billcode)
        {
            ResultInfo result = new ResultInfo();
            // The billtype argument is overwritten, so deletion and history always use this page's
            // bill type.
            billtype = (int)BillTypes;
            BillDeleteService commonService = new BillDeleteService();
            // The existence check runs before the rights check, so a bill that is already gone
            // reports SUCCESS even to an operator without the delete right.
            if (!commonService.IfBillExist(billnumberid, billtype))
            {
                result.Msg = "该单据不存在或已被删除，请确认后重试！";
                // A bill that is already gone is treated as deleted, not as an error.
                result.Code = "SUCCESS";
                return result;
            }
            if (!LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL_DELETE)
            {
                result.Code = "ERROR";
                result.Msg = "单据删除失败，没有“委外加工计划删除”的权限！";
                return result;
            }

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // The history insert and the delete procedure share this transaction. Any
                    // nonzero return rolls back the history row together with the delete.
                    dbContext.BeginTransaction();
                    #region 记录删除日志

                    // The history record is written before the delete runs, while the bill still
                    // exists, and it is passed the same context so it joins the transaction.
                    commonService.InsertHistoryBill(billnumberid, billtype, billcode, 0, 0, SessionManager.EID,
                        dbContext);

                    #endregion 记录删除日志
                    string strRes = string.Empty;
                    var dbParams = new SqlDbParameters();
                    dbParams.Add("@billnumberid", billnumberid);
                    dbParams.Add("@billtype", billtype);
                    dbParams.Add("@OperatoreId", SessionManager.EID);
                    dbParams.Add("@Ip", BillOperationLogHandler.GetIP());
                    // The procedure returns 0 on success, -1 when a task bill references the plan,
                    // and -2 when an MRP bill does; anything else is a generic failure.
                    var intRetval = dbContext.ExecuteReturnValueProcedure("Gp_DelManufactureOrderBill", dbParams, dbContext.Transaction);
                    // Only return 0 commits. For example, a plan referenced by a task bill returns
                    // -1 and the delete is rolled back.
                    if (intRetval == 0)
                    {
                        result.Msg = "单据删除成功！";
                        result.Code = "SUCCESS";
                        dbContext.Commit();
                    }
                    else if (intRetval == -1)
                    {
                        dbContext.Rollback();
                        result.Code = "ERROR";
                        result.Msg = "单据已被任务单引用，不能删除！";
                    }
                    else if (intRetval == -2)
                    {
                        dbContext.Rollback();
                        result.Code = "ERROR";
                        result.Msg = "单据已被MRP单引用，不能删除！";
                    }
                    else
                    {
                        dbContext.Rollback();
                        result.Code = "ERROR";
                        result.Msg = "单据删除失败！";
                    }
                    return result;
                }
                catch (System.Exception ex)
                {
                    // Any exception rolls back both steps. The client gets only the generic
                    // failure text, and the details go to the log.
                    dbContext.Rollback();
                    result.Code = "ERROR";
                    result.Msg = "单据删除失败！";
                    Log.Error(ex.Message, ex);

                    return result;
                }
            }
        }
    }
}
