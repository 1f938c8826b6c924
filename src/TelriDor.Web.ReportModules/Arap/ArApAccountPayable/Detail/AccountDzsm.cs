/*
 * Shows and edits the reconciliation explanation stored in the ARAPExplain column of one Bas_Btype
 * row. Initialize builds the caption from FullName and puts the bill key, the BId and the current
 * text into the page context; GetExplain reads that text for pageParams.BId. UpdateDz, called from
 * the page, writes param.Explain back by param.BId, so it reaches the same row only when the
 * client sends the same BId.
 */
using System;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
namespace TelriDor.Web.ReportModules.Arap.ArApAccountPayable.Detail
{
	public class AccountDzsm : ParamsPagerController<AccountDzsmPageParam>
	{
		public override void Initialize()
		{
			base.Initialize();

			this.Context["vpcaption"] = "【" + this.pageParams.FullName + "】往来对账说明";
			this.Context["billnumberid"] = this.pageParams.BillNumberId;
			this.Context["bid"] = this.pageParams.BId;
			this.Context["Explain"] = this.GetExplain();
		}

		[WebMethod()]
		public void UpdateDz(AccountDzsmPageParam param)
		{
			string sql = "UPDATE Bas_Btype SET ARAPExplain = @explain WHERE BID = @BId";
			using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
			{
				try
				{
					SqlDbParameters parameters = new SqlDbParameters();
					parameters.Add("@explain", param.Explain);
					parameters.Add("@BId", param.BId);
					dbContext.Execute(sql, parameters);
				}
				catch (Exception ex)
				{
					// Any database error reaches the caller only as this generic message.
					throw new Exception("执行修改算法出错！");
				}
			}

		}

		public string GetExplain()
		{
			using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
			{
				var parameters = new SqlDbParameters();
				parameters.Add("@bid", this.pageParams.BId);
				return dbContext.ExecuteScalar<string>("SELECT ARAPExplain FROM Bas_BType WHERE BID = @bid", parameters);
			}
		}

	}
}
