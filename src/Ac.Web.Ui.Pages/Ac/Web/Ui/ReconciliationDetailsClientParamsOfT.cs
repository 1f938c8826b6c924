namespace Ac.Web.Ui
{
    /// <summary>
    /// The client parameters of the reconciliation details page: whether the user may look up
    /// vouchers.
    /// </summary>
    [System.Serializable]
    public class ReconciliationDetailsClientParams<TLimitVoucherFind>
    {
        public ReconciliationDetailsClientParams(TLimitVoucherFind Limit_VoucherFind)
        {
            this.Limit_VoucherFind = Limit_VoucherFind;
        }

        public TLimitVoucherFind Limit_VoucherFind { get; set; }
    }
}
