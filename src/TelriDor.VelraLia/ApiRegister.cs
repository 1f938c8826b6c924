/*
 * Keeps two lookup tables, both keyed by a lower-cased name of the form "FxVelraLia.X": one gives
 * a ServiceCode and the other gives the Type that handles that name. The static constructor fills
 * both tables on first use of the class, building the code table first and then the type table.
 * InitStart lets callers force that run early. Both tables hold the same 26 names, so a name found
 * in one is also found in the other. ApiParameter lower-cases the incoming Method, which is why
 * every key here is lower-cased before it is stored.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Web.SessionState;

namespace TelriDor.VelraLia
{
    /// <summary>
    /// Static tables that map lower-cased "FxVelraLia.X" names to a service code and to an
    /// application service type.
    /// </summary>
    public class ApiRegister
    {
        /// <summary>
        /// 存储方法名
        /// </summary>
        public static ConcurrentDictionary<string, Type> _storeServiceType;

        /// <summary>
        /// 存储Code和方法名
        /// </summary>
        public static ConcurrentDictionary<string, ServiceCode> _storeServiceCode;


        /// <summary>
        /// Assigned inside the static constructor, so the lock only ever guards that one-time run.
        /// </summary>
        protected static Object mLock;

        /// <summary>
        /// The static constructor fills both tables on first use of the class; the CLR already runs
        /// it once per AppDomain.
        /// </summary>
        static ApiRegister()
        {
            // mLock has to be assigned before the lock statement below, because locking on a null
            // reference throws ArgumentNullException.
            mLock = new Object();
            lock (mLock)
            {
                // _storeServiceType is always null at this point, so both tables are always built
                // here.
                if (_storeServiceType == null)
                {
                    // RegisterApiCode runs first. If it throws, the type table is never built and
                    // the type initializer fails, so every later use of ApiRegister throws
                    // TypeInitializationException.
                    RegisterApiCode();
                    // After this call _storeServiceType is non-null, which is the state the guard
                    // above tests for.
                    RegisterApiType();
                }
            }
        }

        /// <summary>
        /// The body is empty, but calling any static member runs the static constructor first.
        /// Calling InitStart at startup therefore builds both tables before the first request
        /// instead of during it.
        /// </summary>
        public static void InitStart()
        {

        }

        /// <summary>
        /// 所有接口Code
        /// </summary>
        public static void RegisterApiCode()
        {
            // A new dictionary is created on every call, so a later call swaps in a fresh table
            // instead of adding to the current one, and readers can briefly see a partly filled
            // table.
            _storeServiceCode = new ConcurrentDictionary<string, ServiceCode>();
            #region 供基本信息相关Code
            // Every name added here should also be added in RegisterApiType; a name present in
            // only one table resolves in that table alone.
            _storeServiceCode.TryAdd("FxVelraLia.Ptype".ToLower(), ServiceCode.Ptype);
            // When a key repeats, TryAdd returns false and leaves the first entry in place, so a
            // duplicated name would keep its first code without any error.
            _storeServiceCode.TryAdd("FxVelraLia.Btype".ToLower(), ServiceCode.Btype);
            #endregion

            #region 销售相关Code
            // Each key is the literal name passed through ToLower. For example,
            // "FxVelraLia.SaleOrderBill" is stored as "fxvelralia.saleorderbill".
            _storeServiceCode.TryAdd("FxVelraLia.SaleOrderBill".ToLower(), ServiceCode.SaleOrderBill);
            _storeServiceCode.TryAdd("FxVelraLia.SaleBill".ToLower(), ServiceCode.SaleBill);
            // Sale returns and goods exchanges each get their own code; related bill kinds do not
            // share one.
            _storeServiceCode.TryAdd("FxVelraLia.SaleBackBill".ToLower(), ServiceCode.SaleBackBill);
            _storeServiceCode.TryAdd("FxVelraLia.SaleGoodsExchangeBill".ToLower(), ServiceCode.SaleGoodsExchangeBill);
            _storeServiceCode.TryAdd("FxVelraLia.RetailBill".ToLower(), ServiceCode.RetailBill);
            #endregion

            #region 采购相关Code
            // As in every entry here, the part of the key after the dot equals the name of the
            // ServiceCode member it maps to.
            _storeServiceCode.TryAdd("FxVelraLia.BuyOrderBill".ToLower(), ServiceCode.BuyOrderBill);
            _storeServiceCode.TryAdd("FxVelraLia.BuyBill".ToLower(), ServiceCode.BuyBill);
            _storeServiceCode.TryAdd("FxVelraLia.BuyBackBill".ToLower(), ServiceCode.BuyBackBill);
            #endregion

            #region 库存
            // Five stock-bill entries, matched one for one by the stock section of
            // RegisterApiType.
            _storeServiceCode.TryAdd("FxVelraLia.AllotBill".ToLower(), ServiceCode.AllotBill);
            _storeServiceCode.TryAdd("FxVelraLia.AllotPriceBill".ToLower(), ServiceCode.AllotPriceBill);
            _storeServiceCode.TryAdd("FxVelraLia.OtherOutBill".ToLower(), ServiceCode.OtherOutBill);
            _storeServiceCode.TryAdd("FxVelraLia.OtherInBill".ToLower(), ServiceCode.OtherInBill);
            _storeServiceCode.TryAdd("FxVelraLia.StockCheckBill".ToLower(), ServiceCode.StockCheckBill);
            #endregion

            #region 财务往来
            // Lookups compare the whole lower-cased key exactly, so a name with extra spaces or a
            // prefix other than FxVelraLia finds nothing.
            _storeServiceCode.TryAdd("FxVelraLia.GatheringBill".ToLower(), ServiceCode.GatheringBill);
            _storeServiceCode.TryAdd("FxVelraLia.PaymentBill".ToLower(), ServiceCode.PaymentBill);
            _storeServiceCode.TryAdd("FxVelraLia.PreSettleBill".ToLower(), ServiceCode.PreSettleBill);
            _storeServiceCode.TryAdd("FxVelraLia.PreSettlePayBill".ToLower(), ServiceCode.PreSettlePayBill);
            #endregion

            #region 费用单据
            _storeServiceCode.TryAdd("FxVelraLia.CashExpenseBill".ToLower(), ServiceCode.CashExpenseBill);
            _storeServiceCode.TryAdd("FxVelraLia.ExpenseBill".ToLower(), ServiceCode.ExpenseBill);
            _storeServiceCode.TryAdd("FxVelraLia.InComeBill".ToLower(), ServiceCode.InComeBill);

            #endregion

            // PassVchBatch sits outside the grouped regions, but it is still registered under the
            // same key in the type table.
            _storeServiceCode.TryAdd("FxVelraLia.PassVchBatch".ToLower(), ServiceCode.PassVchBatch);

            _storeServiceCode.TryAdd("FxVelraLia.HandOverBillData".ToLower(), ServiceCode.HandOverBillData);
            _storeServiceCode.TryAdd("FxVelraLia.HandOver".ToLower(), ServiceCode.HandOver);
            _storeServiceCode.TryAdd("FxVelraLia.WLTApi".ToLower(), ServiceCode.WLTApi);
        }


        /// <summary>
        /// 方法名
        /// </summary>
        public static void RegisterApiType()
        {
            // As with RegisterApiCode, each call replaces the whole table.
            _storeServiceType = new ConcurrentDictionary<string, Type>();
            #region 供基本信息相关方法
            // The values are Type objects only; nothing in this class creates or resolves an
            // instance of them.
            _storeServiceType.TryAdd("FxVelraLia.Ptype".ToLower(), typeof(TelriDor.Web.BasicConfigModules.Application.Services.Ptype.IPTypeAppService));
            _storeServiceType.TryAdd("FxVelraLia.Btype".ToLower(), typeof(TelriDor.Web.BasicConfigModules.Application.Services.Btype.IBtypeAppService));
            #endregion

            #region 销售
            // typeof is bound at compile time, so every type named in this table must be
            // referenced by this project for it to build.
            _storeServiceType.TryAdd("FxVelraLia.SaleOrderBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.ISaleOrderBillAppService));
            _storeServiceType.TryAdd("FxVelraLia.SaleBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Sale.SaleBill.ISaleBillAppService));
            _storeServiceType.TryAdd("FxVelraLia.SaleBackBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Sale.SaleBackBill.ISaleBackBillAppService));
            _storeServiceType.TryAdd("FxVelraLia.SaleGoodsExchangeBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill.ISaleGoodsExchangeBillAppService));
            _storeServiceType.TryAdd("FxVelraLia.RetailBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Sale.RetailBill.IRetailBillAppService));
            #endregion

            #region 采购
            _storeServiceType.TryAdd("FxVelraLia.BuyOrderBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.IBuyOrderBillAppService));
            _storeServiceType.TryAdd("FxVelraLia.BuyBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Buy.BuyBill.IBuyBillAppService));
            _storeServiceType.TryAdd("FxVelraLia.BuyBackBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.IBuyBackBillAppService));
            #endregion

            #region 库存
            // Reading a name that was never added returns false through TryGetValue and throws
            // KeyNotFoundException through the indexer.
            _storeServiceType.TryAdd("FxVelraLia.AllotBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Stocks.AllotBill.IAllotBillAppService));
            _storeServiceType.TryAdd("FxVelraLia.AllotPriceBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.IAllotPriceBillAppService));
            _storeServiceType.TryAdd("FxVelraLia.OtherOutBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill.IOtherOutBillAppService));
            _storeServiceType.TryAdd("FxVelraLia.OtherInBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Stocks.OtherInBill.IOtherInBillAppService));
            _storeServiceType.TryAdd("FxVelraLia.StockCheckBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.IStockCheckBillAppService));

            #endregion

            #region 财务往来
            // Changing a key here without changing the matching RegisterApiCode key leaves that
            // name with a type but no ServiceCode.
            _storeServiceType.TryAdd("FxVelraLia.GatheringBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Arap.GatheringBill.IGatheringBillAppService));
            _storeServiceType.TryAdd("FxVelraLia.PaymentBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Arap.PaymentBill.IPaymentBillAppService));
            _storeServiceType.TryAdd("FxVelraLia.PreSettleBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Arap.PreSettleBill.IPreSettleBillAppService));
            _storeServiceType.TryAdd("FxVelraLia.PreSettlePayBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill.IPreSettlePayBillAppService));
            #endregion

            #region 费用单据
            // InComeBill loses its inner capital when lower-cased, giving "fxvelralia.incomebill",
            // the same key as in the code table.
            _storeServiceType.TryAdd("FxVelraLia.CashExpenseBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill.ICashExpenseBillAppService));
            _storeServiceType.TryAdd("FxVelraLia.ExpenseBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.IExpenseBillAppService));
            _storeServiceType.TryAdd("FxVelraLia.InComeBill".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Expense.InComeBill.IInComeBillAppService));


            #endregion

            #region PassVchBatch 批量过账
            // This key matches the standalone PassVchBatch entry in RegisterApiCode.
            _storeServiceType.TryAdd("FxVelraLia.PassVchBatch".ToLower(), typeof(TelriDor.Web.CoreModules.Application.Common.IPassVchBatch));
            #endregion 


            #region WLTApi 万利通开放接口
            // Also a concrete class, registered under its own name here.
            _storeServiceType.TryAdd("FxVelraLia.WLTApi".ToLower(), typeof(TelriDor.VelraLia.Invoker.WLT.WLTApiInvoker));
            #endregion 


            #region 农批特色单据
            // Two names map to the same manager type; they stay separate entries because their
            // service codes differ.
            _storeServiceType.TryAdd("FxVelraLia.HandOverBillData".ToLower(), typeof(TelriDor.Web.Manufacture.Core.Application.ISelfMadeBillManager));
            // ConcurrentDictionary allows repeated values, so only the keys have to be unique.
            _storeServiceType.TryAdd("FxVelraLia.HandOver".ToLower(), typeof(TelriDor.Web.Manufacture.Core.Application.ISelfMadeBillManager));
            #endregion
        }

    }
}
