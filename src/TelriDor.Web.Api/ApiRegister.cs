/*
 * Builds two static lookup tables that map the same lower-cased "fxapi.<name>" keys, one to a
 * service type and one to a ServiceCode. RegisterApiType fills the type table and RegisterApiCode
 * fills the code table. Each call replaces its table with a new instance, so both must run before
 * either field is read, or readers see null. Keys go through ToLower because ApiParameter
 * lower-cases the incoming method name, so a mixed-case key would never match. The two methods
 * list the same keys in the same order, and a name added to only one of them has a type but no
 * code, or the reverse.
 */
using TelriDor.Web.Api.Binding;
using TelriDor.Web.Api.Token;
using TelriDor.Web.BasicConfigModules.Application.Services.Btype;
using TelriDor.Web.BasicConfigModules.Application.Services.Department;
using TelriDor.Web.BasicConfigModules.Application.Services.Etype;
using TelriDor.Web.BasicConfigModules.Application.Services.Ptype;
using TelriDor.Web.BasicConfigModules.Application.Services.Stock;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill;
using TelriDor.Web.CoreModules.Application.Arap.PreSettleBill;
using TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill;
using TelriDor.Web.CoreModules.Application.Expense.InComeBill;
using TelriDor.Web.CoreModules.Application.Sale.RetailBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill;
using TelriDor.Web.CoreModules.Application.Stocks.OtherInBill;
using TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting;
using System;
using System.Collections.Concurrent;

namespace TelriDor.Web.Api
{
    /// <summary>
    /// Holds only static state, so nothing here needs an instance.
    /// </summary>
    public class ApiRegister
    {
        #region 注册
        /// <summary>
        /// Maps each key to a service type. Some values are interfaces such as IPTypeAppService and
        /// others are concrete classes such as SaleBillAppService, so a reader of this table can
        /// get either kind.
        /// </summary>
        public static ConcurrentDictionary<string, Type> _storeServiceType;
        /// <summary>
        /// Maps each key to a ServiceCode, using the same keys as the type table. Both fields are
        /// public and writable, so any code can replace them after registration.
        /// </summary>
        public static ConcurrentDictionary<string, ServiceCode> _storeServiceCode;
        /// <summary>
        /// Rebuilds the type table from scratch, so calling it again drops any entries that other
        /// code added to the old table.
        /// </summary>
        public static void RegisterApiType()
        {
            // The field points at the new, empty table before it is filled, so lookups should
            // start only after this method returns. A reader still holding the old reference keeps
            // seeing the old entries.
            _storeServiceType = new ConcurrentDictionary<string, Type>();
            //系统
            _storeServiceType.TryAdd("FxApi.ApiBinding".ToLower(), typeof(ApiBinding));
            // TryAdd returns false on a duplicate key and keeps the first value. The result is
            // ignored here, so a repeated name quietly keeps its earlier type.
            _storeServiceType.TryAdd("FxApi.AllocateToken".ToLower(), typeof(AllocateToken));
            _storeServiceType.TryAdd("FxApi.RefreshToken".ToLower(), typeof(RefreshToken));

            //基础档案
            _storeServiceType.TryAdd("FxApi.Ptype".ToLower(), typeof(IPTypeAppService));
            _storeServiceType.TryAdd("FxApi.Btype".ToLower(), typeof(IBtypeAppService));
            // Key names do not always echo the type: "fxapi.ktype" maps to IStockAppService, and
            // "fxapi.dtype" below maps to IDepartmentAppService.
            _storeServiceType.TryAdd("FxApi.Ktype".ToLower(), typeof(IStockAppService));
            _storeServiceType.TryAdd("FxApi.SaleOrderBill".ToLower(), typeof(SaleOrderBillAppService));
            _storeServiceType.TryAdd("FxApi.SaleBill".ToLower(), typeof(SaleBillAppService));
            _storeServiceType.TryAdd("FxApi.SaleBackBill".ToLower(), typeof(SaleBackBillAppService));
            _storeServiceType.TryAdd("FxApi.SaleGoodsExchangeBill".ToLower(), typeof(SaleGoodsExchangeBillAppService));
            _storeServiceType.TryAdd("FxApi.RetailBill".ToLower(), typeof(RetailBillAppService));
            _storeServiceType.TryAdd("FxApi.BuyOrderBill".ToLower(), typeof(BuyOrderBillAppService));
            _storeServiceType.TryAdd("FxApi.BuyBill".ToLower(), typeof(BuyBillAppService));
            _storeServiceType.TryAdd("FxApi.BuyBackBill".ToLower(), typeof(BuyBackBillAppService));
            _storeServiceType.TryAdd("FxApi.AllotBill".ToLower(), typeof(AllotBillAppService));
            _storeServiceType.TryAdd("FxApi.AllotPriceBill".ToLower(), typeof(AllotPriceBillAppService));
            _storeServiceType.TryAdd("FxApi.OtherOutBill".ToLower(), typeof(OtherOutBillAppService));
            _storeServiceType.TryAdd("FxApi.OtherInBill".ToLower(), typeof(OtherInBillAppService));
            _storeServiceType.TryAdd("FxApi.StockCheckBill".ToLower(), typeof(StockCheckBillAppService));
            _storeServiceType.TryAdd("FxApi.GatheringBill".ToLower(), typeof(GatheringBillAppService));
            _storeServiceType.TryAdd("FxApi.PaymentBill".ToLower(), typeof(PaymentBillAppService));
            _storeServiceType.TryAdd("FxApi.PreSettleBill".ToLower(), typeof(PreSettleBillAppService));
            _storeServiceType.TryAdd("FxApi.PreSettlePayBill".ToLower(), typeof(PreSettlePayBillAppService));
            _storeServiceType.TryAdd("FxApi.CashExpenseBill".ToLower(), typeof(CashExpenseBillAppService));
            _storeServiceType.TryAdd("FxApi.ExpenseBill".ToLower(), typeof(ExpenseBillAppService));
            _storeServiceType.TryAdd("FxApi.InComeBill".ToLower(), typeof(InComeBillAppService));
            // The type is written with its full namespace because no using directive above covers
            // it.
            _storeServiceType.TryAdd("FxApi.PassVchBatch".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Common.IPassVchBatch));
            _storeServiceType.TryAdd("FxApi.Etype".ToLower(), typeof(IETypeAppService));
            _storeServiceType.TryAdd("FxApi.Dtype".ToLower(), typeof(IDepartmentAppService));
            _storeServiceType.TryAdd("FxApi.SelfMadeMaterialBill".ToLower(), typeof(SelfMadeMaterialAppService));
            _storeServiceType.TryAdd("FxApi.SelfMadeReceiveBill".ToLower(), typeof(SelfMadeReceiveAppService));
        }

