/*
 * Lists common vouchers page by page. The page gives the grid a data source built on an empty
 * filter. DoQuery turns the grid's row offset into a page number, fetches that page and stores the
 * total count in the data source. DoSum then reports that stored count.
 */
using Ac.IBusiness.Accounting;
using Galbenia.Web.Script;
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Models;

namespace Ac.Web.Ui.Pages.Accounting
{
    /// <summary>
    /// 使用凭证-列表
    /// </summary>
    [NeedLogin]
    public class UsingVoucher : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["GridDataSource"] = new UsingVoucherDataSource(new Ac_Bas_Common_Voucher_Dto());
        }
    }

    /// <summary>
    /// 使用凭证-列表[数据源]
    /// </summary>
    [Serializable]
    public class UsingVoucherDataSource : SpPagerDataSource<Ac_Bas_Common_Voucher_Dto>
    {
        /// <summary>
        /// Holds the total from the most recent DoQuery; it is read by DoSum.
        /// </summary>
        private int totalCount = 0;
        public UsingVoucherDataSource(Ac_Bas_Common_Voucher_Dto par)
        {
            queryParams = par;
        } 

        protected override DataTable DoQuery(int first, int count)
        {
            // An unset Sid (0) defaults to the login Sid.
            queryParams.Sid = queryParams.Sid == 0 ? LoginUserInfo.Sid : queryParams.Sid;

            // Offsets map to one-based pages: first 40 with count 20 gives page 3, and an offset
            // that is not a multiple of count rounds down.
            int pageIndex = first / count + 1;
            int pageSize = count;

            var alst = IocManager.Resolve<IUsingVoucherService>().GetPageList(queryParams, pageIndex, pageSize, ref totalCount);

            return alst.ToDataTable();
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // Reports the count stored by the last DoQuery, or 0 if no query has run yet; the
            // returned sum object is empty.
            itemCount = totalCount;
            return new HashObject();
        }
    }
}
