using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.LoadOrders
{
    /// <summary>
    /// Input for loading sales orders into a bill. The KID in FormIndexData, when above 0,
    /// overrides the order's own KID.
    /// </summary>
    public class LoadOrderBill_InParamsDto
    {
        /// <summary>
        /// 主机构ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 是否读账面库存
        /// </summary>
        public bool HasAccountqty { get; set; }

        /// <summary>
        /// 是否读实际库存
        /// </summary>
        public bool HasFactQty { get; set; }

        /// <summary>
        /// 订单类别
        /// </summary>
        public BillType OrdersBillType { get; set; }

        /// <summary>
        /// 加载的订单信息
        /// </summary>
        public List<OrderBillIDDto> SelectItems { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public int SId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 是否期初
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 表头数据
        /// </summary>
        public Galbenia.Web.Script.HashObject FormIndexData { get; set; }

        /// <summary>
        /// 表体数据
        /// </summary>
        public Galbenia.Web.Script.HashObjectList FormDetails { get; set; }
    }

    /// <summary>
    /// 订单调货信息输出参数
    /// </summary>
    [System.Serializable]
    public class LoadOrderBill_ResultInfoDto : TelriDor.ResultInfo
    {
        /// <summary>
        /// 商品实际和账面库存数量
        /// </summary>
        public List<PtypeStockDto> GoodsStocksQTY { get; set; }

        /// <summary>
        /// 调货单
        /// </summary>
        public List<OrderBillDto> OrdersBill { get; set; }

        /// <summary>
        /// 会员卡信息
        /// </summary>
        public VipCardInfoDto VipCardInfo { get; set; }
    }
}
