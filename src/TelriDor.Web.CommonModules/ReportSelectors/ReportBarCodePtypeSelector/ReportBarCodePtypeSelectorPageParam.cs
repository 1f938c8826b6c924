/*
 * Carries the bar-code goods-type selector's serializable query state. The constructor seeds
 * OperatorId from SessionManager.EID, and the data provider's SetQueryParams refreshes SID, ParId,
 * UserCode, FullName, EntryCode and ShowBarCode from later requests.
 */
using System;
using System.ComponentModel.DataAnnotations;
using TelriDor;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportBarCodePtypeSelector
{
    [Serializable]
    public class ReportBarCodePtypeSelectorPageParam : PageBaseParams
    {
        public ReportBarCodePtypeSelectorPageParam()
        {
            OperatorId = SessionManager.EID;
        }
        public string ParId { get; set; }

        public int OperatorId { get; set; }

        public string TypeParId { get; set; }
       
        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string EntryCode { get; set; }

        public int SID { get; set; }

        public bool ShowBarCode { get; set; }
    }
}
