/*
 * Holds the serializable query state shared by the ReportATypeSelector page and its data provider.
 * The constructor seeds Title with a default and OperatorId from SessionManager.EID. The selector
 * then fills PreType from BillType, and the provider's SetQueryParams copies ParId and Filter from
 * later requests.
 */
using System;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Models;
using TelriDor;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportATypeSelector
{
    [Serializable]
    public class ReportATypeSelecotrPageParam : PageBaseParams
    {
        public string Title { get; set; }
        public ReportATypeSelecotrPageParam()
        {
            Title = "账户选择";
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        public string ParId { get; set; }
        public string Filter { get; set; }
        public int BillType { get; set; }
        public string PreType { get; set; }
        public int SID { get; set; }
        public string Type { get; set; }
        public int Cid { get; set; }
        public int BID { get; set; }
        /// <summary>
        /// Computed on each read, so it follows Filter: it is empty when Filter fails
        /// IsNotNullOrEmpty and the fixed FullNameOrUserCode mode otherwise.
        /// </summary>
        public string Mode
        {
            get
            {
                if (!Filter.IsNotNullOrEmpty())
                {
                    return string.Empty;
                }
                return "FullNameOrUserCode";
            }
        }
        public bool IfMult { get; set; }
        public bool IsGridColumn { get; set; }

        public string GatherTag { get; set; }

        public int IfType { get; set; }
    }
}
