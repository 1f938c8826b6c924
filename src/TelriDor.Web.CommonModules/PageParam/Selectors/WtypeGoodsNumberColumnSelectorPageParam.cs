/*
 * Parameters for the goods number selector on PageBaseParams. The constructor fills OperatorId
 * from SessionManager.EID and IsGoodsOrder from UserConfigSetting.IfUseGoodsNumber. Both therefore
 * hold the session and configuration values even when the caller passes neither, unless a later
 * assignment replaces them. UnitRate starts at 1 instead of the decimal default 0.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 商品型号选择
    /// </summary>
    [System.Serializable]
    public class WtypeGoodsNumberColumnSelectorPageParam : PageBaseParams
    {
        public WtypeGoodsNumberColumnSelectorPageParam()
        {
            OperatorId = SessionManager.EID;
            IsGoodsOrder = UserConfigSetting.IfUseGoodsNumber;
        }

        public int OperatorId { get; set; }

        public string Filter { get; set; }

        public int WID { get; set; }
        public string WFullName { get; set; }

        public int PID { get; set; }
        public string PFullName { get; set; }

        /// <summary>
        /// Defaults to 1, so an omitted rate is 1 rather than 0.
        /// </summary>
        public decimal UnitRate { get; set; } = 1;

        public BillType BillType { get; set; }

        /// <summary>
        /// 由于参数过多，Keywords调用此页面时未进行传值，导致条码模式无法获取，得到的结果并非想要的结果
        /// 通过用户配置直接获取
        /// </summary>
        public bool IsGoodsOrder { get; set; }

        /// <summary>
        /// A string, separate from the bool IsGoodsOrder; it is null unless supplied.
        /// </summary>
        public string IsSelectGoodsNumber { set; get; }

        public int ItemId { get; set; }

        public int IsCombined { get; set; }

        public int SID { get; set; }

        public string GoodsNumber { get; set; }

        public bool PassedAudit { get; set; }

        /// <summary>
        /// 是否展示0库存商品
        /// 1展示0库存
        /// 0不展示
        /// </summary>
        public int IsAll { get; set; }

        /// <summary>
        /// IsMult and IsEntryCode default to false; IsAll, IsCombined and InputQty default to 0.
        /// </summary>
        public bool IsMult { get; set; }

        /// <summary>
        /// 多规格计量单位
        /// </summary>
        public int MUID { get; set; }

        public bool IsEntryCode { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int InputQty { get; set; }
    }
}
