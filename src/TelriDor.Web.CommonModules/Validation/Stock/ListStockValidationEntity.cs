namespace TelriDor.Web.CommonModules.Validation.Stock
{
    /// <summary>
    /// 验证实体
    /// </summary>
   public class ListStockValidationEntity
    { 
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// Checked as a pair with KID, so the warehouse must belong to this SID.
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 单据行号
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 表体字段名称
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// 验证分类:出库仓库||入库仓库
        /// </summary>
        public string Classify { get; set; }
    }
}
