/*
 * Grid data sources for the account balance report, one tree-shaped and one paged, with no page
 * class of their own. Both follow the same DoQuery flow. They return an empty table when no
 * parameters are set or the user lacks the balance query permission. Otherwise they replace a zero
 * Sid with the logged-in ledger's Sid and convert the service's page list into a DataTable.
 */
using Galbenia.Web;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using Ac.Model;
using Ac.Model.Enum.Report;
using Ac.Model.System;
using Ac.Model.QueryParams.Accounting;
using Ac.Core;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.Report;

namespace Ac.Web.Ui.Pages.Report
{
	#region 凭证账簿设置之科目类型数结构表格数据
	/// <summary>
	/// 总账报表》科目总账 - 科目类型树结构表格数据
	/// </summary>
	[Serializable]
	public class AccountBalanceTableListTreeGridDataSource : DbTreeGridDataSource<AccountBalanceTableQueryParams>
	{
		/// <summary>
		/// Rows are linked through the TypeId and ParId columns. queryParams is not set here, so it
		/// must be assigned before DoQuery runs, or the query yields an empty table.
		/// </summary>
		public AccountBalanceTableListTreeGridDataSource()
			: base("TypeId", "ParId", "00000")
		{
			UseMemorySort = true;
		}

		protected override DataTable DoQuery()
		{
			if (queryParams == null)
				return new DataTable();
			if (!UserPermission.Limit_Report_AccountBalance_Query)
				return new DataTable();

			queryParams.Sid = queryParams.Sid == 0 ? LoginUserInfo.Sid : queryParams.Sid;

			List<AccountBalanceTableListDto> resultList = IocManager.Resolve<IAccountBalanceTableService>().GetPageList(queryParams);
			
			return resultList.ToDataTable();
		}

	}
    #endregion

    #region 科目余额表表格数据
    /// <summary>
    /// 科目余额表 - 表格数据
    /// </summary>
    [Serializable]
	public class AccountBalanceTableListGridDataSource : DbPagerDataSource<AccountBalanceTableQueryParams>
	{
		/// <summary>
		/// Takes its parameters at construction; passing null makes DoQuery return an empty table.
		/// </summary>
		public AccountBalanceTableListGridDataSource(AccountBalanceTableQueryParams par)
			: base()
		{
			queryParams = par;
		}

		protected override DataTable DoQuery()
		{
			if (queryParams == null)
				return new DataTable();
			if (!UserPermission.Limit_Report_AccountBalance_Query)
				return new DataTable();

			queryParams.Sid = queryParams.Sid == 0 ? LoginUserInfo.Sid : queryParams.Sid;
			List<AccountBalanceTableListDto> resultList = IocManager.Resolve<IAccountBalanceTableService>().GetPageList(queryParams);
			return resultList.ToDataTable();
		}

	}

    #endregion
}
