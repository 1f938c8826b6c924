/*
 * Saves and loads quality-inspection bills for purchased items. Save checks and prepares the
 * input, maps it to a domain entity, and passes it to the domain service inside one database
 * transaction. Failures come back as BillResultOutput values rather than exceptions. The private
 * save helpers write the bill header first, then its detail rows, attachments, custom columns and
 * optionally the bill-code seed, all through the context's transaction. LoadBill rebuilds a draft
 * report from two stored procedures and binds user-defined field values to the header and to each
 * detail row.
 */
using JalviTec.ORM;
using Castle.Core;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;

using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCItemsBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCItemsBill.Domain;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCItemsBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCItemsBill
{     
    /// <summary>
    /// Every public call goes through the parameter-validation interceptor, and the class is
    /// registered under the name given in the next attribute so it can be resolved by that name.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    [IocServiceNamedAttribute("BuyQCItemsBill_VCHTYPE")]

    public class BuyQCItemsBillAppService : BillBaseAppProvider, IBuyQCItemsBillAppService
    {
        #region 构造&属性
        public IBuyQCItemsBillDomainService _domainService { get; }
        
        private readonly IGalbeniaObjectMapper mapper;
        protected BillAppUtils billAppUtils;
        protected IDbContextFactory dbFactory;
        /// <summary>
        /// Assigned anew in SaveCore from the context's database connection, so it is only
        /// meaningful during a save.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Optional; Save runs HandleObject on the input only when this has been set.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }
       
        protected CommonDomainService commonDomainService { get; }
        public IPublicAppCaculator PublicAppCaculator { get; }
        protected IObjectMemberNullValueHandler _ValueHandler { get; set; }
        /// <summary>
        /// Collaborators are resolved from the IoC container here, while the database factory comes
        /// from the supplied configuration; billAppUtils is built from members the base constructor
        /// has already set up.
        /// </summary>
        public BuyQCItemsBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            _domainService = IocManager.Resolve<IBuyQCItemsBillDomainService>();
            mapper = IocManager.Resolve<IGalbeniaObjectMapper>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            billAppUtils = new BillAppUtils(Logger, defineManager, Configuration.DBFactory, session);
            this.dbFactory = billAppConfig.DBFactory;
           
        }
        #endregion
        #region 保存
        public BillResultOutput Save(BuyQCItemsBillInput input)
        {
            // The operator's employee ID is read up front and carried into the domain context for
            // this save.
            int EID = SessionManager.EID;
            // Invalid input returns its own result before any database work is done.
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                if (ValueHandler != null) { ValueHandler.HandleObject(input); }
                PrepareData(input);

                // Null handling and preparation must run before this mapping, because the entity
                // is built from the input as it stands after those steps.
                var domainEntity = mapper.Map<BuyQCItemsBillEntity>(input);
                using (var dbContext = dbFactory.Create())
                {
                    // The domain service's writes all share this transaction, so they are kept or
                    // rolled back together.
                    dbContext.BeginTransaction();

                    try
                    {
                        var doMainContext = new DomainEntityContext<BuyQCItemsBillEntity>(dbContext, domainEntity, EID);

                        var result = _domainService.Save(doMainContext);

                        // The commit happens before the result is checked, so a null result is
                        // reported as a failure after the commit.
                        dbContext.Commit();

                        if (result != null)
                        {
                            return new BillResultOutput(result);
                        }

                        Logger.Error("单据保存失败，billcode：" + input.BillCode);
                        return BillResultOutput.Failed("单据保存失败！");
                    }
                    catch (BillHandleResultException e)
                    {
                        dbContext.Rollback();
                        throw e;
                    }
                    catch (Exception e)
                    {
                        dbContext.Rollback();
                        throw e;
                    }
                }
            }
            catch (BillHandleResultException e)
            {
                Logger.Error(input.BillCode, e);
                return new BillResultOutput(e.HandleResult);
            }
            catch (Exception e)
            {
                // The logger returns an ID for the logged exception; when it is non-empty it is
                // appended to the message so the failure can be matched to its log entry.
                var exID = Logger.Error("单据保存异常，billcode：" + input.BillCode, e);
                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(exID) ? "异常ID：" + exID : string.Empty));
            }
        }
        /// <summary>
        /// Writes the bill header. A BillNumberID of zero or less means a new bill, so the header
        /// is inserted. Otherwise only the listed columns are updated, matched on BillNumberID and
        /// BillType.
        /// </summary>
        private void BillIndexSave(DomainEntityContext<BuyQCItemsBillEntity> doMainContext)
        {
            BuyQCItemsBillEntity indexEntity = doMainContext.Entity;
            // Draft is set on every save, but an update writes it only when IsAllModify is false.
            indexEntity.Draft = true;
            // CreateDate is set here but is not among the update columns, so on an existing bill
            // the stored creation date is kept.
            indexEntity.CreateDate = DateTime.Now;
            //获取当前时间的小时和分钟数
            indexEntity.BillTime = indexEntity.BillDate.ToDayAppendNowTime();
            if (indexEntity.BillNumberID <= 0)
            {
                // The value returned by the insert is stored as the entity's BillNumberID, which
                // the detail, attachment and custom-column steps then use as their key.
                doMainContext.Entity.BillNumberID = doMainContext.dbContext.Insertable(indexEntity, doMainContext.dbContext.Transaction).Execute();
            }
            else
            {
                // Reviser and LastUpdateTime are stamped only on updates.
                indexEntity.Reviser = doMainContext.EID;
                indexEntity.LastUpdateTime = DateTime.Now;
                var updateable = doMainContext.dbContext
                         .Updateable(indexEntity, doMainContext.dbContext.Transaction).UpdateColumns(a => new
                         {
                             a.BillDate,
                             a.BillTime,
                             a.BillCode,
                             a.EID,
                             a.DID,
                             a.SID,
                             a.Reviser,
                             a.Explain,
                             a.Comment,
                             a.Auditor,
                             a.IfAudit,
                             a.CheckTime,
                             a.ImportType,
                             a.LastUpdateTime,
                             a.TotalQty
                         })
                       .WhereColumns(a => new { a.BillNumberID, a.BillType });
                if (!indexEntity.IsAllModify)
                {
                    updateable.UpdateColumns(a => new
                    {
                        a.Draft
                    });
                }

                updateable.Execute();
            }


        }
        /// <summary>
        /// Brings the stored detail rows in line with the entity's Details list. Stored rows
        /// missing from the list are deleted, rows with a positive ID are updated, and the rest are
        /// inserted.
        /// </summary>
        private void BillDetailDTSave(DomainEntityContext<BuyQCItemsBillEntity> doMainContext)
        {
            List<BuyQCItemsBillDetailEntity> details = doMainContext.Entity.Details;
            foreach (var item in details)
            {
                doMainContext.Entity.Details.Where(b => b.RelativeRowID == item.RelativeRowID).ToList().ForEach(a =>
                {
                    a.BillNumberID = item.BillNumberID;
                    a.BillType = item.BillType;
                    a.ID = item.ID;

                });
            }
            List<BuyQCItemsBillDetailEntity> updateDetails = doMainContext.Entity.Details;
            List<int> ids = updateDetails.Select(b => b.ID).ToList();
            // The delete has to come before the insert: inserted rows get IDs that are not in this
            // list and would otherwise be deleted. For example, with stored IDs 5, 6 and 7 and
            // incoming IDs 5, 7 and 0, row 6 is deleted, rows 5 and 7 are updated, and the row
            // with ID 0 is inserted.
            doMainContext.dbContext.Deleteable<BuyQCItemsBillDetailEntity>(doMainContext.dbContext.Transaction)
                 .Where(a => a.BillNumberID == doMainContext.Entity.BillNumberID && a.BillType == doMainContext.Entity.BillType && !ids.Contains(a.ID))
                 .Execute();

            if (updateDetails.Any(a => a.ID > 0))
            {
                var updateList = updateDetails.Where(a => a.ID > 0);
                // Only the listed quantity, result, source-bill and ordering columns are
                // rewritten, matched on bill number, bill type and row ID.
                doMainContext.dbContext.UpdateableRange(updateList, doMainContext.dbContext.Transaction).UpdateColumns(a => new
                {
                    a.ID,
                    a.Qty,
                    a.FloatQty,
                    a.PQID,
                    a.DID,
                    a.EID,
                    a.FailResult,
                    a.QualifiedQty,
                    a.QualifiedFloatQty,
                    a.FailQty,
                    a.FailFloatQty,
                    a.FromBillNumberID,
                    a.FromBillID,
                    a.FromBillType,
                    a.Remarks,
                    a.ShowOrder
                })
                .WhereColumns(a => new { a.BillNumberID, a.BillType, a.ID })
                .Execute();
            }

            if (updateDetails.Any(a => a.ID <= 0))
            {
                var insertList = updateDetails.Where(a => a.ID <= 0).ToList();
                doMainContext.dbContext.InsertableRange(insertList, doMainContext.dbContext.Transaction).Execute();
            }
        }
        /// <summary>
        /// Runs the full header-and-details save against the context's transaction.
        /// </summary>
        void SaveCore(DomainEntityContext<BuyQCItemsBillEntity> doMainContext)
        {
            BaseUtil = new BaseDomainService(doMainContext.dbContext);
            var validator = new BuyQCItemsBillDomainValidator(doMainContext.dbContext, doMainContext.Entity);
            // Validation runs before any write, so an entity that fails validation leaves no rows
            // behind.
            validator.ProcessValidation(true, false);
            // The header is saved first because a new bill only gets its BillNumberID from the
            // insert, and the later steps use that ID.
            BillIndexSave(doMainContext);
            BillDetailDTSave(doMainContext);
            BaseUtil.SaveAnnex(doMainContext.Entity.BillType, doMainContext.Entity.FileIDList, doMainContext.Entity.BillNumberID);
            BaseUtil.CustomColumnsSave(doMainContext.Entity.BillNumberID, (int)doMainContext.Entity.BillType, doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail);

            // The bill-code seed is saved only when the BillCodeCreateTime setting is exactly "0".
            if (Config.UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(doMainContext.Entity.BillNumberID, doMainContext.Entity.BillDate, doMainContext.Entity.BillType, doMainContext.Entity.BillCode);
            }

        }
        private void PrepareData(BuyQCItemsBillInput input)
        {
            DealChecke(input);
        }
        /// <summary>
        /// A non-empty comment is always returned unchanged. An empty or null comment becomes a
        /// generated summary only when AutoCreateResume is on, for example with the source name,
        /// the first item name and the remaining text filled into the template. Otherwise the
        /// result is an empty string.
        /// </summary>
        string AutoCreateComment(string comment, string dealbname, string fullname, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && Config.UserConfigSetting.AutoCreateResume)
            {
                return $"从【{dealbname}】送检【{fullname}】等：{efullname}";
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
        /// 处理检验流水
        /// </summary>
        /// <param name="input"></param>
        void DealChecke(BuyQCItemsBillInput input)
        {

        }
        #endregion

        #region 验证
        private ResultOutput validatorData(BuyQCItemsBillOutput entity)
        {
            ResultOutput resultOutput = new ResultOutput();            
            
            return null;
        }
        /// <summary>
        /// Returns null when the tenant's account check passes. Any exception from the check
        /// becomes a ResultOutput with Code "ERROR" instead of propagating.
        /// </summary>
        private ResultOutput batchCommonDomainValidator(IDbContext dbContext, BuyQCItemsBillOutput entity)
        {
            try
            {
                var validator = new CommonDomainValidator(dbContext);
                validator.CheckAccountActived(this.session.TenantId);
                return null;
            }
            catch (BillHandleResultException e)
            {
                return new ResultOutput { Code = "ERROR" };
            }
            catch (Exception e)
            {
                return new ResultOutput { Code = "ERROR" };
            }
        }
        #endregion

        #region 加载单据

        /// <summary>
        /// Builds a draft inspection report from the source-bill keys. The header comes first and
        /// fails with a message if no row is found; the details and the user-defined field values
        /// follow.
        /// </summary>
        public BuyQCItemsBillOutput LoadBill(long fromBillNubmerID, int fromBillType, long fromBillID, int pid)
        {
            using (var dbContext = dbFactory.Create())
            {                
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@opID", SessionManager.EID);
                param.Add("@fromBillNumberID", fromBillNubmerID);
                param.Add("@fromBillType", fromBillType);
                param.Add("@fromBillID", fromBillID);
                //加载主子表
                #region 加载单据数据
                var outputEntity = dbContext.Query<BuyQCItemsBillOutput>("[Web_Stat_BuyQCItemIndexDraftQuery]", param, null, true, null, System.Data.CommandType.StoredProcedure).FirstOrDefault();
                if (outputEntity == null)
                    throw new MessageException("报告不存在");
                // The caller's pid overrides whatever the header query returned, and the same pid
                // also filters the detail query.
                outputEntity.PID = pid;
                #endregion
                #region 加载明细表
                param = new SqlDbParameters();
                param.Add("@fromBillNumberID", fromBillNubmerID);
                param.Add("@fromBillType", fromBillType);
                param.Add("@fromBillID", fromBillID);
                param.Add("@pid", pid);
                var detailEntitys = dbContext.Query<BuyQCItemsBillDetail>("[Web_Stat_BuyQCItemDetailDraftQuery]", param, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
                outputEntity.Details = detailEntitys;
                #endregion
                #region 加载自定义字段数据
                QueryBillUserDefineDataProvider query = new QueryBillUserDefineDataProvider();
                QueryBillSelectorIndexDto index = new QueryBillSelectorIndexDto();
                index.BillNumberId = outputEntity.BillNumberID;
                index.BillType = outputEntity.BillType;
                // The bill type used for custom-field lookup depends on the source: a purchase
                // source maps to the purchase QC-items type, and anything else maps to the
                // self-made QC-items type. This replaces the value assigned just above.
                if (outputEntity.FromBillType == (int)TelriDor.Web.Models.BillType.BUY_VCHTYPE)
                {
                    index.BillType = TelriDor.Web.Models.BillType.BUY_QCItemsBILL_VCHTYPE;
                }
                else
                {
                    index.BillType = TelriDor.Web.Models.BillType.SELFMADE_QCITEMSBILL_VCHTYPE;
                }
                index.DId = outputEntity.DID;
                index.EId = outputEntity.EID;
                // Header custom fields are bound only when the loaded header already has a bill
                // number, that is, when it has been saved before.
                if (outputEntity.BillNumberID > 0)
                {
                    query.UserDefineIndexDataBind(index, outputEntity);
                }
                if (detailEntitys.Count > 0)
                {
                    QueryBillUserDefineDetailsDto detailDto = new QueryBillUserDefineDetailsDto();
                    detailDto.BillNumberId = outputEntity.BillNumberID;
                    detailDto.BillType = outputEntity.BillType;
                    var getDetails = query.GetDetailsData(detailDto);
                    if (outputEntity.Details.Count > 0)
                    {
                        // Each detail row is marked by source, 0 for a purchase source and 2
                        // otherwise. The same value is passed to the binder so it selects the
                        // matching set of custom detail values.
                        outputEntity.Details.ForEach(item =>
                        {
                            if (outputEntity.FromBillType == (int)TelriDor.Web.Models.BillType.BUY_VCHTYPE)
                            {
                                item.InOrOut = 0;
                                query.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                            }
                            else
                            {
                                item.InOrOut = 2;
                                query.SetUserDefineDetailsDataBinder(getDetails, item, 2);
                            }
                        });
                    }
                }                
                #endregion
                return outputEntity;
            }
        }
        #endregion

        #region 日志
        /// <summary>
        /// Records a bill-operation log with the operation type, the current operator, a fixed
        /// draft flag and the client IP. The entity argument is not included in the record.
        /// </summary>
        private void writeBillLogs(BillOperationType type, BuyQCItemsBillOutput entity)
        {
            var logObject = new HashObject();
            logObject.Add("operationtype", type);
            logObject.Add("operateeid", SessionManager.EID);
            logObject.Add("draft", true);
            logObject.Add("ip", BillOperationLogHandler.GetIP());
            LogWrite.BillOperation(logObject);


        }
        #endregion
    }
}
