using Galbenia.Web.Ajax;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// These are the inputs for one price lookup. An id of 0 means that id was not supplied, since
    /// they are plain ints. BillDate is a string, so its format is whatever the caller and the
    /// query agree on.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class PtypePriceQueryParamsDto
    {
        /// <summary>
        /// 商品单位ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 商品辅助计量单位ID
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 客户
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 供应商客户ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 经办人
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 部门员工ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public string VipCardNo { get; set; }
        /// <summary>
        /// 本次报价
        /// </summary>
        public decimal InputPrice { get; set; }
        /// <summary>
        /// 当前价格表ID
        /// </summary>
        public int PrePriceID { get; set; }
    }

    /// <summary>
    /// 批量传输参数
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class PtypePriceQueryParamsDtoBatch
    {
        /// <summary>
        /// 商品辅助计量单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 本次报价
        /// </summary>
        public decimal InputPrice { get; set; }
    }
}
