using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;

using System;
using System.ComponentModel.DataAnnotations;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterialBack
{
    /// <summary>
    /// 单据明细表
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeMaterialBackBill", "")]
    public class Bill_SelfMadeMaterialBackBill_Entity : IEntity, IModel
    {
        /// <summary>
        /// 行号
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
        /// 任务单据ID
        /// </summary>
        public long TaskBillNumberID { get; set; }

        /// <summary>
        /// 任务单据类型
        /// </summary>
        public int TaskBillType { get; set; }

        /// <summary>
        /// 任务单据明细ID
        /// </summary>
        public long TaskBillID { get; set; }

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
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 成本金额
        /// </summary>
        public decimal CostTotal { get; set; }

        /// <summary>
        /// 品质ID
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 是否手动输入成本单价
        /// </summary>
        public Boolean IsInputCostPrice { get; set; }

        /// <summary>
        /// 输入成本单价
        /// </summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>
        /// 基本单位ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 主单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 是否基本单位
        /// </summary>
        public Boolean IsBaseUnitID { get; set; }

        /// <summary>
        /// 主单位换算率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 主单位换算信息
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 主单位数量
        /// </summary>
        public decimal MQty { get; set; }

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
        /// This starts as true. Unlike the header's Draft, it carries no IgnoreColumn attribute.
        /// </summary>
        public bool Draft { get; set; } = true; 
        /// <summary>
        /// 排序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 红蓝字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 关联成品行号ID
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 是否开启序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 序列号长度
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// 备用字段1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备用字段2
        /// </summary>
        public string Remarks2 { get; set; }
        

        /// <summary>
        /// 工序ID
        /// </summary>
        public int ProcedureID { get; set; }

       
    }
}
