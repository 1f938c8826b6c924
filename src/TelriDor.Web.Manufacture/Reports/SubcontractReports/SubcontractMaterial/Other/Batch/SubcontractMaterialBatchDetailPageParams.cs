/*
 * Holds the filters and display names the batch-detail page receives, serialized with lower-case
 * keys. The controller reads the names for display, and the data provider passes the ids to the
 * stored procedure.
 */
using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterial.Other.Batch
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractMaterialBatchDetailPageParams : IPageParams
    {
        public string SId { get; set; }
        public string DealBId { get; set; }
        public string DealBFullName { get; set; }
        public string PId { get; set; }
        public string PFullName { get; set; }
        public string ItemID { get; set; }
        public string GoodsNumber { get; set; }
        public string SearchDate { get; set; }
        /// <summary>
        /// Defaults to 1 when the request does not supply a value.
        /// </summary>
        public int IsShowQtyZero { get; set; } = 1;
    }
}
