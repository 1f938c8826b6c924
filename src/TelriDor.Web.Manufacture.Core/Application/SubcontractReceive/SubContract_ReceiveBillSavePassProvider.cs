/*
 * Saves and posts a subcontract receive bill: PrepareData normalizes the incoming DTO (comment
 * text, default alert day, rounded product and material lines, recomputed header totals, maker
 * name, currency totals, cargo and settlement ids), and ToEntity maps it to the domain entity.
 * AuditValidation reads the bill's current audit status and rejects bills under audit, SubmitAudit
 * runs the audit rules, and SaveCore persists the bill and then its custom columns, multi-account
 * rows, attachments and code seed. All of the save steps share the DbContext carried by the
 * DomainEntityContext, and every secondary save uses the bill number id returned by the domain
 * save. At posting, PassCore_Before may generate a material requisition bill through the material
 * provider before the base posting and the main task write-back run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data.SqlClient;
using System.Data;
using AutoMapper;
using Galbenia.Dependency;
using Galbenia.AutoMappers;
using JalviTec.ORM;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractReceive;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive
{
    public partial class SubContract_ReceiveBillSavePassProvider : SubcontractBaseBillPassVchProvider<SubcontractReceiveBillIndex_SaveDto, Bill_SubcontractIndex_Entity>, IPerThreadDependency
    {
        /// <summary>
        /// Domain service that writes the bill in SaveCore and updates the main task after posting.
        /// </summary>
        protected readonly ISubcontractReceiveDoMainService domainService;
        /// <summary>
        /// Material bill provider, used only by PassCore_Before to auto-generate the material
        /// requisition bill.
        /// </summary>
        protected readonly SubcontractMaterialBillSavePassProvider _subcontractMaterialBillSavePassProvider;
        private ISubcontractBillPassService subcontractPass;
        /// <summary>
        /// Helper bundle for maker and cargo lookups, currency conversion, custom columns,
        /// attachments and bill code seeds, created per provider instance.
        /// </summary>
        protected BillAppUtils billAppUtils;

        public SubContract_ReceiveBillSavePassProvider(
        IBillPassVchConfiguration passVchConfiguraction,
            IDbContextFactory factory,
            IBillIndexPassValidation indexPassValidator,
            ISubcontractReceiveDoMainService domainService,
            ISubcontractBillPassService subcontractPass,
            SubcontractMaterialBillSavePassProvider subcontractMaterialBillSavePassProvider) : base(passVchConfiguraction, factory, indexPassValidator)
        {
            this.domainService = domainService;
            // Built in the body because the base constructor has already run, so the inherited
            // logger, defineManager, dbFactory and session can be passed in.
            this.billAppUtils = new BillAppUtils(logger, defineManager, dbFactory, session);
            this.subcontractPass = subcontractPass; this._subcontractMaterialBillSavePassProvider = subcontractMaterialBillSavePassProvider;
        }

        /// <summary>
        /// Both flags are set before delegating to the base, so they are already in place when the
        /// base initialization runs.
        /// </summary>
        public override void InitializeConfiguration(Action<IBillPassVchConfiguration> action = null)
        {
            this.configuration.Settings.IsDraftQty = true;
            //是否进行反结存
            this.configuration.Settings.IsSettle = true;
            base.InitializeConfiguration(action);
        }

        /// <summary>
        /// The steps run in the order written; the comment is generated from the raw product lines
        /// before DealProducts rounds them and rebuilds the header totals.
        /// </summary>
        protected override void PrepareData(SubcontractReceiveBillIndex_SaveDto input)
        {
            input.Comment = AutoCreateComment(input);
            //默认到期日期
            if (!input.AlertDay.HasValue)
            {
                // A missing alert day is stored as 9999, while any value the caller supplied,
                // including 0, is kept.
                input.AlertDay = 9999;
            }
            //产品
            DealProducts(input);
            //处理制单人姓名
            DealChecke(input);
            //处理多币种事宜
            CaculateMultAtype(input);
            //材料
            DealMaterials(input);
            //处理货位
            DealCargo(input);
            //处理往来单位结算方式
            DealBIDAndDealBID(input);
        }

        /// <summary>
        /// 处理往来单位的结算方式BID和DealerBIDD
        /// </summary>
        /// <param name="input"></param>
        private void DealBIDAndDealBID(SubcontractReceiveBillIndex_SaveDto input)
        {
            // Without third-party payment the settlement id BID is always overwritten with
            // DealBID, so any different value sent by the client is discarded.
            if (!UserConfigSetting.UsedThirdPartyPay)
            {
                if (input.BID != input.DealBID)
                {
                    input.BID = input.DealBID;
                }
            }
        }

        private void DealChecke(SubcontractReceiveBillIndex_SaveDto input)
        {
            // Only a new bill (id 0 or negative) has its maker name resolved from the Maker id; an
            // existing bill keeps the name it already carries.
            if (input.BillNumberID <= 0)
            {
                var maker = string.Empty;
                billAppUtils.FetchCheckeId(input.Maker, ref maker);
                input.MakerName = maker;
            }
        }

        /// <summary>
        /// 处理货位
        /// </summary>
        private void DealCargo(SubcontractReceiveBillIndex_SaveDto input)
        {
            if (!UserConfigSetting.mngcargospace && input.IsAutoGenerateMaterBill && input.CargoID == 0)
            {
                var CargoID = 0;
                var CargoFullName = string.Empty;
                this.billAppUtils.FetchCargoId(input.KOutID, ref CargoID, ref CargoFullName);
                input.CargoID = CargoID;
                input.CargoFullName = CargoFullName;
            }
        }

        private void CaculateMultAtype(SubcontractReceiveBillIndex_SaveDto input)
        {
            // With no multi-account list and AID 0, TotalInMoney is a single conversion of
            // NTotalInMoney by currency CID and Rate, with a null amount treated as 0.
            if (input.MultAType == null && 0 == input.AID)
            {
                input.TotalInMoney = billAppUtils.MultipleAccountManager.Currency(input.CID, input.NTotalInMoney ?? 0, input.Rate, "0");
            }
            else
            {
                decimal totalInmoney = 0;
                // ConvertAtype returns the converted account list and hands the summed local
                // amount back through totalInmoney, which then becomes TotalInMoney.
                input.MultAType = billAppUtils.MultipleAccountManager.ConvertAtype(input.MultAType, input.CID, input.Rate, ref totalInmoney);
                // The bill is flagged as multi-account only when more than one account entry
                // remains, so a single entry counts as a normal bill.
                input.IfMulAccount = input.MultAType.Count > 1 ? true : false;
                input.TotalInMoney = totalInmoney;
            }
        }

        private void DealMaterials(SubcontractReceiveBillIndex_SaveDto input)
        {
            // Every material line takes the header SID, overwriting any value sent per line.
            foreach (var da in input.Details)
            {
                da.SID = input.SID;
            }
        }

        private void DealProducts(SubcontractReceiveBillIndex_SaveDto input)
        {
            // The discount is converted to local currency from NPreferenceMoney, using the bill's
            // currency CID and Rate.
            input.PreferenceMoney = billAppUtils.MultipleAccountManager.Currency(input.CID, input.NPreferenceMoney, input.Rate, "0");
            // Header totals are zeroed first so that the loop below is their only source; values
            // sent by the client are ignored.
            input.TotalQty = 0;
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            input.ProcessingCosts = 0;
            input.NProcessingCosts = 0;
            input.OtherFee = 0;
            input.NOtherFee = 0;
            input.TotalFee = 0;
            input.NTotalFee = 0;
            input.TaxMoney = 0;
            input.NTaxMoney = 0;
            #region 处理精度
            // Material lines are only rounded here; unlike the products, they add nothing to the
            // header totals.
            foreach (var x in input.Details)
            {
                x.CostPrice = x.CostPrice.ToPriceFormatting();
                x.CostTotal = x.CostTotal.ToTotalFormatting();
            }

            foreach (var x in input.Products)
            {
                x.SID = input.SID;
                // Quantity is rounded to quantity precision before it is summed, so TotalQty is
                // the sum of the rounded values.
                x.Qty = Convert.ToDecimal(x.Qty).ToQty();
                x.CostPrice = x.CostPrice.ToPriceFormatting();
                x.CostTotal = x.CostTotal.ToTotalFormatting();
                x.OtherFee = x.OtherFee.ToTotalFormatting();
                x.NOtherFee = x.NOtherFee.ToTotalFormatting();
                // The merged fee total uses ToTotal, while the other amounts use
                // ToTotalFormatting.
                x.FeeTotal = x.FeeTotal.ToTotal();
                x.NFeeTotal = x.NFeeTotal.ToTotal();
                x.Total = x.Total.ToTotalFormatting();
                x.NTotal = x.NTotal.ToTotalFormatting();
                x.TaxTotal = x.TaxTotal.ToTotalFormatting();
                x.NTaxTotal = x.NTaxTotal.ToTotalFormatting();
                input.TotalQty += Convert.ToDecimal(x.Qty);
                // TotalMoney adds the tax-inclusive line total and the other fee; for example,
                // lines with TaxTotal 100 and OtherFee 10 plus TaxTotal 50 and OtherFee 0 give
                // 160.
                input.TotalMoney += Convert.ToDecimal(x.TaxTotal) + Convert.ToDecimal(x.OtherFee);
                input.NTotalMoney += Convert.ToDecimal(x.NTaxTotal) + Convert.ToDecimal(x.NOtherFee);
                // ProcessingCosts, OtherFee, TotalFee and the tax sums are reset above like
                // TotalQty, TotalMoney and NTotalMoney, so they are rebuilt from the lines only.
                input.ProcessingCosts += Convert.ToDecimal(x.Total);   //加工费
                input.NProcessingCosts += Convert.ToDecimal(x.NTotal);
                input.OtherFee += Convert.ToDecimal(x.OtherFee);    //其他费用
                input.NOtherFee += Convert.ToDecimal(x.NOtherFee);
                input.TotalFee += Convert.ToDecimal(x.FeeTotal);   //合并费用
                input.NTotalFee += Convert.ToDecimal(x.NFeeTotal);
                // A null line tax adds 0 instead of failing, so lines without tax still leave the
                // tax sum valid.
                input.TaxMoney += x.TaxMoney.HasValue ? Convert.ToDecimal(x.TaxMoney) : 0;  //税额合计
                input.NTaxMoney += x.NTaxMoney.HasValue ? Convert.ToDecimal(x.NTaxMoney) : 0;
            }
            #endregion
        }

        /// <summary>
        /// The first product with a task bill code supplies both the code and the name; if no
        /// product has one, the code stays empty and the first product's name is used.
        /// </summary>
        private string AutoCreateComment(SubcontractReceiveBillIndex_SaveDto dto)
        {
            var currentComment = dto.Comment;
            // A null product list is treated as empty, which leaves both the code and the name as
            // empty strings.
            var data = dto.Products ?? new List<SubcontractReceiveBill_Product_SaveDto>();
            string docTaskCode = "";
            string docTaskFullname = "";
            foreach (var dtl in data)
            {
                if (!string.IsNullOrEmpty(dtl.TaskBillCode))
                {
                    docTaskCode = dtl.TaskBillCode;
                    docTaskFullname = dtl.FullName;
                    break;
                }
            }
            if (string.IsNullOrEmpty(docTaskCode))
            {
                docTaskFullname = data.Count > 0 ? data[0].FullName : "";
            }
            // A generated comment replaces only an empty one, and only when the user setting
            // AutoCreateresume is on; a comment the user typed is always kept.
            if (string.IsNullOrEmpty(currentComment) && userConfig.AutoCreateresume)
            {
                return string.Format("【{0}】进行完工验收【{1}】操作：{2}", docTaskCode, docTaskFullname, dto.EFullName);
            }
            // A null comment comes back as an empty string, never as null.
            return string.IsNullOrEmpty(currentComment) ? string.Empty : currentComment;
        }

        #region 保存的自定义方法实现
        /// <summary>
        /// The status is read inside the save's DbContext, and the result is written to both the
        /// DTO and the entity before any rejection happens.
        /// </summary>
        protected override BillHandleResult AuditValidation(SubcontractReceiveBillIndex_SaveDto input, DomainEntityContext<Bill_SubcontractIndex_Entity> doMainContext)
        {
            var ifAudit = IfAuditStatus.OriginalDraft;
            var auditProvider = IocInstance.Resolve<IBillAuditingProvider>("");
            var query = new QueryBillStatusDto() { BillnumberID = input.BillNumberID, BillType = input.BillType };
            ifAudit = auditProvider.QueryBillStatus(doMainContext.dbContext, query);
            input.IfAudit = (int)ifAudit;
            // NoNeedAudit and TurnDown are both stored as 0; every other status keeps its enum
            // value.
            if (ifAudit == IfAuditStatus.NoNeedAudit || ifAudit == IfAuditStatus.TurnDown)
                input.IfAudit = 0;
            doMainContext.Entity.IfAudit = input.IfAudit;
            // A bill that is being audited or is waiting for audit cannot be saved, and the error
            // result carries its bill code.
            if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
            {
                return new BillHandleResult()
                {
                    BillNumberid = input.BillNumberID,
                    Type = MsgType.WithError,
                    Message = $"编号为：{input.BillCode}的单据目前正在审核，不允许此操作！"
                };
            }
            return new BillHandleResult()
            {
                BillNumberid = input.BillNumberID,
                Type = MsgType.WithOk
            };
        }

        protected override BillHandleResult SubmitAudit(SubcontractReceiveBillIndex_SaveDto input, DomainEntityContext<Bill_SubcontractIndex_Entity> doMainContext)
        {
            var auditProvider = IocInstance.Resolve<IBillAuditingProvider>("");
            // When the stored audit flag already equals Auditing, the rules are not evaluated
            // again and the result is plain OK.
            if (input.IfAudit != (int)IfAuditStatus.Auditing)
            {
                // The map builds the audit parameters from the saved entity: product quantity,
                // material quantity, processing money and other fees are each summed from the
                // entity's lines.
                var config = new MapperConfiguration(configExpression =>
                {
                    configExpression
                        .CreateMap<Bill_SubcontractIndex_Entity, AuditingReasonParams>()
                        .ForMember(a => a.ProductTotalQty, a => a.MapFrom(b => b.Products.Sum(c => c.Qty)))
                        .ForMember(a => a.MaterialTotalQty, a => a.MapFrom(b => b.Details.Sum(c => c.Qty)))
                        .ForMember(a => a.ProcessingTotalMoney, a => a.MapFrom(b => b.Products.Sum(c => c.Total)))
                        .ForMember(a => a.OtherFeesTotalMoney, a => a.MapFrom(b => b.Products.Sum(c => c.OtherFee)));
                    configExpression
                        .CreateMap<Bill_SubcontractReceiveBill_Entity, AuditingReasonDetailsParams>();
                });
                var auditReason = config.CreateMapper().Map<AuditingReasonParams>(doMainContext.Entity);
                var strmats = new List<AuditingReasonDetailsParams>();
                // Details gets one entry per product line and SourceDetails gets one entry per
                // material line, each carrying the line's name and row index.
                foreach (var produt in input.Products)
                {
                    strmats.Add(new AuditingReasonDetailsParams()
                    {
                        Fullname = produt.FullName,
                        __RowIndex = produt.__RowIndex
                    });
                }

                var strprods = new List<AuditingReasonDetailsParams>();
                foreach (var item in input.Details)
                {
                    strprods.Add(new AuditingReasonDetailsParams()
                    {
                        Fullname = item.FullName,
                        __RowIndex = item.__RowIndex
                    });
                }
                auditReason.Details = strmats;
                auditReason.SourceDetails = strprods;
                auditReason.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                auditReason.UserDefineDetail = doMainContext.Entity.UserDefineDetail;
                var auditResult = auditProvider.Verify(auditReason);
                // An audit error throws instead of returning, so the caller never receives a
                // normal result for a bill that breaks a rule.
                if (auditResult.Result(AuditingResult.Error))
                {
                    throw new BillHandleResultException(new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        Message = auditResult.Msg,
                        Type = MsgType.WithError
                    });
                }

                else if (auditResult.Result(AuditingResult.WithAuditConfirm))
                {
                    // When the rules ask for confirmation, the open transaction is committed here
                    // and the result returns with the confirmation data in MetaData.
                    doMainContext.dbContext.Commit();
                    return new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = auditResult.Msg,
                        Message = $"编号为：{doMainContext.Entity.BillCode}的单据保存成功！"
                    };
                }
                else
                {
                    // When no rule is triggered, the bill's audit status is set to NoNeedAudit
                    // inside the same DbContext.
                    var updateDto = new BillAuditUpdateDto()
                    {
                        BillnumberID = doMainContext.Entity.BillNumberID,
                        BillType = (BillType)doMainContext.Entity.BillType,
                        UpdateStatus = IfAuditStatus.NoNeedAudit
                    };
                    auditProvider.UpdateBillIfAudit(doMainContext.dbContext, updateDto);
                }
            }

            return new BillHandleResult()
            {
                BillNumberid = input.BillNumberID,
                Type = MsgType.WithOk
            };
        }

        protected override BillHandleResult SaveCore(SubcontractReceiveBillIndex_SaveDto input, DomainEntityContext<Bill_SubcontractIndex_Entity> doMainContext)
        {
            var dbContext = doMainContext.dbContext;    //避免多线程
            // Every later save step keys on the bill number id returned here rather than on
            // input.BillNumberID, so they also work for a bill that was just created.
            var ups = this.domainService.Save(doMainContext);
            //自定义列
            billAppUtils.BillUserDefineManager.CustomColumnsSave
            (
                ups.BillNumberid,
                doMainContext.Entity.BillType,
                doMainContext.Entity.UserDefineIndex,
                doMainContext.Entity.UserDefineDetail,
                dbContext
            );
            //多帐套保存
            var multentity = new MultipleAccountEntity(dbContext)
            {
                atypeInfo = input.MultAType,
                BillNumberID = ups.BillNumberid,
                BillType = input.BillType
            };
            // The multi-account rows are written from input.MultAType, the list CaculateMultAtype
            // produced during PrepareData.
            billAppUtils.MultipleAccountManager.SaveMultAtype(multentity);
            //附件保存
            var annexDto = new SaveAnnexEntity()
            {
                BillType = input.BillType.ToInt(),
                BillNumberID = ups.BillNumberid,
                Annexids = input.FileIDList
            };
            // The attachment save is wrapped in its own DomainEntityContext over the same
            // dbContext, so it runs in the bill's transaction.
            billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(dbContext, annexDto, 0));
            //系统参数gs_Seed插入修改
            if (new int[] { 0, 2 }.Contains(userConfig.BillCodeCreateTime))
            {
                // The code seed is written only when BillCodeCreateTime is 0 or 2; with any other
                // setting the seed is not touched on save.
                var billcodeEntity = new SaveSeedEntity(dbContext)
                {
                    BillCode = input.BillCode,
                    BillDate = input.BillDate,
                    BillNumberID = ups.BillNumberid,
                    BillType = input.BillType
                };
                billAppUtils.BillCodeManager.SaveSeed(billcodeEntity);
            }

            return ups;
        }

        protected override void Before(SubcontractReceiveBillIndex_SaveDto obj, Bill_SubcontractIndex_Entity entity)
        {
        }

        protected override Bill_SubcontractIndex_Entity ToEntity(SubcontractReceiveBillIndex_SaveDto dto)
        {
            // Material and product lines both take their display order ShowOrder from the client
            // row index __RowIndex; the user-defined index and detail DTOs are mapped to their
            // entities alongside them.
            return dto.MapTo<Bill_SubcontractIndex_Entity>(cfg =>
            {
                cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
                cfg.CreateMap<SubcontractReceiveBill_Material_SaveDto, Bill_SubcontractReceiveBill_Entity>().ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                cfg.CreateMap<SubcontractReceiveBill_Product_SaveDto, Bill_SubcontractReceiveBill_Product_Entity>().ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            });
        }
        #endregion

        #region 扩展
        protected override void PassCore_Before(IDbContext dbContext, PassBillIndexEntity input)
        {
            var btype = (BillType)input.BillType;
            // Counts whether this bill's index row is marked for automatic material-bill
            // generation, reading the index table that belongs to its bill type.
            var strSql = $"SELECT count(1) as rcount  FROM {BillTypeOfTable.GetIndexTable(btype)}  WHERE BillNumberId = @BillnumberID AND BillType = @BillType AND IsAutoGenerateMaterBill = 1";
            var param = new SqlDbParameters();
            param.Add("@BillnumberID", input.BillNumberID);
            param.Add("@BillType", input.BillType);
            // The query runs on the current transaction, so it sees rows written earlier in the
            // same save.
            var rcount = dbContext.ExecuteSingle<int>(0, strSql, param, dbContext.Transaction);
            #region 生成订单领料待领料记录
            if (rcount > 0)
            {
                // When IsAllModify is false the material bill is generated directly; when it is
                // true, generation happens only if no bill already points back to this one.
                if (!input.IsAllModify)
                {
                    this._subcontractMaterialBillSavePassProvider.AutoGenerateMaterBill(dbContext, input);
                }
                else
                {
                    // The same parameters are reused, so here @BillnumberID and @BillType match
                    // FromBillNumberId and FromBillType of bills imported from this one.
                    strSql = $"SELECT count(1) as rcount  FROM {BillTypeOfTable.GetIndexTable(btype)}  WHERE FromBillNumberId = @BillnumberID AND FromBillType = @BillType AND ImportType = -609";
                    var rcount1 = dbContext.ExecuteSingle<int>(0, strSql, param, dbContext.Transaction);
                    if (rcount1 <= 0)
                    {
                        this._subcontractMaterialBillSavePassProvider.AutoGenerateMaterBill(dbContext, input);
                    }
                }
            }
            #endregion
            // Base posting runs after any material bill has been generated, and the main task is
            // written back only after the base posting.
            base.PassCore_Before(dbContext, input);

            this.domainService.WriteMainTaskHandle(dbContext,input);
        }
        #endregion
    }
}
