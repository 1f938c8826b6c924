/*
 * Serializable page parameters for the shop brand discount pages, naming the shop, the brand and
 * its default sale discount.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount.Dtos
{
    /// <summary>
    /// String members have no initializer and start as null, which is why the edit page replaces
    /// null with empty text; BrandSaleDiscount starts at 0. The list page exposes BID and builds
    /// its data source from this object.
    /// </summary>
    [Serializable]
    public class BtypeBrandDiscountDto : PageBaseParams
    {
        /// <summary>
        /// 网店档案ID
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// 网店档案编号
        /// </summary>
        public string BUserCode { get; set; }

        /// <summary>
        /// 网店名称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 品牌编号
        /// </summary>
        public string BrandUserCode { get; set; }

        /// <summary>
        /// 网店类别
        /// </summary>
        public string BTypeID { get; set; }

        /// <summary>
        /// 品牌名称
        /// </summary>
        public string BrandFullName { get; set; }

        /// <summary>
        /// 销售折扣
        /// </summary>
        public decimal BrandSaleDiscount { get; set; }

        /// <summary>
        /// 父节点品牌
        /// </summary>
        public string BrandParID { get; set; }

        public string BrandTypeID { get; set; }

        public string BrandId { get; set; }

       
    }
}
