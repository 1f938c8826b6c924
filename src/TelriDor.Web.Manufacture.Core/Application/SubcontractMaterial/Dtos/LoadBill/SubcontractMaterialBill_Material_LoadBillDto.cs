/*
 * Describes one material row of a loaded subcontract material bill, as listed in the index DTO's
 * Details collection. Besides quantities and units, it carries display names for warehouse, cargo
 * location and units, links to task and plan bills, and serial and batch data, so a screen can
 * show the row without further lookups.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.LoadBill
{
    /// <summary>
    /// The implemented interfaces let code written against them take this row without referring to
    /// this class.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractMaterialBill_Material_LoadBillDto : BillBase_DetailsModel, IBillDetailsIDAgreeOn, IPtypeEntityAgreeOn_Int, IBillDetailsMQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn, IBillDetailsFloatQtyPropertyAgreeOn, IBillSerialEntityAgreeOn
    {
        /// <summary>
        /// 物料默认计价方式
        /// </summary>
        public int CostingMethod { get; set; }

        public decimal FloatQty { get; set; }

        public int FloatUID { get; set; }

        public decimal FloatUnitRate { get; set; }

        public string FullName { get; set; }

        public int IfSerial { get; set; }

        public bool IfUseGoodsNum { get; set; }

        public bool IsService { get; set; }

        public int PID { get; set; }

        /// <summary>
        /// Qty, TaskQty and AddQty each sit beside a Float-prefixed counterpart (FloatQty,
        /// TaskFloatQty, AddFloatQty).
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 数量（任务接收单）
        /// </summary>
        public decimal TaskQty { get; set; }
        /// <summary>
        /// 数量（任务接收单）
        /// </summary>
        public decimal TaskFloatQty { get; set; }

        public decimal AddQty { get; set; }
        public decimal AddFloatQty { get; set; }
        
        public int SerialLength { get; set; }


/// <summary>
/// 计量单位ID
/// </summary>
public int UID { get; set; }

public string Unit { get; set; }

public string UserCode { get; set; }
        /// <summary>
        /// Defaults to true, so a row that arrives without this value counts as a draft, while the
        /// index DTO's own Draft has no initializer and starts false.
        /// </summary>
        public bool Draft { get; set; } = true;


/// <summary>
/// 单据类型
/// </summary>
public int BillType { get; set; }

/// <summary>
/// The Task and Plan fields hold another bill's number ID, type and code; number IDs are long while
/// TaskBillID is int.
/// </summary>
public long TaskBillNumberID { get; set; }

public int TaskBillType { get; set; }

public int TaskBillID { get; set; }

public string TaskBillCode { get; set; }

/// <summary>
/// Dates here (TaskBillDate, ProduceDate, ValidDate) are plain strings, so this class neither
/// parses nor checks their format.
/// </summary>
public string TaskBillDate { get; set; }

public long PlanBillNumberID { get; set; }

public int PlanBillType { get; set; }

public string PlanBillCode { get; set; }


        public int ItemID { get; set; }
        public int ItemTypeid { get; set; }
        public string ItemName { get; set; }

        /// <summary>
        /// 验退厂商ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 厂商
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 领取仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 领取仓库
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 货位
        /// </summary>
        public string CargoFullName { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public string MUserCode { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public string MFullName { get; set; }

        public int SubcontractType { get; set; }

        /// <summary>
        /// Material rows carry only a cost price and a cost total, while product rows carry price,
        /// tax and N-prefixed amounts instead.
        /// </summary>
        public decimal CostPrice { get; set; }

        public decimal CostTotal { get; set; }


        public int MUID { get; set; }
        public string MUnit { get; set; }

        public string MunitCode { get; set; }

        public bool IsBaseUnitID { get; set; }

        public decimal MUnitRate { get; set; }

        public string MUnitMsg { get; set; }

        /// <summary>
        /// MQty goes with MUID, MUnitRate and the M-prefixed unit names, a unit set separate from
        /// UID and Unit, and this class converts nothing between them.
        /// </summary>
        public decimal MQty { get; set; }

        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public string Remarks { get; set; }

        public int SID { get; set; }

        public int RedWord { get; set; }

        public int RelativeProductRowID { get; set; }

        public string Serial { get; set; }

        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }

        public string MaterialSource { get; set; }

        public int TaskProductID { get; set; }

        /// <summary>
        /// A whole number, unlike the decimal quantities above.
        /// </summary>
        public int BomRefQty { get; set; }
    }
}
