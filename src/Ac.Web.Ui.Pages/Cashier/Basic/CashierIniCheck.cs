/*
 * Compares, for each cashier account and its linked account, the summed cashier initial totals
 * with the summed finance initial totals. The page puts the print and export permission flags and
 * a paged grid source into its context. The grid source returns an empty table when query
 * permission is missing; otherwise it runs one SQL query. Summary items total the three amount
 * columns.
 */
using System;
using System.Data;
using Ac.Model;
using Ac.IBusiness;
using Ac.Business.Core;
using Ac.Core;
using Galbenia.Web;
using Galbenia.Web.Script;
using SqlSugar;

namespace Ac.Web.Ui.Pages.Cashier.Basic
{
	public class CashierIniCheck : Page
	{

		public override void Initialize()
		{
            base.Initialize();

            this.Context["Limit_CashierIniTotal_Print"] = UserPermission.Limit_CashierIniTotal_Print;
            this.Context["Limit_CashierIniTotal_Export"] = UserPermission.Limit_CashierIniTotal_Export;
            
            this.Context["GridDataSource"] = new CashierIniCheckDataSource();

		}
	}

	#region CashierIniCheck DataSource

	/// <summary>CashierIniCheck</summary>
	[Serializable]
	public class CashierIniCheckDataSource : DbPagerDataSource
	{
		protected override DataTable DoQuery()
		{
			// Without query permission an empty DataTable is returned, so the grid shows no rows
			// and the query never runs.
			if(!UserPermission.Limit_CashierIniTotal_Query) return new DataTable();
			// Cashier rows are restricted to Sid = 2, and finance rows with IniTotal 0 are dropped
			// before summing. A missing finance sum becomes 0. For example, cashier inits summing
			// to 500 against finance 300 give a DifferenceTotal of 200.
			var dt = DbManger.Ado.GetDataTable(@"select t.*, ISNULL(d.IniTotal,0) AS FinanceTotal, t.CashierTotal -ISNULL(d.IniTotal,0) as DifferenceTotal
 from (
	select a.UserCode ,a.FullName ,b.Id as aid,b.UserCode As AUserCode, b.FullName AS AFullName, 
	SUM(ISNULL(c.IniTotal,0)) AS CashierTotal
	from Ac_Bas_Cashier_Account  a
	join Ac_Bas_Account b on b.Id = a.Aid
	left join Ac_Bas_Cashier_Account_Init c on a.Id = c.Caid and c.Sid = 2
	where a.Sid = 2 and b.Sid = 2 
	group by a.UserCode ,a.FullName ,b.Id ,b.UserCode , b.FullName
) t left join (
	select Aid,SUM(IniTotal) as IniTotal from Ac_Bas_Finance_Init where IniTotal <> 0 group by aid
)  d on d.Aid = t.aid ");
			return dt;
		}

		public override void AddSummaryItems(SummaryItemCollection items)
		{
			// These names must match the query's column aliases.
			items.Add("CashierTotal");
			items.Add("FinanceTotal");
			items.Add("DifferenceTotal");
		}
	}
	#endregion

}
