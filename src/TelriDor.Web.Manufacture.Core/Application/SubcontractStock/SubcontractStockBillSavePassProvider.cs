/*
 * Saves and posts subcontract stock bills of two kinds, loss and overflow, by overriding hooks of
 * a shared bill pass provider. PrepareData fills in the incoming DTO: the summary, formatted
 * detail prices, the totals and the maker name. ToEntity maps the DTO to a loss or overflow
 * entity, and AuditValidation, SubmitAudit and SaveCore check the audit state, run the audit rules
 * and store the bill with its custom columns, attachments and bill code seed. PassCore re-reads
 * the stored bill, runs its checks, marks the draft rows and changes stock through
 * SubcontractStockBill_GoodsStockManager, whose stored procedures run on the pass transaction. The
 * bill type chooses the mappings and detail table names throughout.
 */
using AutoMapper;
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.GoodsStocks;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SubcontractStock.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractStockIndex;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractStock
{
    /// <summary>
    /// 委外暂收/暂发单保存过账服务
    /// </summary>
    public class SubcontractStockBillSavePassProvider : SubcontractBaseBillPassVchProvider<SubcontractStockBillIndex_SaveDto, Bill_SubcontractStockIndex_Entity>, IPerThreadDependency
    {
        /// <summary>
        /// Domain service that does the main save and the pre-pass check against the related
        /// subcontract bills.
        /// </summary>
        protected readonly ISubcontractStockDomainService domainService;
        /// <summary>
        /// Pass service used for the draft status update and for posting the serial-number detail
        /// rows.
        /// </summary>
        ISubcontractBillPassService SubcontractlPass;
        /// <summary>
        /// Helper that gives access to the maker lookup, custom column storage, attachments and
        /// bill code seeds. It is built in the constructor, not injected.
        /// </summary>
        BillAppUtils billAppUtils;
        public SubcontractStockBillSavePassProvider(
           IBillPassVchConfiguration passVchConfiguration,
           IDbContextFactory factory,
           IBillIndexPassValidation indexPassValidator,
           ISubcontractStockDomainService domainService,
           ISubcontractBillPassService SubcontractlPass)
           : base(passVchConfiguration, factory, indexPassValidator)
        {
            this.domainService = domainService;
            // The inherited logger, defineManager, dbFactory and session can be used here because
            // the base constructor has already run.
            this.billAppUtils = new BillAppUtils(this.logger, this.defineManager, this.dbFactory, this.session);
            this.SubcontractlPass = SubcontractlPass;
        }

        public override void InitializeConfiguration(Action<IBillPassVchConfiguration> action = null)
        {
            // Draft quantity mode is switched on before the base initialization runs, so it is
            // already set while the base setup runs.
            this.configuration.Settings.IsDraftQty = true;
            base.InitializeConfiguration(action);
        }

        /// <summary>
        /// 数据处理
        /// </summary>
        /// <param name="obj"></param>
        protected override void PrepareData(SubcontractStockBillIndex_SaveDto obj)
        {
            // The summary is built first, from the first detail row, before the detail loops
            // change the rows.
            obj.Comment = AutoCreateComment(obj);

            DealDetails(obj);

            // This runs after DealDetails and resets and sums the totals again, so the TotalQty
            // and TotalMoney left on the DTO are the ones computed here, from quantities rounded
            // with ToQty.
            DealQtyAndMoney(obj);

            DealChecke(obj);
        }


        #region 子方法
        /// <summary>
        /// 处理数值
        /// </summary>
        /// <param name="input"></param>
        private void DealQtyAndMoney(SubcontractStockBillIndex_SaveDto input)
        {
            // The totals restart at zero, so values sent by the client or left by DealDetails are
            // not added to.
            input.TotalQty = 0;
            input.TotalMoney = 0;
            foreach (var item in input.Details)
            {
                // Qty is rounded with ToQty before it is summed, so TotalQty matches the stored
                // row quantities. For example, rows with quantities 1.5 and 2 and totals 10 and 20
                // give TotalQty 3.5 and TotalMoney 30, if formatting leaves them unchanged.
                item.Qty = Convert.ToDecimal(item.Qty).ToQty();
                item.Price = item.Price.ToPriceFormatting();
                item.Total = item.Total.ToTotalFormatting();
                // Every row is stamped with the header SID, so the details carry the same SID as
                // the header.
                item.SID = input.SID;

                input.TotalQty += Convert.ToDecimal(item.Qty);
                input.TotalMoney += Convert.ToDecimal(item.Total);
            }
        }


        /// <summary>
        /// 自动创建摘要
        /// </summary>
        /// <param name="dto"></param>
        private string AutoCreateComment(SubcontractStockBillIndex_SaveDto dto)
        {
            var comment = dto.Comment;
            // A null Details list is treated as empty here, so a summary can still be built with
            // blank names.
            var detailRows = dto.Details ?? new List<SubcontractStockBillDetail_SaveDto>();

            string sNumber = string.Empty;
            string sOppName = string.Empty;

            // Only the first detail row supplies the names; the other rows are not looked at.
            if (detailRows.Count > 0)
            {
                sNumber = detailRows[0].FullName;
                sOppName = detailRows[0].DealBname;
            }
            // A comment typed by the user always wins. An automatic summary is made only when the
            // comment is empty and the user setting AutoCreateresume is on; otherwise the result
            // is an empty string.
            if (string.IsNullOrEmpty(comment) && this.userConfig.AutoCreateresume)
            {
                // The placeholders are not in argument order: {2} is EFullName and {3} is 报损 for
                // SUBCONTRACT_LOSS_VCHTYPE or 报溢 for any other type. For example, DealBname U1,
                // FullName P1 and EFullName E1 on a loss bill give 委外加工单位【U1】【P1】等报损：E1.
                return string.Format("委外加工单位【{0}】【{1}】等{3}：{2}", sOppName, sNumber, dto.EFullName, dto.BillType == BillType.SUBCONTRACT_LOSS_VCHTYPE ? "报损" : "报溢");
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
        /// 处理产品明细
        /// </summary>
        /// <param name="input"></param>
        private void DealDetails(SubcontractStockBillIndex_SaveDto input)
        {
            input.TotalQty = 0;
            input.TotalMoney = 0;
            foreach (var item in input.Details)
            {
                // Every row takes the header DealBID and SID values, so a row cannot keep values
                // that differ from the header.
                item.DealBID = input.DealBID;
                item.Price = item.Price.ToPriceFormatting();
                item.Total = item.Total.ToTotalFormatting();
                item.SID = input.SID;

                // Here the quantity is summed without rounding. DealQtyAndMoney, which runs next
                // in PrepareData, replaces these totals.
                input.TotalQty += Convert.ToDecimal(item.Qty);
                input.TotalMoney += Convert.ToDecimal(item.Total);
            }
        }

        /// <summary>
        /// 处理制单人
        /// </summary>
        /// <param name="input"></param>
        void DealChecke(SubcontractStockBillIndex_SaveDto input)
        {
            // The maker name is looked up only for a bill with no id yet. A bill that already has
            // an id keeps the MakerName it arrived with.
            if (input.BillNumberID <= 0)
            {
                var makerName = string.Empty;
                // FetchCheckeId fills makerName through the ref parameter, starting from the Maker
                // value.
                billAppUtils.FetchCheckeId(input.Maker, ref makerName);
                input.MakerName = makerName;
            }
        }
        #endregion


        /// <summary>
        /// 判断订单是否正在审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        protected override BillHandleResult AuditValidation(SubcontractStockBillIndex_SaveDto input, DomainEntityContext<Bill_SubcontractStockIndex_Entity> doMainContext)
        {
            var ifAudit = IfAuditStatus.OriginalDraft;
            var bz = IocInstance.Resolve<IBillAuditingProvider>();
            var query = new QueryBillStatusDto()
            {
                BillnumberID = input.BillNumberID,
                BillType = input.BillType
            };
            // The status is read through the domain context's db context for this bill's id and
            // type.
            ifAudit = bz.QueryBillStatus(doMainContext.dbContext, query);
            input.IfAudit = (int)ifAudit;

            // A bill that has already passed audit, or needs no audit, is reset to OriginalDraft.
            // The saved entity then no longer carries an approved status.
            if (ifAudit == IfAuditStatus.AuditedPass || ifAudit == IfAuditStatus.NoNeedAudit)
            {
                input.IfAudit = (int)(IfAuditStatus.OriginalDraft);
            }

            // The entity receives the adjusted value, not the raw queried one. SubmitAudit reads
            // the same value from input.IfAudit.
            doMainContext.Entity.IfAudit = input.IfAudit;

            // Bills that are under audit or waiting for audit are refused with an error result
            // that names the bill code. Every other status gets an OK result.
            if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
            {
                return new BillHandleResult { BillNumberid = input.BillNumberID, Type = MsgType.WithError, Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", input.BillCode) };
            }
            else
            {
                return new BillHandleResult { BillNumberid = input.BillNumberID, Type = MsgType.WithOk };
            }
        }

        /// <summary>
        /// 提交审核
        /// </summary>
        /// <param name="input"></param>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        protected override BillHandleResult SubmitAudit(SubcontractStockBillIndex_SaveDto input, DomainEntityContext<Bill_SubcontractStockIndex_Entity> doMainContext)
        {
            var bz = IocInstance.Resolve<IBillAuditingProvider>();

            // ifAudit 1.允许单据保存 0.不允许单据保存
            if (input.IfAudit != 1)
            {
                // The mapper is built on each call. It holds the index map plus the loss or
                // overflow maps for this bill type, so the concrete entity made by ToEntity can be
                // mapped into the audit parameters.
                var config = new MapperConfiguration(configExpression =>
               {
                   configExpression.CreateMap<Bill_SubcontractStockIndex_Entity, AuditingReasonParams>();

                   if (input.BillType == BillType.SUBCONTRACT_LOSS_VCHTYPE)
                   {
                       configExpression.CreateMap<Bill_SubcontractLossBill_Entity, AuditingReasonParams>();
                       configExpression.CreateMap<Bill_SubcontractLossBillDetail_Entity, AuditingReasonDetailsParams>();
                   }
                   else if (input.BillType == BillType.SUBCONTRACT_OVERFLOW_VCHTYPE)
                   {
                       configExpression.CreateMap<Bill_SubcontractOverFlowBill_Entity, AuditingReasonParams>();
                       configExpression.CreateMap<Bill_SubcontractOverFlowBillDetail_Entity, AuditingReasonDetailsParams>();
                   }
               });
                var mapper = config.CreateMapper();
                var auditParams = mapper.Map<AuditingReasonParams>(doMainContext.Entity);
                // User-defined index and detail values are copied by hand after the mapping.
                auditParams.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                auditParams.UserDefineDetail = doMainContext.Entity.UserDefineDetail;
                var auditResult = bz.Verify(auditParams);
                // 审核验证
                if (auditResult.Result(AuditingResult.Error))
                {
                    // An audit rule error stops the save by throwing, with the verifier's message.
                    throw new BillHandleResultException(new BillHandleResult { BillNumberid = doMainContext.Entity.BillNumberID, Message = auditResult.Msg, Type = MsgType.WithError });
                }
                else if (auditResult.Result(AuditingResult.WithAuditConfirm))
                {
                    // When the rules ask for audit confirmation, the transaction is committed here
                    // and a success result returns early, with the audit message in MetaData.
                    doMainContext.dbContext.Commit();

                    return new BillHandleResult
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = auditResult.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode)
                    };
                }
                else
                {
                    // Any other verification outcome marks the bill AuditedPass through the
                    // auditing provider.
                    var updateParamsOnerror = new BillAuditUpdateDto()
                    {
                        BillnumberID = doMainContext.Entity.BillNumberID,
                        BillType = (BillType)doMainContext.Entity.BillType,
                        UpdateStatus = IfAuditStatus.AuditedPass
                    };
                    bz.UpdateBillIfAudit(doMainContext.dbContext, updateParamsOnerror);
                }
            }
            // This is also reached when IfAudit is 1, which skips verification altogether.
            return new BillHandleResult { BillNumberid = input.BillNumberID, Type = MsgType.WithOk };
        }

        /// <summary>
        /// 单据保存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        protected override BillHandleResult SaveCore(SubcontractStockBillIndex_SaveDto dto, DomainEntityContext<Bill_SubcontractStockIndex_Entity> doMainContext)
        {
            var db = doMainContext.dbContext;
            // The domain service does the main write and decides the result state and message.
            var result = domainService.Save(doMainContext);


            // 保存自定义
            billAppUtils.BillUserDefineManager.CustomColumnsSave(result.BillNumberid, doMainContext.Entity.BillType, doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail, db);

            // The custom columns above are saved whatever the result. Attachments and the bill
            // code seed follow only a save that is both Success and WithOk.
            if (result.State == BillHandleState.Success && result.Type == MsgType.WithOk)
            {
                // 保存附件
                var annexEntityParams = new SaveAnnexEntity();
                annexEntityParams.BillType = dto.BillType.ToInt();
                annexEntityParams.BillNumberID = result.BillNumberid;
                annexEntityParams.Annexids = dto.FileIDList;
                billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(db, annexEntityParams));

                // 是否生成单号
                if (new List<int> { 0, 2 }.IndexOf(this.userConfig.BillCodeCreateTime) >= 0)
                {
                    // The bill code seed is recorded only when BillCodeCreateTime is 0 or 2; any
                    // other setting skips it.
                    var billcodeParams = new SaveSeedEntity(db);
                    billcodeParams.BillCode = dto.BillCode;
                    billcodeParams.BillDate = dto.BillDate;
                    billcodeParams.BillNumberID = result.BillNumberid;
                    billcodeParams.BillType = dto.BillType;
                    billAppUtils.BillCodeManager.SaveSeed(billcodeParams);
                }

            }

            return result;
        }

        /// <summary>
        /// 过账写入之前
        /// </summary>
        /// <param name="db"></param>
        /// <param name="input"></param>
        protected override void PassCore_Before(IDbContext db, PassBillIndexEntity input)
        {
            // Only passes the call on to the base implementation.
            base.PassCore_Before(db, input);
        }

        /// <summary>
        /// 更新最新赊销售价
        /// </summary>
        /// <param name="db"></param>
        /// <param name="input"></param>
        protected override void PassCore_After(IDbContext db, PassBillIndexEntity input)
        {
            base.PassCore_After(db, input);
            // After the base after-pass work, product pre-sale prices are updated from this bill
            // by a domain service built on the same db context.
            new BaseDomainService(db).BuyBillUpdatePtypePreSalePrice(input.BillNumberID, (BillType)input.BillType);
        }

        /// <summary>
        /// 过账提交之后
        /// </summary>
        /// <param name="input"></param>
        protected override void PassCoreCommit_After(PassBillIndexEntity input)
        {
            // Only passes the call on to the base implementation.
            base.PassCoreCommit_After(input);
        }

        /// <summary>
        /// 过账dto转entity
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        protected override Bill_SubcontractStockIndex_Entity ToEntity(SubcontractStockBillIndex_SaveDto dto)
        {
            // SUBCONTRACT_LOSS_VCHTYPE maps to the loss entity. Every other type, including
            // overflow, falls through to the overflow entity.
            if (dto.BillType == BillType.SUBCONTRACT_LOSS_VCHTYPE)
            {
                return dto.MapTo<Bill_SubcontractLossBill_Entity>(cfg =>
                {
                    cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                    cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
                    // Detail ShowOrder is taken from the row's __RowIndex, so the stored order
                    // follows the DTO row index.
                    cfg.CreateMap<SubcontractStockBillDetail_SaveDto, Bill_SubcontractLossBillDetail_Entity>()
                        .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                });
            }

            return dto.MapTo<Bill_SubcontractOverFlowBill_Entity>(cfg =>
            {
                cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
                cfg.CreateMap<SubcontractStockBillDetail_SaveDto, Bill_SubcontractOverFlowBillDetail_Entity>()
                    .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            });
        }

        /// <summary>
        /// The master is re-read from the database by bill type and id instead of being taken from
        /// a DTO. The steps run in this order: index validation, bill date check, audit state
        /// check, subcontract quantity check, draft update, stock change, and then serial posting.
        /// Because of this order, every check runs before any draft or stock row is touched.
        /// </summary>
        protected override BillHandleResult PassCore(IDbContext dbContext, PassBillIndexEntity entity)
        {
            var master = indexPassValidator.Query<Bill_SubcontractStockIndex_Entity>(new DomainEntityContext<BillIndexEntity>(dbContext, new BillIndexEntity(entity.BillType, entity.BillNumberID)));
            // 1 保存前校验
            new CommonDomainValidator(dbContext).BeforeModifySaveIndexValidate(master.BillDate.LongDateFormatCN(), (BillType)master.BillType, master.SID, false, -999, master.BillNumberID, false);
            // 2 检查单据日期(检查月应收,月应付，库管锁)
            var dateCheck = master.MapTo<CheckBillDateEntity>();
            indexPassValidator.CheckBillDate(dbContext, dateCheck);
            // 3 判断审核状态
            indexPassValidator.Pass_CheckAuditState(master.IfAudit);
            // 4 检查对应的委外购入单出库数量
            Post_Before_CheckSubcontract(dbContext, entity);
            // 5 修改草稿状态值
            this.SubcontractlPass.Pass_UpdateDraft(dbContext, new UpdateDraftEntity(entity.BillType, entity.BillNumberID)
            {
                IndexTableName = "Bill_SubcontractStockIndex",
                Poster = entity.Poster,
                PostTime = entity.PostTime,
                DetailsTableName = entity.BillType == (int)BillType.SUBCONTRACT_LOSS_VCHTYPE ? "Bill_SubcontractLossBill" : "Bill_SubcontractOverFlowBill",
                ProductTableName = entity.BillType == (int)BillType.SUBCONTRACT_LOSS_VCHTYPE ? "Bill_SubcontractLossBill" : "Bill_SubcontractOverFlowBill",

            });
            // 库存修改
            var goodsStockManager = configuration.CreateProvider<IGoodsStockManager, SubcontractStockBill_GoodsStockManager>(dbContext);
            // The stock manager is created for this db context and given the re-read master,
            // mapped to GoodsStockEntity, before Execute runs.
            goodsStockManager.Entity = master.MapTo<GoodsStockEntity>();
            goodsStockManager.Execute();
            //6 修改计算序列号出库明细
            Post_Serial_SubcontractDetail(dbContext, entity, master);

            return new BillHandleResult { BillNumberid = master.BillNumberID, Type = MsgType.WithOk, Message = string.Format("编号为：{0}的单据过账成功！", master.BillCode) };
        }

        /// <summary>
        /// 检查对应的委外购入单出库数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        void Post_Before_CheckSubcontract(IDbContext db, PassBillIndexEntity entity)
        {
            // Passes the call straight to the domain service, which receives the same db context.
            domainService.Post_Before_CheckSubcontract(db, entity);
        }

        /// <summary>
        /// 修改计算序列号领用明细
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        /// <param name="indexEntity"></param>
        private void Post_Serial_SubcontractDetail(IDbContext db, PassBillIndexEntity entity, Bill_SubcontractStockIndex_Entity indexEntity)
        {
            var local = new SubcontractSerialPostEntity();
            local.BillDate = indexEntity.BillDate;
            local.BillNumberID = indexEntity.BillNumberID;
            local.BillType = indexEntity.BillType;
            // The detail table name follows the bill type. For any type other than loss or
            // overflow it is left unset.
            if (indexEntity.BillType == (int)BillType.SUBCONTRACT_LOSS_VCHTYPE)
            {
                local.DetailsTableName = "Bill_SubcontractLossBill";
            }
            else if (indexEntity.BillType == (int)BillType.SUBCONTRACT_OVERFLOW_VCHTYPE)
            {
                local.DetailsTableName = "Bill_SubcontractOverFlowBill";
            }
            local.EID = indexEntity.EID;
            local.Poster = entity.Poster;
            local.PostTime = entity.PostTime;
            local.SID = indexEntity.SID;
            local.DealBID = indexEntity.DealBID;
            // KID is always sent as 0.
            local.KID = 0;
            SubcontractlPass.Post_Serial_SubcontractMaterial(db, local);
        }
        protected override IList<string> BillDraftTable()
        {
            // The header table and both detail tables are listed, whatever the bill's type.
            return new List<string> { "Bill_SubcontractStockIndex", "Bill_SubcontractLossBill", "Bill_SubcontractOverFlowBill" };
        }



    }


    /// <summary>
    /// Stock manager for these bills. AVE checks and then subtracts stock for loss bills, and adds
    /// stock for overflow bills, each through a stored procedure on the current transaction.
    /// BeforeVerify, FIFO and Specified do nothing and report success, and WeightedAVE does not
    /// call AVE again once AVE has run on this instance.
    /// </summary>
    public class SubcontractStockBill_GoodsStockManager : GoodsStockManager
    {

        /// <summary>
        /// Set once AVE has run on this instance, so WeightedAVE does not run the stock procedures
        /// again.
        /// </summary>
        private bool AlreadyExcute = false;

        public SubcontractStockBill_GoodsStockManager()
        {
        }

        public override bool AVE()
        {
            var result = true;

            // For loss bills the subtraction runs only if the check returned true. Bill types
            // other than loss and overflow change nothing and return true.
            if (Entity.BillType == (int)BillType.SUBCONTRACT_LOSS_VCHTYPE)
            {
                result = AVE_Subcontract_GoodStock_Check();
                if (result)
                {
                    result = AVE_Subcontract_GoodStock_Substract();
                }
            }
            else if (Entity.BillType == (int)BillType.SUBCONTRACT_OVERFLOW_VCHTYPE)
            {
                result = AVE_Subcontract_GoodStock_Add();
            }

            // Set whichever branch ran, so a later WeightedAVE call returns true without calling
            // the procedures again.
            this.AlreadyExcute = true;
            return result;
        }

        public override bool WeightedAVE()
        {
            // After AVE has run, this returns true at once; otherwise it runs AVE and returns its
            // result.
            return AlreadyExcute || AVE();
        }

        bool AVE_Subcontract_GoodStock_Check()
        {
            // Bill id and type go in, and the procedure reports through two output parameters, a
            // return code and a message.
            var p = new SqlDbParameters();
            p.Add("@intBillNumberID",   Entity.BillNumberID);
            p.Add("@intBillType",  Entity.BillType);
            p.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            p.AddOutParams("@strMsg", "", System.Data.DbType.String);
            // Runs on dbContext.Transaction, so the check is part of the pass transaction.
            dbContext.Execute("GP_Post_AVE_CheckQty_SubcontractStockBill_Subcontract", p, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);

            int iReturn = p.Get<int>("@intReturn");
            string strMsg = p.Get<string>("@strMsg");
            if (iReturn != 0)
            {
                // A nonzero @intReturn is passed to ThrowStateError with @strMsg; false is
                // returned only if that call returns.
                BillHandleResultException.ThrowStateError(strMsg);
                return false;
            }
            return true;
        }

        bool AVE_Subcontract_GoodStock_Substract()
        {
            var p = new SqlDbParameters();
            p.Add("@intBillNumberID",  Entity.BillNumberID);
            p.Add("@intBillType",  Entity.BillType);
            p.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            p.AddOutParams("@strMsg", "", System.Data.DbType.String);
            // The stock subtraction runs on the same transaction and reports back the same way as
            // the check.
            dbContext.Execute("GP_Post_AVE_SubcontractStockBill_Subcontract_Substract", p, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);

            int iReturn = p.Get<int>("@intReturn");
            string strMsg = p.Get<string>("@strMsg");
            if (iReturn != 0)
            {
                BillHandleResultException.ThrowStateError(strMsg);
                return false;
            }
            return true;
        }

        bool AVE_Subcontract_GoodStock_Add()
        {
            var p = new SqlDbParameters();
            p.Add("@intBillNumberID",  Entity.BillNumberID);
            p.Add("@intBillType",   Entity.BillType);
            p.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            p.AddOutParams("@strMsg", "", System.Data.DbType.String);
            // The stock addition for overflow bills runs on the same transaction and reports back
            // the same way.
            dbContext.Execute("GP_Post_AVE_SubcontractStockBill_Subcontract_Add", p, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);

            int iReturn = p.Get<int>("@intReturn");
            string strMsg = p.Get<string>("@strMsg");
            if (iReturn != 0)
            {
                BillHandleResultException.ThrowStateError(strMsg);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 验证库存量
        /// </summary>
        /// <returns></returns>
        public override bool BeforeVerify()
        {
            // Returns true without checking; for loss bills the quantity check is done in
            // AVE_Subcontract_GoodStock_Check.
            return true;
        }

        /// <summary>
        /// FIFO and Specified do nothing here and report success, so for these bills the stock
        /// changes come only from AVE.
        /// </summary>
        public override bool FIFO()
        {
            return true;
        }

        public override bool Specified()
        {
            return true;
        }
    }
}
