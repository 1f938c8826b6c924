/*
 * Handles rejection bills raised from production quality checks: it saves one bill, generates many
 * bills from selected check rows, and loads either a saved bill or a pre-filled draft. A single
 * save normalizes the input, maps it to an entity and has the domain service save it inside one
 * database transaction, turning exceptions into failure outputs. Batch generation loads the
 * selected rows through a stored procedure and groups them either per source bill or by workshop,
 * handler and department. It then splits each group into bills of at most a grid count of details
 * and saves each bill separately, reporting a message per bill.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys.Bas;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Session;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQCReject.Dtos;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeQCReject;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQCReject
{
    /// <summary>
    /// The interceptor runs parameter validation on this service's calls; methods marked
    /// IgnoreValidation, such as the batch generate entry point, opt out of it.
    /// </summary>
    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    [IocServiceNamed("SELFMADE_REJECTBILL_VCHTYPE")]
    public class SelfMadeQCRejectAppService : BillBaseAppProvider, ISelfMadeQCRejectAppService, ITransientDependency
    {
        /// <summary>
        /// Supplies bill codes for generated bills and for the draft built from a quality check.
        /// </summary>
        protected IPublicAppService appService;
        private readonly IGalbeniaObjectMapper mapper;
        protected BillAppUtils billAppUtils;
        protected IDbContextFactory dbFactory;
        /// <summary>
        /// Performs the actual save and generate-save of mapped entities; every write in this class
        /// goes through it.
        /// </summary>
        public ISelfMadeQCRejectBillDomainService _domainService { get; }

        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// Optional, settable handler used only by Save to fill null members before processing; the
        /// batch path uses Configuration.ValueHandler instead.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// Dependencies other than the mapper are resolved from the IoC container here, so the base
        /// constructor must already have set up IocManager, Logger, Configuration and session.
        /// </summary>
        public SelfMadeQCRejectAppService(
            IBillAppConfiguration billAppConfig,
            IGalbeniaObjectMapper objectMapper) : base(billAppConfig)
        {
            _domainService = this.IocManager.Resolve<ISelfMadeQCRejectBillDomainService>();
            this.PublicAppCaculator = this.IocManager.Resolve<IPublicAppCaculator>();
            appService = this.IocManager.Resolve<IPublicAppService>();
            billAppUtils = new BillAppUtils(Logger, defineManager, Configuration.DBFactory, session);
            mapper = objectMapper;
            dbFactory = billAppConfig.DBFactory;
        }

        /// <summary>
        /// The transaction covers only the domain save. Inner catches roll back and rethrow, and
        /// the outer catches turn a BillHandleResultException into its own handle result and any
        /// other exception into a generic failure with the logged error id.
        /// </summary>
        public BillResultOutput Save(SelfMadeQCRejectInput input)
        {
            int eid = SessionManager.EID;
            #region 检查

            // An invalid input returns its validation result right away, before any data is
            // changed or a connection is opened.
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            #endregion

            try
            {
                #region 处理空引用
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                #endregion

                #region 数据加工
                // Must run before mapping, because it fills TotalQty, the maker fields and the
                // comment that the entity copies.
                this.PrepareData(input);
                #endregion
                var entry = mapper.Map<Bill_SelfMadeQCRejectBillEntity>(input);
                using (var dbContext = dbFactory.Create())
                {
                    dbContext.BeginTransaction();
                    try
                    {
                        var context = new DomainEntityContext<Bill_SelfMadeQCRejectBillEntity>(dbContext, entry, eid);
                        var result = this._domainService.Save(context);
                        // The commit happens before the null check, so a null result from the
                        // domain service leaves whatever it wrote committed and only reports a
                        // failure.
                        dbContext.Commit();
                        if (result != null)
                        {
                            return new BillResultOutput(result);
                        }
                        else
                        {
                            this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                            return BillResultOutput.Failed("单据保存失败！");
                        }
                    }
                    catch (BillHandleResultException ex)
                    {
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
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                string errId = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                // The error id is appended only when the logger returns a non-empty one, so the
                // user can quote it.
                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(errId) ? "异常ID：" + errId : string.Empty));
            }
        }

        #region 生产质检退回生成相关

        [IgnoreValidation]
        public List<GenBillOutputPro> BatchSelfMadeQCRejectBillGenerateSave(GenSelfMadeQCRejectBillInput input)
        {
            var ret = new List<GenBillOutputPro>();
            #region 数据加载          
            var loadDtoLookup = GetGenSelfMadeQCRejectBillOutputIookup(input);
            #endregion

            #region 根据加工过后数据生成生产质检退回单

            var selfMadeQCRejectBillInputList = new List<SelfMadeQCRejectInput>();
            GenSelfMadeQCRejectBillInput(input, loadDtoLookup, selfMadeQCRejectBillInputList);

            #endregion

            // No group produced any input, so a single failure entry naming the selected bills is
            // returned and nothing is saved.
            if (selfMadeQCRejectBillInputList.Count <= 0)
            {
                string message = "单据编号：";
                // Takes up to three distinct bill codes, each bracketed and followed by a
                // separator. The last separator is then removed, so with codes A and B the text
                // ends with both codes and no trailing mark.
                foreach (string str in input.Details.Select(s => s.BillCode).Distinct().Take(3).ToList()) { message += ("【" + str + "】，"); }
                message = message.Remove(message.Length - 1);
                // The "and more" suffix depends on the number of detail rows, not distinct codes,
                // so four rows from two bills still add it.
                if (input.Details.Count() > 3)
                {
                    message += "等";
                }
                ret.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Fail,
                    data = message + "没有单据明细可生成生产质检退回单，请重新选择后重试"
                });
                return ret;
            }
            var result = this.BatchSelfMadeQCRejectBillGenerateSave(selfMadeQCRejectBillInputList);
            var results = GetGenSelfMadeQCRejectBillResult(result.MetaData);
            #region 检查有部分明细生成错误
            // Only in per-source-bill mode can a selected bill be matched to generated inputs by
            // FromBillNumberID. For example, selecting bills 11 and 12 when only 11 produced an
            // input adds a failure naming bill 12's code.
            if (input.GenType == 0)
            {
                var errorLookup = selfMadeQCRejectBillInputList.ToLookup(a => a.FromBillNumberID);
                foreach (var group in input.Details.GroupBy(a => a.BillNumberID))
                {
                    if (!errorLookup.Contains(group.Key))
                    {
                        results.Add(new GenBillOutputPro()
                        {
                            Result = GenBillOutputStatus.Fail,
                            data = "单据编号【" + group.FirstOrDefault().BillCode + "】没有数据可生成生产质检退回单，请重新选择后重试"
                        });
                    }
                }
            }
            #endregion
            return results;
        }


        /// <summary>
        /// 批量生成生产质检退回单
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        public BillBatchHandleResult BatchSelfMadeQCRejectBillGenerateSave(List<SelfMadeQCRejectInput> dtos)
        {
            if (this.Configuration.ValueHandler != null)
            {
                foreach (var item in dtos)
                {
                    this.Configuration.ValueHandler.HandleObject(item);
                }
            }

            var eid = SessionManager.EID;
            var metaData = new List<BatchGenerateMetaData>();
            foreach (var input in dtos)
            {
                IList<Bill_SelfMadeQCRejectBillEntity> entities = new List<Bill_SelfMadeQCRejectBillEntity>();
                // NeedUpdateCodeSeed is true here, unlike the draft preview in
                // QCGenSelfMadeQCRejectBill, because this code is used for a bill that is actually
                // saved.
                input.BillCode = this.appService.GetBillCode(new BillCodeDto()
                {
                    BillType = input.BillType,
                    BillDate = input.BillDate,
                    wfullname = input.WFullName,
                    SID = input.SID,
                    DFullName = input.DFullName,
                    BillnumberId = 0,
                    MakerName = input.MakerName,
                    NeedUpdateCodeSeed = true,
                    EFullName = input.EFullName,
                    EID = input.EID
                });

                #region 检查是否可以保存，检查明细
                // An input with no details ends the whole batch with an empty result that has no
                // metadata, and any inputs after it are never saved.
                if (!input.Details.Any())
                {
                    return new BillBatchHandleResult();
                }
                #endregion

                #region 数据加工
                this.PrepareData(input);
                #endregion

                var dto = mapper.Map<Bill_SelfMadeQCRejectBillEntity>(input);

                entities.Add(dto);
                var temp = new BatchGenerateMetaData()
                {
                    BillCode = input.BillCode
                };
                // Each call wraps a single entity, so BillNumberid holds at most the one id taken
                // below on success.
                var result = this._domainService.GenerateSave(entities, eid, BillOperationType.GenQCToSelfMadeRejectBill);
                if (result.State == BillHandleState.Success)
                {
                    temp.BillNumberID = result.BillNumberid.FirstOrDefault();
                }
                else
                {
                    temp.Message = result.Message;
                }
                temp.State = result.State;
                metaData.Add(temp);
            }
            return new BillBatchHandleResult()
            {
                State = BillHandleState.Success,
                MetaData = metaData,
            };
        }

        /// <summary>
        /// Fills the derived header fields in place. Details[0] is read for the comment, so the
        /// input must have at least one detail row.
        /// </summary>
        private void PrepareData(SelfMadeQCRejectInput input)
        {
            #region 计算总数
            // TotalQty is recomputed from the details, so a total sent by the client is discarded;
            // details with Qty 2 and 3 give 5.
            input.TotalQty = input.Details.Sum(a => a.Qty);

            #endregion

            #region 处理操作员
            this.DealChecke(input);
            #endregion
            // The first detail's FullName stands for all goods in the generated comment.
            input.Comment = this.AutoCreateComment(input.Comment, input.WFullName, input.Details[0].FullName, input.EFullName);
        }

        /// <summary>
        /// Returns a generated summary only when the comment is empty and the AutoCreateResume
        /// setting is on. Otherwise it keeps a non-empty comment or returns an empty string, so a
        /// null comment becomes empty.
        /// </summary>
        private string AutoCreateComment(string comment, string wfullname, string fullname, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return $"从【{wfullname}】拒收【{fullname}】等：{efullname}";
            }
            else if (!String.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }
        /// <summary>
        /// Replaces the maker's name with the id and name looked up by FetchCheckeId. A blank
        /// MakerName leaves both Maker and MakerName unchanged.
        /// </summary>
        private void DealChecke(SelfMadeQCRejectInput input)
        {
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                var id = 0;
                var checkername = string.Empty;
                this.PublicAppCaculator.FetchCheckeId(input.MakerName, ref id, ref checkername);
                input.Maker = id;
                input.MakerName = checkername;
            }
        }
        /// <summary>
        /// Returns the first failed header rule as an ERROR result, or null when all of them pass.
        /// The rules are checked in order: bill present, then handler, department and workshop ids
        /// above zero.
        /// </summary>
        private ResultOutput validatorData(SelfMadeQCRejectBillOutput entity)
        {
            ResultOutput message = new ResultOutput();
            if (entity == null)
            {
                message.Code = "ERROR";
                // The entity is null, so no bill code exists and the placeholder is filled with an
                // empty string.
                message.Msg = string.Format("单据编号【{0}】不存在", string.Empty);
                return message;
            }
            if (entity.EID <= 0)
            {
                message.Code = "ERROR";
                message.Msg = string.Format("单据编号【{0}】的经手人不能为空", entity.BillCode);
                return message;
            }
            if (entity.DID <= 0)
            {
                message.Code = "ERROR";
                message.Msg = string.Format("单据编号【{0}】的部门不能为空", entity.BillCode);
                return message;
            }
            if (entity.WID <= 0)
            {
                message.Code = "ERROR";
                message.Msg = string.Format("单据编号【{0}】的车间不能为空", entity.BillCode);
                return message;
            }
            return null;
        }
        /// <summary>
        /// Null means both checks passed. A thrown BillHandleResultException or other exception is
        /// turned into an ERROR result naming the bill code and the reason, so callers get a value
        /// instead of an exception.
        /// </summary>
        private ResultOutput batchCommonDomainValidator(IDbContext dbContext, SelfMadeQCRejectBillOutput entity)
        {
            try
            {
                CommonDomainValidator dominValidator = new CommonDomainValidator(dbContext);
                dominValidator.CheckAccountActived(session.TenantId);
                // Checks the bill date against the store given by SID, passing the date already
                // formatted by FormatCN.
                dominValidator.CheckBillDateWhenStypeIndependentOpen(dbContext, entity.SID, false, entity.BillDate.FormatCN(), false, entity.BillType);
            }
            catch (BillHandleResultException ex)
            {
                return new ResultOutput()
                {
                    Code = "ERROR",
                    Msg = string.Format("执行单据编号【{0}】的相关操作失败！失败原因：{1}", entity.BillCode, ex.HandleResult.Message)
                };
            }
            catch (Exception ex)
            {
                return new ResultOutput()
                {
                    Code = "ERROR",
                    Msg = string.Format("执行单据编号【{0}】的相关操作失败！失败原因：{1}", entity.BillCode, ex.Message)
                };
            }
            return null;
        }

        /// <summary>
        /// Builds one operation-log record for the bill, taking the operator from the session and
        /// marking it as a draft, then writes it.
        /// </summary>
        private void writeBillLogs(BillOperationType type, SelfMadeQCRejectBillOutput entity)
        {
            var log = new HashObject();
            log.Add("billnumberid", entity.BillNumberID);
            log.Add("billtype", entity.BillType);
            log.Add("billcode", entity.BillCode);
            log.Add("billdate", entity.BillDate);
            log.Add("eid", entity.EID);
            log.Add("did", entity.DID);
            log.Add("operationtype", type);
            log.Add("operateeid", SessionManager.EID);
            log.Add("draft", true);
            log.Add("ip", BillOperationLogHandler.GetIP());
            LogWrite.BillOperation(log);
        }
        #region 生产退回单生成相关
        /// <summary>
        /// 加工加载生产质检数据，然后Lookup，以分组Key为Lookup的键值
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private ILookup<string, GenSelfMadeQCRejectBillOutput> GetGenSelfMadeQCRejectBillOutputIookup(GenSelfMadeQCRejectBillInput input)
        {
            IEnumerable<GenSelfMadeQCRejectBillOutput> loadDtos;
            using (IDbContext dbContext = dbFactory.Create())
            {
                var sqlParams = new SqlDbParameters();
                sqlParams.Add("@OperatorId", SessionManager.EID);
                sqlParams.Add("@BillType", input.BillType);

                // These column names must match what the Web_SelfMade_Transfer_GenLoad procedure
                // expects in its table parameter.
                var fields = new[] { "BillNumberId", "ID", "FailType", "FailBillID", "ShowOrder" };
                var transferInfo = new DataTable();
                foreach (string item in fields)
                {
                    transferInfo.Columns.Add(item);
                }

                // ShowOrder carries the position of each selected row, starting at 0, so the
                // procedure can keep the selection order.
                var showOrder = 0;
                foreach (var entry in input.Details)
                {
                    var dataRow = transferInfo.NewRow();
                    dataRow["BillNumberId"] = entry.BillNumberID;
                    dataRow["ID"] = entry.ID;
                    dataRow["FailType"] = entry.FailType;
                    dataRow["FailBillID"] = entry.FailBillID;
                    // DataRow column lookup by name is case-insensitive, so this writes the
                    // ShowOrder column.
                    dataRow["showOrder"] = showOrder;
                    showOrder++;
                    transferInfo.Rows.Add(dataRow);
                }
                sqlParams.Add("@transferInfo", transferInfo);

                // The timeout is in seconds, allowing 20 minutes for large selections.
                loadDtos = dbContext.Query<GenSelfMadeQCRejectBillOutput>("Web_SelfMade_Transfer_GenLoad", sqlParams, commandTimeout: 1200, commandType: CommandType.StoredProcedure);
            }

            if (input.GenType == 0)
            {
                return loadDtos.ToLookup(s => $"{s.BillNumberID}_{s.BillType}");
            }
            else
            {
                var keys = GetGroupKey(input.GenScope);
                // The key parts are always added in workshop, handler, department order, whatever
                // order GenScope lists them in. For example, scope "2,0" with WID 5 and DID 7
                // gives key "5_7".
                return loadDtos.ToLookup(s =>
                {
                    List<int> l = new List<int>(keys.Length);
                    if (keys.Contains("wid"))
                    {
                        l.Add(s.WID);
                    }
                    if (keys.Contains("eid"))
                    {
                        l.Add(s.EID);
                    }
                    if (keys.Contains("did"))
                    {
                        l.Add(s.DID);
                    }
                    return string.Join("_", l);
                });
            }
        }
        /// <summary>
        /// Maps each comma-separated scope code to a field name: "0" becomes wid, "1" becomes eid,
        /// and any other code becomes did. For example, "0,1" gives ["wid","eid"].
        /// </summary>
        private string[] GetGroupKey(string genScope)
        {
            var arrays = genScope.Split(',');

            string[] keys = new string[arrays.Length];

            foreach (var item in arrays)
            {
                var key = string.Empty;
                switch (item)
                {
                    case "0":
                        key = "wid";
                        break;
                    case "1":
                        key = "eid";
                        break;
                    default:
                        key = "did";
                        break;
                }
                keys[Array.IndexOf(arrays, item)] = key;
            }
            return keys;
        }
        /// <summary>
        /// 获取生产质检退回的dto
        /// </summary>
        /// <param name="input"></param>
        /// <param name="loadDtoLookup"></param>
        /// <param name="selfMadeQCRejectBillInputList"></param>
        private void GenSelfMadeQCRejectBillInput(GenSelfMadeQCRejectBillInput input, ILookup<string, GenSelfMadeQCRejectBillOutput> loadDtoLookup, List<SelfMadeQCRejectInput> selfMadeQCRejectBillInputList)
        {
            int gridCount = input.GridCount;
            // A grid count of 0 falls back to the user's BillMaxCount setting, which also keeps
            // the division below from dividing by zero.
            if (gridCount == 0)
            {
                gridCount = UserConfigSetting.BillMaxCount;
            }
            var keys = GetGroupKey(input.GenScope);
            // 根据加工过后数据生成生产质检退回单
            foreach (var items in loadDtoLookup)
            {
                var key = items.Key;
                // This re-reads the same group by its key, so item holds the same rows as items.
                var item = loadDtoLookup[key];
                var loadDto = item.FirstOrDefault();
                // The number of bills for the group is the row count divided by gridCount, rounded
                // up. For example, 25 rows with gridCount 10 gives 3 bills holding 10, 10 and 5
                // details.
                int loopTimes = (int)(Math.Ceiling((decimal)item.Count() / gridCount));

                for (int i = 0; i < loopTimes; i++)
                {
                    var dto = new SelfMadeQCRejectInput();
                    var BillDetails = new List<SelfMadeQCRejectBillInputDetail>();

                    #region 公共信息

                    dto.WID = loadDto.WID;
                    dto.WFullName = loadDto.WFullName;
                    if (input.GenType == 0)
                    {
                        dto.EID = loadDto.EID;
                        dto.EFullName = loadDto.EFullName;
                        dto.DID = loadDto.DID;
                        dto.DFullName = loadDto.DFullName;
                    }
                    else
                    {
                        // In scope mode, the group's own handler or department is used when that
                        // field is part of the grouping key or when the request supplies no id
                        // above zero. Otherwise the value chosen in the request applies to every
                        // bill.
                        dto.EID = (keys.Contains("eid") || input.EID <= 0 ? loadDto.EID : input.EID);
                        dto.EFullName = (keys.Contains("eid") || input.EID <= 0 ? loadDto.EFullName : input.EFullName);
                        dto.DID = (keys.Contains("did") || input.DID <= 0 ? loadDto.DID : input.DID);
                        dto.DFullName = (keys.Contains("did") || input.DID <= 0 ? loadDto.DFullName : input.DFullName);
                    }

                    dto.SID = 2;
                    dto.BillType = BillType.SELFMADE_REJECTBILL_VCHTYPE;
                    dto.BillNumberID = -1;
                    dto.ImportType = -888;
                    dto.BillDate = DateTime.Now.FormatCN();
                    // The store id and name from the user's settings replace the value set a few
                    // lines above.
                    dto.SID = UserInfoSetting.SID;
                    dto.SFullName = UserInfoSetting.SFullName;
                    dto.Maker = SessionManager.EID;
                    dto.MakerName = SessionManager.UserName;
                    dto.Draft = true;

                    // Header source fields come from the group's first row. In scope mode, a group
                    // may mix source bills, but only that first bill is recorded at header level.
                    dto.FromBillNumberID = loadDto.BillNumberID;
                    dto.FromBillType = loadDto.BillType;
                    dto.Comment = "";

                    #endregion

                    var numberId = 0;
                    // Skip and Take select chunk i. With gridCount 10, chunk 2 holds rows 20 to
                    // 29, or fewer if the group is shorter.
                    foreach (var data in item.Skip(i * gridCount).Take(gridCount))
                    {
                        var detail = mapper.Map<SelfMadeQCRejectBillInputDetail>(data);
                        // Each detail keeps links to its source bill, source row and fail bill,
                        // while its own ids are reset to 0 so the save creates new rows.
                        detail.FromBillNumberID = (int)data.BillNumberID;
                        detail.FromBillType = data.BillType;
                        detail.FromBillID = data.ID;
                        detail.FromFailBillID = data.FailBillID;
                        detail.BillNumberId = 0;
                        detail.BillType = BillType.SELFMADE_REJECTBILL_VCHTYPE;
                        detail.ID = 0;
                        // Numbering restarts at 0 for every generated bill.
                        detail.ShowOrder = numberId;
                        detail.__RowIndex = numberId;
                        BillDetails.Add(detail);
                        numberId++;
                    }

                    dto.Details = BillDetails;
                    selfMadeQCRejectBillInputList.Add(dto);
                }
            }
        }

        /// <summary>
        /// 获取生产质检退回生成的结果
        /// </summary>
        /// <param name="metaData"></param>
        /// <returns></returns>
        private List<GenBillOutputPro> GetGenSelfMadeQCRejectBillResult(object metaData)
        {
            var ret = new List<GenBillOutputPro>();
            foreach (BatchGenerateMetaData item in metaData as List<BatchGenerateMetaData>)
            {
                var genOutput = new GenBillOutputPro();
                if (!string.IsNullOrWhiteSpace(item.Message))
                {
                    genOutput.Result = GenBillOutputStatus.Fail;
                    genOutput.data = item.Message;
                    ret.Add(genOutput);
                    continue;
                }
                genOutput.IsOk = true;
                genOutput.data = "生成的生产质检退回单单据编号为:【" + item.BillCode + "】";
                genOutput.Result = GenBillOutputStatus.Success;
                ret.Add(genOutput);
            }
            return ret;
        }
        #region 本单生成
        /// <summary>
        /// Loads the draft header first and throws a MessageException when none matches the number
        /// and type. The details are then loaded from a second procedure using the same keys.
        /// </summary>
        public SelfMadeQCRejectBillOutput LoadBill(long billNumberID, BillType billtype)
        {
            using (IDbContext dbContext = dbFactory.Create())
            {
                var sqlParams = new SqlDbParameters();
                sqlParams.Add("@billNumberID", billNumberID);
                var dto = dbContext.Query<SelfMadeQCRejectBillOutput>("[Web_Stat_SelfMadePQIndexDraftQuery]", new { billNumberID = billNumberID, billtype = billtype }, commandType: CommandType.StoredProcedure, buffered: true).FirstOrDefault();
                if (dto == null)
                {
                    throw new MessageException("单据不存在");
                }
                var details = dbContext.Query<SelfMadeQCRejectBillDetail>("[Web_Stat_SelfMadeQCRejectBillDetailDraftQuery]", new { billNumberID = billNumberID, billtype = billtype }, commandType: CommandType.StoredProcedure, buffered: true).ToList();
                dto.Details = details;

                return dto;
            }
        }
        #endregion

        #region 自动生成
        /// <summary>
        /// Builds an unsaved rejection draft from a quality-check bill. The new-bill defaults
        /// supply date, maker and store, and a preview bill code is requested without advancing the
        /// code seed.
        /// </summary>
        public SelfMadeQCRejectBillOutput QCGenSelfMadeQCRejectBill(LoadSelfMadeQCBillInputDto input)
        {
            var result = this.LoadQCBill(input);
            result.ImportType = -598;
            var biillHeader = this.IocManager.Resolve<IPublicAppService>().NewBill(BillType.SELFMADE_REJECTBILL_VCHTYPE);
            result.BillDate = StringExtensions.FormatDate(biillHeader.BillDate, "yyyy-MM-dd");
            result.Maker = biillHeader.Maker;
            result.MakerName = biillHeader.MakerName;
            result.SID = biillHeader.SID;
            result.ImportType = -888;
            result.BillCode = this.appService.GetBillCode(new BillCodeDto()
            {
                BillType = result.BillType,
                BillDate = result.BillDate.FormatCN(),
                wfullname = result.WFullName,
                SID = result.SID,
                DFullName = result.DFullName,
                BillnumberId = 0,
                MakerName = result.MakerName,
                NeedUpdateCodeSeed = false,
                EFullName = result.EFullName,
                EID = result.EID
            });
            // The comment is generated only when details were loaded. When LoadQCBill returns an
            // empty output, Details stays unset and the comment is left as it is.
            if (result.Details != null && result.Details.Count > 0)
            {
                var first = result.Details.First();
                result.Comment = $"从生产质检单【{result.Details.First().FromBillCode}】生成【{result.Details.First().FullName}】生产拒收退回单：{result.MakerName}。";
            }
            return result;
        }
        /// <summary>
        /// Any failure, including no matching header, no details or an exception, yields an empty
        /// output instead of an error. Callers therefore cannot tell a missing bill from a failed
        /// query.
        /// </summary>
        public SelfMadeQCRejectBillOutput LoadQCBill(LoadSelfMadeQCBillInputDto dto)
        {
            var dbContextFactory = IocInstance.Resolve<IDbContextFactory>();
            using (IDbContext dbContext = dbContextFactory.Create())
            {
                try
                {
                    // The selected detail ids are passed to the procedure as one comma-separated
                    // string; for example, ids 3 and 8 become "3,8".
                    var detailids = string.Join(",", dto.Ids);
                    var result = new SelfMadeQCRejectBillOutput();

                    // Inner joins mean the header is found only when the handler, workshop,
                    // department and store rows all exist. Only the ids and names of handler,
                    // department and workshop are projected.
                    result = dbContext.Queryable<SelfMadeQCRejectBillOutput>().AS("dbo.Bill_SelfMadePQIndex")
                        .InnerJoin<EmployeeEntity>((a, b) => a.EID == b.EID)
                        .InnerJoin<WorkShopEntity>((a, b, c) => a.WID == c.WID)
                        .InnerJoin<DtypeEntity>((a, b, c, d) => a.DID == d.DID)
                        .InnerJoin<global::TelriDor.Repository.Entitys.Bas.StypeEntity>((a, b, c, d, e) => a.SID == e.SID)
                        .Where(a => a.BillNumberID == dto.BillNumberId && (int)a.BillType == (int)dto.FromBillType.ToBillType())
                        .Select((a, b, c, d, e) => new SelfMadeQCRejectBillOutput()
                        {
                            EID = a.EID,
                            EFullName = b.FullName,
                            DID = a.DID,
                            DFullName = d.FullName,
                            WID = a.WID,
                            WFullName = c.FullName
                        }).First();

                    if (result == null)
                    {
                        return new SelfMadeQCRejectBillOutput();
                    }

                    result.Draft = 1;
                    var sqlParams = new SqlDbParameters();
                    sqlParams.Add("@BillType", dto.FromBillType);
                    sqlParams.Add("@DetailID", detailids);
                    var details = dbContext.Query<SelfMadeQCRejectBillDetail>("Gp_LoadUpBill_SelfMadeQCBillRejectDetails", sqlParams, commandTimeout: null, buffered: true, commandType: CommandType.StoredProcedure, transaction: dbContext.Transaction).ToList();
                    if (details == null || details.Count <= 0)
                    {
                        return new SelfMadeQCRejectBillOutput();
                    }
                    result.Details = details;
                    // BillNumberID -1 and the rejection bill type make the loaded quality-check
                    // data act as a new, unsaved rejection bill.
                    result.BillNumberID = -1;
                    result.BillType = BillType.SELFMADE_REJECTBILL_VCHTYPE;
                    return result;
                }
                catch (Exception)
                {
                    dbContext.Rollback();
                    return new SelfMadeQCRejectBillOutput();
                }
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
