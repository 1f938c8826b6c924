/*
 * Carries one detail row of a subcontract stock bill as it is loaded for display. It extends the
 * shared bill detail model with the processing unit, branch, warehouse, unit conversion, batch,
 * date, serial and assistant unit data. Several members are redeclared with new, so code typed as
 * this class reads these copies while code typed as BillBase_DetailsModel reads the base members,
 * and the two are not linked.
 */
using Galbenia.Web.Ajax;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractStock.Dtos.LoadBill
{
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractStockBillDetail_LoadBillDto : BillBase_DetailsModel, IBillSerialEntityAgreeOn, IPtypePropertyAgreeOn
    {
        public int DealBID { get; set; }
        public string DealBName { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        /// <summary>
        /// Hides the base FloatUnitRate, so a value set through this type is not seen through a
        /// BillBase_DetailsModel reference; the same holds for the other new members below.
        /// </summary>
        public new decimal FloatUnitRate { get; set; }
        public string FloatUnit { get; set; }
        public int FloatUID { get; set; }
        public new decimal FloatQty { get; set; }
        public string Remarks { get; set; }
        public new int PID { get; set; }
        public new string UserCode { get; set; }
        public new string FullName { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public int ItemTypeid { get; set; }
        public new int UID { get; set; }
        public int MUID { get; set; }
        public string MUnit { get; set; }
        public string MunitCode { get; set; }
        public decimal MUnitRate { get; set; }
        public string Unit { get; set; }
        public new decimal Qty { get; set; }
        public decimal MQty { get; set; }
        public new decimal Price { get; set; }
        public new decimal Total { get; set; }
        public int CostingMethod { get; set; }
        public int IfSerial { get; set; }
        public int SerialCount { get; set; }
        public int Iscombinationproduct { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        /// <summary>
        /// Starts as an empty string instead of null, so a row loaded without a handler name still
        /// yields a string.
        /// </summary>
        public string EfullName { get; set; } = "";
        public string ValidDate { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }

        public int SerialLength { get; set; }

        /// <summary>
        /// 是否服务商品
        /// </summary>
        public new bool IsService { get; set; }
        /// <summary>
        /// 启用保质期
        /// </summary>
        public bool IfUseGoodsNum { get; set; }

        // 组装单累计出库数量
        public decimal? SubcontractQty { get; set; }

        /// <summary>
        /// 换算关系
        /// </summary>
        public string ConversionRelationShip { get; set; }
        /// <summary>
        /// 其关联辅助单位
        /// </summary>
        public string CustomAssistantUnit { get; set; }
        /// <summary>
        /// Holds the assistant units as a list of Assistant objects, alongside the string
        /// CustomAssistantUnit.
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { get; set; }
    }


}
