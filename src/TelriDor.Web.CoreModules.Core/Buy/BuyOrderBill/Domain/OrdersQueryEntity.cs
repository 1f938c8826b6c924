/*
 * Holds an order header as returned by an order query: each linked ID next to its display name,
 * the currency Rate, the VIP card fields and the Details lines. OrderIndexQuery's columns fill
 * most of it. Several aliases differ from the property names only in letter case (KFullName and
 * KFullname, vipcardno and VipCardNo), so mapping must match names case-insensitively. VipcardKL
 * receives the card type's DiscountType column. VipId receives boi.vipid.
 */
using TelriDor;
using System.Collections.Generic;


namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain
{
    public class OrdersQueryEntity : IEntity, IModel
    {
        /// <summary>
        /// SId and BillnumberId differ in case from the SID column and the BillNumberId key used
        /// elsewhere.
        /// </summary>
        public int SId { get; set; }

        public int CID { get; set; }

        public decimal Rate { get; set; }

        public int KId { get; set; }

        public string KFullname { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }

        public int BID { get; set; }

        public string BFullName { get; set; }

        public int DealBID { get; set; }
        public string DealBName { get; set; }

        /// <summary>
        /// A long, matching BillNumberId on OrderQueryInput and BuyOrderBillEntity.
        /// </summary>
        public long BillnumberId { get; set; }

        public string Comment { get; set; }

        public string Explain { get; set; }

        /// <summary>
        /// Details has no initializer, so it stays null until the query's line rows are assigned.
        /// </summary>
        public List<OrdersQueryDetailsEntity> Details { get; set; }

        /// <summary>
        /// 卡号
        /// </summary>
        /// <value>The vip card no.</value>
        public string VipCardNo { get; set; }

        /// <summary>
        /// Vip号
        /// </summary>
        /// <value>The vip identifier.</value>
        public int VipId { get; set; }

        /// <summary>
        /// Vip卡折扣
        /// </summary>
        /// <value>The vipcard kl.</value>
        public int VipcardKL { get; set; }


    }
}
