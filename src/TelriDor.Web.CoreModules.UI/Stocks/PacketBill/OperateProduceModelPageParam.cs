using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    /// <summary>
    /// 组装拆卸单 查询页面参数类
    /// </summary>
    [Serializable]
    public class OperateProduceModelPageParam : PageBaseParams
    {
        /// <summary>
        /// Pacet单ID
        /// </summary>
        public int PacketModelID { get; set; }
        /// <summary>
        /// 模板名称
        /// </summary>
        public string ModelName { get; set; }
        /// <summary>
        /// 入库仓库
        /// </summary>
        public string KinIDs { get; set; }
        /// <summary>
        /// 出库仓库
        /// </summary>
        public string KoutIDs { get; set; }
        /// <summary>
        /// 计划生产数量
        /// </summary>
        public int PlanProduceQty { get; set; }
        /// <summary>
        /// 拆卸费用
        /// </summary>
        public int DismountingPrice { get; set; }
        /// <summary>
        /// 实际生产数量
        /// </summary>
        public int ActualProduceQty { get; set; }
        /// <summary>
        /// 按百分比或数量拆卸
        /// </summary>
        public int DraftType { get; set; } 
        /// <summary>
        /// 单据负责人UserCode
        /// </summary>
        public string ProPUserCode { get; set; }
        /// <summary>
        /// 单据负责人FullName
        /// </summary>
        public string ProPFullName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int IsShow { get; set; }
        /// <summary>
        /// 保存方式(保存和另存为)
        /// </summary>
        public int SaveType { get; set; }
    }

}
