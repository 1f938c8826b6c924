using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.Combination
{
    /// <summary>
    /// 搭配组合的修改主表选择保存入参实体CB-16001048
    /// </summary>
    public class CombinationProductInputEntity
    {
        /// <summary>
        /// 当前搭配组合的ID
        /// </summary>
        public int CombinModelID { get; set; }
        /// <summary>
        /// 当前选择的主料
        /// </summary>
        public int CombinPID { get; set; }
        /// <summary>
        /// 当前员工ID
        /// </summary>
        public string EID { get; set; }
        /// <summary>
        /// 当前店铺ID
        /// </summary>
        public string DID { get; set; }
        /// <summary>
        /// 当前主料要求
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 当前主料的价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 状态删除判断（如果主料修改则无。保留主料入参时如果修改了要求或者价格则无形状0）
        /// </summary>
        public int Deleted { get; set; }
        /// <summary>
        /// 存储当前值是否审核：0-不审核，1-审核
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 选择的产品
        /// </summary>
        public List<CombinationProductInputDetailEntity> Details { get; set; }
    }
}
