/*
 * Carries the bill as submitted to Save and Pass. BillIndexSave sends its header fields to
 * Gp_UpdateStockIndex, and Save uses FileIDList, BillType and BillNumberId for the attachment
 * save. The Reviser value held here is not sent, because the reviser comes from the session.
 */
using System.Collections.Generic;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Domain
{
    public class AllotBackBillEntity
    {
        public long BillNumberId { get; set; }
        /// <summary>
        /// Passed to the index procedure as the string it holds, with no parsing or date check in
        /// this code.
        /// </summary>
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        public int EID { get; set; }
        public int KInID { get; set; }
        public int KOutID { get; set; }
        public int DID { get; set; }
        public int SID { get; set; }
        public int Maker { get; set; }
        public int Reviser { get; set; }
        public string ReviserName { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal TotalQty { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// Given unchanged to BaseUtil.SaveAnnex, together with BillType and BillNumberId, after
        /// the index row is written.
        /// </summary>
        public string FileIDList { get; set; }
        public int Period { get; set; }
        public int ATID { get; set; }

        public List<AllotBackBillDetail> Details { get; set; }
    }
    /// <summary>
    /// Has the same base class and the same member list as AllotBackBillDetailOutputEntity, so
    /// input rows and loaded rows match field for field.
    /// </summary>
    public class AllotBackBillDetail : Web.Models.Bill.AllotModules.AllotBill_DetailsBaseModel, IBillSerialEntityAgreeOn
    {
        public int GoodsOrder { get; set; }
        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }

        public decimal GoodsCostPrice { get; set; }

        public int SID { get; set; }

        public long MoveBillNumberID { get; set; }

        public int MoveBillID { get; set; }

        public BillType MoveBillType { get; set; }

        #region  单据业务序列化实体

        public string Serial { get; set; }

        #endregion

        #region 备注信息
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        #endregion
    }
}
