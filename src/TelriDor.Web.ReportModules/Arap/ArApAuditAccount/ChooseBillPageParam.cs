/*
 * Serializable page parameters for a bill-choosing page. They hold five string pairs, each a bill
 * value and its bill type, for regular, other, subcontract, expense and Vip bills, plus an integer
 * IsBillSettlement setting.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount
{
    [Serializable]
    public class ChooseBillPageParam : PageBaseParams
    {
        public string Bills { get; set; }
        public string BillType { get; set; }

        public string OtherBills { get; set; }
        public string OtherBillType { get; set; }


        public string SubcontractBills { get; set; }
        public string SubcontractBillType { get; set; }

        public int IsBillSettlement { get; set; }

        public string ExpenseBills { get; set; }
        public string ExpenseBillType { get; set; }
        public string VipBills { get; set; }
        public string VipBillType { get; set; }
    }
}
