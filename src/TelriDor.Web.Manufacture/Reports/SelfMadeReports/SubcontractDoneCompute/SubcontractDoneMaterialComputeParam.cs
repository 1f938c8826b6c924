/*
 * Carries the filters, the edited product and material rows and the display setting that the
 * material computation binds to its stored procedure. DiyConditon is inherited from the base
 * class.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractDoneComputing.Entity;
using System.Collections.Generic;


namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SubcontractDoneCompute
{
    [System.Serializable]
    public class SubcontractDoneMaterialComputeParam : DiyConditionPageBasePamras
    {

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public int OperatorID { get; set; }
        public string SIDS { get; set; }

        public string DealBIDS { get; set; }

        public string EIDS { get; set; }

        public string DIDS { get; set; }

        public string PIDS { get; set; }

        public string Makers { get; set; }
        /// <summary>
        /// Defaults to an empty string, unlike the other string properties, which start as null.
        /// </summary>
        public string BillNumberID { get; set; } = "";

        public string RelativeProductRowID { get; set; } = "";
        
        public string BillCode { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// Nullable, so an unset value stays distinct from false.
        /// </summary>
        public bool? IsFirst { get; set; }

        /// <summary>
        /// Copied row by row into the product table by SubcontractDoneMaterialProviderData; a null
        /// list yields an empty table.
        /// </summary>
        public List<SubcontractDoneProduct> SubcontractDoneProduct { get; set; }


        public List<SubcontractDoneMaterial> SubcontractDoneMaterial { get; set; }

        public int ShowData { get; set; }

    }
}
