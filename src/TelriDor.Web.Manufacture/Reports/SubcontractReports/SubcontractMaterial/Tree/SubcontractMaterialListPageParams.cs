/*
 * Filters, jump parameter and sort for the tree list, serialized with lower-case keys. DisplayStop
 * and DisplayZero default to true, and OrderBy is normally filled by the data provider's SetOrders
 * rather than sent by the page.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterial.Tree
{
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class SubcontractMaterialListPageParams : IPageParams
    {
        //筛选
        public string SId { get; set; }
        public string PID { get; set; }
        public string DealBId { get; set; }
        public string PcId { get; set; }
        public string BrandId { get; set; }
        public string StockTypeID { get; set; }
        public string SearchDate { get; set; }
        //跳转参数
        public string ParId { get; set; }

        public bool DisplayStop { get; set; } = true;

        public bool DisplayZero { get; set; } = true;

        public string OrderBy { get; set; }
    }
}
