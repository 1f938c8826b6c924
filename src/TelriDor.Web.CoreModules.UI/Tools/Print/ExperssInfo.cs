/*
 * A plain data holder with no logic: the top-level properties carry the courier account and order
 * values, and the nested types carry the receiver, the sender and the goods lines.
 */
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Tools.Print
{
    /// <summary>
    /// The electronic waybill request that ExpressBirdHelper.ExpressPrint serializes as the courier
    /// service's request data: the courier account, the order, its receiver, sender and goods.
    /// </summary>
    public class ExperssInfo
    {
        public string ShipperCode { get; set; }
        public string CustomerName { get; set; }
        public string CustomerPwd { get; set; }
        public string MonthCode { get; set; }
        public string SendSite { get; set; }
        public int ExpType { get; set; }
        public string LogisticCode { get; set; }
        public string OrderCode { get; set; }
        public int PayType { get; set; }
        public int IsNotice { get; set; }
        public int Quantity { get; set; }
        public decimal Weight { get; set; }
        public decimal Volume { get; set; }
        public decimal Cost { get; set; }
        public decimal OtherCost { get; set; }
        public string Remark { get; set; }
        public string TemplateSize { get; set; }
        /// <summary>
        /// Receiver, Sender and Commodity have no initial value and stay null until the caller
        /// assigns them.
        /// </summary>
        public ReceiverInfo Receiver { get; set; }
        public SenderInfo Sender { get; set; }
        public List<CommodityInfo> Commodity { get; set; }

        /// <summary>An address of the waybill (the receiver's or the sender's).</summary>
        public class AddressInfo
        {
            public string Name { get; set; }
            public string Company { get; set; }
            public string Tel { get; set; }
            public string Mobile { get; set; }
            public string PostCode { get; set; }
            public string ProvinceName { get; set; }
            public string CityName { get; set; }
            public string ExpAreaName { get; set; }
            public string Address { get; set; }
        }

        /// <summary>
        /// ReceiverInfo and SenderInfo add no members, so both carry exactly the AddressInfo fields
        /// and differ only in type.
        /// </summary>
        public class ReceiverInfo : AddressInfo { }

        public class SenderInfo : AddressInfo { }

        public class CommodityInfo
        {
            public string GoodsName { get; set; }
            public string GoodsCode { get; set; }
            public int Goodsquantity { get; set; }
            public decimal GoodsPrice { get; set; }
            public decimal GoodsWeight { get; set; }
            public string GoodsDesc { get; set; }
            public decimal GoodsVol { get; set; }
        }
    }
}
