/*
 * Carries one packet bill product line in the form returned to callers. It is marked Serializable
 * and builds on StocksModules_DetailsBaseModel. Its own properties add bill type, batch, cost,
 * serial, price and fee-sharing values. The fee fields TotalFee, ShareFee, SumSharedPrice and
 * SumSharedTotal match PacketBillDetailEntity by name and type.
 */
using System;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain
{
    [Serializable]
    public class PacketBillOutputDetailEntity : StocksModules_DetailsBaseModel, Web.Models.IBillDetailsCostPropertyAgreeOn,
        Web.Models.IBillKtypeAgreeOn, Web.Models.IPtypeEntityAgreeOn_Int, Web.Models.IBillDetailsMQtyPropertyAgreeOn,
        Web.Models.IBillDetailsQtyPropertyAgreeOn, Web.Models.IBillDetailsFloatQtyPropertyAgreeOn
    {
        #region 通用属性

        public TelriDor.Web.Models.BillType BillType { get; set; }

        public decimal InputCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public decimal? GoodsCostPrice { get; set; }

        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// SFullName sits next to SID here, while the stored detail row has SID only.
        /// </summary>
        public int SID { get; set; }

        public string SFullName { get; set; }

        /// <summary>
        /// CostTotal, CostPrice, Price, Total and GoodsCostPrice are nullable, so an absent amount
        /// is not read as zero.
        /// </summary>
        public decimal? CostTotal { get; set; }

        public decimal? CostPrice { get; set; }

        public int RedWord { get; set; }

        public bool Draft { get; set; }

        public int IfSerial { get; set; }

        public int SerialLength { get; set; }

        public bool IsService { get; set; }

        public bool IfUseGoodsNum { get; set; }

        public decimal? Price { get; set; }

        public decimal? Total { get; set; }

        public decimal TotalFee { get; set; }

        public decimal ShareFee { get; set; }

        public decimal SumSharedPrice { get; set; }

        public decimal SumSharedTotal { get; set; }
        #endregion
    }
}
