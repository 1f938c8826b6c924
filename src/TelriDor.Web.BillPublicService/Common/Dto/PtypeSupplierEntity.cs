using System;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// 商品供应商实体
    /// </summary>
    [Serializable]
    public class PtypeSupplierEntity : IEntity
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// This is the unit that the purchase prices below are expressed in.
        /// </summary>
        public int Muid { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// This supplier id is kept next to BID. The two are separate fields, so either one may be
        /// filled on its own.
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string BFullname { get; set; }

        /// <summary>
        /// This is the name that goes with DealBID, just as BFullname goes with BID.
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 最近进价1
        /// </summary>
        public decimal PreBuyPrice1 { get; set; }
        /// <summary>
        /// Recent purchase prices 2 to 5 follow PreBuyPrice1. Unset slots read as 0.
        /// </summary>
        public decimal PreBuyPrice2 { get; set; }
        public decimal PreBuyPrice3 { get; set; }
        public decimal PreBuyPrice4 { get; set; }
        public decimal PreBuyPrice5 { get; set; }
        /// <summary>
        /// 进价最高价格
        /// </summary>
        public decimal TopBuyPrice { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        public decimal RetailPrice { get; set; }
        /// <summary>
        /// 建议售价
        /// </summary>
        public decimal RecPrice { get; set; }
    }
}
