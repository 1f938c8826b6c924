/*
 * Prepares, checks and stores one bill of this type, together with its product rows (Products) and
 * material rows (Details). CaculateMoney, CaculateMultAtype, DealChecke and AutoCreateComment fill
 * derived fields on the save DTO, and ToEntity maps that DTO to the entity held by the domain
 * context. AuditValidation reads the stored audit status and blocks bills that are being audited,
 * and SubmitAudit sends the mapped entity to the auditing provider unless IfAudit is already 1.
 * SaveCore runs the domain save and then writes custom columns, accounts, attachments and the code
 * seed on the same dbContext, and PassCore_Before adds a task write after the base pass step.
 */
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Languages;
using TelriDor.Web.Logger;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractBack;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractBack
{
    public partial class SubcontractBackBillSavePassProvider : SubcontractBaseBillPassVchProvider<SubcontractBackBillIndex_SaveDto, SubcontractBackBillIndex_Entity>,
        IPerThreadDependency
    {
        /// <summary>
        /// Rebuilds the header totals from the product rows, rounding each row's quantity and money
        /// fields in place first, so every header total equals the sum of the rounded row values;
        /// null row values count as zero through Convert.ToDecimal.
        /// </summary>
        private void CaculateMoney(SubcontractBackBillIndex_SaveDto input)
        {
            // NPreferenceMoney is turned into PreferenceMoney by Currency, using the bill's CID
            // and Rate, and a null amount or rate is passed as zero.
            input.PreferenceMoney = billAppUtils.Currency(input.CID, input.NPreferenceMoney ?? decimal.Zero, input.Rate ?? decimal.Zero, "0");

            // The totals are reset before the loop because they are built only by adding; a DTO
            // that already carries totals would otherwise be counted twice.
            input.TotalQty = new decimal(0);
            input.TotalMoney = new decimal(0);
            input.NTotalMoney = new decimal(0);
            input.TotalFee = 0m;
            input.NTotalFee = 0m;
            input.OtherFee = 0m;
            input.NOtherFee = 0m;
            input.TaxMoney = 0m;
            input.NTaxMoney = 0m;
            input.ProcessingCosts = 0m;
            input.NProcessingCosts = 0m;

            foreach (var p in input.Products)
            {
                // Each row's quantity is rounded with ToQty and written back, so the row and
                // TotalQty agree; rows with Qty 1 and 2 give TotalQty 3.
                p.Qty = Convert.ToDecimal(p.Qty).ToQty();
                if (p.TaxTotal != null)
                {
                    p.TaxTotal = Convert.ToDecimal(p.TaxTotal).ToTotal();
                }
                if (p.NTaxTotal != null)
                {
                    p.NTaxTotal = Convert.ToDecimal(p.NTaxTotal).ToTotal();
                }
                input.TotalQty = input.TotalQty + Convert.ToDecimal(p.Qty);
                // TotalMoney takes each row's TaxTotal and then its OtherFee, so a row with
                // TaxTotal 100 and OtherFee 5 adds 105 to TotalMoney and 5 to OtherFee.
                input.TotalMoney = input.TotalMoney + Convert.ToDecimal(p.TaxTotal);
                input.NTotalMoney = input.NTotalMoney + Convert.ToDecimal(p.NTaxTotal);
                input.TotalMoney = input.TotalMoney + Convert.ToDecimal(p.OtherFee);
                input.NTotalMoney = input.NTotalMoney + Convert.ToDecimal(p.NOtherFee);

                // TaxMoney, Total and their N counterparts are rounded only after the TotalMoney
                // sums above, so those sums never use these fields.
                if (p.TaxMoney != null)
                {
                    p.TaxMoney = Convert.ToDecimal(p.TaxMoney).ToTotal();
                }
                if (p.NTaxMoney != null)
                {
                    p.NTaxMoney = Convert.ToDecimal(p.NTaxMoney).ToTotal();
                }
                if (p.Total != null)
                {
                    p.Total = Convert.ToDecimal(p.Total).ToTotal();
                }
                if (p.NTotal != null)
                {
                    p.NTotal = Convert.ToDecimal(p.NTotal).ToTotal();
                }
                input.TotalFee += Convert.ToDecimal(p.TotalFee);
                input.NTotalFee += Convert.ToDecimal(p.NTotalFee);
                input.OtherFee += Convert.ToDecimal(p.OtherFee);
                input.NOtherFee += Convert.ToDecimal(p.NOtherFee);

                input.TaxMoney = input.TaxMoney + (p.TaxMoney != null ? Convert.ToDecimal(p.TaxMoney) : 0);
                input.NTaxMoney = input.NTaxMoney + (p.NTaxMoney != null ? Convert.ToDecimal(p.NTaxMoney) : 0);

                // ProcessingCosts sums the rounded row Total values, and NProcessingCosts sums
                // NTotal in the same way.
                input.ProcessingCosts = input.ProcessingCosts + (p.Total != null ? Convert.ToDecimal(p.Total) : 0);
                input.NProcessingCosts = input.NProcessingCosts + (p.NTotal != null ? Convert.ToDecimal(p.NTotal) : 0);


            }
        }

        private void CaculateMultAtype(SubcontractBackBillIndex_SaveDto input)
        {
            // When an account split is given and no single account is chosen (AID 0), the split is
            // converted here. The bill counts as multi-account only when more than one account
            // results.
            if (input.MultAType != null && input.AID == 0)
            {
                // ConvertAtype fills totalInMoney through its ref parameter while it converts the
                // split, and that sum becomes TotalInMoney.
                decimal totalInMoney = 0;
                input.MultAType = billAppUtils.ConvertAtype(input.MultAType, input.CID, input.Rate ?? decimal.Zero, ref totalInMoney);
                input.IfMulAccount = input.MultAType.Count > 1 ? 1 : 0;
                input.TotalInMoney = totalInMoney;
            }
            else
            {
                // With a single account, or with no split, TotalInMoney is derived only from
                // NTotalInMoney through Currency, with nulls passed as zero.
                input.TotalInMoney = billAppUtils.Currency(input.CID, input.NTotalInMoney ?? decimal.Zero, input.Rate ?? decimal.Zero, "0");
            }
        }

        /// <summary>
        /// Chooses the audit comment in this order: the user's own Comment if it is not empty, then
        /// a generated text if AutoCreateresume is on, and otherwise an empty string.
        /// </summary>
        private string AutoCreateComment(SubcontractBackBillIndex_SaveDto dto)
        {

            var auditComment = dto.Comment;
            var products = dto.Products ?? new List<SubcontractBackBill_Product_SaveDto>();
            var materialCode = string.Empty;
            var materialName = string.Empty;
            // Only the first product row supplies the code and name, so with no rows the generated
            // text still comes out, with both brackets empty.
            if (products.Count > 0)
            {
                materialCode = products[0].ReceiveBillCode;
                materialName = products[0].FullName;
            }

            //如果不录入审核备注,则系统自动生成审核备注
            if (string.IsNullOrEmpty(auditComment) && userConfig.AutoCreateresume)
            {
                // The template receives the first row's ReceiveBillCode, its FullName and the
                // DTO's EFullName, in that order.
                return string.Format("【{0}】进行完工退货【{1}】操作：{2} ", materialCode, materialName, dto.EFullName);
            }
            else if (!string.IsNullOrEmpty(auditComment))
            {
                return auditComment;
            }
            else
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// The maker's name is looked up only for a bill not yet stored (BillNumberID 0 or less); a
        /// stored bill keeps its MakerName.
        /// </summary>
        private void DealChecke(SubcontractBackBillIndex_SaveDto input)
        {
            if (input.BillNumberID <= 0)
            {
                string cheeker = string.Empty;
                // FetchCheckeId returns the name through the ref argument, and that name is copied
                // to MakerName.
                billAppUtils.FetchCheckeId(input.Maker, ref cheeker);
                input.MakerName = cheeker;
            }
        }

        /// <summary>
        /// Reads the stored audit status of the bill and records it on both the DTO and the entity
        /// before deciding whether the operation may go on.
        /// </summary>
        protected override BillHandleResult AuditValidation(SubcontractBackBillIndex_SaveDto input, DomainEntityContext<SubcontractBackBillIndex_Entity> doMainContext)
        {
            IfAuditStatus result = IfAuditStatus.OriginalDraft;
            IBillAuditingProvider auditinfo = IocInstance.Resolve<IBillAuditingProvider>();

            var queryDto = new QueryBillStatusDto();
            queryDto.BillnumberID = input.BillNumberID;
            queryDto.BillType = input.BillType;
            var dto = queryDto;
            result = auditinfo.QueryBillStatus(doMainContext.dbContext, dto);
            input.IfAudit = (int)result;

            // A turned-down bill is stored as 0 in the same way as an original draft, so saving it
            // again puts it back to draft.
            if (result == IfAuditStatus.TurnDown || result == IfAuditStatus.OriginalDraft)
            {
                input.IfAudit = 0;
            }
            doMainContext.Entity.IfAudit = input.IfAudit;
            // Bills in Auditing or WaitAudit get an error result and go no further; any other
            // status returns WithOk and keeps the number read above.
            if (result == IfAuditStatus.Auditing || result == IfAuditStatus.WaitAudit)
            {
                return new BillHandleResult() { BillNumberid = input.BillNumberID, Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", input.BillCode), Type = MsgType.WithError };
            }
            return new BillHandleResult { BillNumberid = input.BillNumberID, Type = MsgType.WithOk };
        }

        /// <summary>
        /// Runs the audit check only when IfAudit is not 1, and in that case the bill goes on with
        /// a plain WithOk result.
        /// </summary>
        protected override BillHandleResult SubmitAudit(SubcontractBackBillIndex_SaveDto input, DomainEntityContext<SubcontractBackBillIndex_Entity> doMainContext)
        {
            var iBillAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            //判断是否需要系送审
            if (input.IfAudit != 1)
            {
                // The mapping is built on each call, and its three totals come from different
                // rows: ProductTotalQty sums material Qty, while ProcessingTotalMoney and
                // OtherFeesTotalMoney sum the product TaxTotal and OtherFee.
                var config = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SubcontractBackBillIndex_Entity, AuditingReasonParams>()
                                        .ForMember(a => a.ProductTotalQty, n => n.MapFrom(a => a.Details.Sum(k => k.Qty)))
                                        .ForMember(a => a.ProcessingTotalMoney, n => n.MapFrom(a => a.Products.Sum(k => k.TaxTotal)))
                                        .ForMember(a => a.OtherFeesTotalMoney, n => n.MapFrom(a => a.Products.Sum(k => k.OtherFee)));
                    configExpression.CreateMap<SubcontractBackBill_Material_Entity, AuditingReasonDetailsParams>();

                }
                );
                var mapper = config.CreateMapper();
                var auditingReasonParams = mapper.Map<AuditingReasonParams>(doMainContext.Entity);
                var auditingReasonDetails = new List<AuditingReasonDetailsParams>();
                // Product rows become Details and material rows become SourceDetails; each carries
                // only its name and __RowIndex, so a check result can point back to the input row.
                foreach (var product in input.Products)
                {
                    var res = new AuditingReasonDetailsParams
                    {
                        Fullname = product.FullName,
                        __RowIndex = product.__RowIndex,
                    };
                    auditingReasonDetails.Add(res);
                }
                var auditingSourceDetails = new List<AuditingReasonDetailsParams>();
                foreach (var material in input.Details)
                {
                    var res = new AuditingReasonDetailsParams
                    {
                        Fullname = material.FullName,
                        __RowIndex = material.__RowIndex,
                    };
                    auditingSourceDetails.Add(res);
                }
                auditingReasonParams.Details = auditingReasonDetails;
                auditingReasonParams.SourceDetails = auditingSourceDetails;
                auditingReasonParams.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                auditingReasonParams.UserDefineDetail = doMainContext.Entity.UserDefineDetail;
                var result = iBillAuditingProvider.Verify(auditingReasonParams);

                // An Error result throws BillHandleResultException, which carries the provider's
                // message and the bill's id.
                if (result.Result(AuditingResult.Error))
                {
                    throw new BillHandleResultException(new BillHandleResult
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        Message = result.Msg,
                        Type = MsgType.WithError

                    });
                }

                else if (result.Result(AuditingResult.WithAuditConfirm))
                {
                    // With WithAuditConfirm the transaction is committed here and the provider's
                    // message goes back in MetaData beside a save message, so the caller must
                    // treat this type as a saved bill that still waits for confirmation.
                    doMainContext.dbContext.Commit();
                    return new BillHandleResult
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = result.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode)
                    };

                }
                else
                {
                    //更新单据审核状态
                    var dto = new BillAuditUpdateDto();
                    // When the check passes with no confirmation step, the stored status is set to
                    // OriginalDraft on the same dbContext.
                    dto.BillnumberID = doMainContext.Entity.BillNumberID;
                    dto.BillType = (BillType)doMainContext.Entity.BillType;
                    dto.UpdateStatus = IfAuditStatus.OriginalDraft;
                    var updateBillIfAuditDto = dto;
                    iBillAuditingProvider.UpdateBillIfAudit(doMainContext.dbContext, updateBillIfAuditDto);
                }

            }
            return new BillHandleResult { BillNumberid = input.BillNumberID, Type = MsgType.WithOk };

        }

        /// <summary>
        /// The ids used below come from the domain save result, because a new bill has no
        /// BillNumberID in the DTO until it is saved.
        /// </summary>
        protected override BillHandleResult SaveCore(SubcontractBackBillIndex_SaveDto dto, DomainEntityContext<SubcontractBackBillIndex_Entity> doMainContext)
        {
            var dbContext = doMainContext.dbContext;
            var result = domainService.Save(doMainContext);
            // Custom columns, accounts, attachments and the code seed are written only when the
            // domain save reports Success with a normal message type; any other result is
            // returned as is, with none of these steps run.
            if (result.State == BillHandleState.Success && result.Type == MsgType.WithOk)
            {
                //保存自定义列   
                billAppUtils.BillUserDefineManager.CustomColumnsSave(result.BillNumberid, doMainContext.Entity.BillType, doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail, dbContext);

                //修正科目
                var account = new MultipleAccountEntity(dbContext);
                // The DTO's account split is stored under the saved bill's id and type on the
                // shared dbContext.
                account.atypeInfo = dto.MultAType;
                account.BillNumberID = result.BillNumberid;
                account.BillType = dto.BillType;
                billAppUtils.MultipleAccountManager.SaveMultAtype(account);

                var fileDto = new SaveAnnexEntity();
                fileDto.BillType = dto.BillType.ToInt();
                fileDto.BillNumberID = result.BillNumberid;
                // The attachment ids in FileIDList are linked to the saved bill through a context
                // that uses the same dbContext.
                fileDto.Annexids = dto.FileIDList;
                billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(dbContext, fileDto));

                // The code seed is saved only when BillCodeCreateTime is 0 or 2; for any other
                // value no seed is written.
                if (
                  Array.IndexOf(new[] {
                0,
                2
                }, userConfig.BillCodeCreateTime) >= 0)
                {
                    var seedEntity = new SaveSeedEntity(dbContext)
                    {
                        BillCode = dto.BillCode,
                        BillDate = dto.BillDate,
                        BillNumberID = result.BillNumberid,
                        BillType = dto.BillType
                    };
                    billAppUtils.BillCodeManager.SaveSeed(seedEntity);
                }
                // Virtual stock is checked only after all the writes above, on the same dbContext,
                // so the check sees this bill's rows.
                ValidateVirtualStockAfterSave(dbContext, dto);


            }
            return result;
        }

        /// <summary>
        /// No step runs here between mapping and saving.
        /// </summary>
        protected override void Before(SubcontractBackBillIndex_SaveDto obj, SubcontractBackBillIndex_Entity entity)
        {
        }

        /// <summary>
        /// Maps the DTO to the entity, including the custom-column DTOs of the header and detail
        /// rows.
        /// </summary>
        protected override SubcontractBackBillIndex_Entity ToEntity(SubcontractBackBillIndex_SaveDto dto)
        {

            return dto.MapTo<SubcontractBackBillIndex_SaveDto, SubcontractBackBillIndex_Entity>(
                              new MapperconfigExpression(cfg =>
                              {
                                  //自定义列表
                                  cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                                  cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();

                                  //主数据映射
                                  cfg.CreateMap<SubcontractBackBill_Material_SaveDto, SubcontractBackBill_Material_Entity>()
                                  .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                                  cfg.CreateMap<SubcontractBackBill_Product_SaveDto, SubcontractBackBill_Product_Entity>()
                                  .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));

                              })
                              );
        }


        /// <summary>
        /// The base pass step runs first, and WriteMainTaskHandle then writes on the same dbContext
        /// before the pass continues.
        /// </summary>
        protected override void PassCore_Before(IDbContext dbContext, PassBillIndexEntity input)
        {
            base.PassCore_Before(dbContext, input);
            domainService.WriteMainTaskHandle(dbContext, input);
        }
    }
}
