using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.Produce
{
    /// <summary>
    /// 修改成品模板领料单的入参实体CB-16001252
    /// </summary>
    public class ProduceModelBillInputEntity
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
        /// 主料PID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int Deleted { get; set; }
        /// <summary>
        /// Details is a public field, not a property, and starts as an empty list, so it is never
        /// null on a new instance. Code that reflects over properties alone will not see it.
        /// </summary>
        public List<ProduceModelBillInputDetailEntity> Details = new List<ProduceModelBillInputDetailEntity>();
    }

    /// <summary>
    /// 修改成品模板领料单的入参明细实体CB-16001253
    /// </summary>
    public class ProduceModelBillInputDetailEntity
    {
        /// <summary>
        /// 成品模板ID
        /// </summary>
        public int ProduceModelID { get; set; }
        /// <summary>
        /// PID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 用量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int ShowOrder { get; set; }
    }
}
