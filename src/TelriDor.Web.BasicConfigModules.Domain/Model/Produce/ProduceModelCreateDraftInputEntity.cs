using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.Produce
{
    /// <summary>
    /// 生成成品草稿的入参实体CB-16001149
    /// </summary>
    public class ProduceModelCreateDraftInputEntity
    {
       /// <summary>
       /// 成品模板ID
       /// </summary>
        public int ProduceModelID { get; set; }
        /// <summary>
        /// 成品模板单据编号
        /// </summary>
        public string ProduceModelName { get; set; }
        /// <summary>
        /// 成品PID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 辅料领料KinID
        /// </summary>
        public int KinID { get; set; }
        /// <summary>
        /// 成品领料KoutID
        /// </summary>
        public int KoutID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 生产任务量
        /// </summary>
        public decimal Scl { get; set; }
        /// <summary>
        /// 是否自动生成包装要求
        /// </summary>
        public bool IsPack { get; set; }
        /// <summary>
        /// 成品生成单据的成品
        /// </summary>
        public List<ProduceModelCreateDraftDetailsInputEntity> Details = new List<ProduceModelCreateDraftDetailsInputEntity>();
    }

    /// <summary>
    /// 生成成品草稿的入参实体CB-16001149
    /// </summary>
    public class ProduceModelCreateDraftDetailsInputEntity
    {
        /// <summary>
        /// 成品PID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 生产量
        /// </summary>
        public decimal Qty { get; set; }
    }
}
