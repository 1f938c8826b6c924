using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 计量单位 单据明细表格换算
    /// </summary>
    [Serializable]
    public class BillPTypeUnitConvertPageParam : PageBaseParams
    {
        /// <summary>
        /// 物流计量单位
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 商品
        /// </summary>
        public int PID { get; set; }


        /// <summary>
        /// 物流商品的核算类型
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 商家
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 相关业务人员
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 仓库id
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 制单人id
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string VipCardNo { get; set; }

        /// <summary>
        /// 零售金额
        /// </summary>
        public decimal InputPrice { get; set; }
    }
}
