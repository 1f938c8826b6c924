namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    /// <summary>
    /// 权限范围
    /// </summary>
    public class UserRangeDto : IDto
    {
        /// <summary>
        /// 1.	全部商品
        /// </summary>
        public bool IsAll { get; set; }
        /// <summary>
        /// 2.	只看自建商品
        /// </summary>
        public bool IsAddNew { get; set; }
        /// <summary>
        /// 3.	修改别人建的商品
        /// </summary>
        public bool IsCanModify { get; set; }
        /// <summary>
        /// 4.	分类类型
        /// </summary>
        public bool IsClassify { get; set; }
        /// <summary>
        /// 5.	禁用商品
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        /// 6.	删除商品
        /// </summary>
        public bool IsDelete { get; set; }
    }
}
