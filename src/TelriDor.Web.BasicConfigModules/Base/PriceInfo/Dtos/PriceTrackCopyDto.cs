namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos
{
    /// <summary>
    /// Copies tracked prices from one source to one or more targets in a single transaction.
    /// </summary>
    public class PriceTrackCopyDto
    {
        /// <summary>
        /// 原平台ID
        /// </summary>
        public int YBid { get; set; }

        /// <summary>
        /// 目标平台ID（字符串，逗号分隔）
        /// </summary>
        public string MBBid { get; set; }

        /// <summary>
        /// 立类
        /// </summary>
        public string LX { get; set; }

        /// <summary>
        /// 是否覆盖销售分类的值
        /// </summary>
        public int IsCoverBtype { get; set; }

        /// <summary>
        /// 原销售分类编号
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 目标价格的销售分类编号（字符串，逗号分隔）
        /// </summary>
        public string SID1 { get; set; }
    }
}
