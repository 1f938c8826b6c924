using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.Produce
{
    /// <summary>
    /// 成品模板领料单的明细出参实体CB-16001257
    /// </summary>
    public class ProduceModelBillOutputEntity
    {
        /// <summary>
        /// 领料单号ID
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
        /// 主料产品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 成品模板领料单的明细
        /// </summary>
        public List<ProduceModelBillDetailOutputEntity> Details = new List<ProduceModelBillDetailOutputEntity>();
    }

    /// <summary>
    /// 成品模板领料单的明细出参实体CB-16001258
    /// </summary>
    public class ProduceModelBillDetailOutputEntity
    {
        /// <summary>
        /// 领料单号ID
        /// </summary>
        public int ProduceModelID { get; set; }
        /// <summary>
        /// 成品的辅料PID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 成品的辅料产品编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 成品的辅料产品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 用量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 当前现存量
        /// </summary>
        public decimal KCQty { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int ShowOrder { get; set; }
    }
}
