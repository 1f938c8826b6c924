/*
 * Holds one material row of the bill, both in the saved bill's Details list and in the loaded
 * bill's Details list. The row covers the source task bill, the item, warehouse, cargo location
 * and workshop, and quantities in base, main and float units. It also carries cost price and
 * total, batch and serial data, and running task, returned and original quantities. Its single
 * method, ToPtypeKtype, turns the row into the item, warehouse and quantity triple for a
 * cost-price lookup. Every other member is a plain property whose consistency rests with the
 * caller.
 */
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
  public  class SelfMadeMaterialBackBillDetailDto : BillBase_DetailsModel,
      IDto, IPtypeEntityAgreeOn_Int, IBillDetailsMQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn,
      IBillDetailsFloatQtyPropertyAgreeOn, IBillSerialEntityAgreeOn
    {
        /// <summary>
        /// BillType uses the BillType type and TaskBillType is an int, the reverse of
        /// SelfMadeMaterialBackBill_Material_LoadBillDto, so mapping between the two needs a cast.
        /// </summary>
        public BillType BillType { get; set; }
        public long TaskBillNumberID { get; set; }
        public string TaskBillCode { get; set; }
        public int TaskBillType { get; set; }
        public long TaskBillID { get; set; }

        /// <summary>
        /// 进料类型 0-系统类型，1-自定义类型
        /// </summary>
        public int SelfMadeType { get; set; }

        public int SID { get; set; }
        public int PID { get; set; }
        public int ItemID { get; set; }

        public int ItemTypeid { get; set; }
        public string ItemName { get; set; }
        public decimal Qty { get; set; }
        public int KID { get; set; }
        public string KFullName { get; set; }
        public int CargoID { get; set; }
        public string CargoFullName { get; set; }

        /// <summary>
        /// 进料成本价
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        ///进料成本金额
        /// </summary>
        public decimal CostTotal { get; set; }

        /// <summary>
        /// 车间
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 车间名称
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 是否录入成本价
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 录入的成本价
        /// </summary>
        public decimal InputCostPrice { get; set; }


        /// <summary>
        /// UID and Unit, MUID with MUnit and MUnitRate, and FloatUID with FloatUnitRate each
        /// describe one unit of the same item. Qty, MQty and FloatQty hold the row's amount in each
        /// unit, and nothing in this class recomputes one when another changes.
        /// </summary>
        public int UID { get; set; }
        public string Unit { get; set; }
        public int MUID { get; set; }
        public string MUnit { get; set; }
        public string MunitCode { get; set; }
        public bool IsBaseUnitID { get; set; }
        public decimal MUnitRate { get; set; }
        public string MUnitMsg { get; set; }
        public decimal MQty { get; set; }

        /// <summary>
        /// 底数任务量
        /// </summary>
        public decimal TaskQty { get; set; }

        /// <summary>
        /// 分子任务量
        /// </summary>
        public decimal TaskFloatQty { get; set; }

       

        /// <summary>
        /// 底数已退料量
        /// </summary>
        public decimal AddBackQty { get; set; }

        /// <summary>
        /// 分子已退料量
        /// </summary>
        public decimal AddBackFloatQty { get; set; }

   

        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public string FloatUnit { get; set; }
        public decimal FloatQty { get; set; }
        public string FloatUnitMsg { get; set; }
        public decimal? WorkShopQty { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int RelativeProductRowID { get; set; }
        public string MUserCode { get; set; }
        public string MFullName { get; set; }
        public bool IsService { get; set; }
        public bool IfUseGoodsNum { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public int RedWord { get; set; }
        public int CostingMethod { get; set; }
        public string Remarks { get; set; }
        public string Serial { get; set; }
        public int IfSerial { get; set; }
        /// <summary>
        /// SerialLength is nullable here, unlike the int in the material load row, so null and 0
        /// stay distinct.
        /// </summary>
        public int? SerialLength { get; set; }

        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public string MaterialSource { get; set; }
        public string ProcedureUsercode { get; set; }
        public string ProcedureFullname { get; set; }
        public int ProcedureID { get; set; }

        /// <summary>
        /// Draft starts true, so a new row counts as a draft unless a caller sets it false.
        /// </summary>
        public bool Draft { get; set; } = true;

        /// <summary>
        /// 任务单生成退料单时带过来的数量
        /// </summary>
        public decimal CurNum { get; set; }
        /// <summary>
        /// OriQty and OriCurNum are plain values set only by callers; this class never copies Qty
        /// or CurNum into them.
        /// </summary>
        public decimal OriQty { get; set; }
        public decimal OriCurNum { get; set; }
        public decimal HaveQty { get; set; }
        public decimal GetQty { get; set; }
        public decimal BackQty { get; set; }

        /// <summary>
        /// 按商品、仓库和主单位数量查成本价（IPublicAppService.GetCostPriceBatch）的一行
        /// </summary>
        public TelriDor.Web.BillPublicService.Common.Dto.PtypeKtypeDto ToPtypeKtype()
        {
            // Only PID, KID and MQty are copied, because the lookup is keyed on item and warehouse
            // and sized by the main-unit quantity. MQty must therefore be filled before calling,
            // while Qty, FloatQty and CargoID play no part. Each call returns a new object.
            return new TelriDor.Web.BillPublicService.Common.Dto.PtypeKtypeDto { PID = PID, KID = KID, QTY = MQty };
        }
      
    }
}
