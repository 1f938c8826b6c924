/*
 * Saves QC reject bills, generates many draft reject bills at once from selected source rows, and
 * loads bills for display or for conversion from a QC bill. Save and the batch path both run
 * PrepareData on the input DTO, map it to an entity and pass it to the domain service. Batch
 * generation has three stages. A stored procedure loads candidate rows, which are grouped into a
 * lookup. Each group is cut into pages of at most gridCount rows, one bill per page, and each bill
 * is saved on its own with its outcome turned into an output row. Collaborators are resolved from
 * the IoC container in the constructor, and each database operation opens its own context.
 */
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using TelriDor.Repository.Entitys;
using TelriDor.Repository.Entitys.Bas;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCRejectBill.Domain;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyPQSendBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using TelriDor.Web.Languages;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using Galbenia.Dependency;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Galbenia;
using System.Data;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.CommonDomain;
using JalviTec.ORM;
using System.Data.Common;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill
{
    /// <summary>
    /// The class carries the parameter validation interceptor and is registered under the bill type
    /// key BUY_REJECTBILL_VCHTYPE. BatchBuyQCRejectBillGenerateSave opts out with IgnoreValidation,
    /// and Save checks input.IsValid itself.
    /// </summary>
    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    [IocServiceNamed("BUY_REJECTBILL_VCHTYPE")]
    public class BuyQCRejectBillAppService : BillBaseAppProvider, IBuyQCRejectBillAppService
    {
        /// <summary>
        /// Public bill service that issues bill codes in the batch save and in
        /// QCGenBuyQCRejectBill.
        /// </summary>
        protected IPublicAppService appService;

        /// <summary>
        /// 对象映射
        /// </summary>
        private readonly IGalbeniaObjectMapper mapper;

        /// <summary>
        /// 单据工具类
        /// </summary>
        protected BillAppUtils billAppUtils;

        /// <summary>
        /// 单据数据库上下文
        /// </summary>
        protected IDbContextFactory dbFactory;
        /// <summary>
        /// 采购拒收领域服务
        /// </summary>
        public IBuyQCRejectBillDomainService _domainService { get; }

        /// <summary>
        /// Used by DealChecke to turn a maker name into an ID and a name.
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// 保存前的对象处理
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary> <param name="billAppConfig"></param>
        public BuyQCRejectBillAppService(IBillAppConfiguration billAppConfig, IGalbeniaObjectMapper objectMapper)
            : base(billAppConfig)
        {
            // The domain service, calculator and public service come from the container, while the
            // mapper and configuration are passed into the constructor.
            this._domainService = IocManager.Resolve<IBuyQCRejectBillDomainService>();
            this.PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            this.appService = IocManager.Resolve<IPublicAppService>();
            // Built from Logger, defineManager and session, which come from BillBaseAppProvider
            // because they are not declared in this class.
            billAppUtils = new BillAppUtils(Logger, defineManager, Configuration.DBFactory, session);
            this.mapper = objectMapper;
            this.dbFactory = billAppConfig.DBFactory;
        }
        /// <summary>
        /// Saves one bill in a single transaction and turns every outcome, including exceptions,
        /// into a BillResultOutput instead of letting errors reach the caller.
        /// </summary>
        public BillResultOutput Save(BuyQCRejectBillInput input)
        {
            #region step0 前置检查
            // The operator ID is read from the session and passed to the domain context as the
            // acting employee.
            int operatorId = SessionManager.EID;
            if (!input.IsValid)
            {
                // Invalid input returns its validation result before any data is touched.
                return input.AsResult();
            }
            #endregion
            try
            {
                // Runs before PrepareData so that the totals and the generated comment are built
                // from the handled values.
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                // PrepareData must run before mapping because it writes TotalQty, Maker, MakerName
                // and Comment onto the input that the entity is mapped from.
                PrepareData(input);
                BuyQCRejectBillEntity entity = mapper.Map<BuyQCRejectBillEntity>(input);
                using (var dbContext = dbFactory.Create())//使用单据上下文
                {
                    // The domain save and the commit share this transaction. Any exception below
                    // rolls it back and then rethrows to the outer handler.
                    dbContext.BeginTransaction();
                    try
                    {
                        var dbEntity = new DomainEntityContext<BuyQCRejectBillEntity>((IDbContext)dbContext, entity, operatorId);
                        BillHandleResult result = _domainService.Save(dbEntity);
                        dbContext.Commit();
                        // A null result arrives only after the commit, so it is logged and
                        // reported as a generic save failure.
                        if (result != null)
                        {
                            return new BillResultOutput(result);
                        }
                        this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                        return BillResultOutput.Failed("单据保存失败！");
                    }
                    catch (BillHandleResultException ex)
                    {
                        // Rollback runs here while the context inside the using block is still
                        // open. The outer catch then turns the exception into a result.
                        dbContext.Rollback();
                        throw ex;
                    }
                    catch (Exception ex1)
                    {
                        dbContext.Rollback();
                        throw ex1;
                    }
                }
            }
            catch (BillHandleResultException e)
            {
                this.Logger.Error(input.BillCode, e);
                // Domain exceptions carry their own handle result, which is returned as it is so
                // that the caller sees the domain's message.
                return new BillResultOutput(e.HandleResult);
            }
            catch (Exception ex)
            {
                string error = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                // Other exceptions are logged. When the logger returns a non-empty ID, it is
                // appended to the failure text so the log entry can be found.
                return BillResultOutput.Failed("单据保存失败！" + ((!string.IsNullOrEmpty(error)) ? "异常ID：" + error : string.Empty));
            }
        }

        /// <summary>
        /// 保存前处理数据
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(BuyQCRejectBillInput input)
        {
            // TotalQty is always recalculated from the detail rows, which replaces any total the
            // caller sent. For example, rows with 2, 3 and 5 give 10.
            input.TotalQty = input.Details.Sum(a => a.Qty);
            DealChecke(input);
            // Details[0] needs at least one detail row. An empty list throws here, and Save
            // reports that as a failed save.
            input.Comment = this.AutoCreateComment(input.Comment, input.DealBName, input.Details[0].FullName, input.EFullName);
        }

        /// <summary>
        /// Settles the bill comment in three cases. A non-empty caller comment is kept. An empty
        /// one becomes a generated summary of partner, first product and handler when
        /// AutoCreateResume is on. Otherwise the result is an empty string rather than null.
        /// </summary>
        private string AutoCreateComment(string comment, string dealbname, string fullname, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("从【{0}】拒收【{1}】等：{2}", dealbname, fullname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            else
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// 经手人检查；名称转编号处理
        /// </summary>
        private void DealChecke(BuyQCRejectBillInput input)
        {
            // Skipped when no maker name is given, which leaves Maker as it was sent.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int ID = 0;
                string name = string.Empty;
                // The ref arguments start as 0 and empty, so whatever FetchCheckeId leaves in them
                // overwrites both Maker and MakerName.
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref ID, ref name);
                input.Maker = ID;
                input.MakerName = name;
            }
        }

        /// <summary>
        /// 单据基础信息校验
        /// </summary>
        /// <param name="entity">单据</param>
        /// <returns></returns>
        private ResultOutput validatorData(BuyQCRejectBillOutput entity)
        {
            // Checks run in order and only the first failure is reported. Null means the bill
            // passed every check. Handler, department and settlement partner IDs must be positive,
            // so 0 or a negative ID fails.
            ResultOutput result = new ResultOutput();
            if (entity == null)
            {
                result.Code = "ERROR";
                // With no bill there is no code to show, so the message is formatted with an empty
                // code.
                result.Msg = string.Format("单据编号【{0}】不存在", string.Empty);
                return result;
            }
            else if (!(entity.EID > 0))
            {
                result.Code = "ERROR";
                result.Msg = string.Format("单据编号【{0}】的经手人不能为空", entity.BillCode);
                return result;
            }
            else if (!(entity.DID > 0))
            {
                result.Code = "ERROR";
                result.Msg = string.Format("单据编号【{0}】的部门不能为空", entity.BillCode);
                return result;
            }
            else if (!(entity.DealBID > 0))
            {
                result.Code = "ERROR";
                result.Msg = string.Format("单据编号【{0}】的结算单位不能为空", entity.BillCode);
                return result;
            }
            else return null;
        }

        /// <summary>
        /// 账套及单据日期校验
        /// </summary>
        /// <param name="dbContext">数据库上下文</param>
        /// <param name="entity">单据</param>
        /// <returns></returns>
        private ResultOutput batchCommonDomainValidator(IDbContext dbContext, BuyQCRejectBillOutput entity)
        {
            try
            {
                // Checks that the account is active and then checks the bill date against the
                // store setting. Any exception from either check becomes an ERROR result naming
                // the bill code in the catches below, and null means neither check threw.
                CommonDomainValidator validator = new CommonDomainValidator(dbContext);
                validator.CheckAccountActived(session.TenantId);
                validator.CheckBillDateWhenStypeIndependentOpen(dbContext, entity.SID, false, entity.BillDate.FormatCN(), false, entity.BillType);
                return null;
            }
            catch (BillHandleResultException ex)
            {
                return new ResultOutput { Code = "ERROR", Msg = string.Format("执行单据编号【{0}】的相关操作失败！失败原因：{1}", entity.BillCode, ex.HandleResult.Message) };
            }
            catch (Exception ex)
            {
                return new ResultOutput { Code = "ERROR", Msg = string.Format("执行单据编号【{0}】的相关操作失败！失败原因：{1}", entity.BillCode, ex.Message) };
            }
        }


        /*********************************************************生单*********************************************************/
        /// <summary>
        /// 批量生成单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [IgnoreValidation]
        public List<GenBillOutputPro> BatchBuyQCRejectBillGenerateSave(GenBuyQCRejectBillInput input)
        {
            // outPut is filled only on the path where no bill could be built.
            List<GenBillOutputPro> outPut = new List<GenBillOutputPro>();
            #region 生单列表查询
            // Each group in this lookup becomes one or more bills.
            var loadDtoLookup = GetGenBuyQCRejectBillOutputIookup(input);
            #endregion
            #region 构建单据
            List<BuyQCRejectBillInput> dtoList = new List<BuyQCRejectBillInput>();
            // Fills dtoList with one draft bill per page of each group.
            GenBuyQCRejectBillInput(input, loadDtoLookup, dtoList);
            #endregion
            #region 产生单据
            if (dtoList.Count > 0)
            {
                // The overload below saves the built bills one at a time and records one metadata
                // entry per bill.
                BillBatchHandleResult result = BatchBuyQCRejectBillGenerateSave(dtoList);
                var results = GetGenBuyQCRejectBillResult(result.MetaData);
                // When generating per source bill, each selected source bill that produced no dto
                // gets an extra failure row, so that it still appears in the results. Matching
                // uses FromBillNumberID, which each dto copies from the first row of its group.
                if (input.GenType == 0)
                {
                    var modelLookup = dtoList.ToLookup(a => a.FromBillNumberID);
                    foreach (var item in input.Details.GroupBy(a => a.BillNumberID))
                    {
                        if (!modelLookup.Contains(item.Key))
                        {
                            results.Add(new GenBillOutputPro
                            {
                                Result = GenBillOutputStatus.Fail,
                                data = "单据编号【" + item.FirstOrDefault().BillCode + "】没有数据可生成采购拒收单，请重新选择后重试"
                            });
                        }
                    }
                }
                return results;
            }
            else
            {
                string info = "单据编号：";
                // The message lists at most three distinct bill codes, each written as 【code】，,
                // and then the trailing comma is removed. For example, codes A, B, C and D give
                // 单据编号：【A】，【B】，【C】 followed by 等.
                var billcodes = input.Details.Select(s => s.BillCode).Distinct().Take(3).ToList();
                foreach (var item in billcodes)
                {
                    info = info + "【" + item + "】，";
                }
                info = info.Remove(info.Length - 1);
                // The 等 suffix depends on the number of detail rows, not on distinct codes, so
                // four rows from two bills still get it.
                if (input.Details.Count() > 3)
                {
                    info = info + "等";
                }
                outPut.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Fail,
                    data = info + "没有单据明细可生成采购拒收单，请重新选择后重试"
                });
                return outPut;
            }
            #endregion
        }
        /// <summary>
        /// 批量保存采购拒收单
        /// </summary>
        /// <param name="dtos"></param>
        public BillBatchHandleResult BatchBuyQCRejectBillGenerateSave(List<BuyQCRejectBillInput> dtos)
        {
            // Uses the configuration's value handler, not the ValueHandler property that Save
            // uses.
            if (Configuration.ValueHandler != null)
            {
                foreach (var dto in dtos)
                {
                    Configuration.ValueHandler.HandleObject(dto);
                }
            }
            int operatorId = SessionManager.EID;
            List<BatchGenerateMetaData> genList = new List<BatchGenerateMetaData>();
            foreach (var dto in dtos)
            {
                IList<BuyQCRejectBillEntity> domainEntitys = new List<BuyQCRejectBillEntity>();
                // A bill code is requested for every dto with NeedUpdateCodeSeed true, and this
                // happens before the empty-detail check.
                dto.BillCode = appService.GetBillCode(new BillCodeDto() { BillType = dto.BillType, BillDate = dto.BillDate, DealBFullName = dto.DealBName, SID = dto.SID ?? 0, DFullName = dto.DFullName, BillnumberId = 0, MakerName = dto.MakerName, NeedUpdateCodeSeed = true, EFullName = dto.EFullName, EID = dto.EID });
                // A dto without details ends the whole batch with a new BillBatchHandleResult
                // whose State and MetaData keep their defaults, and later dtos are not saved. Dtos
                // built by GenBuyQCRejectBillInput always have at least one row.
                if (!dto.Details.Any())
                {
                    return new BillBatchHandleResult();
                }
                PrepareData(dto);
                var buyRejectBill = mapper.Map<BuyQCRejectBillEntity>(dto);
                domainEntitys.Add(buyRejectBill);
                BatchGenerateMetaData bt = new BatchGenerateMetaData { BillCode = dto.BillCode };
                // Each bill goes through its own GenerateSave call with a one-item list, so one
                // failed bill does not stop the rest. The operation is logged as
                // GenQCToBuyRejectBill.
                var result = _domainService.GenerateSave(domainEntitys, operatorId, TelriDor.Web.Logger.BillOperationLog.BillOperationType.GenQCToBuyRejectBill);
                if (result.State == BillHandleState.Success)
                {
                    // Only the first returned bill number ID is kept, which matches the single
                    // entity passed in.
                    bt.BillNumberID = result.BillNumberid.FirstOrDefault();
                }
                else
                {
                    // A message is stored only on failure. GetGenBuyQCRejectBillResult treats a
                    // non-blank message as the sign of a failed bill.
                    bt.Message = result.Message;
                }
                bt.State = result.State;
                genList.Add(bt);
            }
            // The batch State is Success even when some bills failed. The outcome of each bill is
            // in MetaData.
            return new BillBatchHandleResult { State = BillHandleState.Success, MetaData = genList };
        }
        /// <summary>
        /// 写业务日志
        /// </summary>
        /// <param name="type">操作类型</param>
        /// <param name="entity">单据实体</param>
        private void writeBillLogs(TelriDor.Web.Logger.BillOperationLog.BillOperationType type, BuyQCRejectBillOutput entity)
        {
            // Builds the key-value record passed to LogWrite.BillOperation. The keys are
            // lower-case field names, the operator comes from the session, and draft is always
            // recorded as true.
            IHashObject info = new HashObject();
            info.Add("billnumberid", entity.BillNumberID);//单据唯一ID
            info.Add("billtype", entity.BillType);//单据类型
            info.Add("billcode", entity.BillCode);//单据编码
            info.Add("billdate", entity.BillDate);//单据日期
            info.Add("dealbid", entity.DealBID);//往来单位
            info.Add("eid", entity.EID);//员工
            info.Add("did", entity.DID);//部门
            info.Add("operationtype", type);//操作类型。保存、修改、删除等操作
            info.Add("operateeid", SessionManager.EID);//操作人员          
            info.Add("draft", true);//是否草稿
            info.Add("ip", BillOperationLogHandler.GetIP());//请求IP
            LogWrite.BillOperation(info);
        }
        /// <summary>
        /// 生单明细查询
        /// </summary>
        /// <param name="input">源单单据明细</param>
        /// <returns></returns>
        private ILookup<string, GenBuyQCRejectBillOutput> GetGenBuyQCRejectBillOutputIookup(GenBuyQCRejectBillInput input)
        {
            IEnumerable<GenBuyQCRejectBillOutput> lkup;
            using (var dbContext = dbFactory.Create())
            {
                SqlDbParameters parameter = new SqlDbParameters();
                parameter.Add("@OperatorId", SessionManager.EID);
                parameter.Add("@BillType", input.BillType);
                // The selected bill number IDs are passed as a comma-separated list and also row
                // by row in the table parameter built below.
                parameter.Add("@BillNumberIds", string.Join(",", input.Details.Select(s => s.BillNumberID)));
                string[] columns = { "BillNumberId", "ID", "FailType", "FailBillID", "ShowOrder" };
                DataTable dt = new DataTable();
                foreach (string column in columns)
                {
                    dt.Columns.Add(column);
                }
                // ShowOrder records the position of each row in the caller's selection, counting
                // from 0.
                int showOrderIndex = 0;
                foreach (var item in input.Details)
                {
                    DataRow dr = dt.NewRow();
                    dr["BillNumberId"] = item.BillNumberID;
                    dr["ID"] = item.ID;
                    dr["FailType"] = item.FailType;
                    dr["FailBillID"] = item.FailBillID;
                    // DataTable column lookup ignores case, so this sets the ShowOrder column.
                    dr["showOrder"] = showOrderIndex;
                    showOrderIndex = showOrderIndex + 1;
                    dt.Rows.Add(dr);
                }
                parameter.Add("@transferInfo", dt);
                // Runs the stored procedure with the operator, bill type, ID list and the table of
                // selected rows.
                lkup = dbContext.Query<GenBuyQCRejectBillOutput>("Web_Buy_Transfer_GenLoad", (object)parameter, null, true, 1200, CommandType.StoredProcedure);
            }
            ILookup<string, GenBuyQCRejectBillOutput> lpk;
            // GenType 0 groups by source bill. The key is the bill number ID and the bill type
            // joined by an underscore, so each source bill produces its own bills.
            if (input.GenType == 0)
            {
                lpk = lkup.ToLookup(s => string.Format("{0}_{1}", s.BillNumberID, s.BillType));

            }
            else
            {
                // Any other GenType groups by the fields chosen in GenScope. Values are always
                // added in the fixed order DealBID, BID, KID, EID, DID, whatever the order in
                // GenScope. For example, scope "3,0" with DealBID 12 and EID 7 gives the key
                // "12_7".
                var keys = this.GetGroupKey(input.GenScope);
                lpk = lkup.ToLookup(s =>
                {
                    var list = new List<int>(keys.Length);
                    if (keys.Contains("dealbid")) list.Add(s.DealBID);
                    if (keys.Contains("bid")) list.Add(s.BID);
                    if (keys.Contains("kid")) list.Add(s.KID);
                    if (keys.Contains("eid")) list.Add(s.EID);
                    if (keys.Contains("did")) list.Add(s.DID);
                    return string.Join("_", list);
                });
            }
            return lpk;
        }
        /// <summary>
        /// 处理生单时候分组条件
        /// </summary>
        /// <param name="genScope">生单参数</param>
        /// <returns></returns>
        private string[] GetGroupKey(string genScope)
        {
            // Maps each comma-separated code to a field name: 0 is dealbid, 1 is bid, 2 is kid, 3
            // is eid, and any other value, including an empty string, is did. For example, "0,2"
            // gives [dealbid, kid].
            string[] strArray = genScope.Split(',');
            string[] strKey = new string[strArray.Length];
            foreach (string item in strArray)
            {
                string insertKey = string.Empty;
                switch (item)
                {
                    case "0":
                        insertKey = "dealbid";
                        break;
                    case "1":
                        insertKey = "bid";
                        break;
                    case "2":
                        insertKey = "kid";
                        break;
                    case "3":
                        insertKey = "eid";
                        break;
                    default:
                        insertKey = "did";
                        break;
                }
                // Each name is written at the position of its code, so the output keeps the order
                // of the input.
                strKey[Array.IndexOf(strArray, item)] = insertKey;
            }

            return strKey;
        }
        /// <summary>
        /// 统一生单信息组装单据
        /// </summary>
        /// <param name="input"></param>
        /// <param name="loadDtoLookup"></param>
        /// <param name="buyQCRejectBillInputList"></param>
        private void GenBuyQCRejectBillInput(GenBuyQCRejectBillInput input, ILookup<string, GenBuyQCRejectBillOutput> loadDtoLookup, List<BuyQCRejectBillInput> buyQCRejectBillInputList)
        {

            // A GridCount of zero falls back to the user's configured maximum number of rows per
            // bill.
            int gridCount = input.GridCount;
            if (gridCount == 0)
                gridCount = UserConfigSetting.BillMaxCount;
            // GenScope is parsed here even for GenType 0, where the keys are read only in the
            // grouped branch.
            var keys = GetGroupKey(input.GenScope);
            foreach (var item in loadDtoLookup)
            {
                string key = item.Key;
                var Details = loadDtoLookup[key];
                // Header fields of every page come from the first row of the group. Lookup groups
                // are never empty, so firstRow is always set.
                var firstRow = Details.FirstOrDefault();

                // The number of bills is the row count divided by the page size, rounded up. For
                // example, 25 rows with gridCount 10 give 3 bills, and the Skip/Take below fills
                // them with 10, 10 and 5 rows.
                decimal bc = Math.Ceiling((decimal)(Details.Count()) / gridCount);
                for (int i = 0; i < bc; i++)
                {
                    BuyQCRejectBillInput BuyQCRejectBillInput = new BuyQCRejectBillInput();
                    List<BuyQCRejectBillInputDetail> billDetail = new List<BuyQCRejectBillInputDetail>();
                    BuyQCRejectBillInput.DealBID = firstRow.DealBID;
                    BuyQCRejectBillInput.DealBName = firstRow.DealBName;

                    if (input.GenType == 0)
                    {

                        // Generation per source bill copies the handler and department from the
                        // source row.
                        BuyQCRejectBillInput.EID = firstRow.EID;
                        BuyQCRejectBillInput.EFullName = firstRow.EFullName;
                        BuyQCRejectBillInput.DID = firstRow.DID;
                        BuyQCRejectBillInput.DFullName = firstRow.DFullName;

                    }
                    else
                    {
                        // In grouped generation, the caller's handler replaces the source value
                        // only when eid is not a grouping key and input.EID is positive. Scope "0"
                        // with input.EID 5 puts 5 on every bill, while scope "0,3" keeps the EID
                        // of each group. Department follows the same rule through DID.
                        BuyQCRejectBillInput.EID = keys.Contains("eid") == false && input.EID > 0 ? input.EID : firstRow.EID;
                        BuyQCRejectBillInput.EFullName = keys.Contains("eid") == false && input.EID > 0 ? input.EFullName : firstRow.EFullName;
                        BuyQCRejectBillInput.DID = keys.Contains("did") == false && input.DID > 0 ? input.DID : firstRow.DID;
                        BuyQCRejectBillInput.DFullName = keys.Contains("did") == false && input.DID > 0 ? input.DFullName : firstRow.DFullName;

                    }

                    BuyQCRejectBillInput.SID = 2;
                    BuyQCRejectBillInput.BillType = BillType.BUY_REJECTBILL_VCHTYPE;
                    // BillNumberID -1 with Draft true marks a new draft bill, and ImportType
                    // records that it was produced by generation.
                    BuyQCRejectBillInput.BillNumberID = -1;
                    BuyQCRejectBillInput.ImportType = (int)ImportTypeEnum.GenerateBill;
                    BuyQCRejectBillInput.BillDate = DateTime.Now.FormatCN();
                    // The store comes from the user's settings and the maker from the session, so
                    // generated bills are attributed to the calling user.
                    BuyQCRejectBillInput.SID = TelriDor.Web.Config.UserInfoSetting.SID;
                    BuyQCRejectBillInput.SFullName = TelriDor.Web.Config.UserInfoSetting.SFullName;
                    BuyQCRejectBillInput.Maker = SessionManager.EID;
                    BuyQCRejectBillInput.MakerName = SessionManager.UserName;

                    BuyQCRejectBillInput.Draft = true;
                    // FromBillNumberID is the value that BatchBuyQCRejectBillGenerateSave matches
                    // the selected source bills against.
                    BuyQCRejectBillInput.FromBillNumberID = firstRow.BillNumberID;
                    BuyQCRejectBillInput.FromBillType = firstRow.BillType;
                    // An empty comment leaves it to AutoCreateComment, through PrepareData, to
                    // decide whether a summary is generated.
                    BuyQCRejectBillInput.Comment = "";
                    var DatailLists = Details.Skip(i * gridCount).Take(gridCount);
                    int dindex = 0;
                    foreach (var dtoD in DatailLists)
                    {
                        BuyQCRejectBillInputDetail BuyQCRejectBillInputDetails = mapper.Map<BuyQCRejectBillInputDetail>(dtoD);
                        // The From fields link each new row back to its source row, including the
                        // FailBillID sent with the selection.
                        BuyQCRejectBillInputDetails.FromBillNumberID = (int)dtoD.BillNumberID;
                        BuyQCRejectBillInputDetails.FromBillType = dtoD.BillType;
                        BuyQCRejectBillInputDetails.FromBillID = dtoD.ID;
                        BuyQCRejectBillInputDetails.FromFailBillID = dtoD.FailBillID;

                        // BillNumberId and ID of 0 mark the row as new. ShowOrder and __RowIndex
                        // restart at 0 on each page.
                        BuyQCRejectBillInputDetails.BillNumberId = 0;
                        BuyQCRejectBillInputDetails.BillType = BillType.BUY_REJECTBILL_VCHTYPE;
                        BuyQCRejectBillInputDetails.ID = 0;

                        BuyQCRejectBillInputDetails.ShowOrder = dindex;
                        BuyQCRejectBillInputDetails.__RowIndex = dindex;
                        billDetail.Add(BuyQCRejectBillInputDetails);
                        dindex = dindex + 1;
                    }
                    BuyQCRejectBillInput.Details = billDetail;
                    buyQCRejectBillInputList.Add(BuyQCRejectBillInput);
                }
            }
        }
        /// <summary>
        /// 生单返回结果
        /// </summary>
        /// <param name="metaData">后端组装的元数据信息</param>
        /// <returns></returns>
        private List<GenBillOutputPro> GetGenBuyQCRejectBillResult(object metaData)
        {
            var results = new List<GenBillOutputPro>();
            // MetaData is typed as object, so it is cast back to the list built by the batch save.
            List<BatchGenerateMetaData> metaDts = metaData as List<BatchGenerateMetaData>;
            foreach (var metaDt in metaDts)
            {
                GenBillOutputPro genResult = new GenBillOutputPro();
                // A non-blank message marks a failed bill. Otherwise the bill is reported as
                // created, with its code in the text and IsOk set.
                if (!string.IsNullOrWhiteSpace(metaDt.Message))
                {
                    genResult.Result = GenBillOutputStatus.Fail;
                    genResult.data = metaDt.Message;
                    results.Add(genResult);
                    continue;
                }
                else
                {
                    genResult.IsOk = true;
                    genResult.data = "生成的采购拒收单单据编号为:【" + metaDt.BillCode + "】";
                    genResult.Result = GenBillOutputStatus.Success;
                    results.Add(genResult);
                }
            }
            return results;
        }
        /*********************************************************生单*********************************************************/

        /*********************************************************加载*********************************************************/
        /// <summary>
        /// 加载指定单据信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public BuyQCRejectBillOutput LoadBill(long billNumberID, BillType billtype)
        {
            using (var dbContext = dbFactory.Create())
            {
                // The header comes from the draft index procedure. A missing bill throws
                // MessageException instead of returning null.
                var charged = dbContext.Query<BuyQCRejectBillOutput>("[Web_Stat_BuyPQIndexDraftQuery]", new { billNumberID = billNumberID, billtype = billtype }).FirstOrDefault();
                if (charged == null) throw new MessageException("单据不存在");
                var chargedDetails = dbContext.Query<BuyQCRejectBillDetail>("[Web_Stat_BuyQCRejectBillDetailDraftQuery]", new { billNumberID = billNumberID, billtype = billtype }).ToList();
                charged.Details = chargedDetails;
                //处理自定义数据
                var userDefineProvider = new QueryBillUserDefineDataProvider();
                var selectorDto = new QueryBillSelectorIndexDto();
                selectorDto.BillNumberId = charged.BillNumberID;
                selectorDto.BillType = charged.BillType;
                selectorDto.DId = charged.DID;
                selectorDto.EId = charged.EID;
                // Binds user-defined header fields using the bill number, type, department and
                // handler of the loaded header.
                userDefineProvider.UserDefineIndexDataBind<BuyQCRejectBillOutput>(selectorDto, charged);

                //处理自定义数据
                var dtoDetail = new QueryBillUserDefineDetailsDto();
                dtoDetail.BillNumberId = charged.BillNumberID;
                dtoDetail.BillType = charged.BillType;
                // User-defined detail values are fetched once for the whole bill and then matched
                // to each row by the binder.
                IList<BillUserDefineEntity> getDetails = userDefineProvider.GetDetailsData(dtoDetail);
                if (charged.Details.Count > 0)
                {
                    charged.Details.ForEach((item) =>
                    {
                        // Each row is marked InOrOut 0 and bound in mode 0, whereas LoadQCBill
                        // binds in mode 1.
                        item.InOrOut = 0;
                        userDefineProvider.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                    });
                }
                return charged;
            }
        }
        /// <summary>
        /// 质检转采购拒收
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BuyQCRejectBillOutput QCGenBuyQCRejectBill(LoadBuyQCBillInputDto input)
        {
            // Builds an unsaved reject bill from a QC bill. Rows and parties come from LoadQCBill,
            // and the date, maker and store come from a fresh bill header.
            var output = LoadQCBill(input);
            #region 构建其他信息

            output.ImportType = (int)ImportTypeEnum.GenerateBill;
            var publicAppService = IocManager.Resolve<IPublicAppService>();
            // NewBill supplies the defaults for a new BUY_REJECTBILL_VCHTYPE bill.
            var billheader = publicAppService.NewBill(BillType.BUY_REJECTBILL_VCHTYPE);
            output.BillDate = billheader.BillDate.FormatDate("yyyy-MM-dd");
            output.BillCode = billheader.BillCode;
            output.Maker = billheader.Maker;
            output.MakerName = billheader.MakerName;
            output.SID = billheader.SID;
            output.ImportType = (int)ImportTypeEnum.GenerateBill;
            // The header's code is replaced by one from GetBillCode with NeedUpdateCodeSeed false,
            // while the batch save passes true. The code is built from the date, partner,
            // department and handler already on output.
            output.BillCode = appService.GetBillCode(new BillCodeDto() { BillType = output.BillType, BillDate = output.BillDate.FormatCN(), DealBFullName = output.DealBName, SID = output.SID, DFullName = output.DFullName, BillnumberId = 0, MakerName = output.MakerName, NeedUpdateCodeSeed = false, EFullName = output.EFullName, EID = output.EID });
            //单据备注
            if (output.Details != null && output.Details.Count > 0)
            {
                // Skipped when LoadQCBill returned an empty output. Otherwise any existing comment
                // is replaced by one that cites the source code and product of the first row along
                // with the maker name.
                var first = output.Details.First();
                output.Comment = string.Format("从采购质检单【{0}】生成【{1}】采购拒收单：{2}。", output.Details.First().FromBillCode, output.Details.First().FullName, output.MakerName);
            }
            #endregion
            return output;
        }
        /// <summary>
        /// 加载质检单
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public BuyQCRejectBillOutput LoadQCBill(LoadBuyQCBillInputDto dto)
        {

            // ids holds the selected detail IDs as a comma-separated list. It goes to the detail
            // query and is later extended with the FromBillID of each row.
            string ids = string.Join(",", dto.Ids);
            BuyQCRejectBillOutput charged = new BuyQCRejectBillOutput();
            // The context comes from a factory resolved under an empty name, not from the
            // dbFactory field.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    // The handler, department and their names come from the source bill in
                    // Bill_BuyPQIndex, matched by bill number and FromBillType. Because the joins
                    // are inner joins, a missing employee, partner, department or store record
                    // yields no row.
                    charged = dbContext.Queryable<BuyQCRejectBillOutput>().AS("dbo.Bill_BuyPQIndex")
                        .InnerJoin<EmployeeEntity>(
                            (a, b) => a.EID == b.EID)
                        .InnerJoin<BtypeEntity>(
                            (a, b, c) => a.DealBID == c.BID)
                        .InnerJoin<DtypeEntity>(
                            (a, b, c, d) => a.DID == d.DID)
                        .InnerJoin<Repository.Entitys.Bas.StypeEntity>(
                            (a, b, c, d, e) => a.SID == e.SID)
                        .Where(a => a.BillNumberID == dto.BillNumberId && (int)a.BillType == (int)dto.FromBillType.ToBillType())
                        .Select((a, b, c, d, e) => new BuyQCRejectBillOutput
                        {
                            EID = a.EID,
                            EFullName = b.FullName,
                            DID = a.DID,
                            DFullName = d.FullName,
                            DealBID = a.DealBID,
                            DealBName = c.FullName
                        }).First();
                    // This exit, each later one and the catch all return a new empty output
                    // instead of null.
                    if (charged == null) return new BuyQCRejectBillOutput();
                    // The settlement partner ID and name come from the first matching purchase
                    // order among FromOrderBillnumberIds and replace the values read from the QC
                    // bill.
                    var cid = dbContext.Queryable<BuyOrderBillOutputEntity>().AS("dbo.Bill_OrderIndex")
                        .InnerJoin<BtypeEntity>((a, b) => a.BID == b.BID)
                        .InnerJoin<KtypeEntity>((a, b, c) => a.KID == c.KID)
                        .Where(a => dto.FromOrderBillnumberIds.Contains(a.BillNumberID)
                        )
                        .Select((a, b, c) => new
                        {
                            DealBID = a.DealBID,
                            DealBName = b.FullName
                        }).First();
                    if (cid == null) return new BuyQCRejectBillOutput();
                    charged.DealBID = cid.DealBID;
                    charged.DealBName = cid.DealBName;
                    // Draft 1 marks the loaded bill as a draft.
                    charged.Draft = 1;
                    SqlDbParameters parameter = new SqlDbParameters();
                    parameter.Add("@BillType", dto.FromBillType);
                    parameter.Add("@DetailID", ids);
                    //查询子表信息
                    var charged1 = dbContext.Query<BuyQCRejectBillDetail>("Gp_LoadUpBill_BuyQCBillRejectDetails", (object)parameter, dbContext.Transaction).ToList();
                    if (charged1 == null || charged1.Count <= 0) return new BuyQCRejectBillOutput();
                    charged.Details = charged1;

                    //处理自定义数据
                    var userDefineProvider = new QueryBillUserDefineDataProvider();
                    var selectorDto = new QueryBillSelectorIndexDto();
                    selectorDto.BillNumberId = dto.BillNumberId;
                    selectorDto.BillType = (TelriDor.Web.Models.BillType)dto.FromBillType;
                    selectorDto.DId = dto.DId;
                    selectorDto.EId = dto.EId;
                    selectorDto.DealBId = dto.DealBId;
                    // User-defined header data is bound only when the source bill has a positive
                    // number.
                    if (selectorDto.BillNumberId > 0)
                    {
                        userDefineProvider.UserDefineIndexDataBind<BuyQCRejectBillOutput>(selectorDto, charged);
                    }

                    //处理自定义数据
                    var dtoDetail = new QueryBillUserDefineDetailsDto();
                    // User-defined detail values are looked up by row ID rather than by bill
                    // number, using the selected IDs plus the FromBillID of each row.
                    dtoDetail.BillNumberId = 0;
                    dtoDetail.BillType = (TelriDor.Web.Models.BillType)dto.BillType;
                    if (charged.Details.Count > 0)
                    {

                        foreach (var bill in charged.Details)
                        {
                            ids = ids + "," + bill.FromBillID;
                        }
                    }
                    if (ids != "")
                    {
                        dtoDetail.Ids = ids.Split(',').ToList().Select(x => Convert.ToInt32(x)).ToList();
                    }
                    IList<BillUserDefineEntity> getDetails = userDefineProvider.GetDetailsData(dtoDetail);
                    if (charged.Details.Count > 0)
                    {
                        charged.Details.ToList().ForEach((item) =>
                        {
                            // Each row is bound in mode 1 and then given BillNumberID -1 and ID 0,
                            // which marks it as a new row of the new bill.
                            userDefineProvider.SetUserDefineDetailsDataBinder(getDetails, item, 1);
                            item.BillNumberID = -1;
                            item.ID = 0;
                        });
                    }
                    // The header is retyped as a reject bill with BillNumberID -1, which marks it
                    // as a new bill.
                    charged.BillNumberID = -1;
                    charged.BillType = BillType.BUY_REJECTBILL_VCHTYPE;
                    return charged;
                }
                catch (Exception)
                {
                    // Any failure rolls back and returns an empty output, so exceptions do not
                    // reach the caller.
                    dbContext.Rollback();
                    return new BuyQCRejectBillOutput();
                }
            }
        }

        #region 判断是否是全部生单
        /// <summary>
        /// 判断是否是全部生单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public ResultOutput CheckGenBuyOrderBill(long billNumberID)
        {
            // Checks in order whether generation can go ahead. The source header must have a
            // handler and a department, the unreferenced rows must lead to a single order CID, and
            // at least one row must still be unreferenced. An empty ResultOutput means every check
            // passed.
            using (var dbContext = this.dbFactory.Create())
            {
                // The header is read from Bill_BuyPQIndex by this bill number, and an eid or did
                // of 0 stops generation.
                var header = dbContext.SelectFirstRow("select eid,did from Bill_BuyPQIndex  where BillNumberID=@BillNumberID", new { BillNumberID = billNumberID });
                if (header.GetValue<int>("eid") == 0 || header.GetValue<int>("did") == 0)
                {
                    return new ResultOutput("ERROR", "请将单据经手人、部门补充完整并保存成功后才能生单！");
                }
                //对应订单有多币种，那么不能生单
                var cIDs = dbContext.Queryable<BuyQCRejectBillEntity>().InnerJoin<BuyQCRejectBillDetailEntity>((a, b) => a.BillNumberID == b.BillNumberID && a.BillType == b.BillType).InnerJoin<Bill_BuyQCBill>((a, b, c) => b.FromBillNumberID == c.BillNumberId && (int)b.FromBillType == c.BillType && b.FromBillID == c.ID)
                .InnerJoin<BuyPQSendBillDetailEntity>((a, b, c, d) => c.FromBillNumberID == d.BillNumberID && c.FromBillType == (int)d.BillType && c.FromBillID == d.ID).InnerJoin<PtypeEntity>((a, b, c, d, e) => d.PID == e.PID)
                .InnerJoin<Repository.Entitys.Bill_BuyOrderIndex>((a, b, c, d, e, f) => d.FromBillNumberID == f.BillNumberId && d.FromBillType == f.Billtype).Where((a, b, c, d, e, f) => a.BillNumberID == billNumberID && b.IsBillRefer == false).Select((a, b, c, d, e, f) => f.CID).Distinct().ToList();
                // The query follows each unreferenced reject row through its QC row and the
                // purchase-send row to the purchase order and collects the distinct order CIDs.
                // More than one stops generation, and the message reports multiple currencies.
                if (cIDs.Count > 1)
                {
                    return new ResultOutput("ERROR", "对应采购订单有多币种，请在报表中生成!");
                }
                // Rows with IsBillRefer 0 are not yet referenced, and a count of zero means
                // everything has already been generated.
                if (dbContext.ExecuteScalar<int>("select count(1) from Bill_BuyQCRejectBill where BillNumberID=@BillNumberID and IsBillRefer=0", new { BillNumberID = billNumberID }) <= 0)
                {
                    return new ResultOutput("ERROR", "已全部生成采购订单，无需生单！");
                }
            }
            return new ResultOutput();
        }
        #endregion
        /*********************************************************加载*********************************************************/


    }
}
