/*
 * Carries one account voucher's parameters between pages and AccountDataSource. The constructor
 * fills OperatorId with the session's EID, and BillNumberId, BillType and IsFrom drive the query.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Credence
{
    [Serializable]
    public class AccountCredenceSelfMadeParam : PageBaseParams, IObjectClone
    {
        public AccountCredenceSelfMadeParam()
        {
            OperatorId = SessionManager.EID;
        }

        /// <summary>
        /// The new modifier hides the base member, so code that holds the object as PageBaseParams
        /// reads the base value, not this default of true.
        /// </summary>
        public new bool IsShowExChange { get; set; } = true;
        public long BillNumberId { get; set; }

        public int BillType { get; set; }

        public int OperatorId { get; set; }

        public int AID { get; set; }

        public string AFullName { get; set; }

        public decimal J_Total { get; set; }

        public decimal D_Total { get; set; }

        public string BillDate { get; set; }

        public string EFullName { get; set; }

        public string BFullName { get; set; }

        public string DFullName { get; set; }

        public string CFullName { get; set; }

        public string Comment { get; set; }

        public int PrintCount { get; set; }
        public string BillCode { get; set; }

        public bool IsFrom { get; set; }
    }
}
