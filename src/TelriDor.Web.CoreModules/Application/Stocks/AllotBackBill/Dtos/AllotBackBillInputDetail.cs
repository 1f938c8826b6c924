/*
 * Holds one detail row of an allot-return bill sent to Save or Pass, where AutoMapper copies it to
 * AllotBackBillDetail by matching names. Beyond AllotBill_DetailsBaseModel it carries batch
 * fields, the move-bill references, serial and remark text, and it implements
 * IBillSerialEntityAgreeOn. It mirrors AllotBackBillDetailOutput but lacks VirtualstockQty.
 */
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBackBill.Dtos.Validation;
using TelriDor.Web.Models.Serial;
using TelriDor.Web.Models.Bill.AllotModules;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotBackBill.Dtos
{
    public class AllotBackBillInputDetail : AllotBill_DetailsBaseModel, IBillSerialEntityAgreeOn
    {
        public int GoodsOrder { get; set; }
        public string GoodsNumber { set; get; }
        public string ProduceDate { set; get; }
        public string ValidDate { set; get; }
        public decimal GoodsCostPrice { set; get; }
        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 调拨单单据ID
        /// </summary>
        public long MoveBillNumberID { get; set; }
        /// <summary>
        /// 调拨单ID
        /// </summary>
        public int MoveBillID { get; set; }
        /// <summary>
        /// 调拨单单据类型
        /// </summary>
        public BillType MoveBillType { get; set; }


        /// <summary>
        /// Serial text for the row, kept as a single string.
        /// </summary>
        public string Serial { get; set; }
        public string Remarks1 { set; get; }
        public string Remarks2 { set; get; }
    }
}
