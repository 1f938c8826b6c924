namespace Ac.Model.Accounting.VoucherCreate
{
    /// <summary>
    /// Business bill totals keyed by account and auxiliary Ids. Rate and Total are decimal, as in LineData.
    /// </summary>
    public class VoucherBusinessBillDto
    {
        public long Aid { get; set; }

        public int Cid { get; set; }

        public decimal Rate { get; set; }

        public int DealBid { get; set; }

        public int Did { get; set; }

        public int Eid { get; set; }

        public int Pid { get; set; }

        public decimal Total { get; set; }
    }
}
