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
    public class CoreModulesProfile : GalbeniaMapperProfile
    {
        /// <summary>
        /// Maps are grouped by bill kind; an import pair maps the shared whole-import index and
        /// detail models onto each bill's entities.
        /// </summary>
        public CoreModulesProfile()
        {

            CreateEnityMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
            CreateEnityMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();


            // WholeIndexModelDto and WholeBillModelDto are each mapped onto several entity types,
            // so a member renamed on them affects sales order, sale, purchase order and purchase
            // imports together.
            CreateEnityMap<WholeIndexModelDto, SaleOrder_SaveBillEntity>();

            CreateEnityMap<WholeBillModelDto, SaleOrderBillDetailEntity>();

            CreateEnityMap<WholeIndexModelDto, TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain.SaleBillEntity>();

            CreateEnityMap<WholeBillModelDto, TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain.SaleBillDetailEntity>();

            CreateEnityMap<WholeIndexModelDto, TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain.BuyOrderBillEntity>();

            CreateEnityMap<WholeBillModelDto, TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain.BuyOrderBillDetailEntity>();

            CreateEnityMap<WholeIndexModelDto, TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain.BuyBillEntity>();

            CreateEnityMap<WholeBillModelDto, TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain.BuyBillEntityDetail>();

            CreateEnityMap<GenBuyBillOutput, BuyBillInputDetail>();

            CreateEnityMap<WholeUserDefineIndexDto, UserDefineBillDetailEntity>();

            CreateEnityMap<WholeUserDefineIndexDto, UserDefineBillIndexEntity>();

            CreateEnityMap<WholeImportAccount, BillPublicService.MultipleAccount.ATypeDetailEntity>();

            CreateEnityMap<WholeFeeAccount, BillPublicService.FeeAccount.FeeMulAccountDetailEntity>();

            CreateEnityMap<WholeFeeShare, BillPublicService.FeeAccount.FeeAccountEntity>();


            #region 采购退货单导入
            CreateEnityMap<Application.Buy.BuyPQSendBill.Dtos.BuyPQSendBillInput, Domain.Buy.BuyPQSendBill.Domain.BuyPQSendBillEntity>();
            // Detail rows take their ShowOrder from __RowIndex, so stored lines keep the order in
            // which they were entered or imported.
            CreateEnityMap<BuyPQSendBillInputDetail, BuyPQSendBillDetailEntity>()
            .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            #endregion

            CreateEnityMap<TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos.BuyQCBillInput, TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCBill.Domain.BuyQCBillEntity>();
            // As with the other detail maps, ShowOrder follows the source row index.
            CreateEnityMap<BuyQCBillInputDetail, BuyQCBillDetailEntity>()
            .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            #region 采购验退单
            CreateEnityMap<BuyQCFailInputBillDetail, BuyQCFailBillDetailEntity>()
            .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            #endregion

            #region 采购转库存单
            CreateEnityMap<BuyQCItemsInputBillDetail, Domain.Buy.BuyQCBill.Domain.BuyQCItemsBillDetailEntity>()
            .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            #endregion
            #region 采购转库存单(新)
            CreateEnityMap<TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCItemsBill.Dtos.BuyQCItemsBillInput, TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCItemsBill.Domain.BuyQCItemsBillEntity>();
            CreateEnityMap<BuyQCItemsBillInputDetail, Domain.Buy.BuyQCItemsBill.Domain.BuyQCItemsBillDetailEntity>()
            .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            #endregion

            #region 采购退货单
            //BuyQCRejectBillInput、BuyQCRejectBillInputDetail
            CreateEnityMap<BuyQCRejectBillInput, BuyQCRejectBillEntity>();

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
            CreateEnityMap<TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain.MoveMoneyBillDetailOutputEntity, MoveMoneyBillDetailOutput>();
            #region 转账单
            CreateEnityMap<MoveMoneyBillInput, TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain.MoveMoneyBillEntity>();

            CreateEnityMap<MoveMoneyBillInputDetail, TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain.MoveMoneyBillDetailEntity>()
                .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));

            #endregion
            #endregion
            #region 采购退货单
            // Output to input maps let a loaded bill be resubmitted as input, for example when
            // copying or editing it.
            CreateEnityMap<BuyBackBillOutput, BuyBackBillInput>();

            CreateEnityMap<BuyBackBillDetailOutput, BuyBackInputDetail>();
            #endregion

            #region 费用单
            CreateEnityMap<ExpenseBillInput, Core.Expense.ExpenseBill.Domain.ExpenseBillEntity>();
            CreateEnityMap<ExpenseBillInputDetail, Core.Expense.ExpenseBill.Domain.ExpenseBillDetailEntity>();

            CreateEnityMap<ExpenseBillOutput, ExpenseBillInput>();
            CreateEnityMap<ExpenseBillDetailOutput, ExpenseBillInputDetail>();
            #endregion

            #region 支取单
            CreateEnityMap<CashExpenseBillInput, Core.Expense.CashExpenseBill.Domain.CashExpenseBillEntity>();
            CreateEnityMap<CashExpenseBillDetailInput, CashExpenseBillDetailEntity>();

            CreateEnityMap<CashExpenseBillOutput, CashExpenseBillInput>();
            CreateEnityMap<CashExpenseBillDetailOutput, CashExpenseBillDetailInput>();
            #endregion

            #region 转账单
            CreateEnityMap<MoveMoneyBillOutput, MoveMoneyBillInput>();
            CreateEnityMap<MoveMoneyBillDetailOutput, MoveMoneyBillInputDetail>();
            // A second source type maps onto the same transfer input detail, so both must stay
            // compatible with MoveMoneyBillInputDetail's members.
            CreateEnityMap<MoveMoneyOutBillDetailOutputEntity, MoveMoneyBillInputDetail>();
            #endregion
        }





    }
}
