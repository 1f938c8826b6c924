/*
 * Serves the self-made dispatch bill page and its web methods. Initialize puts into Context either
 * a stored bill, a bill built from production tasks or a blank template, along with setting flags.
 * The save and audit methods wrap a DTO in a bill-type mapper and pass it to ISelfMadeBillManager.
 * The mobile app entry points first fill tenant, code, maker and department from the database.
 * Downstream hand-over, receive, ticket and quality bills are built by
 * SelfMadeDispatchDomainService. LoadBillToApp merges a bill with its related ticket, hand-over
 * and receive rows for the app.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using AutoMapper;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Newtonsoft.Json;
using TelriDor;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeDispatchIndex;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.MiniProgram;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeDispatch
{
    /// <summary>
    /// Callers must be logged in, and access is checked by SelfMadeDispatchBillLimitValidator
    /// against the SeePage power item. Page input arrives as SelfMadeDispatchBillPageParams and is
    /// read through pageParams.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SelfMadeDispatchBillLimitValidator), SelfMadeDispatchBillPagePowerItem.SeePage)]
    public class SelfMadeDispatchBill : BillBaseController<SelfMadeDispatchBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// Built in the constructor and used only to get product image URLs for rows whose WithPic
        /// is 1.
        /// </summary>
        protected BillUISearchUtil billUISearchUtils;

        /// <summary>
        /// Shared service for bill codes, stock quantities, grid rights, neighbouring bills and
        /// bill assists.
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Dispatch application service, used for task-generated bills and bill-code generation.
        /// Several methods declare a local ISelfMadeBillManager with this same name, so inside them
        /// the bare name means the manager and this.appSerivce means the property.
        /// </summary>
        public ISelfMadeDispatchAppService appSerivce { get; }

        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();

        public SelfMadeDispatchBill()
        {
            // Both services are resolved once per page instance. Every web method on this instance
            // then uses the same objects.
            PublicAppService = Resolve<IPublicAppService>();
            billUISearchUtils = new BillUISearchUtil();
            appSerivce = Resolve<ISelfMadeDispatchAppService>();
        }

        /// <summary>
        /// Fills Context for the first render. Context["Bill"] holds the bill the page starts from,
        /// and the remaining keys hold setting flags the page reads.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Defaults to false and becomes true only on the task-generation path, where it
            // follows the formula-recalculation setting.
            Context["FirstRefreshFormula"] = false;
            // This local manager shadows the appSerivce property. Loading and new-bill creation
            // use the manager, while the task branch reaches the property through this.
            var appSerivce = Resolve<ISelfMadeBillManager>();

            // The same input, carrying the page's BillNumberId and the fixed bill type, serves
            // both LoadBill and NewBill.
            DefaultLoadBillObjectMapper<LoadBillInputDto> data = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = BillTypes }, BillTypes);
            // Branch rules: an id above zero with ModifyAuditBill 0 loads the stored bill. With
            // ModifyAuditBill 1, Context["Bill"] is never set. Any other ModifyAuditBill value,
            // for example id 15 with ModifyAuditBill 2, takes the second branch and builds a task
            // or new bill even though the id is positive.
            if (pageParams.BillNumberId > 0 && pageParams.ModifyAuditBill == 0)
            {
                Context["Bill"] = appSerivce.LoadBill<SelfMadeDispatchBillIndex_LoadBillDto, LoadBillInputDto>(data);
            }
            else if (pageParams.ModifyAuditBill != 1)
            {
                // Task generation passes the three task identifier strings from the page
                // parameters unchanged.
                if (pageParams.IsTaskGenBill)
                {
                    // Only task-built bills ask the page to recalculate formulas on first load.
                    Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                    Context["Bill"] = this.appSerivce.TaskGenDispatchBill(pageParams.TaskBillnumberId, pageParams.TaskProductDetailId, pageParams.TaskRelativeProductRowIds);
                }
                else
                {
                    Context["Bill"] = appSerivce.NewBill<SelfMadeDispatchBillIndex_LoadBillDto, LoadBillInputDto>(data);
                }
            }

            // The flags below are read from limit and user settings. Goods numbers need both the
            // setting and the costing check from PublicAppService.
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            Context["isUseDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // Self-made quality control is offered only when the setting is on and the version
            // check returns false. The float variant further requires double units.
            bool activeAllowQC = UserConfigSetting.AllowSelfMadeQC && !VersionInfo.IsS1Version();
            Context["allowselfmadeqc"] = activeAllowQC;
            Context["allowselfmadeqcFloat"] = activeAllowQC && UserConfigSetting.DoubleUnit;
        }

        /// <summary>
        /// Fixed bill type, used in every mapper, load input, operation-log call, record query and
        /// stored-procedure call in this class.
        /// </summary>
        public BillType BillTypes
        {
            get
            {
                return BillType.SELFMADE_DISPATCHBILL_VCHTYPE;
            }
        }

        /// <summary>
        /// Turns the stored grid rights for configParams.ConfigID and the current EID into column
        /// settings. Column 0 of each row is the field name and column 1 is the status. Status 0
        /// hides the field, 1 makes it visible and editable, and 2 makes it visible and read-only.
        /// An empty status or any other number leaves that field out. For example, the row ("Qty",
        /// "2") yields Qty visible and read-only. With no rows, an empty collection is returned.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection res = new FxGridColumnsConfigCollection();

            DataTable dataTable = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            if (dataTable.Rows.Count > 0)
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    string fieldName = dataTable.Rows[i][0].ToString();
                    string fieldValue = dataTable.Rows[i][1].ToString();

                    if (!string.IsNullOrEmpty(fieldValue))
                    {
                        // A non-empty status that is not an integer makes Convert.ToInt32 throw,
                        // which ends the whole call.
                        int fieldSts = Convert.ToInt32(fieldValue);

                        if (fieldSts == 0)
                        {
                            res.AddVisible(fieldName, false);
                        }
                        else if (fieldSts == 1)
                        {
                            res.Add(fieldName, DatafieldStatus.Visible, DatafieldStatus.Editable);
                        }
                        else if (fieldSts == 2)
                        {
                            res.Add(fieldName, DatafieldStatus.Visible, DatafieldStatus.ReadOnly);
                        }
                    }
                }
            }

            return res;
        }

        #region 表格配置
        /// <summary>
        /// Returns a fresh NewBill result for the fixed bill type, built from the page's
        /// BillNumberId. The refreshparams argument does not affect the result.
        /// </summary>
        [WebMethod]
        public SelfMadeDispatchBillIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            var appSerivce = Resolve<ISelfMadeBillManager>();
            DefaultLoadBillObjectMapper<LoadBillInputDto> data = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = BillTypes }, BillTypes);
            return appSerivce.NewBill<SelfMadeDispatchBillIndex_LoadBillDto, LoadBillInputDto>(data);
        }
        /// <summary>
        /// Web save from the page. A zero TenantId is replaced with the session tenant, and
        /// CurrentEID is always set to the session user before the manager saves.
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SelfMadeDispatchBillIndex_SaveDto dto)
        {
            var appSerivce = Resolve<ISelfMadeBillManager>();
            if (dto.TenantId == 0)
                dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;

            DefaultBillObjectMapper<SelfMadeDispatchBillIndex_SaveDto> data = new DefaultBillObjectMapper<SelfMadeDispatchBillIndex_SaveDto>(dto, BillTypes);

            var res = appSerivce.Save<SelfMadeDispatchBillIndex_SaveDto>(data);
            return res;
        }
        /// <summary>
        /// 根据提供的信息保存调度单
        /// </summary>
        /// <param name="EID"></param>
        /// <param name="aguid"></param>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput SaveBillByApp(int EID, string aguid, string bill)
        {
            // App entry point: the bill arrives as a JSON string. EID names the acting user and
            // aguid names the account set, since no session tenant is used here.
            var dto = JsonConvert.DeserializeObject<SelfMadeDispatchBillIndex_SaveDto>(bill);
            var appSerivce = Resolve<ISelfMadeBillManager>();

            // The log operation is fixed before saving. An existing id (above zero) is logged as
            // Modify and anything else as Add.
            BillOperationType operate = (dto.BillNumberID > 0 ? BillOperationType.Modify : BillOperationType.Add);
            #region 设置当前登录账套
            // Looks up the tenant from the master account list by AGUID. If no row matches,
            // QueryFirstOrDefault gives 0 as the TenantId.
            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                SqlDbParameters paramaters = new SqlDbParameters();
                paramaters.Add("@AGUID", aguid);
                dto.TenantId = db.QueryFirstOrDefault<int>("SELECT ID From FMD_AccountList Where AGUID = @AGUID", paramaters);
            }
            #endregion

            // New bills get today's date, a code generated for that date with SID 2 through the
            // dispatch service, and the calling EID as maker. Existing bills keep their own
            // values.
            if (dto.BillNumberID <= 0)
            {
                dto.BillDate = DateTime.Now.FormatCN();
                var params2 = new GetBillCodeEntity();
                params2.BillType = dto.BillType;
                params2.BillNumberID = dto.BillNumberID;
                params2.BillDate = dto.BillDate;
                params2.SID = 2;
                var newBillCode = this.appSerivce.GetBillCode(params2);
                dto.BillCode = newBillCode;
                dto.Maker = EID;
            }
            // Fixed import type -900, also used by AuditBillByApp. Every app save carries the
            // calling EID as current user.
            dto.ImportType = -900;
            dto.CurrentEID = EID;
            // An empty maker name falls back to a fixed default, an unset SID becomes 2, and the
            // branch name is always overwritten with a fixed default.
            if (string.IsNullOrEmpty(dto.MakerName))
                dto.MakerName = "制单人";
            if (dto.SID == 0)
                dto.SID = 2;
            dto.SFullName = "默认分支机构";
            // Department id and name come from the department of the bill's employee (dto.EID),
            // not from the calling EID. The first matching row is used.
            using (var db2 = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters db2Params = new SqlDbParameters();
                db2Params.Add("@EID", dto.EID);
                var dr = db2.SelectFirstRow("select A.did,A.fullname From Bas_Department A inner join Bas_Employee B ON A.DID = B.DID where B.EID = @EID ", db2Params);
                dto.DID = dr.GetValue<int>("did");
                dto.DFullName = dr.GetValue<string>("fullname");
            }


            // Each row's __RowIndex is set to its position in the list, found with IndexOf, and
            // each row takes the header SID. Procedure-flow rows are numbered the same way in
            // their own list.
            dto.Details.ForEach(item =>
            {
                item.__RowIndex = dto.Details.IndexOf(item);
                item.SID = dto.SID;
            });

            dto.ProcedureFlows.ForEach(item =>
            {
                item.__RowIndex = dto.ProcedureFlows.IndexOf(item);
                item.SID = dto.SID;
            });

            DefaultBillObjectMapper<SelfMadeDispatchBillIndex_SaveDto> data = new DefaultBillObjectMapper<SelfMadeDispatchBillIndex_SaveDto>(dto, BillTypes);

            // Save goes through the same manager as the web Save, after all the defaults above are
            // in place.
            var res = appSerivce.Save<SelfMadeDispatchBillIndex_SaveDto>(data);

            // The operation log is written only when the result has no errors and its Result
            // reports WithOk. A failed save returns its errors unlogged.
            if (res.Errors == null || res.Errors.Count == 0)
            {
                if (res.Result != null && res.Result.Type == MsgType.WithOk)
                {
                    //操作日志
                    BillOperationLogHandler.RecordBillOperationLog(res.Result.BillNumberid, (int)BillTypes, "dbo.Bill_SelfMadeDispatchIndex", true, operate);
                }
            }
            return res;
        }
        /// <summary>
        /// App entry point that saves and audits in one call. Tenant comes from the session, the
        /// bill is marked audited by the calling EID at the current time, and the other defaults
        /// match SaveBillByApp.
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.AuditedPass)]
        public BillResultOutput AuditBillByApp(int EID, string aguid, string bill)
        {
            var dto = JsonConvert.DeserializeObject<SelfMadeDispatchBillIndex_SaveDto>(bill);
            var appSerivce = Resolve<ISelfMadeBillManager>();

            dto.TenantId = SessionManager.TenantId;
            if (dto.BillNumberID <= 0)
            {
                dto.BillDate = DateTime.Now.FormatCN();
                var params2 = new GetBillCodeEntity();
                params2.BillType = dto.BillType;
                params2.BillNumberID = dto.BillNumberID;
                params2.BillDate = dto.BillDate;
                params2.SID = 2;
                var newBillCode = this.appSerivce.GetBillCode(params2);
                dto.BillCode = newBillCode;
                dto.Maker = EID;
            }
            dto.ImportType = -900;
            dto.CurrentEID = EID;
            // These flags are set before the save, so the manager receives a bill that is already
            // audited.
            dto.IfAudit = 1;
            dto.AuditTime = DateTime.Now;
            dto.Auditor = EID;
            if (dto.SID == 0)
                dto.SID = 2;
            if (string.IsNullOrEmpty(dto.MakerName))
                dto.MakerName = "制单人";
            dto.SFullName = "默认分支机构";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@EID", dto.EID);
                var dr = db.SelectFirstRow("select A.did,A.fullname From Bas_Department A inner join Bas_Employee B ON A.DID = B.DID where B.EID = @EID ", dbParams);
                dto.DID = dr.GetValue<int>("did");
                dto.DFullName = dr.GetValue<string>("fullname");
            }


            dto.Details.ForEach(item =>
            {
                item.__RowIndex = dto.Details.IndexOf(item);
                item.SID = dto.SID;
            });

            dto.ProcedureFlows.ForEach(item =>
            {
                item.__RowIndex = dto.ProcedureFlows.IndexOf(item);
                item.SID = dto.SID;
            });

            DefaultBillObjectMapper<SelfMadeDispatchBillIndex_SaveDto> data = new DefaultBillObjectMapper<SelfMadeDispatchBillIndex_SaveDto>(dto, BillTypes);

            var res = appSerivce.Save<SelfMadeDispatchBillIndex_SaveDto>(data);

            // On success the AuditedPass log is written. A hand-over bill is then always generated
            // with the fixed arguments 2, false, true and false, and its message is added to the
            // save message.
            if (res.Errors == null || res.Errors.Count == 0)
            {
                if (res.Result != null && res.Result.Type == MsgType.WithOk)
                {
                    //操作日志
                    BillOperationLogHandler.RecordBillOperationLog(res.Result.BillNumberid, (int)BillTypes, "dbo.Bill_SelfMadeDispatchIndex", true, BillOperationType.AuditedPass);

                    //自动生成派工领料单
                    var s = IocInstance.Resolve<SelfMadeDispatchDomainService>().CreateHandOverBill(res.Result.BillNumberid, dto.SID, SessionManager.TenantId, 2, false, true, false);
                    res.Result.Message += s.Result.Message;
                }
            }
            return res;
        }

        /// <summary>
        /// 异步变更保存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(SelfMadeDispatchBillIndex_SaveDto dto)
        {
            // Change save through ISelfMadeBillAuditingManager.Auditing rather than Save. It fills
            // TenantId and CurrentEID the same way as the web Save.
            var appSerivce = Resolve<ISelfMadeBillAuditingManager>();
            if (dto.TenantId == 0)
                dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            DefaultBillObjectMapper<SelfMadeDispatchBillIndex_SaveDto> data = new DefaultBillObjectMapper<SelfMadeDispatchBillIndex_SaveDto>(dto, BillTypes);

            var res = appSerivce.Auditing<SelfMadeDispatchBillIndex_SaveDto>(data);
            return res;
        }

        /// <summary>
        /// 同步保存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.AuditedPass)]
        public BillResultOutput Audit(SelfMadeDispatchBillIndex_SaveDto dto)
        {
            // Audits the bill by saving it with IfAudit 1 and the session user and time as
            // auditor. The mapper is built before these fields are assigned on the same dto.
            var appSerivce = Resolve<ISelfMadeBillManager>();
            DefaultBillObjectMapper<SelfMadeDispatchBillIndex_SaveDto> data = new DefaultBillObjectMapper<SelfMadeDispatchBillIndex_SaveDto>(dto, BillTypes);
            dto.IfAudit = 1;
            dto.AuditTime = DateTime.Now;
            dto.Auditor = SessionManager.EID;
            if (dto.TenantId == 0)
                dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            var res = appSerivce.Save<SelfMadeDispatchBillIndex_SaveDto>(data);
            // The follow-up steps run only for a WithOk result.
            if (res.Result != null && res.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithOk)
            {
                // A hand-over bill is built here only when AutoGenerateHandOverBill is 1. Its
                // message is appended to the result, and a notification packet for the bill is
                // then sent.
                if (UserConfigSetting.AutoGenerateHandOverBill == 1) //自动生成领料单
                {
                    var s = IocInstance.Resolve<SelfMadeDispatchDomainService>().CreateHandOverBill(res.Result.BillNumberid, dto.SID, SessionManager.TenantId, 2, false, true, false);
                    res.Result.Message += s.Result.Message;
                }
                new SendMessage().PacketData(res.Result.BillNumberid, (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE);
            }
            return res;
        }
        /// <summary>
        /// Reverses the audit in one database transaction. A stored procedure undoes the audit,
        /// dispatch quantities are written back on the same context, and the operation is logged.
        /// The result is FAILURE with a message when the procedure reports a nonzero code or
        /// anything throws.
        /// </summary>
        [WebMethod]
        /// <summary>
        /// 返审核
        /// </summary>
        /// <returns></returns>
        public ResultInfo ReturnAudit(long BillNumberID)
        {
            ResultInfo result = new ResultInfo();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    db.BeginTransaction();
                    SqlDbParameters instanceParam = new SqlDbParameters();
                    instanceParam.Add("@billNumberID", BillNumberID);
                    instanceParam.Add("@billType", (int)BillTypes);
                    // The output parameters start at 0 and an empty string. The procedure sets
                    // them to report its outcome.
                    instanceParam.AddOutParams("@intReturnValue", 0, DbType.Int32);
                    instanceParam.AddOutParams("@strMsg", "", DbType.String);
                    db.Execute("GP_SelfMadeDispatchBill_ReturnAudit", instanceParam, db.Transaction, null, CommandType.StoredProcedure);

                    //回写派工数量 v270新增
                    IocInstance.Resolve<SelfMadeDispatchDomainService>().WriteBackDispatchQty(BillNumberID, (int)BillTypes, db);

                    // The output code is read only after the write-back has run. A nonzero code
                    // rolls back the transaction and returns the procedure's message without
                    // logging.
                    int returnValue = instanceParam.Get<int>("@intReturnValue");
                    string errMsg = instanceParam.Get<string>("@strMsg");
                    if (returnValue != 0)
                    {
                        result.Code = "FAILURE";
                        result.Msg = errMsg;
                        db.Rollback();
                        return result;
                    }
                    // The ReverseAudit log is written before the commit, so it is in place when
                    // Success is returned.
                    BillOperationLogHandler.RecordBillOperationLog(BillNumberID, (int)BillTypes, "dbo.Bill_SelfMadeDispatchIndex", true, BillOperationType.ReverseAudit);
                    result.Success("");
                    db.Commit();
                    return result;
                }
                catch (Exception e)
                {
                    // Any exception is logged, rolled back and returned as FAILURE with the
                    // exception message, never rethrown.
                    IocInstance.Log.Error(e);
                    result.Code = "FAILURE";
                    result.Msg = e.Message;
                    db.Rollback();
                    return result;
                }
            }
        }
        /// <summary>
        /// Builds the revoke parameters from the bill's id and type plus the session user, and
        /// returns the auditing provider's result.
        /// </summary>
        [WebMethod]
        /// <summary>
        /// 反审核
        /// </summary>
        /// <param name="enity"></param>
        /// <returns></returns>
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SelfMadeDispatchBillIndex_SaveDto enity)
        {
            RevokeAuditParams param = new RevokeAuditParams();
            param.BillnumberID = enity.BillNumberID;
            param.BillType = enity.BillType;
            param.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(param);
        }
        #endregion
        /// <summary>
        /// Loads a stored bill by id through the same manager call that Initialize uses for
        /// existing bills.
        /// </summary>
        [WebMethod]
        public SelfMadeDispatchBillIndex_LoadBillDto LoadBill(long billnumberID)
        {
            var appSerivce = Resolve<ISelfMadeBillManager>();
            DefaultLoadBillObjectMapper<LoadBillInputDto> data = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = billnumberID, BillType = BillTypes }, BillTypes);
            return appSerivce.LoadBill<SelfMadeDispatchBillIndex_LoadBillDto, LoadBillInputDto>(data);
        }

        /// <summary>
        /// 生成派工领料单
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput CreateHandOverBill(long billnumberID, int SID, int DispatchGenerateType = 1)
        {
            //生成派工领料单界面参数
            var publicAppService = IocInstance.Resolve<IPublicAppService>();
            // Stores the generation options for this bill type and user in Sys_RecordInfo, keyed
            // by BillType and OPID (the session EID). The row is inserted when
            // GetBillPhysicalMemory returns null and updated otherwise. Every field other than SID
            // and DispatchGenerateType is written as 0.
            var commandText = "INSERT INTO Sys_RecordInfo (SID,BillType,OPID,DealBID,BID,EID,DID,CID,KInID,KOutID,PacketDiff,ARType,DispatchGenerateType) VALUES(@SID,@BillType,@OPID,@DealBID,@BID,@EID,@DID,@CID,@KInID,@KOutID,@PacketDiff,@ARType,@DispatchGenerateType)";
            if (publicAppService.GetBillPhysicalMemory(BillType.SELFMADE_DISPATCHBILL_VCHTYPE, SessionManager.EID) != null)
            {
                commandText = $@" 
                    update Sys_RecordInfo  set SID=@sid,DealBID=@DealBID,BID=@BID,EID=@EID,DID=@DID,CID=@CID,KInID=@KInID,KOutID=@KOutID,PacketDiff=@PacketDiff,ARType=@ARType,DispatchGenerateType=@DispatchGenerateType where BillType=@BillType and OPID=@OPID ";
            }

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@SID", SID);
                dbParams.Add("@BillType", (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE);
                dbParams.Add("@OPID", SessionManager.EID);
                dbParams.Add("@DealBID", 0);
                dbParams.Add("@BID", 0);
                dbParams.Add("@EID", 0);
                dbParams.Add("@DID", 0);
                dbParams.Add("@CID", 0);
                dbParams.Add("@KInID", 0);
                dbParams.Add("@KOutID", 0);
                dbParams.Add("@PacketDiff", 0);
                dbParams.Add("@ARType", 0);
                dbParams.Add("@DispatchGenerateType", DispatchGenerateType);
                db.Execute(commandText, dbParams);
            }
            // The domain service gets the session EID and tenant plus the chosen
            // DispatchGenerateType, with all three flags false.
            return IocInstance.Resolve<SelfMadeDispatchDomainService>().CreateHandOverBill(billnumberID, SessionManager.EID, SessionManager.TenantId, DispatchGenerateType, false, false, false);
        }

        /// <summary>
        /// 生成打开派工领料单
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput OpenHandOverBill(long billnumberID, int SID, int DispatchGenerateType = 1)
        {
            //生成派工领料单界面参数
            var publicAppService = IocInstance.Resolve<IPublicAppService>();
            // Writes the same Sys_RecordInfo options as CreateHandOverBill.
            var commandText = "INSERT INTO Sys_RecordInfo (SID,BillType,OPID,DealBID,BID,EID,DID,CID,KInID,KOutID,PacketDiff,ARType,DispatchGenerateType) VALUES(@SID,@BillType,@OPID,@DealBID,@BID,@EID,@DID,@CID,@KInID,@KOutID,@PacketDiff,@ARType,@DispatchGenerateType)";
            if (publicAppService.GetBillPhysicalMemory(BillType.SELFMADE_DISPATCHBILL_VCHTYPE, SessionManager.EID) != null)
            {
                commandText = $@" 
                    update Sys_RecordInfo  set SID=@sid,DealBID=@DealBID,BID=@BID,EID=@EID,DID=@DID,CID=@CID,KInID=@KInID,KOutID=@KOutID,PacketDiff=@PacketDiff,ARType=@ARType,DispatchGenerateType=@DispatchGenerateType where BillType=@BillType and OPID=@OPID ";
            }

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@SID", SID);
                dbParams.Add("@BillType", (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE);
                dbParams.Add("@OPID", SessionManager.EID);
                dbParams.Add("@DealBID", 0);
                dbParams.Add("@BID", 0);
                dbParams.Add("@EID", 0);
                dbParams.Add("@DID", 0);
                dbParams.Add("@CID", 0);
                dbParams.Add("@KInID", 0);
                dbParams.Add("@KOutID", 0);
                dbParams.Add("@PacketDiff", 0);
                dbParams.Add("@ARType", 0);
                dbParams.Add("@DispatchGenerateType", DispatchGenerateType);
                db.Execute(commandText, dbParams);
            }
            // Differs from CreateHandOverBill only in the last flag passed to the domain service,
            // which is true here.
            return IocInstance.Resolve<SelfMadeDispatchDomainService>().CreateHandOverBill(billnumberID, SessionManager.EID, SessionManager.TenantId, DispatchGenerateType, false, false, true);
        }

        /// <summary>
        /// 生成自制品入库单
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput CreateReceiveBill(long billnumberID)
        {
            // Builds the receive bill for this dispatch bill with 0 and false. OpenReceiveBill
            // adds null and true as further arguments.
            return IocInstance.Resolve<SelfMadeDispatchDomainService>().CreateReceiveBill(billnumberID, SessionManager.EID, 0, false);
        }

        /// <summary>
        /// 生成打开自制品入库单
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput OpenReceiveBill(long billnumberID)
        {
            return IocInstance.Resolve<SelfMadeDispatchDomainService>().CreateReceiveBill(billnumberID, SessionManager.EID, 0, false, null, true);
        }

        /// <summary>
        /// 生成自制品报工单
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput CreateTicketBill(long billnumberID)
        {
            // Builds the ticket bill with the session EID and tenant. OpenTicketBill adds null and
            // true as further arguments.
            return IocInstance.Resolve<SelfMadeDispatchDomainService>().CreateTicketBill(billnumberID, SessionManager.EID, SessionManager.TenantId, false);
        }

        /// <summary>
        /// 生成打开自制品报工单
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput OpenTicketBill(long billnumberID)
        {
            return IocInstance.Resolve<SelfMadeDispatchDomainService>().CreateTicketBill(billnumberID, SessionManager.EID, SessionManager.TenantId, false, null, true);
        }

        /// <summary>
        /// 生成打开质检单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput OpenPQSendBill(long billnumberID)
        {
            // Passes only the bill id; the domain service takes everything else from its own
            // lookups.
            return IocInstance.Resolve<SelfMadeDispatchDomainService>().CreatePQSendBill(billnumberID);
        }
        /// <summary>
        /// Passes the three identifier lists, as strings, unchanged to the dispatch service.
        /// </summary>
        [WebMethod]
        public SelfMadeDispatchBillIndex_LoadBillDto LoadTaskBill(string billnumberids, string productdetailids, string relativeproductrowids)
        {
            return appSerivce.LoadTaskBill(billnumberids, productdetailids, relativeproductrowids);
        }
        /// <summary>
        /// Returns a blank bill from NewBill with BillNumberID 0. The param argument does not
        /// affect the result.
        /// </summary>
        [WebMethod]
        public SelfMadeDispatchBillIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            var appSerivce = Resolve<ISelfMadeBillManager>();
            DefaultLoadBillObjectMapper<LoadBillInputDto> data = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = 0, BillType = BillTypes }, BillTypes);
            return appSerivce.NewBill<SelfMadeDispatchBillIndex_LoadBillDto, LoadBillInputDto>(data);
        }
        /// <summary>
        /// Builds the app view of one dispatch bill. ID is the dispatch detail row that the
        /// related-record queries filter on. Any failure is logged and replaced by an exception
        /// with a fixed message, so the caller never sees the original error.
        /// </summary>
        [WebMethod]
        public SelfMadeDispatchOrderIndex_LoadBillDtoToApp LoadBillToApp(long billnumberID, int ID)
        {
            try
            {
                var appSerivce = Resolve<ISelfMadeBillManager>();
                DefaultLoadBillObjectMapper<LoadBillInputDto> data = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = billnumberID, BillType = BillTypes }, BillTypes);
                // The loaded bill is wrapped in the app DTO, and related lists are attached to it
                // below.
                var model = new SelfMadeDispatchOrderIndex_LoadBillDtoToApp(appSerivce.LoadBill<SelfMadeDispatchBillIndex_LoadBillDto, LoadBillInputDto>(data));

                #region 相关报工记录
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters dbParams = new SqlDbParameters();
                    dbParams.Add("@billNumberID", billnumberID);
                    dbParams.Add("@ID", ID);
                    // Ticket rows come from two sources joined by UNION ALL: tickets sourced from
                    // a hand-over bill that came from this row's procedure flow, and tickets
                    // sourced directly from the procedure flow. Only tickets with IfAudit 1 or 4
                    // count, and the newest date, then highest id, comes first.
                    model.ticketDetails = db.Query<SelfMadeTicketDetailToApp>(@"
                        SELECT A.ID,A.BillNumberID,A.MReportQty,A.MConcessionQty,A.MQualifiedQty,A.EID,A.WorkGroupID,A.ReportHour,A.PricingType,A.ReportType,B.BillDate,B.BillCode,A.ProcedureID,P.FullName,
                        G.FullName as EFullName,H.FullName as WorkGroupFullName,I.FullName AS Unit
                        FROM Bill_SelfMadeTicketBill A
                        INNER JOIN Bill_SelfMadeTicketIndex B ON A.BillNumberID = B.BillNumberID AND A.BillType = B.BillType
                        INNER JOIN Bill_SelfMadeHandOverBill C ON A.FromBillNumberID = C.BillNumberID AND A.FromBillID = C.ID AND A.FromBillType = C.BillType
                        INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow D ON C.FromBillNumberID = D.BillNumberID AND C.FromBillID = D.ID AND C.FromBillType = D.BillType
                        INNER JOIN Bill_SelfMadeDispatchBill E ON D.BillNumberID = E.BillNumberID AND D.RelativeProductRowID = E.RelativeProductRowID
                        INNER JOIN Bas_Procedure P ON A.ProcedureId = P.ProcedureId
                        LEFT JOIN Bas_Employee G ON A.EID = G.EID
                        LEFT JOIN Bas_WorkGroup H ON A.WorkGroupID = H.WorkGroupID
                        LEFT JOIN Bas_Ptype_Unit I ON I.UID = A.MUID
                        Where E.ID = @ID AND B.IfAudit IN (1,4) 
                        UNION ALL
                        SELECT A.ID,A.BillNumberID,A.MReportQty,A.MConcessionQty,A.MQualifiedQty,A.EID,A.WorkGroupID,A.ReportHour,A.PricingType,A.ReportType,B.BillDate,B.BillCode,A.ProcedureID,P.FullName,
                        G.FullName as EFullName,H.FullName as WorkGroupFullName,I.FullName AS Unit
                        FROM Bill_SelfMadeTicketBill A
                        INNER JOIN Bill_SelfMadeTicketIndex B ON A.BillNumberID = B.BillNumberID AND A.BillType = B.BillType
                        INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow D ON A.FromBillNumberID = D.BillNumberID AND A.FromBillID = D.ID AND A.FromBillType = D.BillType
                        INNER JOIN Bill_SelfMadeDispatchBill E ON D.BillNumberID = E.BillNumberID AND D.RelativeProductRowID = E.RelativeProductRowID
                        INNER JOIN Bas_Procedure P ON A.ProcedureId = P.ProcedureId
                        LEFT JOIN Bas_Employee G ON A.EID = G.EID
                        LEFT JOIN Bas_WorkGroup H ON A.WorkGroupID = H.WorkGroupID
                        LEFT JOIN Bas_Ptype_Unit I ON I.UID = A.MUID
                        Where E.ID = @ID AND B.IfAudit IN (1,4) 
                        Order By BillDate desc,ID desc
                        ", dbParams).ToList();
                    // Hand-over rows tied to this row's procedure flows, each carrying the flow id
                    // as FromProcedureID.
                    model.handoverDetails = db.Query<SelfMadeHandOverDetailToApp>(@"
                        SELECT C.ID,C.BillNumberID,C.ReceiveQty,D.ID AS FromProcedureID
                        FROM Bill_SelfMadeHandOverBill C 
                        INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow D ON C.FromBillNumberID = D.BillNumberID AND C.FromBillID = D.ID AND C.FromBillType = D.BillType
                        INNER JOIN Bill_SelfMadeDispatchBill E ON D.BillNumberID = E.BillNumberID AND D.RelativeProductRowID = E.RelativeProductRowID
                        Where E.ID = @ID
                        ", dbParams).ToList();
                    // Receive product rows sourced from this dispatch row. Drafts and red-word
                    // bills are excluded.
                    var receiveDetails = db.Query<SelfMadeReceiveDetailToApp>(@"
                        SELECT B.BillDate,B.BillCode,A.BillNumberID,B.PostTime,A.Qty,A.FinishType,A.ProductType,A.PID,A.Remarks,P.FullName,B.Explain,A.ShareRate,A.KID,K.FullName as KFullName,A.UID,U.FullName AS Unit,P.UserCode,P.WithPic
                        FROM Bill_SelfMadeReceiveBill_Product A 
                        INNER JOIN Bas_Ptype P ON A.PID = P.PID
                        INNER JOIN Bill_SelfMadeIndex B ON A.BillNumberID = B.BillnumberID AND A.BillType = B.BillType 
                        INNER JOIN Bill_SelfMadeDispatchBill C ON A.FromBillNumberID = C.BillNumberID AND A.FromBillID = C.ID AND A.FromBillType = C.BillType
                        LEFT JOIN Bas_Stock K ON K.KID = A.KID
                        LEFT JOIN Bas_Ptype_Unit U ON U.UID = A.UID
                        Where B.Draft = 0 AND B.RedWord = 0 AND C.ID = @ID
                        ", dbParams).ToList();
                    // Groups the receive rows by BillNumberID, keeping the first row's header
                    // fields for each receive bill. Image URLs are filled for rows with WithPic 1
                    // along the way.
                    var receive = new List<SelfMadeReceiveBillToApp>();
                    foreach (var item in receiveDetails)
                    {
                        var r = receive.Find(t => t.BillNumberID == item.BillNumberID);
                        if (item.WithPic == 1)
                        {
                            item.ImageUrl = billUISearchUtils.GetImageUrl(item.PID);
                        }
                        if (r == null || r.BillNumberID <= 0)
                            receive.Add(new SelfMadeReceiveBillToApp()
                            {
                                BillNumberID = item.BillNumberID,
                                BillCode = item.BillCode,
                                Explain = item.Explain,
                                PostTime = item.PostTime,
                                Unit = item.Unit,
                                BillDate = item.BillDate
                            });
                    }
                    // Per receive bill, Qty is the sum of all its rows and the three totals split
                    // that sum by finish type. For example, rows of 5 qualified and 2 bad give Qty
                    // 7, ZPQty 5, CPQty 2 and FPQty 0.
                    foreach (var item in receive)
                    {
                        item.Details = receiveDetails.Where(t => t.BillNumberID == item.BillNumberID).ToList();
                        item.SubProducts = item.Details.Where(t => t.ProductType == 0).ToList();
                        item.Qty = item.Details.Sum(t => t.Qty);
                        item.ZPQty = item.Details.Where(t => t.FinishType == (int)SelfMadeUnFinishType.Qualified).Sum(t => t.Qty);
                        item.CPQty = item.Details.Where(t => t.FinishType == (int)SelfMadeUnFinishType.BadProduct).Sum(t => t.Qty);
                        item.FPQty = item.Details.Where(t => t.FinishType == (int)SelfMadeUnFinishType.Concession).Sum(t => t.Qty);
                        // The summary text lists at most the first two rows with ProductType 0, as
                        // "name: qty unit", separated by a comma. With none it is empty.
                        if (item.SubProducts != null && item.SubProducts.Count > 0)
                        {
                            item.SubProduct = item.SubProducts[0].FullName + ": " + item.SubProducts[0].Qty.ToTrimEnd() + item.SubProducts[0].Unit;
                            if (item.SubProducts.Count > 1)
                                item.SubProduct += "," + item.SubProducts[1].FullName + ": " + item.SubProducts[1].Qty.ToTrimEnd() + item.SubProducts[1].Unit;
                        }
                        else
                        {
                            item.SubProduct = "";
                        }
                    }
                    model.receiveDetails = receive;
                }
                #endregion
                // Image URLs for the bill's own detail rows are filled the same way.
                foreach (var item in model.Details)
                {
                    if (item.WithPic == 1)
                    {
                        item.ImageUrl = billUISearchUtils.GetImageUrl(item.PID);
                    }
                }
                return model;
            }
            catch (Exception e)
            {
                Log.Error(e.Message, e);
                throw new Exception("单据不存在或者被删除！");
            }
        }

        /// <summary>
        /// Builds an unsaved dispatch bill from task rows, the same call Initialize uses for
        /// task-generated pages.
        /// </summary>
        [WebMethod]
        public SelfMadeDispatchBillIndex_LoadBillDto TaskGenDispatchBill(string billnumberids, string productdetailids, string relativeproductrowids)
        {
            return appSerivce.TaskGenDispatchBill(billnumberids, productdetailids, relativeproductrowids);
        }

        #region 取基础数据

        /// <summary>
        /// Returns the selector load URL for any bill type given, not only this one.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 获取单据号码
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            // Generates a code through PublicAppService, not through the dispatch service used by
            // the app save paths.
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 批量商品的库存数量及虚仓的库存数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Returns stock quantities, including virtual-stock quantities, for all listed
            // products in one call. MultGoodsStocksQTY below returns the plain stock quantities.
            return PublicAppService.MultGoodsAllStocksQTYAndVirtualAllStockQty(ptypeList);
        }
        /// <summary>
        /// 批量商品的库存数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {

            return PublicAppService.MultGoodsAllStocksQTY(ptypeList);
        }
        /// <summary>
        /// 通过单据类型查询上下单据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys default to id -1, direction flag 1 and IsIni false. They are passed
            // with the fixed bill type to find the neighbouring bill.
            var billNumberID = param.GetValue<long>("billNumberID", -1L);
            var falg = param.GetValue<int>("falg", 1);
            var isIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, isIni);
        }



        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            // Passes the bill assist request to PublicAppService and returns its result unchanged.
            return PublicAppService.GetBillAssist(billAssist);
        }
        #endregion
    }
}
