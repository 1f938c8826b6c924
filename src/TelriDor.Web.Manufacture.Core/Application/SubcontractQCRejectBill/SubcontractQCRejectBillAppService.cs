/*
 * Saves subcontract QC reject bills, either one at a time inside a database transaction or in
 * batches built from selected source detail rows, and loads draft or quality-check data to prefill
 * a bill. Batch generation runs in stages: a stored procedure returns the source rows, which are
 * grouped into a lookup; each group is split into bill inputs of at most a grid-size number of
 * details; each input gets a new bill code and is saved through the domain service; and the
 * per-bill outcomes become result messages. The single save and the batch save both run
 * PrepareData before mapping an input to the entity, so totals, maker and comment reach the
 * database. The domain service, calculator and public app service are resolved from the container
 * in the constructor and shared by every method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Config;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill.Dtos;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractQCReject;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using Castle.Core;
using TelriDor.Repository.Entitys.Bas;
using Castle.Core.Internal;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill
{
    /// <summary>
    /// The service name matches the bill type constant that the generation code below assigns to
    /// every new bill and detail.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    [IocServiceNamed("SUBCONTRACT_REJECTBILL_VCHTYPE")]
    public class SubcontractQCRejectBillAppService : BillBaseAppProvider, ISubcontractQCRejectBillAppService
    {
        /// <summary>
        /// Public bill service, used here to obtain bill codes.
        /// </summary>
        protected IPublicAppService appService;
        /// <summary>
        /// Maps bill inputs to entities and loaded source rows to bill details.
        /// </summary>
        private readonly IGalbeniaObjectMapper mapper;

        /// <summary>
        /// Performs the actual persistence, through Save for a single bill and GenerateSave for
        /// batches.
        /// </summary>
        public ISubcontractQCRejectBillDomainService _domainService { get; }

        public IPublicAppCaculator PublicAppCaculator { get; }

        protected BillAppUtils billAppUtils;

        /// <summary>
        /// Optional per-object value handler; Save skips it when it is null.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }


        /// <summary>
        /// Taken from the bill configuration; each method opens and disposes its own context from
        /// it.
        /// </summary>
        protected IDbContextFactory dbFactory;
        public SubcontractQCRejectBillAppService(IBillAppConfiguration billAppConfig
            , IGalbeniaObjectMapper objectMapper)
            : base(billAppConfig)
        {
            // These are resolved from the container rather than injected, so they must be
            // registered before this service is constructed.
            _domainService = IocManager.Resolve<ISubcontractQCRejectBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            appService = IocManager.Resolve<IPublicAppService>();
            // Built from members of the base class, which its constructor has already set up.
            billAppUtils = new BillAppUtils(Logger, defineManager, Configuration.DBFactory, session);
            mapper = objectMapper;
            dbFactory = billAppConfig.DBFactory;
        }

        /// <summary>
        /// Validates, prepares and maps the input, then saves it in one transaction; every
        /// exception is turned into a BillResultOutput rather than thrown to the caller.
        /// </summary>
        public BillResultOutput Save(SubcontractQCRejectBillInput input)
        {
            // The session employee id becomes the operator recorded in the domain entity context.
            int eid = SessionManager.EID;
            // An invalid input returns its own validation result without opening a database
            // context.
            if (!input.IsValid)
                return input.AsResult();
            try
            {
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                // Must run before mapping so the computed total, resolved maker and comment are
                // copied into the entity.
                PrepareData(input);
                var entity = mapper.Map<Bill_SubcontractQCRejectBillEntity>(input);
                using (var dbContext = dbFactory.Create())
                {
                    dbContext.BeginTransaction();
                    try
                    {
                        var domainEntity = new DomainEntityContext<Bill_SubcontractQCRejectBillEntity>(dbContext, entity, eid);
                        var result = _domainService.Save(domainEntity);
                        // The commit happens before the result is checked, so a null result from
                        // the domain service still commits and is then reported as a failure.
                        dbContext.Commit();
                        if (result != null)
                            return new BillResultOutput(result);
                        Logger.Error("单据保存失败，billcode：" + input.BillCode);
                        return BillResultOutput.Failed("单据保存失败！");
                    }
                    catch (BillHandleResultException ex)
                    {
                        // Rolls back and rethrows so the outer handlers below can turn the
                        // exception into a result.
                        dbContext.Rollback();
                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        dbContext.Rollback();
                        throw ex;
                    }
                }
            }
            catch (BillHandleResultException ex)
            {
                // This exception carries a handle result from the domain layer, which is returned
                // to the caller as is.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns a token; when it is non-empty it is appended to the failure
                // message as an exception id.
                string token = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(token) ? "异常ID：" + token : String.Empty));
            }
        }

        #region 批量生成
        [IgnoreValidation]
        public List<GenBillOutputPro> BatchSubcontractQCRejectBillGenerateSave(GenSubcontractQCRejectBillInput input)
        {
            // Loads and groups the selected source rows, builds bill inputs from them, saves those
            // inputs, and then adds failure entries for anything that could not be generated.
            var result = new List<GenBillOutputPro>();
            var loadDtoLookup = GetGenSubcontractQCRejectBillOutputIookup(input);

            var subcontractQCRejectBillInputs = new List<SubcontractQCRejectBillInput>();
            GenSubcontractQCRejectBillInput(input, loadDtoLookup, subcontractQCRejectBillInputs);
            // When no input was built, the message lists at most three distinct source bill codes;
            // for codes A, B, C and D it reads 单据编号：【A】，【B】，【C】等. The "等" depends on the detail
            // count rather than the distinct code count.
            if (subcontractQCRejectBillInputs.Count <= 0)
            {
                var message = "单据编号：";
                foreach (var item in input.Details.Select(s => s.BillCode).Distinct().Take(3).ToList())
                {
                    message += "【" + item + "】，";
                }
                // Drops the trailing full-width comma left by the loop.
                message = message.Remove(message.Length - 1);
                if (input.Details.Count() > 3)
                    message += "等";
                result.Add(new GenBillOutputPro() { Result = GenBillOutputStatus.Fail, data = message + "没有单据明细可生成委外加工拒收单，请重新选择后重试" });
                return result;
            }
            var batchResult = BatchSubcontractQCRejectBillGenerateSave(subcontractQCRejectBillInputs);
            result = GetGenSubcontractQCRejectBillResult(batchResult.MetaData);
            // With GenType 0 bills are grouped per source bill, so each source bill with no
            // generated input gets its own failure entry.
            if (input.GenType == 0)
            {
                var subcontractQCRejectBillInputLookup = subcontractQCRejectBillInputs.ToLookup(a => a.FromBillNumberID);
                foreach (var selfMadeQCRejectBillDetail in input.Details.GroupBy(a => a.BillNumberID))
                {
                    if (!subcontractQCRejectBillInputLookup.Contains(selfMadeQCRejectBillDetail.Key))
                    {
                        result.Add(new GenBillOutputPro() { Result = GenBillOutputStatus.Fail, data = "单据编号【" + selfMadeQCRejectBillDetail.FirstOrDefault().BillCode + "】没有数据可生成委外加工拒收单，请重新选择后重试" });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 批量生成委外加工拒收单-暂存
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        public BillBatchHandleResult BatchSubcontractQCRejectBillGenerateSave(List<SubcontractQCRejectBillInput> dtos)
        {
            // Uses the configuration's value handler, not the ValueHandler property that Save
            // uses.
            if (Configuration.ValueHandler != null)
            {
                foreach (var item in dtos)
                {
                    Configuration.ValueHandler.HandleObject(item);
                }
            }
            var eid = SessionManager.EID;
            var metaDatas = new List<BatchGenerateMetaData>();

            // Each input is saved separately through GenerateSave, so one failed bill does not
            // stop the rest, and its message is recorded in its metadata. The overall state
            // returned at the end is Success whatever the individual states are.
            foreach (var dto in dtos)
            {

                IList<Bill_SubcontractQCRejectBillEntity> entities = new List<Bill_SubcontractQCRejectBillEntity>();
                // Passes NeedUpdateCodeSeed true, so each generated bill gets a new code;
                // QCGenSubcontractQCRejectBill passes false for its code.
                dto.BillCode = appService.GetBillCode(new BillCodeDto
                {
                    BillType = dto.BillType,
                    BillDate = dto.BillDate,
                    DealBFullName = dto.DealBName,
                    SID = dto.SID,
                    DFullName = dto.DFullName,
                    BillnumberId = 0,
                    MakerName = dto.MakerName,
                    NeedUpdateCodeSeed = true,
                    EFullName = dto.EFullName,
                    EID = dto.EID
                });
                // An input without details stops the loop and returns a new result object that
                // carries none of the metadata collected so far.
                if (!dto.Details.Any())
                {
                    return new BillBatchHandleResult();
                }
                PrepareData(dto);
                var tempEntity = mapper.Map<Bill_SubcontractQCRejectBillEntity>(dto);
                entities.Add(tempEntity);

                var batchGenerateMetaData = new BatchGenerateMetaData
                {
                    BillCode = dto.BillCode
                };
                // The entity list always holds exactly this one entity.
                var batchHandelResult = _domainService.GenerateSave(entities, eid,
                    TelriDor.Web.Logger.BillOperationLog.BillOperationType.BatchGenBill);
                if (batchHandelResult.State == BillHandleState.Success)
                {
                    // Only the first returned BillNumberid is kept, matching the single entity
                    // that was saved.
                    batchGenerateMetaData.BillNumberID = batchHandelResult.BillNumberid.FirstOrDefault();
                }
                else
                {
                    batchGenerateMetaData.Message = batchHandelResult.Message;
                }
                batchGenerateMetaData.State = batchHandelResult.State;
                metaDatas.Add(batchGenerateMetaData);
            }
            return new BillBatchHandleResult
            {
                State = BillHandleState.Success,
                MetaData = metaDatas
            };
        }
        #endregion

        #region 私有方法
        private void PrepareData(SubcontractQCRejectBillInput input)
        {
            // TotalQty is the sum of the detail quantities. The comment below reads Details[0], so
            // this method needs at least one detail.
            input.TotalQty = input.Details.Sum(a => a.Qty);

            DealChecke(input);
            input.Comment = AutoCreateComment(input.Comment,input.DealBName, input.Details[0].FullName, input.EFullName);

        }
        /// <summary>
        /// 自动生成备注
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="dealbname"></param>
        /// <param name="fullname"></param>
        /// <param name="efullname"></param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string dealbname,string fullname,string efullname)
        {
            // Keeps a non-empty comment. When the comment is empty and AutoCreateResume is on,
            // builds one from the settlement unit, the first detail's name and the handler, for
            // example 从【X】拒收【Y】等：Z. Otherwise returns an empty string.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("从【{0}】拒收【{1}】等：{2}", dealbname, fullname,efullname);
            }
            if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }
        /// <summary>
        /// 人员核对
        /// </summary>
        /// <param name="dto"></param>
        private void DealChecke(SubcontractQCRejectBillInput dto)
        {
            // Runs only when a maker name is given; FetchCheckeId fills the id and name through
            // ref, and both are written back to the input.
            if (!string.IsNullOrEmpty(dto.MakerName))
            {
                var id = 0;
                var name = string.Empty;
                PublicAppCaculator.FetchCheckeId(dto.MakerName, ref id, ref name);
                dto.Maker = id;
                dto.MakerName = name;
            }
        }

        /// <summary>
        /// Returns null when every check passes, or an ERROR result for the first failed check, in
        /// the order null input, EID, DID, DealBID.
        /// </summary>
        private ResultOutput validatorData(SubcontractQCRejectBillInput entity)
        {
            var result = new ResultOutput();
            if (entity == null)
            {
                result.Code = "ERROR";
                // The null-conditional keeps this message from throwing when the input is null.
                result.Msg = $"单据编号【{entity?.BillCode}】不存在";
                return result;
            }
            if (entity.EID <= 0)
            {
                result.Code = "ERROR";
                result.Msg = $"单据编号【{entity.BillCode}】的经手人不能为空";
                return result;
            }
            if (entity.DID <= 0)
            {
                result.Code = "ERROR";
                result.Msg = $"单据编号【{entity.BillCode}】的部门不能为空";
                return result;
            }

            if (entity.DealBID <= 0)
            {
                result.Code = "ERROR";
                result.Msg = string.Format("单据编号【{0}】的结算单位不能为空", entity.BillCode);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Returns null on success; any exception from the account or bill-date checks becomes an
        /// ERROR result naming the bill code instead of propagating.
        /// </summary>
        private ResultOutput batchCommonDomainValidator(IDbContext dbContext, SubcontractQCRejectBillInput entity)
        {
            try
            {
                var _commonDomainValidator = new TelriDor.Web.BillPublicService.CommonDomain.CommonDomainValidator(dbContext);
                _commonDomainValidator.CheckAccountActived(session.TenantId);
                // The check uses the bill's subtype, bill date and bill type.
                _commonDomainValidator.CheckBillDateWhenStypeIndependentOpen(dbContext, entity.SID, false, entity.BillDate, false
                    , entity.BillType);
                return null;
            }
            catch (BillHandleResultException ex)
            {
                return new ResultOutput
                {
                    Code = "ERROR",
                    Msg = $"执行单据编号【{entity.BillCode}】的相关操作失败！失败原因：{ex.HandleResult.Message}"
                };
            }
            catch (Exception ex)
            {
                return new ResultOutput
                {
                    Code = "ERROR",
                    Msg = $"执行单据编号【{entity.BillCode}】的相关操作失败！失败原因：{ex.Message}"
                };
            }
        }
     
        /// <summary>
        /// Writes one bill operation log entry with the bill's key fields, the operation type and
        /// the session employee as operator; draft is always logged as true.
        /// </summary>
        private void writeBillLogs(TelriDor.Web.Logger.BillOperationLog.BillOperationType type, SubcontractQCRejectBillInput entity)
        {
            var inputDto = new HashObject();
            inputDto.Add("billnumberid", entity.BillNumberID);
            inputDto.Add("billtype", entity.BillType);
            inputDto.Add("billcode", entity.BillCode);
            inputDto.Add("billdate", entity.BillDate);
            inputDto.Add("dealbid", entity.DealBID);
            inputDto.Add("eid", entity.EID);
            inputDto.Add("did", entity.DID);
            inputDto.Add("operationtype", type);
            inputDto.Add("operateeid", SessionManager.EID);
            inputDto.Add("draft", true);
            inputDto.Add("ip", BillOperationLogHandler.GetIP());
            LogWrite.BillOperation(inputDto);
        }

        #region 批量生成
        /// <summary>
        /// 获取委外加工拒收单生成数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private ILookup<string, GenSubcontractQCRejectBillOutput> GetGenSubcontractQCRejectBillOutputIookup(GenSubcontractQCRejectBillInput input)
        {
            // Sends the selected details to the load procedure as a five-column table parameter
            // and groups the returned rows into a lookup keyed by the grouping rule.
            IEnumerable<GenSubcontractQCRejectBillOutput> baseOutputList;
            using (var db = dbFactory.Create())
            {
                var param = new SqlDbParameters();
                param.Add("@OperatorId", SessionManager.EID);
                param.Add("@BillType", input.BillType);

                var cols = new[] { "BillNumberId", "ID", "FailType", "FailBillID", "ShowOrder" };
                var dtTransFerInfo = new DataTable();
                foreach (var col in cols)
                {
                    dtTransFerInfo.Columns.Add(col);
                }

                // The ShowOrder column records each detail's selection position, counted from 0.
                int i = 0;
                foreach (var detail in input.Details)
                {
                    var dr = dtTransFerInfo.NewRow();
                    dr["BillNumberId"] = detail.BillNumberID;
                    dr["ID"] = detail.ID;
                    dr["FailType"] = detail.FailType;
                    dr["FailBillID"] = detail.FailBillID;
                    dr["showOrder"] = i;
                    i++;
                    dtTransFerInfo.Rows.Add(dr);
                }
                param.Add("@transferInfo", dtTransFerInfo);
                baseOutputList = db.Query<GenSubcontractQCRejectBillOutput>("Web_Subcontract_Transfer_GenLoad", param, null, true, 1200, CommandType.StoredProcedure);
            }
            // GenType 0 groups per source bill, with keys such as 1001_ followed by the bill type,
            // so each generated bill comes from one source bill.
            if (input.GenType == 0)
            {
                return baseOutputList.ToLookup(s => string.Format("{0}_{1}", s.BillNumberID, s.BillType));
            }

            // Other gen types build the key from DealBID, EID and DID in that fixed order,
            // whatever the scope order; scope "3,0" with DealBID 7 and EID 12 gives "7_12".
            var keys = GetGroupKey(input.GenScope);
            return baseOutputList.ToLookup(s =>
            {
                var groupKey = new List<int>(keys.Length);
                if (keys.Contains("dealbid"))
                {
                    groupKey.Add(s.DealBID);
                }

                if (keys.Contains("eid"))
                {
                    groupKey.Add(s.EID);
                }

                if (keys.Contains("did"))
                {
                    groupKey.Add(s.DID);
                }

                return string.Join("_", groupKey);
            });
        }

        /// <summary>
        /// 返回分组键
        /// </summary>
        /// <param name="genScope"></param>
        /// <returns></returns>
        private string[] GetGroupKey(string genScope)
        {
            // Maps each comma-separated scope code to a key: "0" to dealbid, "3" to eid, and any
            // other code to did, so "0,3,5" gives dealbid, eid, did.
            var scopes = genScope.Split(',');
            var keys = new string[scopes.Length];
            foreach (var scope in scopes)
            {
                var key = string.Empty;
                switch (scope)
                {
                    case "0":
                        {
                            key = "dealbid";
                            break;
                        }
                    case "3":
                        {
                            key = "eid";
                            break;
                        }
                    default:
                        {
                            key = "did";
                            break;
                        }
                }
                // Stores each key at its scope's position, so the keys keep the same order as the
                // scopes.
                keys[Array.IndexOf(scopes, scope)] = key;
            }
            return keys;
        }
        /// <summary>
        /// 委外加工拒收单批量生成汇总
        /// </summary>
        /// <param name="input"></param>
        /// <param name="loadDtoLookup"></param>
        /// <param name="subcontractQCRejectBillInputList"></param>
        private void GenSubcontractQCRejectBillInput(GenSubcontractQCRejectBillInput input, ILookup<string, GenSubcontractQCRejectBillOutput> loadDtoLookup, List<SubcontractQCRejectBillInput> subcontractQCRejectBillInputList)
        {
            // A grid count of 0 falls back to the user's maximum bill row count.
            var gridCount = input.GridCount;
            if (gridCount == 0)
            {
                gridCount = UserConfigSetting.BillMaxCount;
            }
            var keys = GetGroupKey(input.GenScope);

            foreach (var group in loadDtoLookup)
            {
                var key = group.Key;
                // Re-reads the same group by its key; its first row supplies the header fields.
                var item = loadDtoLookup[key];
                var defaultInput = item.FirstOrDefault();

                // The number of bills for this group; 45 rows with a grid count of 20 give 3 bills
                // of 20, 20 and 5 details.
                var count = Math.Ceiling(item.Count() / (decimal)(gridCount));
                for (var i = 0; i < count; i++)
                {
                    var subcontractQCRejectBillInput = new SubcontractQCRejectBillInput();
                    var details = new List<SubcontractQCRejectBillInputDetail>();
                    #region 基本信息
                    subcontractQCRejectBillInput.DealBID = defaultInput.DealBID;
                    subcontractQCRejectBillInput.DealBName = defaultInput.DealBName;
                    // GenType 0 copies the handler and department from the first source row.
                    // Otherwise the caller's EID or DID is used only when that field is not a
                    // grouping key and the caller's value is positive; with scope "0" and input
                    // EID 5, every bill gets handler 5.
                    if (input.GenType == 0)
                    {
                        subcontractQCRejectBillInput.EID = defaultInput.EID;
                        subcontractQCRejectBillInput.EFullName = defaultInput.EFullName;
                        subcontractQCRejectBillInput.DID = defaultInput.DID;
                        subcontractQCRejectBillInput.DFullName = defaultInput.DFullName;
                    }
                    else
                    {
                        subcontractQCRejectBillInput.EID = (keys.Contains("eid") || input.EID <= 0) ? defaultInput.EID : input.EID;
                        subcontractQCRejectBillInput.EFullName = (keys.Contains("eid")  || input.EID <= 0) ? defaultInput.EFullName : input.EFullName;
                        subcontractQCRejectBillInput.DID = (keys.Contains("did")  || input.DID <= 0) ? defaultInput.DID : input.DID;
                        subcontractQCRejectBillInput.DFullName = (keys.Contains("did")  || input.DID <= 0) ? defaultInput.DFullName : input.DFullName;
                    }



                    subcontractQCRejectBillInput.SID = (int)BillSubTypeEnum.DefectProduct;
                    subcontractQCRejectBillInput.BillType = BillType.SUBCONTRACT_REJECTBILL_VCHTYPE;
                    // BillNumberID -1 and Draft true describe a new unsaved draft dated now, with
                    // the session user as maker.
                    subcontractQCRejectBillInput.BillNumberID = -1;
                    subcontractQCRejectBillInput.ImportType = -888;
                    subcontractQCRejectBillInput.BillDate = DateTime.Now.FormatCN();
                    subcontractQCRejectBillInput.SID = UserInfoSetting.SID;
                    subcontractQCRejectBillInput.SFullName = UserInfoSetting.SFullName;
                    subcontractQCRejectBillInput.Maker = SessionManager.EID;
                    subcontractQCRejectBillInput.MakerName = SessionManager.UserName;
                    subcontractQCRejectBillInput.Draft = true;

                    // The header records only the first row's source bill, even when a group spans
                    // several source bills.
                    subcontractQCRejectBillInput.FromBillNumberID = defaultInput.BillNumberID;
                    subcontractQCRejectBillInput.FromBillType = defaultInput.BillType;
                    subcontractQCRejectBillInput.Comment = "";

                    #endregion
                    var ii = 0;
                    // Takes this bill's slice of the group, for example rows 20 to 39 when i is 1
                    // and the grid count is 20.
                    foreach (var data in item.Skip(i * gridCount).Take(gridCount))
                    {
                        var detail = mapper.Map<SubcontractQCRejectBillInputDetail>(data);
                        // Source ids move into the From fields and the detail's own ids are reset
                        // to 0; ShowOrder and __RowIndex restart at 0 for each bill.
                        detail.FromBillNumberID = (int)data.BillNumberID;
                        detail.FromBillType = data.BillType;
                        detail.FromBillID = data.ID;
                        detail.FromFailBillID = data.FailBillID;
                        detail.BillNumberId = 0;
                        detail.BillType = BillType.SUBCONTRACT_REJECTBILL_VCHTYPE;
                        detail.ID = 0;
                        detail.ShowOrder = ii;
                        detail.__RowIndex = ii;
                        details.Add(detail);
                        ii++;
                    }
                    subcontractQCRejectBillInput.Details = details;
                    subcontractQCRejectBillInputList.Add(subcontractQCRejectBillInput);

                }
            }
        }

        /// <summary>
        /// 生成委外加工拒收单结果
        /// </summary>
        /// <param name="metaData">批量生成保存结果</param>
        /// <returns></returns>
        private List<GenBillOutputPro> GetGenSubcontractQCRejectBillResult(object metaData)
        {
            var tempResult = new List<GenBillOutputPro>();
            // The metadata is expected to be the list built by the batch save, so it is cast with
            // as.
            var batchGenerateMetaDatas = metaData as List<BatchGenerateMetaData>;
            foreach (var batchGenerateMetaData in batchGenerateMetaDatas)
            {
                var temGen = new GenBillOutputPro();
                // A non-empty message marks that bill as failed and becomes the failure text.
                if (!string.IsNullOrWhiteSpace(batchGenerateMetaData.Message))
                {
                    temGen.Result = GenBillOutputStatus.Fail;
                    temGen.data = batchGenerateMetaData.Message;
                    tempResult.Add(temGen);
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(batchGenerateMetaData.Message))
                    {
                        temGen.IsOk = true;
                        temGen.Result = GenBillOutputStatus.Success;
                        temGen.data = batchGenerateMetaData.Message;
                    }
                    else
                    {
                        // A bill without a message is reported as a success naming its generated
                        // bill code.
                        temGen.IsOk = true;
                        temGen.data = "生成的委外加工拒收单单据编号为:【" + batchGenerateMetaData.BillCode + "】";
                        temGen.Result = GenBillOutputStatus.Success;
                    }
                    tempResult.Add(temGen);
                }
            }
            return tempResult;
        }

        #endregion

        /// <summary>
        /// 草稿单修改时，查询单据内容
        /// </summary>
        /// <param name="billNumberID">单据NumberId</param>
        /// <param name="billtype">单据类型</param>
        /// <returns></returns>
        public SubcontractQCRejectBillOutput LoadBill(long billNumberID, BillType billtype)
        {
            // Reads the draft header and then its details in the same context; a missing header
            // throws a MessageException instead of returning null.
            using (var dbContext = dbFactory.Create())
            {
                var param = new SqlDbParameters();
                param.Add("@billNumberID", billNumberID);
                // Both procedures receive the anonymous object with billNumberID and billtype.
                var result =
                    dbContext.Query<SubcontractQCRejectBillOutput>(
                        "[Web_Stat_SubcontractPQIndexDraftQuery]", new { billNumberID, billtype },
                        null, true, null, System.Data.CommandType.StoredProcedure).FirstOrDefault();
                if (result == null)
                {
                    throw new MessageException("单据不存在");
                }
                var details =
                    dbContext.Query<SubcontractQCRejectBillDetail>(
                        "[Web_Stat_SubcontractQCRejectBillDetailDraftQuery]", new { billNumberID, billtype }, null, true,
                        null, CommandType.StoredProcedure).ToList();
                result.Details = details;
                return result;
            }
        }
        /// <summary>
        /// 简易模式生成
        /// </summary>
        /// <param name="input">入参</param>
        /// <returns></returns>
        public SubcontractQCRejectBillOutput QCGenSubcontractQCRejectBill(LoadSubcontractQCBillInputDto input)
        {
            // Loads header and details from the QC bill, then overlays new-bill defaults for the
            // reject bill type: date, code, maker and subtype.
            var result = LoadQCBill(input);
            result.ImportType = -598;
            var billHeader = IocManager.Resolve<TelriDor.Web.BillPublicService.Common.IPublicAppService>().NewBill(TelriDor.Web.Models.BillType.SUBCONTRACT_REJECTBILL_VCHTYPE);
            result.BillDate = billHeader.BillDate.FormatDate("yyyy-MM-dd");
            result.BillCode = billHeader.BillCode;
            result.Maker = billHeader.Maker;
            result.MakerName = billHeader.MakerName;
            result.SID = billHeader.SID;
            result.ImportType = -888;

            // Recomputes the bill code from the loaded header with NeedUpdateCodeSeed false, where
            // the batch save passes true.
            result.BillCode = appService.GetBillCode(new BillCodeDto
            {
                BillType = result.BillType,
                BillDate = result.BillDate.FormatCN(),
                DealBFullName = result.DealBName,
                SID = result.SID,
                DFullName = result.DFullName,
                BillnumberId = 0,
                MakerName = result.MakerName,
                NeedUpdateCodeSeed = false,
                EFullName = result.EFullName,
                EID = result.EID
            });
            // The comment is built only when details exist, from the first detail's source bill
            // code and name plus the maker name.
            if (result.Details != null && result.Details.Count > 0)
            {
                var model = result.Details.First();
                result.Comment = string.Format("从委外加工质检单【{0}】生成【{1}】委外加工拒收单：{2}。", result.Details.First().FromBillCode, result.Details.First().FullName, result.MakerName);
            }
            return result;
        }

        /// <summary>
        /// 简易模式加载质检单
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public SubcontractQCRejectBillOutput LoadQCBill(LoadSubcontractQCBillInputDto dto)
        {
            // Resolves its own context factory from IocInstance rather than using dbFactory.
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // The selected detail ids are joined into one comma-separated string, so ids 5
                    // and 8 become "5,8".
                    var bid = string.Join(",", dto.Ids);
                    var result = new SubcontractQCRejectBillOutput();

                    // Reads the handler, department and settlement unit from the source bill with
                    // inner joins, so a missing employee, unit, department or subtype row returns
                    // no header.
                    result = dbContext.Queryable<SubcontractQCRejectBillOutput>()
                        .AS("dbo.Bill_SubcontractPQIndex")
                        .InnerJoin<EmployeeEntity>((a, b) => a.EID == b.EID)
                        .InnerJoin<BtypeEntity>((a, b, c) => a.DealBID == c.BID)
                        .InnerJoin<DtypeEntity>((a, b, c, d) => a.DID == d.DID)
                        .InnerJoin<TelriDor.Repository.Entitys.Bas.StypeEntity>((a, b, c, d, e) => a.SID == e.SID)
                        .Where(a => a.BillNumberID == dto.BillNumberId && (int)a.BillType == (int)dto.FromBillType.ToBillType())
                        .Select((a, b, c, d, e) => new SubcontractQCRejectBillOutput
                        {
                            EID = a.EID,
                            EFullName = b.FullName,
                            DID = a.DID,
                            DFullName = d.FullName,
                            DealBID = a.DealBID,
                            DealBName = c.FullName
                        }).First();
                    // A missing header or an empty detail list returns an empty output instead of
                    // throwing.
                    if (result == null)
                    {
                        return new SubcontractQCRejectBillOutput();
                    }
                    // Marks the loaded bill as a draft.
                    result.Draft = 1;
                    var param = new SqlDbParameters();
                    param.Add("@BillType", dto.FromBillType);
                    param.Add("@DetailID", bid);
                    var details =  dbContext.Query<SubcontractQCRejectBillDetail>("Gp_LoadUpBill_SubcontractQCBillRejectDetails", param, dbContext.Transaction, true, null, System.Data.CommandType.StoredProcedure).ToList();
                    if (details == null || details.Count <= 0)
                    {
                        return new SubcontractQCRejectBillOutput();
                    }
                    result.Details = details;
                    if (result.Details.Count > 0)
                    {
                        // Marks every detail as unsaved, with BillNumberID -1 and ID 0, matching
                        // the header set next.
                        result.Details.ToList().ForEach(item => { item.BillNumberID = -1; item.ID = 0; });
                    }
                    result.BillNumberID = -1;
                    result.BillType = BillType.SUBCONTRACT_REJECTBILL_VCHTYPE;
                    return result;
                }
                catch (Exception ex)
                {
                    // Any failure is rolled back and swallowed, and the caller gets an empty
                    // output.
                    dbContext.Rollback();
                    return new SubcontractQCRejectBillOutput();
                }
            }
        }
        #endregion
    }
}
