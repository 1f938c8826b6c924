/*
 * Describes one detail row of a packet bill output. It adds batch, cost, serial, price, fee-share
 * and virtual stock fields to the shared stocks detail base. It is marked Serializable with
 * lowercase keys. Every interface it implements also appears on the input row, and the input row
 * adds two more.
 */
using Galbenia.Web.Ajax;
using System;
using System.Web;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.StocksModules;
namespace TelriDor.Web.CoreModules.Application.Stocks.PacketBill.Dtos
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class PacketBillOutputDetail : StocksModules_DetailsBaseDto, IPtypeEntityAgreeOn_Int, IPtypePropertyAgreeOn, IBillDetailsCostPropertyAgreeOn, IBillKtypeAgreeOn, IBillSerialEntityAgreeOn, IBillDetailsIDAgreeOn<int>, IBillDetailsMQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn, IBillDetailsFloatQtyPropertyAgreeOn
    {
        public decimal InputCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public decimal? GoodsCostPrice { get; set; }

        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// Each output row carries the branch, whereas the input keeps it only on the header.
        /// </summary>
        public int SID { get; set; }

        public string SFullName { get; set; }

        public decimal? CostTotal { get; set; }

        public decimal? CostPrice { get; set; }

        public int RedWord { get; set; }
        public bool Draft { get; set; }

        public BillType BillType { get; set; }

        public string Serial { get; set; }
        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }

        public int IfSerial { get; set; }

        public int SerialLength { get; set; }

        public bool IsService { get; set; }

        public bool IfUseGoodsNum { get; set; }

        /// <summary>
        /// VirtualstockQty appears only on the output row, and because it is nullable it can stay
        /// unset rather than 0.
        /// </summary>
        public decimal? VirtualstockQty { get; set; }

        public decimal? Price { get; set; }

        public decimal? Total { get; set; }

        /// <summary>
        /// Row fee fields are plain decimals, unlike the nullable header TotalFee, so they read 0
        /// when absent.
        /// </summary>
        public decimal TotalFee { get; set; }
        public decimal ShareFee { get; set; }
        public decimal SumSharedPrice { get; set; }
        public decimal SumSharedTotal { get; set; }
    }
}
