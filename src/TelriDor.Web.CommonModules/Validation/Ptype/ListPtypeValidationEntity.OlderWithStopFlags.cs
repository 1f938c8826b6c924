namespace TelriDor.Web.CommonModules.Validation.Ptype
{
    /// <summary>
    /// One product row for the batch check. A non-empty extvarchar3 marks an auxiliary-attribute
    /// detail row, and IsExcludeService marks a product that takes no part in service.
    /// </summary>
    public class ListPtypeValidationEntity
    {
        /// <summary>
        /// 商品内码
        /// </summary>
        public long KID { get; set; }

        /// <summary>
        /// 商品名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 额外字段3-若值不为空代表是辅助属性明细的商品进行校验
        /// </summary>
        public string extvarchar3 { get; set; }

        /// <summary>
        /// 商品停用
        /// </summary>
        public bool Stop { get; set; }

        /// <summary>
        /// 不参与服务
        /// </summary>
        public bool IsExcludeService { get; set; }
    }
}
