using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks.Dtos;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    /// <summary>
    /// 组装拆卸单输出
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class OperateProduceModelOutput : BillEntityDto
    {
        /// <summary>
        /// 组装拆卸单ID
        /// </summary>
        public int? PacketModelID { get; set; }
        /// <summary>
        /// 模板名称
        /// </summary>
        public string ModelName { get; set; }
        /// <summary>
        /// 入库仓库ID
        /// </summary>
        public int? KinID { get; set; } = 0;
        /// <summary>
        /// 入库仓库名称
        /// </summary>
        public string KInFullName { get; set; }
        /// <summary>
        /// 出库仓库ID
        /// </summary>
        public int? KoutID { get; set; } = 0;
        /// <summary>
        /// 出库仓库名称
        /// </summary>
        public string KOutFullName { get; set; }
        /// <summary>
        /// 仓库类型
        /// </summary>
        public int? SID { get; set; } = 2;
        /// <summary>
        /// 计划生产数量
        /// </summary>
        public decimal? PlanQty { get; set; }
        /// <summary>
        /// 组装拆卸
        /////	0：组装
        //1：拆卸
        //2：智能（根据出入库量自动判断组装或拆卸）
        /// </summary>
        public int? PacketDiff { get; set; }
        /// <summary>
        /// 实际生产数量
        /// </summary>
        public decimal? ActualProduceQty { get; set; }
        /// <summary>
        /// 按百分比或数量拆卸
        /// </summary>
        public int? DraftType { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 保存类型 1：保存 2：另存为  
        /// </summary>
        public int SaveType { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 组装之前
        /// </summary>
        public List<OperateProduceModelDetailOutput> details1 { get; set; }
        /// <summary>
        /// 组装拆卸单明细2拆卸之后
        /// </summary>
        public List<OperateProduceModelDetailOutput> details2 { get; set; }

    }

    /// <summary>
    /// 组装拆卸明细表
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class OperateProduceModelDetailOutput
    {
        public int __RowIndex { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// Not nullable here, while the entity detail uses int?, so a missing unit shows as 0.
        /// </summary>
        public int MUID { get; set; }
        public decimal? MQty { get; set; }
        /// <summary>
        /// Qty and MQty are separate values; MQty matches the quantity saved with the template
        /// lines.
        /// </summary>
        public decimal? Qty { get; set; }
        public int? PID { get; set; }
        public int? AssemblyType { get; set; }
        public int? PacketModelID { get; set; }
        /// <summary>
        /// Stock quantities are for display only; they are not saved with the template.
        /// </summary>
        public decimal? StockQty { get; set; }
        public decimal? StockMQty { get; set; }
        //仓库单位
        public string StockUnitName { get; set; }
        //主单位
        public string BaseUnitName { get; set; }
        public decimal? DemandedQty { get; set; }
        public decimal? KCYLQty { get; set; }


    }
}
