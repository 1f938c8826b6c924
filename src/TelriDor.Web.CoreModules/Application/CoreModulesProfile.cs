/*
 * Registers the type-to-type maps that bills use when they are saved, loaded, copied and imported,
 * grouped by bill kind. Each CreateEnityMap call names a source and a destination type: save maps
 * run from input dtos or import models to domain entities, read maps run from output entities to
 * output dtos, and output-to-input maps turn a loaded bill back into input. Several detail maps
 * replace the name-matched ShowOrder with the source row index through ForMember. Many short type
 * names repeat across bill namespaces, so most calls spell out enough of the namespace to pick one
 * type.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Web.Script;
using TelriDor.Runtime.Session;
using TelriDor.Web.CoreModules.Application.Entitys;
using TelriDor.Web.CoreModules.Application.Entitys.PaymentBill;
using TelriDor.Runtime.Session;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyPQSendBill.Domain;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCBill.Domain;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCItemsBill.Dtos;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCItemsBill.Domain;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill.Dtos;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCRejectBill.Domain;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain;
using TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;

namespace TelriDor.Web.CoreModules.Application
{
    /// <summary>
    /// Holds no state; its constructor is its only member and performs every registration.
    /// </summary>
    public class CoreModulesProfile : GalbeniaMapperProfile
    {
        /// <summary>
        /// Maps are grouped by bill kind; an import pair maps the shared whole-import index and
        /// detail models onto each bill's entities.
        /// </summary>
        public CoreModulesProfile()
        {

            // These user-defined field maps serve every bill kind, including the UserDefineIndex
            // and UserDefineDetail dtos carried by Bill_InvoiceIndexInput.
            CreateEnityMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
            CreateEnityMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();


            // WholeIndexModelDto and WholeBillModelDto are each mapped onto several entity types,
            // so a member renamed on them affects sales order, sale, purchase order and purchase
            // imports together.
            CreateEnityMap<WholeIndexModelDto, SaleOrder_SaveBillEntity>();

            // The shared import models follow one pattern for each bill: the index model goes to
            // the header entity and the bill model to the detail entity.
            CreateEnityMap<WholeBillModelDto, SaleOrderBillDetailEntity>();

            // The sale bill, purchase order and purchase bill targets are written with their full
            // namespaces, so each import pair points at exactly one Core domain type.
            CreateEnityMap<WholeIndexModelDto, TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain.SaleBillEntity>();

            CreateEnityMap<WholeBillModelDto, TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain.SaleBillDetailEntity>();

            CreateEnityMap<WholeIndexModelDto, TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain.BuyOrderBillEntity>();

            CreateEnityMap<WholeBillModelDto, TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain.BuyOrderBillDetailEntity>();

            CreateEnityMap<WholeIndexModelDto, TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain.BuyBillEntity>();

            CreateEnityMap<WholeBillModelDto, TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain.BuyBillEntityDetail>();

            // A generated purchase bill row becomes an input detail, so generated rows enter the
            // purchase bill the same way as rows a user types.
            CreateEnityMap<GenBuyBillOutput, BuyBillInputDetail>();

            // One user-defined import model feeds both the detail entity here and the index entity
            // on the next map, so its members must fit both.
            CreateEnityMap<WholeUserDefineIndexDto, UserDefineBillDetailEntity>();

            CreateEnityMap<WholeUserDefineIndexDto, UserDefineBillIndexEntity>();

            // BillPublicService is resolved from the enclosing TelriDor.Web namespace, which
            // places these account and fee import targets under TelriDor.Web.BillPublicService.
            CreateEnityMap<WholeImportAccount, BillPublicService.MultipleAccount.ATypeDetailEntity>();

            CreateEnityMap<WholeFeeAccount, BillPublicService.FeeAccount.FeeMulAccountDetailEntity>();

            CreateEnityMap<WholeFeeShare, BillPublicService.FeeAccount.FeeAccountEntity>();


            #region 采购退货单导入
            // Inside this namespace, Application and Domain resolve to the nested
            // Application.Application and Application.Domain namespaces, the same ones the usings
            // name.
            CreateEnityMap<Application.Buy.BuyPQSendBill.Dtos.BuyPQSendBillInput, Domain.Buy.BuyPQSendBill.Domain.BuyPQSendBillEntity>();
            // Detail rows take their ShowOrder from __RowIndex, so stored lines keep the order in
            // which they were entered or imported.
            CreateEnityMap<BuyPQSendBillInputDetail, BuyPQSendBillDetailEntity>()
            .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            #endregion

            // The QC bill header map; its detail map follows and orders lines by row index.
            CreateEnityMap<TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos.BuyQCBillInput, TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCBill.Domain.BuyQCBillEntity>();
            // As with the other detail maps, ShowOrder follows the source row index.
            CreateEnityMap<BuyQCBillInputDetail, BuyQCBillDetailEntity>()
            .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            #region 采购验退单
            // Worked example: detail rows arriving with __RowIndex 0, 1 and 2 are stored with
            // ShowOrder 0, 1 and 2.
            CreateEnityMap<BuyQCFailInputBillDetail, BuyQCFailBillDetailEntity>()
            .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            #endregion

            #region 采购转库存单
            // Two entities share the name BuyQCItemsBillDetailEntity, this one under
            // BuyQCBill.Domain and another under BuyQCItemsBill.Domain, so the namespace prefix
            // decides which one is the target.
            CreateEnityMap<BuyQCItemsInputBillDetail, Domain.Buy.BuyQCBill.Domain.BuyQCItemsBillDetailEntity>()
            .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            #endregion
            #region 采购转库存单(新)
            // The newer items bill has its own header map, and its detail map targets the
            // BuyQCItemsBill.Domain entity of the same short name.
            CreateEnityMap<TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCItemsBill.Dtos.BuyQCItemsBillInput, TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCItemsBill.Domain.BuyQCItemsBillEntity>();
            // This ForMember replaces whatever value name matching would give ShowOrder with the
            // row index.
            CreateEnityMap<BuyQCItemsBillInputDetail, Domain.Buy.BuyQCItemsBill.Domain.BuyQCItemsBillDetailEntity>()
            .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            #endregion

            #region 采购退货单
            //BuyQCRejectBillInput、BuyQCRejectBillInputDetail
            CreateEnityMap<BuyQCRejectBillInput, BuyQCRejectBillEntity>();

            // Reject detail rows, like the other detail maps in this profile, take their ShowOrder
            // from the row index.
            CreateEnityMap<BuyQCRejectBillInputDetail, BuyQCRejectBillDetailEntity>()
                .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));

            // Generated output is mapped back to an input detail so it can pass through the same
            // save path as entered rows.
            CreateEnityMap<GenBuyQCRejectBillOutput, BuyQCRejectBillInputDetail>();
            #endregion
            #region 银行转账
            // These two maps run entity to output, the reverse of the save maps below, and are
            // used when reading a transfer back.
            CreateEnityMap<TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain.MoveMoneyBillOutputEntity, MoveMoneyBillOutput>();
            // The read direction for transfer detail lines, paired with the header output map
            // above it.
            CreateEnityMap<TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain.MoveMoneyBillDetailOutputEntity, MoveMoneyBillDetailOutput>();
            #region 转账单
            // The save direction for the transfer header; it targets Application.Domain's
            // MoveMoneyBillEntity, not any entity in Core.
            CreateEnityMap<MoveMoneyBillInput, TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain.MoveMoneyBillEntity>();

            // A transfer line with __RowIndex 4 is stored with ShowOrder 4.
            CreateEnityMap<MoveMoneyBillInputDetail, TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain.MoveMoneyBillDetailEntity>()
                .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));

            #endregion
            #endregion
            #region 采购退货单
            // Output to input maps let a loaded bill be resubmitted as input, for example when
            // copying or editing it.
            CreateEnityMap<BuyBackBillOutput, BuyBackBillInput>();

            // Together with the header map above it, this rebuilds a complete return-bill input
            // from a loaded bill.
            CreateEnityMap<BuyBackBillDetailOutput, BuyBackInputDetail>();
            #endregion

            #region 费用单
            // The expense bill save maps add no member override, so ShowOrder and every other
            // member are left to the default mapping.
            CreateEnityMap<ExpenseBillInput, Core.Expense.ExpenseBill.Domain.ExpenseBillEntity>();
            // The detail line map for expense bills, again without a row-index override.
            CreateEnityMap<ExpenseBillInputDetail, Core.Expense.ExpenseBill.Domain.ExpenseBillDetailEntity>();

            // The expense output-to-input pair mirrors the save pair above, so a member added to
            // the output must also exist on the input to carry over.
            CreateEnityMap<ExpenseBillOutput, ExpenseBillInput>();
            // Detail outputs become input details in the same way as the header.
            CreateEnityMap<ExpenseBillDetailOutput, ExpenseBillInputDetail>();
            #endregion

            #region 支取单
            // Cash expense bills name their detail dto CashExpenseBillDetailInput, with Input
            // before Detail, unlike most other bills here.
            CreateEnityMap<CashExpenseBillInput, Core.Expense.CashExpenseBill.Domain.CashExpenseBillEntity>();
            // The detail entity is named without a namespace and resolves through the
            // CashExpenseBill.Domain using.
            CreateEnityMap<CashExpenseBillDetailInput, CashExpenseBillDetailEntity>();

            // The output-to-input maps for cash expense bills follow the same pattern as those for
            // expense bills.
            CreateEnityMap<CashExpenseBillOutput, CashExpenseBillInput>();
            // Detail outputs are turned into the detail input type used by the save map above.
            CreateEnityMap<CashExpenseBillDetailOutput, CashExpenseBillDetailInput>();
            #endregion

            #region 转账单
            // Each transfer output type maps to its matching input type for resubmission.
            CreateEnityMap<MoveMoneyBillOutput, MoveMoneyBillInput>();
            // This detail map and the MoveMoneyOutBillDetailOutputEntity map below write into the
            // same input detail type.
            CreateEnityMap<MoveMoneyBillDetailOutput, MoveMoneyBillInputDetail>();
            // A second source type maps onto the same transfer input detail, so both must stay
            // compatible with MoveMoneyBillInputDetail's members.
            CreateEnityMap<MoveMoneyOutBillDetailOutputEntity, MoveMoneyBillInputDetail>();
            #endregion

            #region 往来单据
            // The receivable and payable bills' rows (and their settled bills and goods), as their
            // dtos' CreateMapTo/CreateMapFrom name them, on their way to the entities and back from them.
            CreateEnityMap<Arap.BuyInvoiceBill.Dtos.BuyInvoiceBillDetailInput, Core.Arap.BuyInvoiceBill.Domain.BuyInvoiceBillDetailEntity>();
            CreateEnityMap<Arap.ChargeOffBill.Dtos.ChargeOffBillInputDetail, Core.Arap.ChargeOffBill.Domain.ChargeOffBillDetailEntity>();
            CreateEnityMap<Arap.ChargeOffBill.Dtos.ChargeOffBillInputDetailTwo, Core.Arap.ChargeOffBill.Domain.ChargeOffBillDetailTwoEntity>();
            CreateEnityMap<Arap.GatherAddBill.Dtos.GatherAddBillInputDetail, Core.Arap.GatherAddBill.Domain.GatherAddBillDetailEntity>();
            CreateEnityMap<Arap.GatherReduceBill.Dtos.GatherReduceBillInputDetail, Core.Arap.GatherReduceBill.Domain.GatherReduceBillDetailEntity>();
            CreateEnityMap<Arap.GatheringBill.Dtos.GatheringBillDetailInput, Core.Arap.GatheringBill.Domain.GatheringBillDetailEntity>();
            // Gathering and payment bills each have their own CompleteTotalByBillInput and
            // CompleteTotalByGoodsInput, so the Arap.GatheringBill and Arap.PaymentBill prefixes
            // decide which type is used.
            CreateEnityMap<Arap.GatheringBill.Dtos.CompleteTotalByBillInput, Core.Arap.GatheringBill.Domain.CompleteTotalByBillEntity>();
            CreateEnityMap<Arap.GatheringBill.Dtos.CompleteTotalByGoodsInput, Core.Arap.GatheringBill.Domain.CompleteTotalByGoodsEntity>();
            CreateEnityMap<Arap.PayAddBill.Dtos.PayAddBillInputDetail, Core.Arap.PayAddBill.Domain.PayAddBillDetailEntity>();
            CreateEnityMap<Arap.PayReduceBill.Dtos.PayReduceBillInputDetail, Core.Arap.PayReduceBill.Domain.PayReduceBillDetailEntity>();
            CreateEnityMap<Arap.PaymentBill.Dtos.PaymentBillDetailInput, Core.Arap.PaymentBill.Domain.PaymentBillDetailEntity>();
            // These are the payment-bill types with the same short names as the gathering-bill
            // maps above.
            CreateEnityMap<Arap.PaymentBill.Dtos.CompleteTotalByBillInput, Core.Arap.PaymentBill.Domain.CompleteTotalByBillEntity>();
            CreateEnityMap<Arap.PaymentBill.Dtos.CompleteTotalByGoodsInput, Core.Arap.PaymentBill.Domain.CompleteTotalByGoodsEntity>();
            CreateEnityMap<Arap.PreSettleBill.Dtos.PreSettleBillInputDetail, Core.Arap.PreSettleBill.Domain.PreSettleBillDetailEntity>();
            CreateEnityMap<Arap.PreSettlePayBill.Dtos.PreSettlePayBillInputDetail, Core.Arap.PreSettlePayBill.Domain.PreSettlePayBillDetailEntity>();
            CreateEnityMap<Arap.ProcessingFeeAddBill.Dtos.ProcessingFeeAddBillInputDetail, Core.Arap.ProcessingFeeAddBill.Domain.ProcessingFeeAddBillDetailEntity>();
            CreateEnityMap<Arap.ProcessingFeeReduceBill.Dtos.ProcessingFeeReduceBillInputDetail, Core.Arap.ProcessingFeeReduceBill.Domain.ProcessingFeeReduceBillDetailEntity>();
            // The save-direction maps end here; from this line on, each map runs from an output
            // entity to its output dto.
            CreateEnityMap<Core.Arap.BuyInvoiceBill.Domain.BuyInvoiceBillDetailOutputEntity, Arap.BuyInvoiceBill.Dtos.BuyInvoiceBillDetailOutput>();
            CreateEnityMap<Core.Arap.ChargeOffBill.Domain.ChargeOffBillDetailOutputEntity, Arap.ChargeOffBill.Dtos.ChargeOffBillDetailOutput>();
            CreateEnityMap<Core.Arap.GatherAddBill.Domain.AddebtBillDetailOutputEntity, Arap.GatherAddBill.Dtos.AddebtBillDetailOutput>();
            // AddebtBillDetailOutputEntity and AddebtBillDetailOutput exist separately in the
            // gather, pay and processing-fee namespaces, and each pair is mapped only within its
            // own bill kind.
            CreateEnityMap<Core.Arap.GatherReduceBill.Domain.AddebtBillDetailOutputEntity, Arap.GatherReduceBill.Dtos.AddebtBillDetailOutput>();
            CreateEnityMap<Core.Arap.GatheringBill.Domain.GatheringBillDetailOutputEntity, Arap.GatheringBill.Dtos.GatheringBillDetailOutput>();
            CreateEnityMap<Core.Arap.GatheringBill.Domain.CompleteTotalByBillOutputEntity, Arap.GatheringBill.Dtos.CompleteTotalByBillOutput>();
            CreateEnityMap<Core.Arap.GatheringBill.Domain.CompleteTotalByGoodsOutputEntity, Arap.GatheringBill.Dtos.CompleteTotalByGoodsOutput>();
            // The pay-add and pay-reduce bills map their own AddebtBillDetailOutputEntity types.
            CreateEnityMap<Core.Arap.PayAddBill.Domain.AddebtBillDetailOutputEntity, Arap.PayAddBill.Dtos.AddebtBillDetailOutput>();
            CreateEnityMap<Core.Arap.PayReduceBill.Domain.AddebtBillDetailOutputEntity, Arap.PayReduceBill.Dtos.AddebtBillDetailOutput>();
            CreateEnityMap<Core.Arap.PaymentBill.Domain.PaymentBillDetailOutputEntity, Arap.PaymentBill.Dtos.PaymentBillDetailOutput>();
            CreateEnityMap<Core.Arap.PaymentBill.Domain.CompleteTotalByBillOutputEntity, Arap.PaymentBill.Dtos.CompleteTotalByBillOutput>();
            CreateEnityMap<Core.Arap.PaymentBill.Domain.CompleteTotalByGoodsOutputEntity, Arap.PaymentBill.Dtos.CompleteTotalByGoodsOutput>();
            CreateEnityMap<Core.Arap.PreSettleBill.Domain.PreSettleBillDetailOutputEntity, Arap.PreSettleBill.Dtos.PreSettleBillDetailOutput>();
            CreateEnityMap<Core.Arap.PreSettlePayBill.Domain.PreSettlePayBillDetailOutputEntity, Arap.PreSettlePayBill.Dtos.PreSettlePayBillDetailOutput>();
            // The processing-fee bills repeat the same AddebtBillDetailOutputEntity pattern under
            // their own namespaces.
            CreateEnityMap<Core.Arap.ProcessingFeeAddBill.Domain.AddebtBillDetailOutputEntity, Arap.ProcessingFeeAddBill.Dtos.AddebtBillDetailOutput>();
            CreateEnityMap<Core.Arap.ProcessingFeeReduceBill.Domain.AddebtBillDetailOutputEntity, Arap.ProcessingFeeReduceBill.Dtos.AddebtBillDetailOutput>();
            #endregion
        }





    }
}