        /// <summary>
        /// Rebuilds the code table the same way as the type table. A ServiceCode lookup for a name
        /// missing here fails even when its type is registered.
        /// </summary>
        public static void RegisterApiCode()
        {
            _storeServiceCode = new ConcurrentDictionary<string, ServiceCode>();
            // Each key is lower-cased, so "FxApi.ApiBinding" is stored as "fxapi.apibinding".
            _storeServiceCode.TryAdd("FxApi.ApiBinding".ToLower(), ServiceCode.ApiBinding);
            _storeServiceCode.TryAdd("FxApi.AllocateToken".ToLower(), ServiceCode.AllocateToken);
            _storeServiceCode.TryAdd("FxApi.RefreshToken".ToLower(), ServiceCode.RefreshToken);
            _storeServiceCode.TryAdd("FxApi.Ptype".ToLower(), ServiceCode.Ptype);
            _storeServiceCode.TryAdd("FxApi.Btype".ToLower(), ServiceCode.Btype);
            _storeServiceCode.TryAdd("FxApi.Ktype".ToLower(), ServiceCode.Ktype);
            _storeServiceCode.TryAdd("FxApi.SaleOrderBill".ToLower(), ServiceCode.SaleOrderBill);
            _storeServiceCode.TryAdd("FxApi.SaleBill".ToLower(), ServiceCode.SaleBill);
            _storeServiceCode.TryAdd("FxApi.SaleBackBill".ToLower(), ServiceCode.SaleBackBill);
            _storeServiceCode.TryAdd("FxApi.SaleGoodsExchangeBill".ToLower(), ServiceCode.SaleGoodsExchangeBill);
            _storeServiceCode.TryAdd("FxApi.RetailBill".ToLower(), ServiceCode.RetailBill);
            _storeServiceCode.TryAdd("FxApi.BuyOrderBill".ToLower(), ServiceCode.BuyOrderBill);
            _storeServiceCode.TryAdd("FxApi.BuyBill".ToLower(), ServiceCode.BuyBill);
            _storeServiceCode.TryAdd("FxApi.BuyBackBill".ToLower(), ServiceCode.BuyBackBill);
            _storeServiceCode.TryAdd("FxApi.AllotBill".ToLower(), ServiceCode.AllotBill);
            _storeServiceCode.TryAdd("FxApi.AllotPriceBill".ToLower(), ServiceCode.AllotPriceBill);
            _storeServiceCode.TryAdd("FxApi.OtherOutBill".ToLower(), ServiceCode.OtherOutBill);
            _storeServiceCode.TryAdd("FxApi.OtherInBill".ToLower(), ServiceCode.OtherInBill);
            _storeServiceCode.TryAdd("FxApi.StockCheckBill".ToLower(), ServiceCode.StockCheckBill);
            _storeServiceCode.TryAdd("FxApi.GatheringBill".ToLower(), ServiceCode.GatheringBill);
            _storeServiceCode.TryAdd("FxApi.PaymentBill".ToLower(), ServiceCode.PaymentBill);
            _storeServiceCode.TryAdd("FxApi.PreSettleBill".ToLower(), ServiceCode.PreSettleBill);
            _storeServiceCode.TryAdd("FxApi.PreSettlePayBill".ToLower(), ServiceCode.PreSettlePayBill);
            _storeServiceCode.TryAdd("FxApi.CashExpenseBill".ToLower(), ServiceCode.CashExpenseBill);
            _storeServiceCode.TryAdd("FxApi.ExpenseBill".ToLower(), ServiceCode.ExpenseBill);
            _storeServiceCode.TryAdd("FxApi.InComeBill".ToLower(), ServiceCode.InComeBill);
            // Code names follow the key suffixes one for one, so "fxapi.passvchbatch" gives
            // ServiceCode.PassVchBatch.
            _storeServiceCode.TryAdd("FxApi.PassVchBatch".ToLower(), ServiceCode.PassVchBatch);
            _storeServiceCode.TryAdd("FxApi.Etype".ToLower(), ServiceCode.Etype);
            _storeServiceCode.TryAdd("FxApi.Dtype".ToLower(), ServiceCode.Dtype);
            _storeServiceCode.TryAdd("FxApi.SelfMadeMaterialBill".ToLower(), ServiceCode.SelfMadeMaterialBill);
            // After both methods run, each table holds 31 keys, so comparing their Count values is
            // a quick check that they stay in step.
            _storeServiceCode.TryAdd("FxApi.SelfMadeReceiveBill".ToLower(), ServiceCode.SelfMadeReceiveBill);
        }
        #endregion
    }
}
