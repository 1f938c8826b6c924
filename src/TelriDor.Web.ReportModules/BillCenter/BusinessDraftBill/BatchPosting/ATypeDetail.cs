/*
 * Holds public fields for one detail row: an id and full name, two totals, vip id, total and card
 * code, a comment, trade number, pay type and bill type, with no logic.
 */
using TelriDor.Web.CoreModules.Application.Entitys.Invoice;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    public class ATypeDetail
    {
        public int AID;
        public string AFullName;
        public decimal Total;
        public decimal NTotalInMoney;
        public int VipId;
        public decimal VipTotal;
        public string VipCardCode;
        public string Comment;
        public string TradeNo;
        public int PayType;
        public int BillType;
    }
}
