/*
 * Keeps a private Castle Windsor container that maps each approval rule key to the class that
 * checks it. The constructor fills the container once, and after that GetAuditingReason only reads
 * it. Checkers are registered as transient named components: the name is the string form of an
 * AuditingReasonSet value, so a caller's enum value picks the checker. The connection-string
 * provider and database context factory are registered in the same container as singletons, and
 * the container passes them into each checker's constructor. The manager holds two pieces of
 * state, the container and Log, and each resolved checker gets whatever Log holds at that moment.
 */
using Galbenia.Dependency;
using Castle.MicroKernel.Registration;
using TelriDor.DbConnection;
using TelriDor.Web.Models.Auditing;
using System.Transactions;
using System.Web;
using TelriDor.Web.Models;
using TelriDor.Web.Config;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    /// <summary>
    /// Maps each configured approval rule key to a checker class, using a container of its own
    /// rather than one shared with the host.
    /// </summary>
    public class AuditingReasonsManager  : IAuditingReasonsManager, ISingletonDependency
    {
        /// <summary>
        /// Set only in the constructor and private, so the registrations made there are the only
        /// ones that exist. Every checker handed out comes from this one container, so all checkers
        /// resolved from this manager share its singleton database factory.
        /// </summary>
        private IIocManager Ioc { get; set; }
        /// <summary>
        /// Because of the default, GetAuditingReason hands checkers a usable logger even if no
        /// caller ever sets Log. Reassigning Log affects only checkers resolved after the change,
        /// because each checker receives the reference once, when it is resolved.
        /// </summary>
        public ILogger Log { get; set; } = NullLogger.Instance;

        /// <summary>
        /// The logger argument is not stored; Log stays NullLogger.Instance until a caller sets it,
        /// and GetAuditingReason hands on whatever Log holds then.
        /// </summary>
        public AuditingReasonsManager(ILogger logger)
        {
            // The container is built and filled once per manager instance, so every rule key is
            // registered before any lookup can happen.
            Ioc = new IocManager();
            // If registration throws, the constructor fails and no manager exists. There is
            // therefore no state in which lookups run against a partly filled container.
            RegisterProvider();
        }

        /// <summary>
        /// The factory registrations supply constructor arguments: for example,
        /// AuditingReason_BillBuyPriceDropdownProvider takes an IDbContextFactory and receives the
        /// SqlDbContextFactory singleton. BillPtypeBuyPrice, BillPtypeBuyDiscountPrice and
        /// BillPtypeBuyTaxPrice all resolve to that one class, which then reads MPrice,
        /// MDiscountPrice or MTaxPrice depending on ReasonEntity.ReasonKey. All component names in
        /// this call are distinct. Supporting a new rule means adding one Named entry whose key
        /// also appears in the checker's ReasonKey list.
        /// </summary>
        private void RegisterProvider()
        {
            // Each checker is registered under the string form of its AuditingReasonSet value, and
            // that string is the lookup key. Several keys share one class, and the class tells
            // them apart through ReasonEntity.ReasonKey.
            Ioc.IocContainer.Register(
                Component.For<ConnectionStringProvider, IConnectionStringProvider>().LifestyleSingleton(),
                Component.For<SqlDbContextFactory, IDbContextFactory>().LifestyleSingleton()

                //审核原因对应的Provider
                , Component.For<AuditingReason_MustAllProvider, IAuditingReasons>().Named(AuditingReasonSet.AllAuditing.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_CreditLimitProvider, IAuditingReasons>().Named(AuditingReasonSet.CreditLimit.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_OverdueReceivablesProvider, IAuditingReasons>().Named(AuditingReasonSet.OverdueReceivables.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BtypeMinApplyMoneyProvider, IAuditingReasons>().Named(AuditingReasonSet.BtypeMinApplyMoney.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BtypeMaxApplyMoneyProvider, IAuditingReasons>().Named(AuditingReasonSet.BtypeMaxApplyMoney.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_SuperiorStockLimitMoneyProvider, IAuditingReasons>().Named(AuditingReasonSet.SuperiorStockLimit.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_SuperiorStockLimitMoneyProvider, IAuditingReasons>().Named(AuditingReasonSet.AllSuperiorStockLimit.ToString()).LifestyleTransient()

                //商品价检察(新)
                , Component.For<AuditingReason_BillSalePriceDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.BillDiscountPrice.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillIsGiftProvider, IAuditingReasons>().Named(AuditingReasonSet.BillIsGift.ToString()).LifestyleTransient()
                , Component.For<AuditingReasons_BillDetailsDiscountProvider, IAuditingReasons>().Named(AuditingReasonSet.BillDiscount.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadQtyRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.BillQtyCount.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.BillSaleTotalCount.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.BillBuyTotalCount.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.BillDisCountTotalCount.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.BillTaxTotalCount.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.BillTotalCount.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.BillPayTotalInMoney.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillSalePriceDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.BillPtypeSalePrice.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillSalePriceDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.BillPtypeSaleDiscountPrice.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillSalePriceDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.BillPtypeSaleTaxPrice.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillSalePriceExceedDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.BillPtypeSalePriceExceed.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillSalePriceExceedDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.BillPtypeSaleDiscountPriceExceed.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillSalePriceExceedDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.BillPtypeSaleTaxPriceExceed.ToString()).LifestyleTransient()


                , Component.For<AuditingReason_BillBuyPriceDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.BillPtypeBuyPrice.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillBuyPriceDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.BillPtypeBuyDiscountPrice.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillBuyPriceDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.BillPtypeBuyTaxPrice.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.BillReceiptTotalInMoney.ToString()).LifestyleTransient()
                ,Component.For<AuditingReason_PtypeReferenceCostPriceProvider, IAuditingReasons>().Named(AuditingReasonSet.BillReferenceCostEquals.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_PtypeReferenceCostPriceProvider, IAuditingReasons>().Named(AuditingReasonSet.SaleMinCostPrice.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.BillPreferencemoney.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.SharedFeeTotalMoney.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.BillMinDisCountTotalCount.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.BillMaxDisCountTotalCount.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.BillMinTaxTotalCount.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.BillMaxTaxTotalCount.ToString()).LifestyleTransient()


                 , Component.For<AuditingReason_GoodsExcessPickingProvider, IAuditingReasons>().Named(AuditingReasonSet.GoodsExcessPicking.ToString()).LifestyleTransient()


                 , Component.For<AuditingReason_BillHeadQtyRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.MaterialTotalQty.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillHeadQtyRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.ProductTotalQty.ToString()).LifestyleTransient()


                 , Component.For<AuditingReasons_BillRecPriceRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.RecentlyBuyPriceDifferenceRate.ToString()).LifestyleTransient()
                ,Component.For<AuditingReasons_BillRecPriceRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.RecentlySalePriceDifferenceRate.ToString()).LifestyleTransient()

                , Component.For<AuditingReason_ThanOrderQtyProvider, IAuditingReasons>().Named(AuditingReasonSet.ThanOrderQty.ToString()).LifestyleTransient()

                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.DirectLaborTotalMoney.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AssistProductionTotalMoney.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.ManufacturingCostsTotalMoney.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.OtherFeesTotalMoney.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.ProcessingTotalMoney.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.ProcessingFeeTotalMoney.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.OtherProcessingFeeTotalMoney.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.SalarySum.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.NtotalMoney.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.NtotalInMoney.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.NTotalFee.ToString()).LifestyleTransient()

                 ,Component.For<AuditingReason_BillNumberDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.HeadNumberDefine.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillNumberDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.BodyNumberDefine.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillNumberDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.DownBodyNumberDefine.ToString()).LifestyleTransient(),


                 Component.For<AuditingReason_BillTextDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.HeadTextDefine.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillTextDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.BodyTextDefine.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillTextDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.DownBodyTextDefine.ToString()).LifestyleTransient()


                 ,Component.For<AuditingReason_BillBasDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.HeadBasDefine.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillBasDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.BodyBasDefine.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillBasDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.DownBodyBasDefine.ToString()).LifestyleTransient()

                 );
        }

        /// <summary>
        /// Resolves the checker registered for this rule. A rule with no registration here fails in
        /// the container instead of returning null.
        /// </summary>
        public IAuditingReasons GetAuditingReason(AuditingReasonSet reasonItem)
        {
            // Transient lifestyle gives each call a new checker, so state set on one bill's
            // checker is not seen by the next.
            var reason= Ioc.Resolve<IAuditingReasons>(reasonItem.ToString());
            // Set after resolving because the checker's Log is not supplied by the container.
            reason.Log = Log;
            // The name used to resolve here only selects the class. Inside the checker, behaviour
            // follows ReasonEntity.ReasonKey. For example, a checker resolved under
            // BillPtypeBuyPrice but given a ReasonEntity keyed BillPtypeBuyTaxPrice compares
            // tax-inclusive prices. Callers must keep the two keys the same.
            return reason;
        }
    }
}
