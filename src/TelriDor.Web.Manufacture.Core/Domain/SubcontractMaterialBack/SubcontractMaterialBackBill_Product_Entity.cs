using System;
using JalviTec.ORM;
using TelriDor;


namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterialBack
{
    /// <summary>
    /// 半成品委外退料单产品明细表
    /// </summary>
    [TableMapper("Bill_SubcontractMaterialBackBill_Product", "")]
    [Serializable]
    public class SubcontractMaterialBackBill_Product_Entity : IEntity, IModel
    {
        /// <summary>
        /// Defaults to draft, matching the material line, and the save path never changes it.
        /// </summary>
        public bool Draft { get; set; } = true;
        #region 主键字段

        /// <summary>
        /// 行数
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
        /// 联查计划单明细主鍵ID
        /// </summary>
        public long TaskBillID { get; set; }


        /// <summary>
        /// 委外客户
        /// </summary>
        public int ClientBID { get; set; }


        /// <summary>
        /// 委外类别
        /// </summary>
        public int SubcontractType { get; set; }


        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }


        /// <summary>
        /// 物料编号
        /// </summary>
        public int PID { get; set; }


        /// <summary>
        /// 加工工艺
        /// </summary>
        public int? ItemID { get; set; }


        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }


        /// <summary>
        /// 仓库单位
        /// </summary>
        public int UID { get; set; }
        #endregion
        #region 转换单位相关


        /// <summary>
        /// 转换数量
        /// </summary>
        public decimal FloatQty { get; set; }


        /// <summary>
        /// 转换比例
        /// </summary>
        public decimal FloatUnitRate { get; set; }


        /// <summary>
        /// 转换单位ID
        /// </summary>
        public int FloatUID { get; set; }


        /// <summary>
        /// 转换单位文字描述
        /// </summary>
        public string FloatUnitMsg { get; set; }
        #endregion
        #region 其他字段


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
        /// 备注
        /// </summary>
        public string Remarks { get; set; }


        /// <summary>
        /// 是否负库存单据
        /// </summary>
        public int RedWord { get; set; }


        /// <summary>
        /// 明细排序
        /// </summary>
        public int ShowOrder { get; set; }


        /// <summary>
        /// 是否正产对应的材料行ID
        /// </summary>
        public int RelativeProductRowID { get; set; }
        #endregion
    }
}
