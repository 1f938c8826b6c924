/*
 * Contract that computes borrow and loan totals for a cid, returning nothing.
 */
namespace Ac.IBusiness.Report.Init
{
    public interface IFinanceInitReportService
    {
        void GetBorrowLoanTotal(int cid);
    }
}
