namespace TelriDor.Web.CoreModules.Core.Common.Entities
{
    /// <summary>
    /// 单据明细表状态
    /// </summary>
    public class ModifyAuditBillDetailState
    {
        #region 通用属性
        /// <summary>
        /// 是否物流单生成采购单据
        /// </summary>
        public int CalledByBuyInvoice { get; set; }

        /// <summary>
        /// 是否物流单生成销售单据
        /// </summary>
        public int CalledBySaleInvoice { get; set; }

        /// <summary>
        /// 是否物流单生成采购退货单据
        /// </summary>
        public int CalledByBuyBack { get; set; }

        /// <summary>
        /// 是否物流单生成采购换货单据
        /// </summary>
        public int CalledByBuyExchange { get; set; }

        /// <summary>
        /// 是否物流单生成销售退回单据
        /// </summary>
        public int CalledBySaleBack { get; set; }

        /// <summary>
        /// 是否物流单生成销售换货单据
        /// </summary>
        public int CalledBySaleExchange { get; set; }

        /// <summary>
        /// 是否物流单生成采购开票清单单据
        /// </summary>
        public int CalledByBuyReceipt { get; set; }

        /// <summary>
        /// 是否物流单生成销售开票清单单据
        /// </summary>
        public int CalledBySaleReceipt { get; set; }

        /// <summary>
        /// 是否物流单生成验货退回单据
        /// </summary>
        public int CalledByAppraisalBackBill { get; set; }

        /// <summary>
        /// 是否物流单生成送货退回单据
        /// </summary>
        public int CalledBySendBackBill { get; set; }

        /// <summary>
        /// 是否物流单生成上架单据
        /// </summary>
        public int CalledByUPShelvesBill { get; set; }

        /// <summary>
        /// 是否物流单生成拣货单据
        /// </summary>
        public int CalledByPickBill { get; set; }

        /// <summary>
        /// 是否物流单生成调拨单据
        /// </summary>
        public int CalledByTransportBill { get; set; }

        /// <summary>
        /// 库存核销状态
        /// </summary>
        public int BalancedForGoods { get; set; }

        /// <summary>
        /// 利用来源单据信息
        /// </summary>
        public int ReferenceBuyBill { get; set; }

        /// <summary>
        /// 是否来自促销模块
        /// </summary>
        public int PromoSate { get; set; }

        /// <summary>
        /// 利用来源单据信息
        /// </summary>
        public int ReferenceSaleBill { get; set; }

        /// <summary>
        /// 是否物流单生成自动调价申请单
        /// </summary>
        public int CalledByAdpriceBill { get; set; }
        #endregion
    }
}
