/*
 * Turns a batch of purchase order DTOs into BuyOrderBillEntity objects using an AutoMapper
 * configuration built inside the call. Each mapped entity goes through the configured ValueHandler
 * when one is set. The whole list is then passed to the domain service's GenBill on the same
 * database context, and that result is returned. The header and detail maps skip many bookkeeping,
 * status and reference members, so those keep whatever value the entity gets by default until
 * later code sets them.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Billings;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using Castle.Core;
using System.Linq.Expressions;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Billings.GenBill;
using TelriDor.Web.Core.Billings.GenBill.Dtos;
using TelriDor.Web.Logger;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Caches;
using TelriDor.Web.Languages;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill
{
    /// <summary>
    /// 采购订单应用层
    /// </summary>
    public partial class BuyOrderBillAppService : BillBaseAppProvider, IBuyOrderBillAppService
    {



        /// <summary>
        /// The caller's db context is not used here and is only forwarded to the domain service.
        /// obj must be non-null because it is enumerated directly. An empty list still reaches the
        /// domain service, as an empty entity list.
        /// </summary>
        public BillBatchHandleResult GenBill(IDbContext db, IList<BuyOrderBillDto> obj)
        {
            // Every mapped entity is added here in input order, not only ones that fail. This list
            // is exactly what the domain service receives.
            var errorBill = new List<BuyOrderBillEntity>();
            // The mapping configuration is rebuilt on every GenBill call rather than shared, so
            // its setup cost is paid once per batch.
            var config = new AutoMapper.MapperConfiguration(configExpression =>
            {
                // Ignored header members are not copied from the DTO. Identity (AID), timestamps,
                // period, status, audit, delay, source-bill, deposit, refer/done flags,
                // user-define and file list values are left for later steps to fill.
                configExpression.CreateMap<BuyOrderBillDto, BuyOrderBillEntity>()
                .ForMember(dest => dest.IfMulAccount, opt => opt.Ignore())
                .ForMember(dest => dest.AID, opt => opt.Ignore())
                .ForMember(dest => dest.CreateDate, opt => opt.Ignore())
                .ForMember(dest => dest.LastUpdateTime, opt => opt.Ignore())
                .ForMember(dest => dest.Period, opt => opt.Ignore())
                .ForMember(dest => dest.Reviser, opt => opt.Ignore())
                .ForMember(dest => dest.BillStatus, opt => opt.Ignore())
                .ForMember(dest => dest.WayMode, opt => opt.Ignore())
                .ForMember(dest => dest.WayBillCode, opt => opt.Ignore())
                .ForMember(dest => dest.ArticlesNumber, opt => opt.Ignore())
                .ForMember(dest => dest.PackWay, opt => opt.Ignore())
                .ForMember(dest => dest.CarrierUnitID, opt => opt.Ignore())
                .ForMember(dest => dest.IfAudit, opt => opt.Ignore())
                .ForMember(dest => dest.CanAlert, opt => opt.Ignore())
                .ForMember(dest => dest.DelayType, opt => opt.Ignore())
                .ForMember(dest => dest.DelayDay, opt => opt.Ignore())
                .ForMember(dest => dest.DelayDate, opt => opt.Ignore())
                .ForMember(dest => dest.FromBillNumberID, opt => opt.Ignore())
                .ForMember(dest => dest.FromBillType, opt => opt.Ignore())
                .ForMember(dest => dest.Deposit, opt => opt.Ignore())
                .ForMember(dest => dest.NDeposit, opt => opt.Ignore())
                .ForMember(dest => dest.CheckIndex, opt => opt.Ignore())
                .ForMember(dest => dest.IsStop, opt => opt.Ignore())
                .ForMember(dest => dest.IsGoodsBillRefer, opt => opt.Ignore())
                .ForMember(dest => dest.IsMoneyBillRefer, opt => opt.Ignore())
                .ForMember(dest => dest.IsDone, opt => opt.Ignore())
                .ForMember(dest => dest.MultAType, opt => opt.Ignore())
                .ForMember(dest => dest.UserDefineIndex, opt => opt.Ignore())
                .ForMember(dest => dest.UserDefineDetail, opt => opt.Ignore())
                .ForMember(dest => dest.FileIDList, opt => opt.Ignore())
                ;

                // This detail map applies whenever the mapper converts a BuyOrderBillDetailDto to
                // a BuyOrderBillDetailEntity. Its ignored members include the ID, reach and refer
                // quantities and totals, request and ask bill links, cost, batch and date fields,
                // serial data, gift/stop/done flags, price rule links and delay settings.
                configExpression.CreateMap<BuyOrderBillDetailDto, BuyOrderBillDetailEntity>()
                   .ForMember(dest => dest.__RowIndex, opt => opt.Ignore())
                   .ForMember(dest => dest.ID, opt => opt.Ignore())
                   .ForMember(dest => dest.ReachQty, opt => opt.Ignore())
                   .ForMember(dest => dest.ReachFloatQty, opt => opt.Ignore())
                   .ForMember(dest => dest.ReachDiscountTotal, opt => opt.Ignore())
                   .ForMember(dest => dest.ReachNDiscountTotal, opt => opt.Ignore())
                   .ForMember(dest => dest.ReachTaxTotal, opt => opt.Ignore())
                   .ForMember(dest => dest.ReachNTaxTotal, opt => opt.Ignore())
                   .ForMember(dest => dest.ReferQty, opt => opt.Ignore())
                   .ForMember(dest => dest.RequestBillNumberID, opt => opt.Ignore())
                   .ForMember(dest => dest.RequestBillID, opt => opt.Ignore())
                   .ForMember(dest => dest.AskBillNumberID, opt => opt.Ignore())
                   .ForMember(dest => dest.AskBillID, opt => opt.Ignore())
                   .ForMember(dest => dest.GoodsCostPrice, opt => opt.Ignore())
                   .ForMember(dest => dest.GoodsCostOrder, opt => opt.Ignore())
                   .ForMember(dest => dest.GoodsNumber, opt => opt.Ignore())
                   .ForMember(dest => dest.ProduceDate, opt => opt.Ignore())
                   .ForMember(dest => dest.ValidDate, opt => opt.Ignore())
                   .ForMember(dest => dest.IsGift, opt => opt.Ignore())
                   .ForMember(dest => dest.ShowOrder, opt => opt.Ignore())
                   .ForMember(dest => dest.Serial, opt => opt.Ignore())
                   .ForMember(dest => dest.IfSerial, opt => opt.Ignore())
                   .ForMember(dest => dest.SerialLength, opt => opt.Ignore())
                   .ForMember(dest => dest.IsStop, opt => opt.Ignore())
                   .ForMember(dest => dest.IsGoodsBillRefer, opt => opt.Ignore())
                   .ForMember(dest => dest.IsDone, opt => opt.Ignore())
                   .ForMember(dest => dest.StopReason, opt => opt.Ignore())
                   .ForMember(dest => dest.PriceRuleID, opt => opt.Ignore())
                   .ForMember(dest => dest.PriceDetailID, opt => opt.Ignore())
                   .ForMember(dest => dest.ReferCostPrice, opt => opt.Ignore())
                   .ForMember(dest => dest.DelayType, opt => opt.Ignore())
                   .ForMember(dest => dest.DelayDay, opt => opt.Ignore())
                   .ForMember(dest => dest.DelayDate, opt => opt.Ignore())
                   .ForMember(dest => dest.CanAlert, opt => opt.Ignore());
            });

            // One mapper instance serves every item in the batch.
            var mapper = config.CreateMapper();

            foreach (var item in obj)
            {

                // Each DTO yields a new entity, so later changes to the entity do not touch the
                // caller's DTO object.
                var d = mapper.Map<BuyOrderBillEntity>(item);

                // With no ValueHandler configured, entities reach the domain service exactly as
                // mapped.
                if (Configuration.ValueHandler != null)
                {
                    // The handler runs after mapping, so it sees the copied values, and before the
                    // domain service, so its changes are part of what gets generated.
                    Configuration.ValueHandler.HandleObject(d);
                }

                errorBill.Add(d);
            }

            // The whole batch is handed over in one call rather than item by item. How individual
            // bills succeed or fail is decided there, and the BillBatchHandleResult is returned
            // unchanged.
            var rs = BuyOrderBillDomainService.GenBill(db, errorBill);

            return rs;

        }
    }
}
