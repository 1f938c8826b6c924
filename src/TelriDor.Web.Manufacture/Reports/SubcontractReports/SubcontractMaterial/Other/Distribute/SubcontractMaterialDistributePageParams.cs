/*
 * Carries the distribution report's filters with lower-case serialized keys. NType and ParId
 * select the branch being distributed, and DisplayStop controls whether stopped entries appear.
 */
using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterial.Other.Distribute
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractMaterialDistributePageParams : IPageParams
    {
        public int NType { get; set; }
        public string SId { get; set; }
        public string DealBId { get; set; }
        public string SearchDate { get; set; }
        public bool DisplayStop { get; set; }
        public string ParId { get; set; }
        public string ItemID { get; set; }
        public string GoodsNumber { get; set; }
    }
}
