using System;
using JalviTec.ORM;
using TelriDor;


namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterialBack
{
    /// <summary>
    /// 半成品委外退料单材料明细表和Domain
    /// </summary>
    [TableMapper("Bill_SubcontractMaterialBackBill", "")]
    [Serializable]
    public class SubcontractMaterialBackBill_Material_Entity : IEntity, IModel
    {
        #region 主键字段
        /// <summary>
        /// Row position from the client; the task-bill checks pass it on so an error can name the
        /// row.
        /// </summary>
        public int __RowIndex { get; set; }


        /// <summary>
        /// 单据单号
        /// </summary>
        public long BillNumberID { get; set; }


        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }


        /// <summary>
        /// 明细表主鍵ID
        /// </summary>
        public long ID { get; set; }


        /// <summary>
        /// 联查计划单单据单号
        /// </summary>
        public long TaskBillNumberID { get; set; }


        /// <summary>
        /// 联查计划单单据类型
        /// </summary>
        public int TaskBillType { get; set; }


        /// <summary>
        /// 联查计划单明细主键ID
        /// </summary>
        public long TaskBillID { get; set; }


        /// <summary>
        /// 返别外协类别
        /// </summary>
        public int SubcontractType { get; set; }


        /// <summary>
        /// 供应商
        /// </summary>
        public int SID { get; set; }


        /// <summary>
        /// 物料编码
        /// </summary>
        public int PID { get; set; }


        /// <summary>
        /// 加工工艺
        /// </summary>
        public int ItemID { get; set; }


        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }


        /// <summary>
        /// 仓库
        /// </summary>
        public int KID { get; set; }


        /// <summary>
        /// 仓位
        /// </summary>
        public int CargoID { get; set; }
        #endregion
        #region 成本字段
        /// <summary>
        /// Cost fields are carried into the material table-valued parameter unchanged; this code
        /// never computes them.
        /// </summary>
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        public bool IsInputCostPrice { get; set; }
        public decimal InputCostPrice { get; set; }
        #endregion
        #region 单位字段


        /// <summary>
        /// 仓库单位
        /// </summary>
        public int UID { get; set; }


        /// <summary>
        /// 辅助单位
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// Always overwritten on save: true only when MUID equals UID.
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// Unit rates and messages are stored as sent; nothing here recomputes them from the unit
        /// IDs.
        /// </summary>
        public decimal MUnitRate { get; set; }
        public string MUnitMsg { get; set; }


        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal MQty { get; set; }


        /// <summary>
        /// 实际单位
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// Paired with FloatUID; when FloatUID is forced to -1 the rate and quantity are left as
        /// sent.
        /// </summary>
        public decimal FloatUnitRate { get; set; }


        /// <summary>
        /// 实际数量
        /// </summary>
        public decimal FloatQty { get; set; }
        public string FloatUnitMsg { get; set; }
        #endregion


        /// <summary>
        /// 批号
        /// </summary>
        public string GoodsNumber { get; set; }


        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }


        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidDate { get; set; }


        /// <summary>
        /// 明细排序
        /// </summary>
        public int ShowOrder { get; set; }


        /// <summary>
        /// 是否负库存单据
        /// </summary>
        public int RedWord { get; set; }


        /// <summary>
        /// 产出产品明细行ID
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// Serial, Remarks1 and Remarks2 feed the serial-number table built at save time, keyed by
        /// ShowOrder.
        /// </summary>
        public string Remarks { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }

        /// <summary>
        /// New rows default to draft; nothing in the save path clears it.
        /// </summary>
        public bool Draft { get; set; } = true;
    }
}
