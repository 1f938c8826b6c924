using TelriDor.Web.FrameWorks.Dtos;
using Galbenia.Web.Ajax;
namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    /// <summary>
    /// Flags checked before un-auditing a bill; each int field uses 1 to mean the detail line is
    /// already referenced or settled.
    /// </summary>
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    /// <summary>
    /// 反审核单据修改单据的状态
    /// </summary>
    public class ModifyAuditBillDetailStateDto
    {
        /// <summary>
        /// 商品是否被采购单结算，==1表示被结算
        /// </summary>
        public int CalledByBuyInvoice { get; set; }

        /// <summary>
        /// 商品是否被销售单结算，==1表示被结算
        /// </summary>
        public int CalledBySaleInvoice { get; set; }

        /// <summary>
        /// 商品是否被采退单结算，==1表示被结算
        /// </summary>
        public int CalledByBuyBack { get; set; }

        /// <summary>
        /// 商品是否被采换单结算，==1表示被结算
        /// </summary>
        public int CalledByBuyExchange { get; set; }

        /// <summary>
        /// 商品是否被销退单结算，==1表示被结算
        /// </summary>
        public int CalledBySaleBack { get; set; }

        /// <summary>
        /// 商品是否被销换单结算，==1表示被结算
        /// </summary>
        public int CalledBySaleExchange { get; set; }

        /// <summary>
        /// 商品是否被采购收款单结算，==1表示被结算
        /// </summary>
        public int CalledByBuyReceipt { get; set; }

        /// <summary>
        /// 商品是否被采购付款单结算，==1表示被结算
        /// </summary>
        public int CalledBySaleReceipt { get; set; }

        /// <summary>
        /// 商品是否被验退单引用
        /// </summary>
        public int CalledByAppraisalBackBill { get; set; }

        /// <summary>
        /// 商品是否被质转单引用
        /// </summary>
        public int CalledBySendBackBill { get; set; }

        /// <summary>
        /// 商品是否被调价单结算，==1表示被结算
        /// </summary>
        public int CalledByAdpriceBill { get; set; }


        /// <summary>
        /// 商品是否被上架单结算，==1表示被结算
        /// </summary>
        public int CalledByUPShelvesBill { get; set; }

        /// <summary>
        /// 商品是否被补货单结算，==1表示被结算
        /// </summary>
        public int CalledByPickBill { get; set; }

        /// <summary>
        /// 商品是否被调拨单结算，==1表示被结算
        /// </summary>
        public int CalledByTransportBill { get; set; }
        /// <summary>
        /// 商品是否被采购单对账，==1表示已对账
        /// </summary>
        public int BalancedForGoods { get; set; }
        /// <summary>
        /// 是否有参考采购单据
        /// </summary>
        public int ReferenceBuyBill { get; set; }
        /// <summary>
        /// 是否有促销状态
        /// </summary>
        public int PromoSate { get; set; }
        /// <summary>
        /// 是否有参考销售单据
        /// </summary>
        public int ReferenceSaleBill { get; set; }
    }
}
