/*
 * Defines a header class that holds four separately typed lists of child rows, plus one class for
 * each kind of row. Nothing here fills or links these lists. Each list stays null until a caller
 * assigns it, and no property computes or checks a value.
 */
using TelriDor.Web.FrameWorks;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniSubcontractMaterial.Domain
{
    #region 主体
    public class IniSubcontractMaterialOutputEntity
    {
        public int PID { set; get; }
        public int BID { set; get; }
        public decimal Qty { set; get; }
        public decimal FloatQty { set; get; }
        public decimal CostPrice { set; get; }
        public decimal CostTotal { set; get; }
        public string FullName { set; get; }
        public string UserCode { set; get; }
        public string ProducingArea { set; get; }
        public string PtypeUnits { set; get; }
        /// <summary>
        /// This field exists on this header but not on IniSubcontractMaterialEntity, so that class
        /// has no matching field to copy it from.
        /// </summary>
        public int UsefulLifeDay { set; get; }
        /// <summary>
        /// The four lists have different element types and no initializers, so any of them may be
        /// null when read.
        /// </summary>
        public List<IniSubcontractMaterialFIFO_1DetailOutputEntity> FIFO_1_Detail { set; get; }
        public List<IniSubcontractMaterialFIFO_Up_DetailOutputEntity> FIFO_Up_Detail { set; get; }
        public List<IniSubcontractMaterialDetailOutputEntity> PublicEntity { set; get; }
        public List<SerialOutputEntity> SerialOutputEntity { set; get; }
    }
    #endregion

    #region FIFO明细
    public class IniSubcontractMaterialFIFO_1DetailOutputEntity
    {
        public int ID { set; get; }
        public decimal BaseQty { set; get; }
        public decimal Qty { set; get; }
        public decimal CostPrice { set; get; }
        public decimal CostTotal { set; get; }
        public int PID { set; get; }
        public string FullName { set; get; }
        public int BID { set; get; }
        /// <summary>
        /// This property and HasSerial below are two separate properties that differ only in case,
        /// and setting one leaves the other unchanged.
        /// </summary>
        public string hasSerial { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public string HasSerial { set; get; }
    }
    #endregion

    #region FIFOUp明细
    public class IniSubcontractMaterialFIFO_Up_DetailOutputEntity
    {
        public int ID { set; get; }
        public decimal Qty { set; get; }
        public decimal CostPrice { set; get; }
        public decimal CostTotal { set; get; }
        public int PID { set; get; }
        public int BID { set; get; }
    }
    #endregion

    #region 主体明细
    public class IniSubcontractMaterialDetailOutputEntity
    {
        public int ID { set; get; }
        public int PID { set; get; }
        public string FullName { set; get; }
        public int BID { set; get; }
        public int CargoID { set; get; }
        /// <summary>
        /// CargoFullName and ItemName have no counterpart on IniSubcontractMaterialDetailEntity, so
        /// they are not copied from that class.
        /// </summary>
        public string CargoFullName { get; set; }
        public int ItemID { set; get; }
        public string ItemName { set; get; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public decimal Qty { get; set; }
        public decimal FloatQty { get; set; }
        /// <summary>
        /// This property has no initializer, so it defaults to zero rather than to the -1 used by
        /// the input detail class.
        /// </summary>
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public decimal BaseQty { get; set; }
        public string HasSerial { set; get; }
    }
    #endregion

    #region 下拉序列号专用明细(可当做PublicEntity)
    /// <summary>
    /// Holds only a key, a serial and two remarks, and none of the quantity or cost fields of the
    /// other row classes.
    /// </summary>
    public class SerialOutputEntity
    {
        public int IniGoodsStockQTY_ID { set; get; }
        public string Serial { set; get; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
    }
    #endregion
}
