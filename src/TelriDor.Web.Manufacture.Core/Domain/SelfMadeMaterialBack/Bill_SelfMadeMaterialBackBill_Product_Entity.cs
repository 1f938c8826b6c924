using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Manufacture.Core.Domain;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterial;
using TelriDor.Web.Models;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterialBack
{
    /// <summary>
    /// This is a product row of a return slip. ShowOrder must be unique within the slip, because
    /// the quantity rows are re-linked to this row's ID through it.
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeMaterialBackBill_Product", "")]
    public class Bill_SelfMadeMaterialBackBill_Product_Entity : IEntity, IModel
    {
        /// <summary>
        /// This is a row index that is carried on the entity and not described further by the code.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 单据实体标识
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据ID
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// This starts as true and carries no IgnoreColumn attribute.
        /// </summary>
        public bool Draft { get; set; } = true;

        /// <summary>
        /// 领料ID
        /// </summary>
        public long TaskBillNumberID { get; set; }

        /// <summary>
        /// 领料类型
        /// </summary>
        public int TaskBillType { get; set; }

        /// <summary>
        /// 领料ID
        /// </summary>
        public int TaskBillID { get; set; }

        /// <summary>
        /// 领用类型
        /// </summary>
        public int SelfMadeType { get; set; }

        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 项目ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 物品ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 物品数量
        /// </summary>
        public decimal Qty { get; set; }
     
        /// <summary>
        /// 基本单位ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 副单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 副单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 副单位数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 副单位换算信息
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 货物编号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }

     
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 红蓝字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 关联成品行号ID
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 工序类型(1投料2可退料)
        /// </summary>
        public int ProcedureType { get; set; }
        /// <summary>
        /// 任务单用料为工序|工序的用料信息
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SelfMadeProductMaterialBackQty_Entity> ProcedureMaterial { get; set; }
    }
}
