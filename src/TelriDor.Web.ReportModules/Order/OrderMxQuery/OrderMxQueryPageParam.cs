/*
 * Holds the filters for the order-detail report and is carried to the data provider, which copies
 * and sends them to the stored procedure. Most filters are delimited ID lists kept as strings,
 * each paired with a FullNames display string that is never sent to the procedure.
 */
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web;
using Galbenia.Web;
using TelriDor.Web.Models;

namespace TelriDor.Web.ReportModules.Order.OrderMxQuery
{
    #region 参数
    [Serializable]
    public class OrderMxQueryPageParam : PageBaseParams
    {
        /// <summary>
        /// Defaults to true for every new instance.
        /// </summary>
        public bool IsMenu { get; set; } = true;

        public OrderMxQueryPageParam()
        {
            // Each new instance starts with the current session's EID as operator; a later
            // assignment to OperatorID overrides it.
            this.OperatorID = SessionManager.EID;
        }

        public int OperatorID { get; set; }
        public BillType BillType { get; set; }
        public string SIDs { get; set; }
        public string SFullNames { get; set; }
        public string PIDS { get; set; }
        public string BrandIDs { get; set; }
        public string PFullName { get; set; }
        public string PCIDs { get; set; }
        public string PCFullNames { get; set; }
        public string BIDs { get; set; }
        public string BFullNames { get; set; }
        public string EIDs { get; set; }
        public string EFullNames { get; set; }
        public string KIDs { get; set; }
        public string KFullNames { get; set; }
        public string DIDs { get; set; }
        public string DFullNames { get; set; }
        public bool IfStop { get; set; }
        public bool DisplaySum { get; set; }
        /// <summary>
        /// Dates are kept as strings and sent to the procedure unparsed, with null normalised to an
        /// empty string.
        /// </summary>
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int SearchType { get; set; }
        public int UnitConvert { get; set; }
        public string ItemIDS { get; set; }
        public string BillCode { get; set; }
        public string Ifaudit { get; set; }
        public string Goodsnumber { get; set; }
        public int Orderstate { get; set; }
        public string DiyConditon { get; set; }
    }
    #endregion
}
