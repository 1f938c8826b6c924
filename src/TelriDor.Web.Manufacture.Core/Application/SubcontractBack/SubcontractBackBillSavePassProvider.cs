/*
 * Saves and submits subcontract return bills by extending the shared subcontract pass provider
 * with return-specific checks and data preparation. The constructor wires in the domain service
 * and pass service, and builds a bill helper from state the base constructor has already set.
 * Configuration turns on settlement and draft-quantity occupation before base setup runs. Before
 * saving, the base common checks run, then the virtual-stock check, then a query that requires
 * every referenced receive bill to carry the same processing unit (dealbid) as this return.
 * PrepareData fills header defaults and runs the calculation helpers in a fixed order, ending with
 * aligning BID to DealBID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractBack;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractBack
{
	/// <summary>
    /// 负责处理委外退货单保存和提交的核心逻辑
    /// </summary>
    public partial class SubcontractBackBillSavePassProvider : SubcontractBaseBillPassVchProvider<SubcontractBackBillIndex_SaveDto, Domain.SubcontractBack.SubcontractBackBillIndex_Entity>, IPerThreadDependency
    {
        /// <summary>
        /// Protected so other parts of this partial class and subclasses can reach the return-bill
        /// domain logic.
        /// </summary>
        protected readonly ISubcontractBackDomainService domainService;

        private ISubcontractBillPassService subcontractPass;
        private BillAppUtils billAppUtils;


        public SubcontractBackBillSavePassProvider(
            IBillPassVchConfiguration passVchConfiguraction,
            IDbContextFactory factory,
            IBillIndexPassValidation indexPassValidator,
            ISubcontractBackDomainService domainService,
            ISubcontractBillPassService subcontractPass)
            : base(passVchConfiguraction, factory, indexPassValidator)
        {
            this.domainService = domainService;
            // The base constructor runs before this body, so logger, defineManager, dbFactory and
            // session are already assigned when the helper is built from them.
            this.billAppUtils = new BillAppUtils(this.logger, defineManager, this.dbFactory, this.session);
            this.subcontractPass = subcontractPass;
        }

        public override void InitializeConfiguration(Action<IBillPassVchConfiguration> action = null)
        {
            //可结算
            this.configuration.Settings.IsSettle = true;

            //可占用
            this.configuration.Settings.IsDraftQty = true;

            // Both flags are written before the base call so the base initialization runs with
            // them already in place.
            base.InitializeConfiguration(action);
        }



        //下游保存前校验
        protected override void SaveBefore_CommonValidator(IDbContext db, SubcontractBackBillIndex_SaveDto input)
        {
            // Base validation runs first, so its errors surface before any stock or
            // processing-unit check.
            base.SaveBefore_CommonValidator(db, input);

            CheckVirtualStock(db, input);

            // Distinct receive bill ids and types are each joined with commas and split again in
            // SQL by f_split, so duplicate product lines cost nothing extra.
            var billNumberId = input.Products.Select(a => a.ReceiveBillNumberID).Distinct();
            var receiveStype = input.Products.Select(a => a.ReceiveBillType).Distinct();

            // The two IN filters are applied independently, so ids (101, 102) and types (A, B)
            // match any of the four pairs. The query runs on the context's current transaction so
            // it reads rows written earlier in the same save.
            var firstBill = db.Query(
                "select billnumberid,billtype,dealbid from Bill_SubcontractIndex " +
                "where billnumberid in (select a from dbo.f_split(@receivebillnumberid,',')) " +
                "and billtype in (select a from dbo.f_split(@receivestype,','))", 
                new
                {
                    receivebillnumberid = string.Join(",",billNumberId),
                    receivestype=string.Join(",",receiveStype)
                },
                ((IORMContext)db).Transaction);
            // One receive bill whose dealbid differs from the return's DealBID is enough to reject
            // the whole save; an empty result passes.
            if(firstBill!=null && firstBill.Any(a=>a.dealbid != input.DealBID))
            {
                var data = firstBill.First(a => a.dealbid != input.DealBID);
                // The first mismatching row is mapped back to the product line with the same id
                // and type, and __RowIndex is zero-based, so index 0 is reported as row 1.
                BillHandleResultException.ThrowError(true, string.Format("产成品第{0}行的委外完工加工单位和委外退货加工单位不一致！",input.Products.FirstOrDefault(a=>a.ReceiveBillNumberID == data.billnumberid && a.ReceiveBillType == data.billtype).__RowIndex+1));
            }
        }


        /// <summary>
        /// 保存后进行验证
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="indexDto"></param>
        private void ValidateVirtualStockAfterSave(IDbContext dbContext, SubcontractBackBillIndex_SaveDto indexDto)
        {
            CommonDomainValidator commonDomainValidator = new CommonDomainValidator(dbContext);
            // All five nested conditions must hold before any stock check runs: the feature is on,
            // this bill type is listed, the draft state is listed, there are product lines, and
            // the input does not ask to skip.
            if (UserConfigSetting.isVirtualStock)
            {
                if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)indexDto.BillType).ToString()))
                {
                    // Draft is turned into 1 for a non-draft bill and 0 for a draft, so with
                    // DraftPosting "1" only submitted bills are checked, and with "0,1" both are.
                    if (UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(Convert.ToBoolean(indexDto.Draft) == false).ToString()))
                    {
                        if (indexDto.Products != null && indexDto.Products.Count > 0)
                        {
                            if (!indexDto.SkipVirtualStock)
                            {
                                //构造提交前校验实体
                                List<VirtualStockEntity> virtualStockEntities = new List<VirtualStockEntity>();
                                foreach (var item in indexDto.Products)
                                {
                                    // Null ids become 0 and empty text fields become string.Empty;
                                    // Unit is fixed at 0 and CostPrice and OrderId at -1 for every
                                    // line.
                                    virtualStockEntities.Add(new VirtualStockEntity
                                    {
                                        KID = item.KID ?? 0,
                                        PID = item.PID,
                                        ProduceDate = string.IsNullOrEmpty(item.ProduceDate) ? string.Empty : item.ProduceDate,
                                        ValidDate = string.IsNullOrEmpty(item.ValidDate) ? string.Empty : item.ValidDate,
                                        ItemID = item.ItemID ?? 0,
                                        GoodsNumber = string.IsNullOrEmpty(item.GoodsNumber) ? string.Empty : item.GoodsNumber,
                                        CargoID = item.CargoID ?? 0,
                                        Qty = item.Qty,
                                        Unit = 0,
                                        CostPrice = -1,
                                        OrderId = -1
                                    });
                                }
                                // The after-save check is keyed by the bill number and type
                                // carried on the input itself.
                                commonDomainValidator.CheckVirtualStockAfterSave(indexDto.BillNumberID, (int)indexDto.BillType, virtualStockEntities);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 保存前检查是否出现负库存
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="indexDto"></param>
        private void CheckVirtualStock(IDbContext dbContext, SubcontractBackBillIndex_SaveDto indexDto)
        {
            //虚库存验证
            CommonDomainValidator commonDomainValidator = new CommonDomainValidator(dbContext);
            List<SubcontractBackBill_Product_SaveDto> billProducts = indexDto.Products;
            // Reads the same settings as the after-save check, but through userConfig rather than
            // UserConfigSetting.
            if (userConfig.IsVirtualStock)
            {
                if (userConfig.VirtualStockBillType.Split(',').Contains(((int)indexDto.BillType).ToString()))
                {
                    if (userConfig.DraftPosting.Split(',').Contains(Convert.ToInt32(Convert.ToBoolean(indexDto.Draft) == false).ToString()))
                    {
                        if (billProducts != null && billProducts.Count > 0)
                        {
                            if (!indexDto.SkipVirtualStock)
                            {
                                //构造提交前校验实体
                                List<VirtualStockEntity> virtualStockEntities = new List<VirtualStockEntity>();
                                foreach (var item in billProducts)
                                {
                                    virtualStockEntities.Add(new VirtualStockEntity
                                    {
                                        KID = item.KID ?? 0,
                                        PID = item.PID,
                                        ProduceDate = string.IsNullOrEmpty(item.ProduceDate) ? string.Empty : item.ProduceDate,
                                        ValidDate = string.IsNullOrEmpty(item.ValidDate) ? string.Empty : item.ValidDate,
                                        ItemID = item.ItemID ?? 0,
                                        GoodsNumber = string.IsNullOrEmpty(item.GoodsNumber) ? string.Empty : item.GoodsNumber,
                                        CargoID = item.CargoID ?? 0,
                                        Qty = item.Qty,
                                        Unit = 0,
                                        CostPrice = -1,
                                        OrderId = -1
                                    });
                                }
                                // The pre-save check passes the current user and the provider's
                                // own bill number and type rather than those on the input.
                                commonDomainValidator.CheckVirtualStock(session.UserId, this.BillNumberID, this.BillType.ToInt(), virtualStockEntities);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取调整前数据后置事件
        /// </summary>
        /// <param name="obj"></param>
        protected override void PrepareData(SubcontractBackBillIndex_SaveDto obj)
        {
            // A missing alert day becomes 9999; an existing value, including 0, is kept.
            obj.AlertDay = !obj.AlertDay.HasValue ? 9999 : obj.AlertDay;
            // The comment is generated before the calculation steps below run.
            obj.Comment = this.AutoCreateComment(obj);

            // These steps run in this order, and BID alignment comes last, after money has been
            // calculated.
            DealChecke(obj);
            CaculateMultAtype(obj);
            CaculateMoney(obj);
            DealBIDAndDealBID(obj);
        }

        /// <summary>
        /// 处理bid和DealBID
        /// </summary>
        /// <param name="input"></param>
        private void DealBIDAndDealBID(SubcontractBackBillIndex_SaveDto input)
        {
            // Only when third-party payment is off is the bill's BID forced to equal DealBID, so
            // both carry the processing unit; otherwise a different BID is kept.
            if (!UserConfigSetting.UsedThirdPartyPay)
            {
                if (input.BID != input.DealBID)
                {
                    input.BID = input.DealBID;
                }
            }
        }

    }
}
