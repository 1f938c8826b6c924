namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos
{
    /// <summary>
    /// 价格跟踪批量修复价格所需参数
    /// </summary>
    public class PriceTrackBatchUpdateDto
    {
        /// <summary>
        /// 平台ID
        /// </summary>
        public  int? BID
        {
            get; set;
        }

        /// <summary>
        /// 经销商分类编号
        /// </summary>
        public string BtypeId
        {
            get; set;
        }

        /// <summary>
        /// 商品分类编号
        /// </summary>
        public string PtypeId
        {
            get; set;
        }

        /// <summary>
        /// 销售分类ID
        /// </summary>
        public int Sid
        {
            get; set;
        }

        /// <summary>
        /// 销售分类编号
        /// </summary>
        public string StypeId
        {
            get; set;
        }

        /// <summary>
        /// 要修改为哪个值（字符串类型的数字）
        /// </summary>
        public string Price
        {
            get; set;
        }
        /// <summary>
        /// 0-> 按照某个值；  1 ->按照什么倍数;
        /// </summary>
        public string Caculate
        {
            get; set;
        }
        /// <summary>
        /// 0->  小于正整数；  1->   大于正整数
        /// </summary>
        public string ZhengLiang
        {
            get; set;
        }

        /// <summary>
        /// 立类
        /// </summary>
        public string LX
        {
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
        /// 区域内业务员跟踪
        /// </summary>
        public int Cid
        {
            get; set;
        }

        /// <summary>
        /// 业务员跟踪
        /// </summary>
        public int Uid
        {
            get; set;
        }
        public int ShowZero
        {
            get; set;
        }
        /// <summary>
        /// PriceType and Rule are passed straight through to the procedure.
        /// </summary>
        public int PriceType
        {
            get; set;
        }
        public int Rule
        {
            get; set;
        }
    }
}
