/*
 * Holds one row from the price queries in PTypeAsBillAppService, one per requested product and
 * unit pair with a matching price row. GetPtypeSuppliers fills every property. GetPtypePreBuyPrice
 * fills only the product, unit and price columns, so the unit and name fields keep their defaults.
 */
using TelriDor.Models;
using TelriDor.Web.Attachment;
using TelriDor.Web.Bill.Helpers;
using TelriDor.Web.Caches.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Helpers;
using TelriDor.Web.Logger;
using TelriDor.Web.Models.Bill;
using Galbenia.Dependency;
using System;
using System.Web;

namespace TelriDor.Web.CoreModules.Application.Common
{
    [Serializable]
    public class PtypeSupplierEntity : IModel
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// This is the unit id of the matched price row, which equals the MUID of the requested
        /// pair.
        /// </summary>
        public int Muid { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public long BID { get; set; }

        /// <summary>
        /// 代单商ID
        /// </summary>
        public long DealBID { get; set; }

        /// <summary>
        /// 往来单位全称
        /// </summary>
        public string BFullname { get; set; }

        //代单商的名称
        public string DealBName { get; set; }

        /// <summary>
        /// PreBuyPrice1 through PreBuyPrice5 are read with ISNULL, so a missing price arrives as 0
        /// rather than null.
        /// </summary>
        public decimal PreBuyPrice1 { get; set; }

        public decimal PreBuyPrice2 { get; set; }

        public decimal PreBuyPrice3 { get; set; }

        public decimal PreBuyPrice4 { get; set; }

        public decimal PreBuyPrice5 { get; set; }

        /// <summary>
        /// 最高参考进价
        /// </summary>
        public decimal TopBuyPrice { get; set; }

        /// <summary>
        /// 零售参考价
        /// </summary>
        public decimal RetailPrice { get; set; }

        /// <summary>
        /// 商品+往来单位A类参考价
        /// </summary>
        public decimal RecPrice { get; set; }
    }
}
