using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    /// <summary>
    /// 组装拆卸 实体类
    /// </summary>
    public class OperateProduceModelEntity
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
        /// 是否生成草稿
        /// </summary>
        public bool IsCreateDraftBill { get; set; }
        /// <summary>
        /// 保存类型 1：保存 2：另存为
        /// </summary>
        public int SaveType { get; set; }
        /// <summary>
        /// 组件明细1拆卸之前
        /// </summary>
        public List<OperateProduceModelDetai1Entity> details1 { get; set; }
        /// <summary>
        /// 组件明细2拆卸之后
        /// </summary>
        public List<OperateProduceModelDetai1Entity> details2 { get; set; }

    }

    /// <summary>
    /// 组装拆卸明细表
    /// </summary>
    public class OperateProduceModelDetai1Entity
    {
        /// <summary>
        /// Row index carried over from the client grid; the service does not read it.
        /// </summary>
        public int __RowIndex { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// Nullable here, unlike MUID on the input detail, so a mapped null unit is written to the
        /// row as a null value.
        /// </summary>
        public int? MUID { get; set; }
        public decimal? MQty { get; set; }
        /// <summary>
        /// PID fills both the PID and UserCode columns when the details are saved.
        /// </summary>
        public int? PID { get; set; }
        public int? AssemblyType { get; set; }
        public int? PacketModelID { get; set; }

    }
}
