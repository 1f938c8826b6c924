namespace TelriDor.Web.BasicConfigModules.Domain.Model.Combination
{
    /// <summary>
    /// 搭配组合的主料修改保存明细入参实体CB-16001049
    /// </summary>
    public class CombinationProductInputDetailEntity
    {
        /// <summary>
        /// 搭配组合的ID
        /// </summary>
        public int CombinModelID { get; set; }
        /// <summary>
        /// 要进行搭配组合的产品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 要搭配的产品价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 要求
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 用量
        /// </summary>
        public decimal Qty { get; set; }
        // the columns the save writes (CombinationProductSetDomainService), as the detail dto carries them
        public int UID { get; set; }
        public decimal Total { get; set; }
        public string Remark { get; set; }
        public int ItemID { get; set; }
    }
}
