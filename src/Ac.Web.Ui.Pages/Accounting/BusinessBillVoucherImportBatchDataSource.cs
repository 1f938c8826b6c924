/*
 * Feeds a paged grid of import-batch bill heads. DoQuery turns the grid's row offset into a page
 * number, asks the batch service for that page and keeps the total row count. DoSum then reports
 * that count, so it gives 0 until DoQuery has run.
 */
using Ac.Model.Accounting;
using Ac.Model.QueryParams.Accounting;
using Ac.IBusiness.Accounting;
using Galbenia.Web.Script;
using System;
using System.Data;

namespace Ac.Web.Ui.Pages.Accounting
{
    [Serializable]
    public class BusinessBillVoucherImportBatchDataSource : SpPagerDataSource<BusinessBillVoucherImportBatchQueryParams>
    {
        private int totalCount = 0;

        public BusinessBillVoucherImportBatchDataSource(BusinessBillVoucherImportBatchQueryParams par) : base()
        {
            this.queryParams = par;
        }

        protected override DataTable DoQuery(int first, int count)
        {
            // Without parameters or bill types no query runs, and the grid gets an empty table.
            if (queryParams == null || queryParams.BillTypes.IsNullOrEmpty())
            {
                return new DataTable();
            }
           
            queryParams.Sid = queryParams.Sid ?? new int[]{ LoginUserInfo.Sid};

            // Example: first 40 with count 20 gives page 3. Count must be nonzero because it is
            // the divisor.
            int PageIndex = first / count + 1;
            int PageSize = count;

            //页码、每页数
            queryParams.PageIndex = PageIndex;
            queryParams.PageSize = PageSize;

            var result = IocManager.Resolve<IBusinessBillVoucherImportBatchService>().QueryBillHead(queryParams);

            totalCount = result.RowCount;

            return result.Data.ToDataTable();
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = totalCount;
            return new HashObject();
        }
    }
}
