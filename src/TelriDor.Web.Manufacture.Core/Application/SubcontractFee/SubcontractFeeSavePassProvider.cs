/*
 * Prepares, saves, audits, posts and fully modifies subcontract processing-fee bills, supplying
 * the bill-specific hooks of a generic bill save and post base class. PrepareData normalises the
 * incoming DTO, recalculating totals, currency amounts, auxiliary accounts and the remark, before
 * ToEntity maps it to the index entity. SaveCore persists that entity and the data attached to it
 * in one shared database context. PassCore turns a saved draft into a posted bill. The full-modify
 * hooks check the edit against fee sharing and payment settlement, then capture state in global
 * temp tables that later hooks read back and finally drop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Manufacture.Core.Application.SubcontractFee.Dto.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractFee;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.BillPublicService.BillCodes;
using System.Data;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using JalviTec.ORM;
using TelriDor.Web.Logger;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BillPublicService.CommonDomain;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractFee
{
    public class SubcontractFeeSavePassProvider : SubcontractBaseBillPassVchProvider<SubcontractShareFeeIndex_SaveDto, Bill_SubcontractFeeBillIndex_Entity>, ITransientDependency
    {
        /// <summary>
        /// Built in the constructor from members inherited from the base class. It handles currency
        /// conversion, maker lookup, custom columns, multi-account rows, attachments and bill-code
        /// seeds.
        /// </summary>
        private BillAppUtils billAppUtils;

        /// <summary>
        /// Saves the index entity in SaveCore, and posts the bill and updates shared data in
        /// PassCore.
        /// </summary>
        protected readonly ISubcontractFeeDoMainService domainService;

        /// <summary>
        /// Used only in PassCore, to clear the draft state on the index and detail tables.
        /// </summary>
        private ISubcontractBillPassService subcontractPass;

        public SubcontractFeeSavePassProvider(IBillPassVchConfiguration passVchConfiguraction, IDbContextFactory factory, IBillIndexPassValidation indexPassValidator, ISubcontractFeeDoMainService domainService, ISubcontractBillPassService subcontractPass)
            : base(passVchConfiguraction, factory, indexPassValidator)
        {
            this.domainService = domainService;
            this.subcontractPass = subcontractPass;
            // Relies on the inherited logger, defineManager, dbFactory and session, which C# makes
            // available only after the base constructor has run.
            billAppUtils = new BillAppUtils(logger, defineManager, dbFactory, session);
            // Changes the Settings object of the injected configuration in place rather than a
            // local copy.
            passVchConfiguraction.Settings.IsSettle = true;//委外加工费用单是结算单据
        }

        protected override void PrepareData(SubcontractShareFeeIndex_SaveDto input)
        {
            // A null AlertDay becomes 9999. Any value that was sent, including 0, is kept.
            input.AlertDay = input.AlertDay.HasValue == false ? 9999 : input.AlertDay;
            // Gives 1 when MultAType has at least one entry, otherwise 0. CaculateMultAtype may
            // overwrite this with a stricter test of more than one entry.
            input.IfMulAccount = input.MultAType == null ? 0 : input.MultAType.Count > 0 ? 1 : 0;
            // The order matters. CaculateMoney must run before AutoCreateComment, because the
            // generated remark embeds TotalMoney. CaculateMultAtype runs after CaculateMoney and
            // replaces the TotalInMoney that CaculateMoney set.
            DealChecke(input);
            CaculateMoney(input);
            CaculateMultAtype(input);
            input.Comment = AutoCreateComment(input);
            DealBIDAndDealBID(input);
        }

        private void DealBIDAndDealBID(SubcontractShareFeeIndex_SaveDto input)
        {
            // With third-party pay off, the payer BID is forced to equal the settlement unit
            // DealBID. With it on, the two may differ and both are kept as sent.
            if (UserConfigSetting.UsedThirdPartyPay == false)
            {
                //付款单位与结算单位是同一字段，不需要转换
                if (input.BID != input.DealBID)
                    input.BID = input.DealBID;
            }
        }

        private void DealChecke(SubcontractShareFeeIndex_SaveDto input)
        {
            // Only a bill not yet saved (BillNumberID of 0 or less) gets its maker name looked up.
            // Existing bills keep the MakerName the client sent.
            if (input.BillNumberID <= 0)
            {
                string checkName = string.Empty;
                // The name comes back through the ref argument. If the call leaves it untouched,
                // MakerName becomes an empty string.
                billAppUtils.FetchCheckeId(input.Maker, ref checkName);
                input.MakerName = checkName;
            }
        }

        private void CaculateMoney(SubcontractShareFeeIndex_SaveDto input)
        {
            // Both totals are rebuilt from the detail rows on every save. Client-sent totals are
            // discarded, and Details must be non-null for the loop that follows.
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            foreach (var item in input.Details)
            {
                // Every detail row inherits the header SID.
                item.SID = input.SID;
                item.NTotal = Convert.ToDecimal(item.NTotal).ToTotal();
                // At a rate of exactly 1, the local amount copies the foreign amount. For example,
                // NTotal 100 gives Total 100. At any other rate, the Total sent by the client is
                // kept after normalising.
                if (input.Rate == 1)
                {
                    item.Total = item.NTotal;
                }
                else
                {
                    item.Total = Convert.ToDecimal(item.Total).ToTotal();
                }
                // TotalMoney sums the local amounts and NTotalMoney sums the foreign amounts. With
                // rows of 100 and 50 at rate 1, both come to 150.
                input.TotalMoney = input.TotalMoney + Convert.ToDecimal(item.Total);
                input.NTotalMoney = input.NTotalMoney + Convert.ToDecimal(item.NTotal);
            }
            // Converts the foreign paid amount NTotalInMoney into local currency using the bill's
            // currency and rate.
            input.TotalInMoney = billAppUtils.Currency(input.CID, input.NTotalInMoney, Convert.ToDecimal(input.Rate), "0");
            // CompleteTotal is converted only for initial (IsIni) bills. Other bills keep the
            // CompleteTotal they arrived with.
            if (input.IsIni)
                input.CompleteTotal = billAppUtils.Currency(input.CID, input.NCompleteTotal, input.Rate, "0");
        }

        private void CaculateMultAtype(SubcontractShareFeeIndex_SaveDto input)
        {
            // Taken when auxiliary accounts were sent or a header AID is set. ConvertAtype returns
            // the converted list and passes the summed local amount back through currency, which
            // becomes TotalInMoney.
            if (input.MultAType != null || input.AID != 0)
            {
                //辅助核算金额转换
                decimal currency = 0;
                input.MultAType = billAppUtils.ConvertAtype(input.MultAType, input.CID, input.Rate, ref currency);
                // A single auxiliary entry counts as not multi-account. The list returned by
                // ConvertAtype is read here, so it must not be null.
                input.IfMulAccount = input.MultAType.Count > 1 ? 1 : 0;
                input.TotalInMoney = currency;
            }
            else
            {
                // Without auxiliary data, the paid amount is converted directly, as in
                // CaculateMoney.
                input.TotalInMoney = billAppUtils.Currency(input.CID, input.NTotalInMoney, input.Rate, "0");
                input.IfMulAccount = 0;
            }
        }

        private string AutoCreateComment(SubcontractShareFeeIndex_SaveDto dto)
        {
            string remarks = dto.Comment;
            var bodies = dto.Details == null ? new List<SubcontractShareFeeDetail_SaveDto>() : dto.Details;
            string detailAType = "";
            if (bodies.Count > 0)
            {
                // Only the first detail row names the fee item, however many rows exist. With no
                // rows, the brackets in the generated text stay empty.
                detailAType = bodies[0].AFullName;
            }
            if (String.IsNullOrEmpty(remarks) && userConfig.AutoCreateresume)
            {
                // For example, with a first row AFullName of Freight, TotalMoney 250 and EFullName
                // E1, the text holds 【Freight】, 250 and E1.
                return $"【{detailAType}】等费用{dto.TotalMoney}元：{dto.EFullName}";
            }
            else if (!String.IsNullOrEmpty(remarks))
            {
                return remarks;
            }
            return string.Empty;
        }

        protected override BillHandleResult AuditValidation(SubcontractShareFeeIndex_SaveDto input, DomainEntityContext<Bill_SubcontractFeeBillIndex_Entity> doMainContext)
        {
            var ifAudit = default(IfAuditStatus);
            IBillAuditingProvider BillAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            QueryBillStatusDto queryParams = new QueryBillStatusDto()
            {
                BillnumberID = input.BillNumberID,
                BillType = input.BillType,
            };
            // Reads the bill's current audit status through the same database context that the
            // save uses.
            ifAudit = BillAuditingProvider.QueryBillStatus(doMainContext.dbContext, queryParams);
            // NoNeedAudit and AuditedPass are both stored as 0, and every other status as its enum
            // value. The result is copied onto the entity so that it is saved with the bill.
            input.IfAudit = (int)ifAudit;
            if (ifAudit == IfAuditStatus.NoNeedAudit || ifAudit == IfAuditStatus.AuditedPass)
            {
                input.IfAudit = 0;
            }
            doMainContext.Entity.IfAudit = input.IfAudit;
            // A bill that is being audited or is waiting for audit is rejected. The error result
            // is returned rather than thrown.
            if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
            {
                return new BillHandleResult()
                {
                    BillNumberid = input.BillNumberID,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", input.BillCode)
                };
            }
            return new BillHandleResult()
            {
                BillNumberid = input.BillNumberID,
                Type = MsgType.WithOk
            };
        }

        protected override BillHandleResult SubmitAudit(SubcontractShareFeeIndex_SaveDto input, DomainEntityContext<Bill_SubcontractFeeBillIndex_Entity> doMainContext)
        {
            IBillAuditingProvider BillAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            // Verification is skipped only when the input already carries AuditedPass as its
            // IfAudit value.
            if (input.IfAudit != (int)IfAuditStatus.AuditedPass)
            {
                // A fresh AutoMapper configuration is built on each call. The detail-entity map
                // lets nested detail collections map onto the detail parameter type.
                MapperConfiguration config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<Bill_SubcontractFeeBillIndex_Entity, AuditingReasonParams>();
                    configExpression.CreateMap<Bill_SubcontractFeeBill_Entity, AuditingReasonDetailsParams>();
                });
                var auditParams = config.CreateMapper().Map<AuditingReasonParams>(doMainContext.Entity);
                // The user-defined index and detail data is assigned directly after mapping.
                auditParams.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                auditParams.UserDefineDetail = doMainContext.Entity.UserDefineDetail;
                AuditingVerifyResult verify = BillAuditingProvider.Verify(auditParams);
                // If the result is Error, the bill is blocked and nothing is saved.
                if (verify.Result(AuditingResult.Error))
                {
                    // An Error result aborts through an exception that carries the bill id and the
                    // verifier's message.
                    throw new BillHandleResultException(new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        Message = verify.Msg,
                        Type = MsgType.WithError
                    });
                }
                else if (verify.Result(AuditingResult.WithAuditConfirm))
                {
                    // When confirmation is needed, the transaction is committed here and the save
                    // reports success. The verifier's message goes back in MetaData, and the audit
                    // status is not updated on this path.
                    doMainContext.dbContext.Commit();
                    return new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = verify.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode)
                    };
                }
                else
                {
                    // Any other result marks the bill NoNeedAudit in the database, inside the
                    // current transaction.
                    var billAuditUpdateDto = new BillAuditUpdateDto()
                    {
                        BillnumberID = doMainContext.Entity.BillNumberID,
                        BillType = (BillType)doMainContext.Entity.BillType,
                        UpdateStatus = IfAuditStatus.NoNeedAudit
                    };
                    BillAuditingProvider.UpdateBillIfAudit(doMainContext.dbContext, billAuditUpdateDto);
                }
            }
            return new BillHandleResult()
            {
                BillNumberid = input.BillNumberID,
                Type = MsgType.WithOk
            };

        }

        protected override BillHandleResult SaveCore(SubcontractShareFeeIndex_SaveDto input, DomainEntityContext<Bill_SubcontractFeeBillIndex_Entity> doMainContext)
        {
            var dbContext = doMainContext.dbContext;
            // The domain save runs first because it yields the BillNumberid that every following
            // save keys on. All of them share one dbContext.
            var result = domainService.Save(doMainContext);
            /*--------------------单据自定义列数据保存---------------------*/
            billAppUtils.BillUserDefineManager.CustomColumnsSave(result.BillNumberid, doMainContext.Entity.BillType, doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail, dbContext);

            // Replaces the bill's auxiliary-account rows with the converted MultAType list from
            // PrepareData.
            var multSave = new BillPublicService.MultipleAccount.MultipleAccountEntity(dbContext);
            multSave.atypeInfo = input.MultAType;
            multSave.BillNumberID = result.BillNumberid;
            multSave.BillType = input.BillType;
            billAppUtils.MultipleAccountManager.SaveMultAtype(multSave);
            // Links the uploaded files in FileIDList to the saved bill.
            var saveAnnexEntity = new SaveAnnexEntity();
            saveAnnexEntity.BillType = input.BillType.ToInt();
            saveAnnexEntity.BillNumberID = result.BillNumberid;
            saveAnnexEntity.Annexids = input.FileIDList;
            billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(dbContext, saveAnnexEntity));
            // The bill-code seed is recorded only when BillCodeCreateTime is 0 or 2. Any other
            // setting skips it.
            if (new int[] { 0, 2 }.Contains(userConfig.BillCodeCreateTime))
            {
                var billCodeSave = new SaveSeedEntity(dbContext);
                billCodeSave.BillCode = input.BillCode;
                billCodeSave.BillDate = input.BillDate;
                billCodeSave.BillNumberID = result.BillNumberid;
                billCodeSave.BillType = input.BillType;
                billAppUtils.BillCodeManager.SaveSeed(billCodeSave);
            }
            return result;
        }

        /// <summary>
        /// Nothing needs to happen between mapping and saving for this bill type.
        /// </summary>
        protected override void Before(SubcontractShareFeeIndex_SaveDto obj, Bill_SubcontractFeeBillIndex_Entity entity) { }

        protected override Bill_SubcontractFeeBillIndex_Entity ToEntity(SubcontractShareFeeIndex_SaveDto input)
        {
            // Besides the default mapping, the custom-column DTOs and detail rows need explicit
            // maps. Each detail's ShowOrder is taken from the client's __RowIndex, so the third
            // row sent (index 2) is stored with ShowOrder 2. The full-modify errors show it as row
            // 3.
            return input.MapTo<SubcontractShareFeeIndex_SaveDto, Bill_SubcontractFeeBillIndex_Entity>(new Galbenia.AutoMappers.MapperconfigExpression(cfg =>
            {
                cfg.CreateMap<UserDefineBillIndexDto, BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity>();
                cfg.CreateMap<UserDefineBillDetailDto, BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>();
                cfg.CreateMap<SubcontractShareFeeDetail_SaveDto, Bill_SubcontractFeeBill_Entity>()
                .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            }));
        }

        protected override BillHandleResult PassCore(IDbContext dbContext, PassBillIndexEntity entity)
        {
            // Reloads the saved index from the database instead of trusting caller data, then
            // carries over the IsAllModify flag from the post request.
            var query_entity = indexPassValidator.Query<Bill_SubcontractFeeBillIndex_Entity>(new DomainEntityContext<BillIndexEntity>(dbContext, new BillIndexEntity(entity.BillType, entity.BillNumberID)));
            query_entity.IsAllModify = entity.IsAllModify;
            // Checks the bill date, type, SID and id against the rules for modifying a saved index
            // before anything is posted.
            new CommonDomainValidator(dbContext).BeforeModifySaveIndexValidate(query_entity.BillDate.LongDateFormatCN(), (BillType)query_entity.BillType, query_entity.SID, false, -999, query_entity.BillNumberID, query_entity.IsAllModify);
            query_entity.MapTo<Bill_SubcontractFeeBillIndex_Entity, CheckBillDateEntity>();
            // Posting stops here if the loaded bill's audit state does not allow it.
            indexPassValidator.Pass_CheckAuditState(query_entity.IfAudit);

            // The table names match those listed in BillDraftTable. No product table is passed.
            subcontractPass.Pass_UpdateDraft(dbContext, new UpdateDraftEntity(entity.BillType, entity.BillNumberID)
            {
                IndexTableName = "Bill_SubcontractShareFeeIndex",
                Poster = entity.Poster,
                PostTime = entity.PostTime,
                DetailsTableName = "Bill_Subcontract_ProcessingFeeBill",
                ProductTableName = "",
            });
            // Posting runs only after the draft flags are updated, followed by the update of
            // shared data for the same bill.
            domainService.Post(dbContext, query_entity);
            domainService.UpdateAllShared(dbContext, entity);

            return new BillHandleResult()
            {
                BillNumberid = query_entity.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", query_entity.BillCode)
            };
        }

        /// <summary>
        /// The index table and detail table whose rows carry the draft state of this bill type.
        /// </summary>
        protected override IList<string> BillDraftTable()
        {
            return new List<string>
            {
                "Bill_SubcontractShareFeeIndex",
                "Bill_Subcontract_ProcessingFeeBill"
            };
        }

        /// <summary>
        /// Names are compared in upper case. Dotted names address members of the nested MultAType
        /// and Details collections.
        /// </summary>
        protected override void AllModifyCoreFields()
        {
            //反写的核心字段，主要是用主表判断 单据编号 和 单据类型
            _AllModifyCoreFields = new List<string>()
            {
                 "NTotalInMoney".ToUpper(),//实付金额
                "MultAType".ToUpper(),"MultAType.AID".ToUpper(),"MultAType.NTotalInMoney".ToUpper(),//结算单位辅助核算和金额,只用到金额
                "DealBID".ToUpper(),"BID".ToUpper(),//付款单位和结算单位
                "Details".ToUpper(),"Details.ID".ToUpper(),"Details.BillNumberID".ToUpper(),"Details.BillType".ToUpper(),"Details.AID".ToUpper(),"Details.Total".ToUpper(),//费用明细
            };
        }

        /// <summary>
        /// Compares the edited input with the bill being replaced, AllModifyInput, before a full
        /// modification is allowed. The checks depend on whether the bill's rows were shared by
        /// fee-sharing bills or settled by payment bills.
        /// </summary>
        protected override void AllModifyCoreValidation(SubcontractShareFeeIndex_SaveDto input)
        {
            // Queries run on a separate context from the factory, outside the save transaction,
            // and the context is disposed when the block ends.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // The cast gives null for any other DTO type, and the next statement then
                    // fails on Details. AllModifyInput must therefore be this DTO type.
                    var allModifyInput = input.AllModifyInput as SubcontractShareFeeIndex_SaveDto;




                    //获取传新增还是修改删除的费用明细
                    var ids = allModifyInput.Details.Select(a => a.ID);
                    // Uses the split function on a comma-separated list to find sharing rows from
                    // bills that are not red-reversed and that point at the replaced bill's detail
                    // ids.
                    string shareSql = @"select detail.frombillid,detail.total,[index].BillCode,[index].Draft,'委外费用分摊单' billtype from Bill_SubcontractFeeBill detail
                                 inner join Bill_SubcontractShareFeeIndex [index] on detail.billnumberid=[index].billnumberid and detail.billtype=[index].billtype
                                 where detail.frombillnumberid=@billnumberid and detail.frombilltype=@billtype and detail.frombillid in (select a from dbo.f_split(@ids,',')) and [index].RedWord=0;";
                    var shareData = db.Query(shareSql, new { billnumberid = input.BillNumberID, billtype = input.BillType, ids = string.Join(",", ids) });



                    // The sharing rules apply only when at least one row of this bill has been
                    // shared.
                    if (shareData != null && shareData.Any())
                    {
                        //获取之前已经进行分摊的费用明细
                        List<int> shareIds = shareData.Select(a => (int)a.frombillid).ToList();
                        //判断被删除费用明细的单据是否被分摊了，如果有分摊记录，则提示对方单位和单据编号
                        List<int> deleteBillIds = ids.Except(input.Details.Where(a => a.ID > 0).Select(a => a.ID)).ToList();
                        // Deleted rows are the ids in the replaced bill that are missing from the
                        // input. For example, old ids {11,12,13} and new ids {11,13,0} give {12}.
                        // The 0 is a new row and is ignored.
                        var deleteShareData = shareData.Where(a => deleteBillIds.Contains((int)a.frombillid));
                        if (deleteBillIds.Count > 0 && deleteShareData != null && deleteShareData.Any())
                        {
                            // The message reports the first deleted row found in the replaced
                            // bill, as its original position (ShowOrder plus 1) and its name.
                            var maxData = allModifyInput.Details.First(a => deleteShareData.Select(b => (int)b.frombillid).ToList().Contains(a.ID));
                            BillHandleResultException.ThrowError(true, $"该单据已被{shareData.First().billtype}【{shareData.First().BillCode}】等分摊，明细行不能被删除！原第【{maxData.ShowOrder + 1}】行【{maxData.AFullName}】已被修改！");
                        }
                        //单据配置--勾选了“委外加工费用单被费用分摊后不允许修改金额”
                        if (UserConfigSetting.SubcontractSharefeeBillSharefeeModify && UserConfigSetting.SubcontractSharefeeBillSharefeeModifyOption == 0 && input.Details.Any(a => shareIds.Contains(a.ID) && allModifyInput.Details.Any(b => a.ID == b.ID && a.Total != b.Total)))
                        {
                            // Reached when the option forbids changing shared amounts (the setting
                            // is on and its option is 0) and a shared row's Total changed. The
                            // message names the first row whose Total changed.
                            var data = input.Details.FirstOrDefault(a => allModifyInput.Details.Any(b => a.ID == b.ID && a.Total != b.Total));
                            BillHandleResultException.ThrowError(true, $"单据配置--勾选了“委外加工费用单被费用分摊后不允许修改金额”，费用项目【{data.AFullName}】不能修改费用金额!");
                        }
                        //如果全面修改金额少于费用项目已被分摊的金额，则抛出异常
                        if (input.Details.Any(a => allModifyInput.Details.Any(b => a.ID == b.ID && a.Total != b.Total && shareData.Where(c => b.ID == (int)c.frombillid && !(bool)c.Draft).Select(c => (decimal)c.total).Sum() > a.Total)))
                        {
                            // The new Total may not fall below what posted sharing bills already
                            // took. For example, posted shares of 30 and 50 plus a draft share of
                            // 20 make 70 too low, because 70 < 80.
                            var data = input.Details.FirstOrDefault(a => allModifyInput.Details.Any(b => a.ID == b.ID && a.Total != b.Total && shareData.Where(c => b.ID == (int)c.frombillid).Select(c => (decimal)c.total).Sum() > a.Total));
                            BillHandleResultException.ThrowError(true, $"费用项目【{data.AFullName}】已分摊了{shareData.Where(a => data.ID == (int)a.frombillid).Sum(a => (decimal)a.total).ToTotal()}，全面修改的金额需要大于该金额!");
                        }

                    }
                    //被付款单结算的变更提示。如果委外加工费表“单据配置”中选择允许修改，则能保存费用分摊单
                    //struct_pu---》036.756-委外加工费用单被付款单结算后不允许修改金额

                    //获取付款单的数据
                    string getProfitSql = @"select [index].BillCode,'付款单' billtype,detail.CompleteTotal
                                 from Bill_CompleteTotal detail
                                 inner join Bill_ARAPIndex [index] on detail.MoneyBillNumberID=[index].BillNumberID
                                 where detail.GoodsBillNumberID=@billnumberid and detail.billtype=@billtype;";
                    // Payment-bill settlements of this bill, joined to their index so that the
                    // payment bill code can be reported.
                    var completeData = db.Query(getProfitSql, new { billnumberid = input.BillNumberID, billtype = input.BillType });
                    // Once the bill is settled, the settlement unit, the currency and row deletion
                    // are blocked whatever the configuration. The remaining checks apply only when
                    // the option forbids changing settled amounts (the setting is on and its
                    // option is 0).
                    if (completeData != null && completeData.Any())
                    {
                        //被付款单结算后不允许修改结算单位
                        if (input.BID != allModifyInput.BID)
                        {
                            BillHandleResultException.ThrowError(true, "该单据已被结算，不能变更结算单位！");
                        }

                        //被付款单结算后不允许修改币种
                        if (input.CID != allModifyInput.CID)
                        {
                            BillHandleResultException.ThrowError(true, "该单据已被结算，不能变更币种！");
                        }
                        //当费用单被付款单结算后，增加对明细行增删的提示  
                        //19.646.756-当委外加工费用单被付款单结算后，增加对明细行增删的提示                  
                        List<int> deleteBillIds = ids.Except(input.Details.Where(a => a.ID > 0).Select(a => a.ID)).ToList();
                        // Uses the same deletion rule as in the sharing branch, this time without
                        // needing a sharing record.
                        if (deleteBillIds.Count > 0)
                        {
                            var maxData = allModifyInput.Details.First(a => deleteBillIds.Contains(a.ID));
                            BillHandleResultException.ThrowError(true, $"该单据已被{completeData.First().billtype}【{completeData.First().BillCode}】等结算，明细行不能被删除！原第【{maxData.ShowOrder + 1}】行【{maxData.AFullName}】已被修改！");
                        }
                        //单据配置--勾选了“委外加工费用单被付款单结算后不允许修改金额”
                        if (UserConfigSetting.SubcontractSharefeeBillSettlementModify && UserConfigSetting.SubcontractSharefeeBillSettlementModifyOption == 0 && input.Details.Any(a => allModifyInput.Details.Any(b => a.ID == b.ID && (a.AID != b.AID || a.Total != b.Total))))
                        {
                            // Under that option, a row may change neither its fee item AID nor its
                            // Total.
                            var data = input.Details.FirstOrDefault(a => allModifyInput.Details.Any(b => a.ID == b.ID && (a.AID != b.AID || a.Total != b.Total)));
                            BillHandleResultException.ThrowError(true, $"单据配置--勾选了“委外加工费用单被付款单结算后不允许修改金额”，费用项目【{data.AFullName}】不能修改费用金额及项目!");
                        }
                        //单据配置--勾选了“委外加工费用单被付款单结算后不允许修改金额”
                        if (UserConfigSetting.SubcontractSharefeeBillSettlementModify && UserConfigSetting.SubcontractSharefeeBillSettlementModifyOption == 0 && input.NTotalInMoney != allModifyInput.NTotalInMoney)
                        {
                            // Under that option, the paid amount NTotalInMoney must stay the same.
                            BillHandleResultException.ThrowError(true, "单据配置--勾选了“委外加工费用单被付款单结算后不允许修改金额”，不能修改实付金额!");
                        }
                        //单据配置--勾选了“委外加工费用单被付款单结算后不允许修改金额”
                        if (UserConfigSetting.SubcontractSharefeeBillSettlementModify && UserConfigSetting.SubcontractSharefeeBillSettlementModifyOption == 0 && input.Details.Count != allModifyInput.Details.Count)
                        {
                            // Under that option, any change in row count is rejected. Deletions
                            // were already stopped above, so this in effect catches added rows.
                            BillHandleResultException.ThrowError(true, $"单据配置--勾选了“委外加工费用单被付款单结算后不允许修改金额”，该单据已被付/收单【{completeData.First().BillCode}】等调用，明细行不能被新增！");
                        }
                    }
                }
                catch (Exception exc) { throw exc; }
            }
        }

        /// <summary>
        /// Calls the Web_UpdateBill stored procedure inside the save transaction, and only then
        /// runs the base step. The contact fields are sent blank, isAllModify is 1 and
        /// Monthmodifyday is 0.
        /// </summary>
        protected override void AllModifySaveAfter(DomainEntityContext<Bill_SubcontractFeeBillIndex_Entity> context, SubcontractShareFeeIndex_SaveDto input)
        {
            //20160419增加调用存储过程过账---因为目前在存储过程中判断了反写单据的审批状态，Web端过账还没有该逻辑，需要调用存储过程进行判断
            var bill_IndexEntity = context.Entity;
            string strMsg = string.Empty;

            SqlDbParameters parameters = new SqlDbParameters();
            // The operator is the session user, which is separate from the bill's own EID.
            parameters.Add("@OperatorID", SessionManager.EID);
            //根据数据库视图 查询到所需要传递的参数 查看【Web_UpdateBill】SP所需数据
            parameters.Add("@BillNumberId", bill_IndexEntity.BillNumberID);
            parameters.Add("@BillDate", bill_IndexEntity.BillDate);
            parameters.Add("@BillCode", bill_IndexEntity.BillCode);
            parameters.Add("@EID", bill_IndexEntity.EID);
            parameters.Add("@Explain", bill_IndexEntity.Explain);
            parameters.Add("@Comment", bill_IndexEntity.Comment);
            parameters.Add("@AlertDay", bill_IndexEntity.AlertDay);
            parameters.Add("@DID", bill_IndexEntity.DID);
            parameters.Add("@Linkman", "");
            parameters.Add("@Linktel", "");
            parameters.Add("@Linkaddr", "");
            parameters.Add("@Wxman", null);
            parameters.Add("@Errdes", "");
            parameters.Add("@BillType", bill_IndexEntity.BillType);
            parameters.Add("@SID", bill_IndexEntity.SID);
            parameters.Add("@Monthmodifyday", 0);
            parameters.Add("@isAllModify", 1);
            // Both output parameters can be read only after Execute has returned.
            parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
            //执行存储过程
            context.dbContext.Execute("Web_UpdateBill", parameters, context.dbContext.Transaction, commandType: CommandType.StoredProcedure);
            //获取输出参数的值
            var intReturn = parameters.Get<int>("@intReturn");
            strMsg = parameters.Get<string>("@strMsg");
            // Only a negative return code aborts, showing the procedure's message in brackets. A
            // return of zero or above continues.
            if (intReturn < 0) BillHandleResultException.ThrowError(true, $"【{strMsg}】");
            base.AllModifySaveAfter(context, input);
        }

        /// <summary>
        /// 创建修改表
        /// </summary>
        /// <param name="input"></param>
        /// <param name="db"></param>
        protected override void CreateModifyTempTable(SubcontractShareFeeIndex_SaveDto input, IDbContext db)
        {
            // The base tables are created first. The names carry Table_Suffix, so runs with
            // different suffixes do not collide in the shared global temp namespace.
            base.CreateModifyTempTable(input, db);
            string strsql = $@"CREATE TABLE ##ModifyTable_SubcontractFeeIndex_{ Table_Suffix} (BillnumberId BigInt, BillType Int,PostTime datetime);
                         CREATE TABLE ##ModifyTable_SubcontractFeeBill_{ Table_Suffix} (BillnumberId BigInt, BillType Int,BillDetailID int,AID BigInt,Total decimal(28,8));";
            db.Execute(strsql, null, db.Transaction);

            // Captures the bill's current PostTime before modification. AllModifyCommit_Before
            // writes it back onto the index table.
            strsql = $@"INSERT INTO ##ModifyTable_SubcontractFeeIndex_{ Table_Suffix} (BillnumberId, BillType,PostTime) VALUES (@BillnumberId,@BillType,(select posttime from Bill_SubcontractShareFeeIndex where billnumberid=@BillnumberId and billtype=@BillType))";
            db.Execute(strsql, input, db.Transaction);

            strsql = $@"INSERT INTO ##ModifyTable_SubcontractFeeBill_{ Table_Suffix} (BillnumberId, BillType,BillDetailID,AID,Total) VALUES (@BillnumberId,@BillType,@BillDetailID,@AID,@Total)";
            // Writes one row per detail, with the detail ID stored as BillDetailID, together with
            // its AID and Total.
            var bodys = input.Details.Select(a => new { BillnumberId = input.BillNumberID, BillType = input.BillType, BillDetailID = a.ID, a.AID, a.Total });
            db.Execute(strsql, bodys, db.Transaction);
        }

        /// <summary>
        /// C#保存存储过程
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="db"></param>
        protected override void RedBill(Bill_SubcontractFeeBillIndex_Entity entity, IDbContext db)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // Passes the blue bill's id, the session user, an empty reason and isAllModify 1 to
            // Gp_RedWord.
            parameters.Add("@intBlueBillNumberID", entity.BillNumberID);
            parameters.Add("@intEID", SessionManager.EID);
            parameters.Add("@strRedReason", "");
            parameters.Add("@intBillType", entity.BillType);
            parameters.Add("@isAllModify", 1);
            parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

            db.Execute("Gp_RedWord", parameters, db.Transaction, 3600, CommandType.StoredProcedure);

            //获取输出参数的值            
            var intReturn = parameters.Get<int>("@intReturn");
            var strMsg = parameters.Get<string>("@strMsg");
            // Fails only when the return code is nonzero and a message is present. A nonzero code
            // with an empty message passes without an error.
            if (intReturn != 0 && !String.IsNullOrEmpty(strMsg))
                BillHandleResultException.ThrowError(true, strMsg);
        }

        /// <summary>
        /// C#保存存储过程
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="db"></param>
        protected override void DeleteRedBill(Bill_SubcontractFeeBillIndex_Entity entity, IDbContext db)
        {
            //红冲单存储过程[Gp_RedWord]中的逻辑，删除的 表和字段 改造为实际逻辑所需
            string sqlStr = @"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         where BlueBillNumberId = @intBillNumberId and BillType = @intBillType ";
            // Each row gives a red and blue id pair as one string. For example, red 501 and blue
            // 500 give "501,500", which is spliced into the IN lists below.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", entity.BillNumberID);
            parameters.Add("@intBillType", entity.BillType);
            foreach (var item in db.Select(sqlStr, parameters, db.Transaction))
            {
                var BillIds = item.GetValue<string>("billids");//它的SQL中修改了字段名
                parameters = new SqlDbParameters();
                parameters.Add("@intBillNumberID", entity.BillNumberID);
                parameters.Add("@BillType", entity.BillType);
                // List-table rows are removed for both ids. The index, detail, custom-column and
                // multi-account rows are removed only for ids other than this bill's, so with 501
                // and 500 only the rows for 501 go.
                var sql_delete = string.Format(@"DELETE FROM dbo.Main_ListTable WHERE BillNumberId in ({0}) AND BillType=@BillType;
                              DELETE {1} WHERE BillNumberId in ({2}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                          DELETE {3} WHERE BillNumberId in ({4}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                          DELETE {5} WHERE BillNumberId in ({6}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                          DELETE {7} WHERE BillNumberId in ({8}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
                              DELETE Bill_MulAccount WHERE BillNumberId in ({9}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID);",
                              BillIds, BillTypeOfTable.GetIndexTable(entity.BillType.ToBillType()),
                              BillIds, BillTypeOfTable.GetDetailTable(entity.BillType.ToBillType()),
                              BillIds, BillTypeOfTable.GetUserdefineIndexTable(entity.BillType.ToBillType()),
                              BillIds, BillTypeOfTable.GetUserDefineDetailTable(entity.BillType.ToBillType()),
                              BillIds, BillIds);
                db.Execute(sql_delete, parameters, db.Transaction);
            }
            // Removes the red-reversal link rows in which this bill is either the blue side or the
            // red side.
            sqlStr = @"DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID = @BillNumberId or RedBillNumberID = @BillNumberId) AND BillType=@BillType";
            parameters = new SqlDbParameters();
            parameters.Add("@BillNumberId", entity.BillNumberID);
            parameters.Add("@BillType", entity.BillType);
            db.Execute(sqlStr, parameters, db.Transaction);//删除红冲关系
        }

        /// <summary>
        /// C#保存存储过程
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="db"></param>
        protected override void SetBlueBillDraft(Bill_SubcontractFeeBillIndex_Entity entity, IDbContext db)
        {
            // Clears Redword and sets Draft on both the index rows and the detail rows, returning
            // the blue bill to an unposted, unreversed state.
            string sqlStr = $@"UPDATE {BillTypeOfTable.GetIndexTable(entity.BillType.ToBillType())} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {BillTypeOfTable.GetDetailTable(entity.BillType.ToBillType())} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", entity.BillNumberID);
            parameters.Add("@intBillType", entity.BillType);
            db.Execute(sqlStr, parameters, db.Transaction);
        }

        /// <summary>
        /// 修正主表
        /// </summary>
        /// <param name="db"></param>
        protected override void AllModifyCommit_Before(IDbContext db)
        {
            //把修改表的posttime更新到父表
            string sqlStr = $@"update A set a.posttime=b.posttime
                        from Bill_SubcontractShareFeeIndex A inner join ##ModifyTable_SubcontractFeeIndex_{Table_Suffix} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;";
            // Copies the PostTime captured in CreateModifyTempTable back onto the index rows. This
            // must run before DropModifyTempTable removes that table.
            db.Execute(sqlStr, null, db.Transaction);
            base.AllModifyCommit_Before(db);
        }

        protected override void DropModifyTempTable(IDbContext db)
        {
            // After the base cleanup, suffix bookkeeping rows are removed for the bills listed in
            // the index temp table, and only then are the two temp tables dropped.
            base.DropModifyTempTable(db);
            string strsql = $@"delete from Mod_TempTableSuffix where exists (select 1 from ##ModifyTable_SubcontractFeeIndex_{Table_Suffix} [index] where Mod_TempTableSuffix.billnumberid=[index].billnumberid and Mod_TempTableSuffix.billtype=[index].billtype);
                         drop TABLE ##ModifyTable_SubcontractFeeIndex_{ Table_Suffix};
                         drop TABLE ##ModifyTable_SubcontractFeeBill_{ Table_Suffix};";
            db.Execute(strsql, null, db.Transaction);
        }
    }
}
