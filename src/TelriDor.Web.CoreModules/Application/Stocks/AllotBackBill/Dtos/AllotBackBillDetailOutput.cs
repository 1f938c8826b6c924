/*
 * Holds one detail row of a loaded allot-return bill. It is filled by AutoMapper from
 * AllotBackBillDetailOutputEntity in LoadBill, which then adds serial columns, assistant units and
 * stock figures to each row. It adds batch fields, the source move-bill references, serial and
 * remark text to AllotBill_DetailsBaseDto, and it implements IBillSerialEntityAgreeOn.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBackBill.Dtos;
using TelriDor.Web.Models.Bill.AllotModules;
using TelriDor.Web.Models.Serial;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotBackBill.Dtos
{
    [EntityClass(LowerCaseKey = true)]
    public class AllotBackBillDetailOutput : AllotBill_DetailsBaseDto, IBillSerialEntityAgreeOn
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

        public string Serial { get; set; }
        public string Remarks1 { set; get; }
        public string Remarks2 { set; get; }

        /// <summary>
        /// This value is nullable. LoadBill overwrites it only when the stock lookup returns this
        /// row's ID; otherwise it keeps whatever the mapper copied.
        /// </summary>
        public  decimal? VirtualstockQty { get; set; }


    }
}
