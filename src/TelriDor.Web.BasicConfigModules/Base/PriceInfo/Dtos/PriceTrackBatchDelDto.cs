namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos
{
    /// <summary>
    /// 批量删除查询条件参数
    /// </summary>
    public class PriceTrackBatchDelDto
    {
        #region  用户Session
        /// <summary>
        /// Filled server side, since BatchDel reads the operator from the session.
        /// </summary>
        public int OperatorID
        {
            get;set;
        }
        #endregion

        #region 批量删除条件参数
        /// <summary>
        /// 经销商类别ID
        /// </summary>
        public string BTypeId
        {
            get; set;
        }

        /// <summary>
        /// 商品类别ID
        /// </summary>
        public string PTypeId
        {
            get; set;
        }

        /// <summary>
        /// 销售类别ID
        /// </summary>
        public string STypeId
        {
            // If null, BatchDel falls back to the session StypeID. An empty string is not
            // replaced.
            get; set;
        }

        /// <summary>
        /// 价格跟踪类型
        /// </summary>
        public int LX
        {
            // Passed to the procedure as @QueryType.
            get; set;
        }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string PUserCode
        {
            get; set;
        }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string PFullName
        {
            get; set;
        }

        /// <summary>
        /// 经销商编码
        /// </summary>
        public string BUserCode
        {
            get; set;
        }

        /// <summary>
        /// 经销商名称
        /// </summary>
        public string BFullName
        {
            get; set;
        }
        /// <summary>
        /// 是否查询出零值
        /// </summary>
        public int ShowZero
        {
            // An int flag passed as @Flag.
            get; set;
        }
        /// <summary>
        /// 按区域查询所需
        /// </summary>
        public int Cid
        {
            // Cid and Uid apply only to region or salesperson tracking types. Otherwise they are
            // sent as 0.
            get; set;
        }
        /// <summary>
        /// 按业务员查询所需
        /// </summary>
        public int Uid
        {
            get; set;
        }
        #endregion

    }

}
