using Galbenia.Dependency;
using Castle.MicroKernel.Registration;
using TelriDor.DbConnection;
using TelriDor.Threading.ObjectPool;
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
        private IIocManager Ioc { get; set; }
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
            RegisterProvider();
        }

        private void RegisterProvider()
        {
            // Each checker is registered under the string form of its AuditingReasonSet value, and
            // that string is the lookup key. Several keys share one class, and the class tells
            // them apart through ReasonEntity.ReasonKey.
            Ioc.IocContainer.Register(
                Component.For<ConnectionStringProvider, IConnectionStringProvider>().LifestyleSingleton(),
                Component.For<SqlDbContextFactory, IDbContextFactory>().LifestyleSingleton()

                //审核原因对应的Provider
                , Component.For<AuditingReason_MustAllProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason1.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_CreditLimitProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason2.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_OverdueReceivablesProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason3.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BtypeMinApplyMoneyProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason4.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BtypeMaxApplyMoneyProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason5.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_SuperiorStockLimitMoneyProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason6.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_SuperiorStockLimitMoneyProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason27.ToString()).LifestyleTransient()

                //商品价检察(新)
                , Component.For<AuditingReason_BillSalePriceDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason7.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillIsGiftProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason8.ToString()).LifestyleTransient()
                , Component.For<AuditingReasons_BillDetailsDiscountProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason9.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadQtyRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason10.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason11.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason12.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason13.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason14.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason15.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason17.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillSalePriceDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason18.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillSalePriceDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason19.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillSalePriceDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason20.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillSalePriceExceedDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason47.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillSalePriceExceedDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason48.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillSalePriceExceedDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason49.ToString()).LifestyleTransient()


                , Component.For<AuditingReason_BillBuyPriceDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason21.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillBuyPriceDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason22.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillBuyPriceDropdownProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason23.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason24.ToString()).LifestyleTransient()
                ,Component.For<AuditingReason_PtypeReferenceCostPriceProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason25.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_PtypeReferenceCostPriceProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason45.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason16.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason26.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason28.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason29.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason30.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason31.ToString()).LifestyleTransient()


                 , Component.For<AuditingReason_GoodsExcessPickingProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason32.ToString()).LifestyleTransient()


                 , Component.For<AuditingReason_BillHeadQtyRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason36.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillHeadQtyRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason35.ToString()).LifestyleTransient()


                 , Component.For<AuditingReasons_BillRecPriceRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason33.ToString()).LifestyleTransient()
                ,Component.For<AuditingReasons_BillRecPriceRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason34.ToString()).LifestyleTransient()

                , Component.For<AuditingReason_ThanOrderQtyProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason44.ToString()).LifestyleTransient()

                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason37.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason38.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason39.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason40.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason41.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason42.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason43.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason46.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason59.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason60.ToString()).LifestyleTransient()
                , Component.For<AuditingReason_BillHeadTotalRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason61.ToString()).LifestyleTransient()

                 ,Component.For<AuditingReason_BillNumberDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason51.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillNumberDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason54.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillNumberDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason57.ToString()).LifestyleTransient(),


                 Component.For<AuditingReason_BillTextDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason50.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillTextDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason53.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillTextDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason56.ToString()).LifestyleTransient()


                 ,Component.For<AuditingReason_BillBasDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason52.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillBasDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason55.ToString()).LifestyleTransient()
                 ,Component.For<AuditingReason_BillBasDefineRegionProvider, IAuditingReasons>().Named(AuditingReasonSet.AReason58.ToString()).LifestyleTransient()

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
            return reason;
        }
    }
}
