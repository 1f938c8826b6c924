/*
 * Lists the logged-in account's voucher templates in a paged grid, publishes the template
 * permissions, and deletes selected templates together with their detail rows. The data source
 * pins the query to one Sid. Its DoSum reports the row total that DoQuery captured, so DoQuery
 * must run first.
 */
using System;
using Models;
using System.Linq;
using System.Web;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;

namespace Ac.Web.Ui.Pages.BasicSet
{
	[NeedLoginAttribute]
	public class BasCommonVoucherList : Galbenia.Web.Script.Page
	{
		public override void Initialize()
		{
			base.Initialize();
            var queryParams = new Models.Ac_Bas_Common_Voucher_Dto();
            Context["GridDataSourse"] = new BasCommonVoucherListDataSource(queryParams);
            Context["Limit_VoucherTemplate_Add"] = UserPermission.Limit_VoucherTemplate_Add;
            Context["Limit_VoucherTemplate_Update"] = UserPermission.Limit_VoucherTemplate_Update;
            Context["Limit_VoucherTemplate_Delete"] = UserPermission.Limit_VoucherTemplate_Delete;
            Context["Limit_VoucherTemplate_Print"] = UserPermission.Limit_VoucherTemplate_Print;
            Context["Limit_VoucherTemplate_Export"] = UserPermission.Limit_VoucherTemplate_Export;
		}

        [WebMethod]
        public ObjResult<bool> Delete(long[] ids)
        {
            // An empty id array skips the database and still returns success.
            if (ids.Length > 0)
            {
                try
                {
                    var sid = LoginUserInfo.Sid;
                    // Narrows the requested ids to those owned by the current Sid; ids of other
                    // accounts are dropped and the call still reports success.
                    var ownIds = DbManger.Queryable<Ac_Bas_Common_Voucher_Db>().Where(p => p.Sid == sid && ids.Contains(p.Id)).Select(p => p.Id).ToList().ToArray();
                    DbManger.Ado.BeginTran();
                    // Detail rows are removed by Mid before their headers, both inside one
                    // transaction.
                    DbManger.Deleteable<Ac_Bas_Common_Voucher_Item_Db>(p => ownIds.Contains(p.Mid));
                    DbManger.Deleteable<Ac_Bas_Common_Voucher_Db>(p => ownIds.Contains(p.Id));
                    DbManger.Ado.CommitTran();
                }
                catch (Exception ex)
                {
                    DbManger.BizDb.Ado.RollbackTran();
                    return new ObjResult<bool>(false)
                    {
                        message = string.Format("删除失败：{0}", ex.Message)
                    };
                }
            }
            return new ObjResult<bool>(true);
        }
    }

    [Serializable]
    public class BasCommonVoucherListDataSource : SpPagerDataSource<Ac_Bas_Common_Voucher_Dto>
    {
        private int totalCount;

        public BasCommonVoucherListDataSource(Ac_Bas_Common_Voucher_Dto par)
        {
            // A Sid of 0 means unset and is replaced by the login Sid.
            par.Sid = par.Sid == 0 ? LoginUserInfo.Sid : par.Sid;
            this.queryParams = par;
        }
        protected override System.Data.DataTable DoQuery(int first, int count)
        {
            // Converts the zero-based first row into a one-based page number: first 40 with count
            // 20 gives page 3.
            int offset = first / count + 1, pagesize = count;
            // ToPageList writes the total matching row count into totalCount through ref.
            var pageList = DbManger.Queryable<Ac_Bas_Common_Voucher_Db>().Where(p => p.Sid == queryParams.Sid ).ToPageList(offset, pagesize, ref totalCount);
            return pageList.ToDataTable();
        }

        /// <summary>
        /// 统计方法
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = this.totalCount;
            return new HashObject();
        }
    }
}
