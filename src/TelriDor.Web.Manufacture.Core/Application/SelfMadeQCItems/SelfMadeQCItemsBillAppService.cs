/*
 * Saves and loads self-made QC items bills and validates their save input. Save checks the input,
 * runs PrepareData and maps the input to an entity. It then calls the domain save in one
 * transaction, followed by user-defined columns, attachments and, depending on configuration, the
 * bill-code seed, and commits only after all of them succeed. LoadBill reads a draft header and
 * its rows from two stored procedures keyed on a source bill. It then binds user-defined field
 * data, choosing the bill type and each row's InOrOut from whether the source is a self-made
 * receive bill. SelfMadeQCItemsDtoValidator checks header references first and the detail rows
 * second, returning the first group that has an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.Core;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQCItems.Dtos;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeQCItems;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQCItems
{
    /// <summary>
    /// 成品质检服务
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    [IocServiceNamed("SELFMADE_QCITEMSBILL_VCHTYPE")]
    public class SelfMadeQCItemsBillAppService : TelriDor.Web.Core.Billings.BillBaseAppProvider, ISelfMadeQCItemsBillAppService
    {
        /// <summary>
        /// 领域服务
        /// </summary>
        protected readonly ISelfMadeQCItemsDomainService domainService;

        /// <summary>
        /// 单据操作公用接口服务
        /// </summary>
        protected BillAppUtils billAppUtils;

        /// <summary>
        /// 授权服务
        /// </summary>
        protected IDogsAppService dogService;

        /// <summary>
        /// 业务服务
        /// </summary>
        protected IPublicAppService appService;

        /// <summary>
        /// 工厂类
        /// </summary>
        public TelriDor.DbConnection.IDbContextFactory dbFactory { get; set; }
        
        /// <summary>
        /// 对象Map处理服务
        /// </summary>
        private readonly IGalbeniaObjectMapper mapper;

        /// <summary>
        /// 对象null值处理
        /// </summary>
        public TelriDor.Web.Core.Billings.ValueHandlers.IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// 构造
        /// </summary>
        public SelfMadeQCItemsBillAppService(
            TelriDor.Web.Core.Billings.IBillAppConfiguration configuration, 
            TelriDor.Web.Caches.ICacheDefineManager defineManager,
            TelriDor.Web.Manufacture.Core.Domain.SelfMadeQCItems.ISelfMadeQCItemsDomainService domainService,
            IGalbeniaObjectMapper objectMapper)
            : base(configuration)
        {
            // Must come before the BillAppUtils construction below, which receives dbFactory;
            // Configuration is available because base(configuration) has already run.
            this.dbFactory = this.Configuration.DBFactory;
            this.domainService = domainService;
            // billAppUtils supplies the user-defined column manager, attachment saving, bill-code
            // seeds and the checker lookup used by Save and DealChecke.
            this.billAppUtils = new BillAppUtils(Logger, defineManager, dbFactory, session);
            // appService is taken from the container here rather than from a constructor
            // parameter.
            this.appService = IocManager.Resolve<TelriDor.Web.BillPublicService.Common.IPublicAppService>();
            this.mapper = objectMapper;
        }

        /// <summary>
        /// 保存实现方法
        /// </summary>
        public TelriDor.Web.Core.Billings.BillResultOutput Save(SelfMadeQCItemsBill_SaveDto input)
        {
            // Invalid input is turned into a result from its own validation state before any data
            // is changed or any connection is opened.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            // ValueHandler is an optional injected property; when it is not set, null members of
            // the input are left as they are.
            if (ValueHandler != null)
            {
                ValueHandler.HandleObject(input);
            }

            // Runs before mapping so that the entity carries the computed TotalQty, the cleared
            // BillCode and, for new bills, the MakerName.
            PrepareData(input);

            // Mapping happens before the transaction opens, so a mapping failure leaves the
            // database untouched.
            var entity = mapper.Map<Bill_SelfMadeQCItemsBillEntity>(input);

            using (var dbContext = dbFactory.Create())
            {
                // Every write in the try block shares this context and transaction, so they commit
                // or roll back together.
                dbContext.BeginTransaction();

                try
                {
                    var saveCxt = new DomainEntityContext<Bill_SelfMadeQCItemsBillEntity>(dbContext);
                    saveCxt.Entity = entity;

                    // The BillNumberid in handleResult is the key that the user-defined column,
                    // attachment and seed steps below attach their rows to.
                    var handleResult = domainService.Save(saveCxt);
                    
                    // User-defined header and detail values are written through the same
                    // dbContext, so they roll back with the bill.
                    this.billAppUtils.BillUserDefineManager.CustomColumnsSave(handleResult.BillNumberid, entity.BillType, entity.UserDefineIndex, entity.UserDefineDetail, dbContext);
                    
                    SaveAnnexEntity annexParam = new SaveAnnexEntity();
                    annexParam.BillType = input.BillType.ToInt();
                    annexParam.BillNumberID = handleResult.BillNumberid;
                    annexParam.Annexids = input.FileIDList;

                    // Links the attachment IDs listed in input.FileIDList to the saved bill number
                    // and bill type.
                    this.billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(dbContext, annexParam));

                    
                    //生成新单据编码种子
                    if (new int[] { 0, 2 }
                        .Any(n => n == userConfig.BillCodeCreateTime))

                    {

                        // Reached only when userConfig.BillCodeCreateTime is 0 or 2. The seed
                        // records the code, date, number ID and type within the same transaction.
                        SaveSeedEntity param = new SaveSeedEntity(dbContext);
                        param.BillCode = input.BillCode;
                        param.BillDate = input.BillDate;
                        param.BillNumberID = handleResult.BillNumberid;
                        param.BillType = input.BillType;

                        this.billAppUtils.BillCodeManager.SaveSeed(param);

                    }

                    // Commit is the last write step; an exception thrown before it lands in one of
                    // the catch blocks, which roll back.
                    dbContext.Commit();

                    // A null result is checked only after commit; it is logged and returned as a
                    // failed result rather than thrown.
                    if (handleResult != null)
                    {
                        return new BillResultOutput(handleResult);
                    }

                    Logger.Error("单据保存失败，handleResult IS NULL " );

                    return BillResultOutput.Failed("单据保存失败！");

                }
                catch (TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException ex)
                {
                    // A BillHandleResultException carries a HandleResult; after rollback it is
                    // returned as an ordinary output, so the caller sees a result instead of an
                    // exception.
                    dbContext.Rollback();
                    return new BillResultOutput(ex.HandleResult);
                }
                catch (Exception ex)
                {
                    dbContext.Rollback();
                    // Any other exception is rethrown to the caller once the transaction has been
                    // rolled back.
                    throw ex;

                }
            }

        }

        /// <summary>
        /// Details must not be null here, since Sum is called on it. For example, rows with Qty 3
        /// and 4.5 give TotalQty 7.5.
        /// </summary>
        private void PrepareData(SelfMadeQCItemsBill_SaveDto input)
        {            
            input.TotalQty = input.Details.Sum(a => a.Qty);
            // The bill code is not taken from the client; it is cleared here.
            input.BillCode = "";//单据编号后台写入
            DealChecke(input);

        }
        /// <summary>
        /// 自动生成摘要
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="wname"></param>
        /// <param name="fullname"></param>
        /// <param name="efullname"></param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string wname, string fullname, string efullname)
        {
            // A non-empty comment is returned unchanged. An empty one becomes a summary only when
            // AutoCreateResume is true: wname "A", fullname "B", efullname "C" gives
            // "从【A】送检【B】等：C". Otherwise the result is an empty string.
            if (string.IsNullOrEmpty(comment))
            {
                if (TelriDor.Web.Config.UserConfigSetting.AutoCreateResume == true)
                {
                    return string.Format("从【{0}】送检【{1}】等：{2}", wname, fullname, efullname);
                }
            }
            else
            {
                return comment;
            }

            return string.Empty;
        }

        private void DealChecke(SelfMadeQCItemsBill_SaveDto input)
        {
            // Only new bills, with BillNumberID zero or less, get MakerName looked up from Maker;
            // an existing bill keeps the MakerName it was sent with.
            if (input.BillNumberID <= 0)
            {
                string checkFullName = string.Empty;
                // FetchCheckeId returns the name through the ref parameter, which starts empty.
                this.billAppUtils.FetchCheckeId(input.Maker, ref checkFullName);
                input.MakerName = checkFullName;
            }
        }

        public TelriDor.Web.Manufacture.Core.Application.SelfMadeQCItems.Dtos.SelfMadeQCItemsBill_LoadBillDto LoadBill(long fromBillNubmerID, int fromBillType, long fromBillID, int pid, int eid)
        {
            using (var ctx = dbFactory.Create())
            {
                #region 读取主表及明细表

                SqlDbParameters para = new SqlDbParameters();
                para.Add("@opID", eid);
                para.Add("@fromBillNumberID", fromBillNubmerID);//来源单据BillNumberID
                para.Add("@fromBillType", fromBillType);//来源单据类型
                para.Add("@fromBillID", fromBillID);//来源单据ID

                var outputEntity = ctx.Query<SelfMadeQCItemsBill_LoadBillDto>("[Web_Stat_SelfMadeQCItemIndexDraftQuery]", para, null, true, null, System.Data.CommandType.StoredProcedure).FirstOrDefault();

                // No header row for the given source bill stops the load with a MessageException,
                // before any detail query runs.
                if (outputEntity == null)
                {
                    throw new TelriDor.MessageException("报告不存在");
                }

                outputEntity.PID = pid;

                // A new parameter set is needed because the detail procedure takes @pid and no
                // @opID.
                para = new SqlDbParameters();
                para.Add("@fromBillNumberID", fromBillNubmerID);//来源单据BillNumberID
                para.Add("@fromBillType", fromBillType);//来源单据类型
                para.Add("@fromBillID", fromBillID);//来源单据ID
                para.Add("@pid", pid);
                var details = ctx.Query<SelfMadeQCItemsBillDetail_LoadBillDto>("[Web_Stat_SelfMadeQCItemDetailDraftQuery]", para, null, true, null, System.Data.CommandType.StoredProcedure).ToList();

                outputEntity.Details = details;

                #endregion

                #region 处理自定义字段

                var provider = new QueryBillUserDefineDataProvider();
                var indexParam = new QueryBillSelectorIndexDto();
                indexParam.BillNumberId = outputEntity.BillNumberID;
                indexParam.BillType = outputEntity.BillType;


                // A source of type SELFMADE_RECEIVEBILL_VCHTYPE selects the
                // SELFMADE_QCITEMSBILL_VCHTYPE user-defined layout, and any other source selects
                // SELFMADE_QCITEMSBILL_PQ. This replaces the BillType copied just above.
                if (outputEntity.FromBillType == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
                {
                    indexParam.BillType = BillType.SELFMADE_QCITEMSBILL_VCHTYPE;
                }
                else
                {
                    indexParam.BillType = BillType.SELFMADE_QCITEMSBILL_PQ;
                }


                indexParam.DId = outputEntity.DID;
                indexParam.EId = outputEntity.EID;

                // Header user-defined values are bound only for a bill that already has a number;
                // a draft with BillNumberID 0 or less gets none.
                if (outputEntity.BillNumberID > 0)
                {
                    provider.UserDefineIndexDataBind(indexParam, outputEntity);
                }

                if (details.Count > 0)
                {
                    var detailParam = new QueryBillUserDefineDetailsDto();
                    detailParam.BillNumberId = outputEntity.BillNumberID;
                    // The detail lookup uses the loaded BillType, not the type chosen for the
                    // header above.
                    detailParam.BillType = outputEntity.BillType;
                    var getDetails = provider.GetDetailsData(detailParam);

                    if (outputEntity.Details.Count > 0)
                    {
                        outputEntity.Details.ForEach(item =>
                        {                          
                            // InOrOut is 0 for rows whose source is a receive bill and 2
                            // otherwise, and the same value is passed to the binder so each row
                            // gets the matching user-defined detail data.
                            if (outputEntity.FromBillType == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
                            {
                                item.InOrOut = 0;//物料
                                provider.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                            }
                            else
                            {
                                item.InOrOut = 2;//产品
                                provider.SetUserDefineDetailsDataBinder(getDetails, item, 2);
                            }
                            

                        });
                    }
                }

                #endregion

                // The context is disposed on return; the result holds only materialised data.
                return outputEntity;
            }
        }
      
    }

    /// <summary>
    /// Returns null when both the header and detail checks pass, and otherwise the first list that
    /// has an error.
    /// </summary>
    public class SelfMadeQCItemsDtoValidator : ValidatorBase
    {
        public TelriDor.DbConnection.IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// StypeValidator, EtypeValidator and DtypeValidator are injected properties called by
        /// ValidateIndex; they must be set before Validate runs.
        /// </summary>
        public TelriDor.Web.CommonModules.Validation.Stype.IBillStypeValidator StypeValidator { get; set; }
        public TelriDor.Web.CommonModules.Validation.Etype.IBillETypeValidator EtypeValidator { get; set; }

        public TelriDor.Web.CommonModules.Validation.Dtype.IBillDTypeValidator DtypeValidator { get; set; }

        public TelriDor.Web.CommonModules.Validation.Btype.IBillBTypeValidator BtypeValidator { get; set; }

        public TelriDor.Web.CommonModules.Validation.Atype.IBillATypeValidator AtypeValidator { get; set; }

        public SelfMadeQCItemsDtoValidator(TelriDor.DbConnection.IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            // Casting with as yields null for any other type of target.
            SelfMadeQCItemsBill_SaveDto input = target as SelfMadeQCItemsBill_SaveDto;            

            #region 公共表头验证

            var validateListIndex = ValidateIndex(input);
            // Detail rows are not checked when the header already has an error.
            if (validateListIndex.HasError())
            {
                return validateListIndex; 
            }

            #endregion

            #region 公共表身节点验证
            var validateListDetails = ValidateDetail(input);
            if (validateListDetails.HasError())
            {
                return validateListDetails;
            }
          
            #endregion

            // Success is reported as null rather than as an empty list.
            return null;
        }

        /// <summary>
        /// 表头验证
        /// </summary>
        /// <returns></returns>
        List<System.ComponentModel.DataAnnotations.ValidationResult> ValidateIndex(SelfMadeQCItemsBill_SaveDto input)
        {
            if (input == null)
            {
                // A null input passes the header check as null.
                return null;
            }

            var validateResult = new List<System.ComponentModel.DataAnnotations.ValidationResult>();

            #region 供应商

            // The supplier is checked on every call, whatever SID holds; the injected validator
            // decides what an ID of 0 means.
            var stypeValid = this.StypeValidator.Validate(input.SID, input.SFullName, "sid");

            if (stypeValid.HasError())
            {
                return stypeValid;
            }
            #endregion

            #region 经手人
            // The handler is checked only when EID is positive, so 0 or a negative value skips the
            // check.
            if (input.EID > 0)
            {
                var etypeValid = this.EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");

                if (etypeValid.HasError())
                {
                    return etypeValid;
                }
            }
            #endregion

            #region 部门
            // Likewise, the department is checked only when DID is positive.
            if (input.DID > 0)
            {
                var dtypeValid = this.DtypeValidator.Validate(input.DID, input.DFullName, "did");

                if (dtypeValid.HasError())
                {
                    return dtypeValid;
                }
            }
            #endregion

            // An empty list means the header passed.
            return validateResult;
        }

        List<System.ComponentModel.DataAnnotations.ValidationResult> ValidateDetail(SelfMadeQCItemsBill_SaveDto input)
        {
            var validateResult = new List<System.ComponentModel.DataAnnotations.ValidationResult>();

            var details = input.Details;

            #region 至少需录入一条明细

            // A null or empty detail list is reported against row 1 and field "pqusercode".
            if (details == null || details.Count == 0)
            {
                return validateResult.AddError("请录入质检项目！", 1, "pqusercode");
            }
            #endregion

            #region 合格数量、不合格数量，不能同时为空 或 0，必须填写大于0的自然数！

            // Negative quantities pass this check, because only rows where both values are exactly
            // 0 fail. The reported row is __RowIndex + 1 of the first such row, so __RowIndex 2 is
            // shown as row 3.
            if (details.Any(a => a.QualifiedQty == 0 && a.FailQty == 0))
            {
                return validateResult.AddError("合格数量、不合格数量，不能同时为空 或 0，必须填写大于0的自然数！", details.FirstOrDefault(a => a.QualifiedQty == 0 && a.FailQty == 0).__RowIndex + 1, "qualifiedqty");
            }
            #endregion

            #region 质检合计数量必须等于质检合格数量+质检不合格数量!

            // Exact decimal equality: Qty 10 with 8 qualified and 2 failed passes, while 8 and 1
            // fails and points at the first such row's "qty" field.
            if (details.Any(a => a.Qty != a.QualifiedQty + a.FailQty))
            {
                return validateResult.AddError("质检合计数量必须等于质检合格数量+质检不合格数量！", details.FirstOrDefault(a => a.Qty != a.QualifiedQty + a.FailQty).__RowIndex + 1, "qty");
            }
            #endregion

            // Reached only when every row passes both checks; the list is empty.
            return validateResult;
        }
    }

}
