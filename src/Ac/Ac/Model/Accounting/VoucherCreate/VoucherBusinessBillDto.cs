namespace Ac.Model.Accounting.VoucherCreate
{
    /// <summary>
    /// Business bill totals keyed by account and auxiliary Ids. Rate and Total are int here.
    /// </summary>
    public class VoucherBusinessBillDto
    {
        public long Aid { get; set; }

        public int Cid { get; set; }

        public int Rate { get; set; }

        public int DealBid { get; set; }

        public int Did { get; set; }

        public int Eid { get; set; }

        public int Pid { get; set; }

        public int Total { get; set; }
    }
}
