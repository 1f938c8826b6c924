/*
 * Defines two plain property classes: a header with quantities, costs and text fields, and a
 * detail class whose instances the header holds in PublicEntity. Neither class validates anything,
 * so nothing here checks that totals match price times quantity.
 */
using TelriDor.Web.FrameWorks;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniSubcontractMaterial.Domain
{
    #region 主体
    public class IniSubcontractMaterialEntity
    {
        public int PID { get; set; }
        public int BID { get; set; }
        public decimal Qty { get; set; }
        public decimal FloatQty { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public string ProducingArea { get; set; }
        public string PtypeUnits { get; set; }
        public int Costing { get; set; }
        public int FIFOStyle { get; set; }
        /// <summary>
        /// Has no initializer, so the list stays null until a caller assigns it.
        /// </summary>
        public List<IniSubcontractMaterialDetailEntity> PublicEntity { get; set; }
    }
    #endregion

    #region 明细
    public class IniSubcontractMaterialDetailEntity
    {
        public int ID { get; set; }
        public int PID { get; set; }
        public int BID { get; set; }
        public int CargoID { get; set; }
        public int ItemID { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// Both dates are plain strings, and no date format is enforced here.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public decimal Qty { get; set; }
        public decimal FloatQty { get; set; }
        /// <summary>
        /// Unlike every other decimal in these classes, this one starts at -1 instead of zero, so a
        /// detail whose price is never assigned holds -1.
        /// </summary>
        public decimal CostPrice { get; set; } = -1;
        public decimal CostTotal { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public decimal BaseQty { get; set; }
        public string hasSerial { get; set; }
    }
    #endregion
}
