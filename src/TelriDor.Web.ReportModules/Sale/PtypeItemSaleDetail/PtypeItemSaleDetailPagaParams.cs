/*
 * Holds the filters for the sale detail report. PtypeItemSaleDetailDataProvider reads most of them
 * into procedure parameters, for example Pid into @PIDS and Kid into @KIDS.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Sale.PtypeItemSaleDetail
{
    [Serializable]
    public class PtypeItemSaleDetailPagaParams : PageBaseParams
    {
        public string Sid
        {
            get;
            set;
        }
        public string Kid
        {
            get;
            set;
        }
        public string KFullName
        {
            get;
            set;
        }
        public string Pid
        {
            get;
            set;
        }
        public string PFullName
        {
            get;
            set;
        }
        public string Bid
        {
            get;
            set;
        }
        public string CMode
        {
            get;
            set;
        }
        public string DealBid
        {
            get;
            set;
        }
        public string Eid
        {
            get;
            set;
        }

        public string Did
        {
            get;
            set;
        }        
        
        public string BillType
        {
            get;
            set;
        }
        public string StartDate
        {
            get;
            set;
        }
        public string EndDate
        {
            get;
            set;
        }
        public string IntType
        {
            get;
            set;
        }
        public string ItemId
        {
            get;
            set;
        }
        public bool IsComined
        {
            get;
            set;
        }
        public int UnitValue
        {
            get;
            set;
        }
        public string PcID
        {
            get;
            set;
        }
        public decimal PreQty
        {
            get;
            set;
        }
        public decimal PreTotal
        {
            get;
            set;
        }
        public string SortField
        {
            get;
            set;
        }
    }
}
