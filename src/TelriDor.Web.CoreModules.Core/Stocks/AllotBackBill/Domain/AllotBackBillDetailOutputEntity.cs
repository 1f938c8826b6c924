using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.AllotModules;


namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Domain
{
    /// <summary>
    /// 调拨返还单信息实体 - 前台传后台使用
    /// </summary>
    public class AllotBackBillDetailOutputEntity : AllotBill_DetailsBaseModel, IBillSerialEntityAgreeOn
    {
        public int GoodsOrder { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// Production and expiry dates are carried as strings; this type does no date parsing or
        /// format checking.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        /// <summary>
        /// 商品成本单价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        public int SID { get; set; }

        /// <summary>
        ///原销售订单号
        /// </summary>
        public int MoveBillNumberID { get; set; }

        /// <summary>
        ///原单据内码
        /// </summary>
        public int MoveBillID { get; set; }

       /// <summary>
       /// Type of the source bill. It is read together with MoveBillID and MoveBillNumberID to
       /// identify the record this return refers to.
       /// </summary>
       public BillType MoveBillType { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2{ get; set; }

    }
}
