using System;
using JalviTec.ORM;
using TelriDor.Web.Models;

// ReSharper disable All
namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterial
{
    /// <summary>
    /// Bill_SelfMadeMaterialBill_Product_GetMaterialQty
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeMaterialBill_Product_GetMaterialQty", "")]
    public class Bill_SelfMadeProductMaterialQty_Entity : IEntity
    {
        /// <summary>
        /// Row of material quantity per procedure for a product, mapped to
        /// Bill_SelfMadeMaterialBill_Product_GetMaterialQty. BillType here is the BillType enum,
        /// whereas the bill rows hold a plain Int32, so values need converting between the two.
        /// </summary>
        public Bill_SelfMadeProductMaterialQty_Entity()
        {
        }

        #region 对象实体属性
        /// <summary>
        /// 表体行号
        /// </summary>
        public Int32 __RowIndex { get; set; }

        /// <summary>
        /// 单据主键
        /// </summary>
        public Int64 BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 单据ID
        /// </summary>
        public Int64 BillID { get; set; }

        /// <summary>
        /// 分录ID
        /// </summary>
        public Int32 ID { get; set; }

        /// <summary>
        /// 显示排序
        /// </summary>
        public Int32 ShowOrder { get; set; }

        /// <summary>
        /// 工序ID
        /// </summary>
        public Int32 ProcedureID { get; set; }

        /// <summary>
        /// 物料数量
        /// </summary>
        public Decimal Qty { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Remarks { get; set; }

        /// <summary>
        /// 来源物料单号码
        /// </summary>
        public Int64 FromBillnumberId { get; set; }

        /// <summary>
        /// 来源物料单类型
        /// </summary>
        public BillType FromBillType { get; set; }

        /// <summary>
        /// 来源物料单单据ID
        /// </summary>
        public Int64 FromBillId { get; set; }
        #endregion

    }
}
