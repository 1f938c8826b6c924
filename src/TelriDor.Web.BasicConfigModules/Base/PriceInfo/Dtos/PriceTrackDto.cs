using Newtonsoft.Json;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos
{
    /// <summary>
    /// Add, modify and delete input for a single tracked price.
    /// </summary>
    public class PriceTrackDto
    {
        /// <summary>
        /// 操作人，为后台逻辑自动获取，所以弃用
        /// </summary>
        public int OperatorId
        {
            get;set;
        }

        /// <summary>
        /// 经销商ID
        /// </summary>
        public int? BID
        {
            get; set;
        }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int? PID
        {
            get;set;
        }

        /// <summary>
        /// 销售类别ID
        /// </summary>
        public int? SID
        {
            get; set;
        }

        /// <summary>
        /// 价格
        /// </summary>
        public decimal? Price
        {
            get; set;
        }

        /// <summary>
        /// 立类，价格跟踪类型（出库提成价格/客户/客户产地。。。）；与PriceTrackHelper配合使用
        /// </summary>
        public int LX
        {
            get; set;
        }

        /// <summary>
        /// 原经销商ID
        /// </summary>
        public int? SBID
        {
            get; set;
        }

        /// <summary>
        /// 原商品ID
        /// </summary>
        public int? SPID
        {
            get; set;
        }

        /// <summary>
        /// 区域ID（不考虑采购了，所以业务类型是这个）
        /// </summary>
        public int? CID
        {
            get; set;
        }

        /// <summary>
        /// 业务员ID
        /// </summary>
        public int? UID
        {
            get; set;
        }

        /// <summary>
        /// 原区域ID
        /// </summary>
        public int? SCID
        {
            get; set;
        }

        /// <summary>
        /// 原业务员ID
        /// </summary>
        public int? SUID
        {
            get; set;
        }

        public decimal DiscountRate //折扣率
        {
            get; set;
        }

        public decimal DiscountPrice  //折扣价
        {
            get; set;
        }

        public decimal Tax //税率
        {
            get; set;
        }

        public decimal TaxPrice //含税价
        {
            get; set;
        }
        /// <summary>
        /// 模式：新增（a）/ 修改（其他值）
        /// </summary>
        public string Mode { get; set; }

    }
}
