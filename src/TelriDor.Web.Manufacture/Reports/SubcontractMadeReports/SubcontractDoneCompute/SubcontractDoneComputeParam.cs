/*
 * Carries the filter and selection state for the subcontract-done report and its data providers.
 * It holds a date range as strings, id-list strings for several entity kinds, free-text bill
 * fields, a ShowData switch, and the product and material lists used by the computation.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractDoneComputing;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractDoneComputing.Entity;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Reports.SubcontractMadeReports.SubcontractDoneCompute
{
    [Serializable]
    public class SubcontractDoneComputeParam : DiyConditionPageBasePamras
    {
        public string StartDate { get; set; }

        public string EndDate { get; set; }
        
        public int OperatorID { get; set; }
        
        /// <summary>
        /// BillNumberID and RelativeProductRowID default to empty strings. Every other string
        /// property stays null until it is set.
        /// </summary>
        public string BillNumberID { get; set; }= "";
        
        public string RelativeProductRowID { get; set; } = "";

        public string SIDS { get; set; }

        public string DealBIDS { get; set; }

        public string EIDS { get; set; }

        public string DIDS { get; set; }

        public string PIDS { get; set; }

        public string Makers { get; set; }

        public string BillCode { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string Remarks { get; set; }

        public bool? IsFirst { get; set; }

        public List<SubcontractDoneProduct> SubcontractDoneProduct { get; set; }

        public List<SubcontractDoneMaterial> SubcontractDoneMaterial { get; set; }

        public int ShowData { get; set; }
    }
}
