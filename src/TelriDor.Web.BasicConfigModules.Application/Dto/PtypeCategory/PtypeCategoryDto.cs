namespace TelriDor.Web.BasicConfigModules.Application.Dto.PtypeCategory
{
    /// <summary>
    /// 商品分类传输
    /// </summary>
    public class PtypeCategoryDto
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int PCID { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }
        
        /// <summary>
        /// 父节点ID
        /// </summary>
        public string Parid { get; set; }
        
        /// <summary>
        /// 商品类型
        /// </summary>
        public string TypeId { get; set; }


        /// <summary>
        ///  级别
        /// </summary>
        public int Leveal { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 操作符
        /// </summary>
        public string OpType { get; set; }
    }
}
