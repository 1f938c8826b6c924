/*
 * Builds a one-row credit-limit summary for the customer whose BID is in the query parameters.
 * Query reads the customer and its stored credit from the database, then fetches receivable and
 * payable totals from a resolved public service for the current session. It combines these into a
 * remaining-credit figure and returns it as a DataTable.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.CustomerProfile
{
	[Serializable]
	public class ArLimitDataProvider : Core.DataProviderQuery.ReportMemoryDataSource<ArLimitDataPageParam>
	{
		public ArLimitDataProvider(ArLimitDataPageParam queryParams)
			: base(DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
		{
		}
		#region ISearchData 成员

		/// <summary>
		/// 设定查询参数
		/// </summary>
		/// <param name="argument"></param>
		public override void SetQueryParams(ArLimitDataPageParam argument)
		{
			this.queryParams = argument;
		}

		protected override DataTable Query()
		{
			using (var conn = FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
			{
				// A customer with no credit row gets -1 from isnull, which later makes both credit
				// and surplus null.
				var sql = @"select b.BID,b.UserCode busercode,b.FullName bfullname,isnull(c.Credit,-1) Credit
                            from Bas_BType b
                            left join Bas_Btype_Credit c on b.BID = c.BID
                            left join Bas_BType_Assist a on b.BID = a.BID where b.bid=@bid";
				var dataInfo = conn.QueryFirstOrDefault<CustomerProfileData>(sql, new { bid = this.queryParams.BID });
                // An unknown BID stops the query with an exception instead of returning an empty
                // table.
                if (dataInfo is null) throw new Exception("未找到正确的客户数据！");
				var info = FrameWorks.IocInstance.Resolve<BillPublicService.Common.IPublicAppService>("").GetBtypeArapInfo(this.queryParams.BID, SessionManager.SID, 0, 0);
				var resultList = new List<ArLimitData>();
				// Surplus is credit plus prepaid receivable minus receivable plus payable minus
				// prepaid payable; for example, 1000 + 200 - 500 + 100 - 50 gives 750.
				resultList.Add(new ArLimitData
				{
					bid = this.queryParams.BID,
					credit = dataInfo.Credit < 0 ? null : (decimal?)dataInfo.Credit.ToTotal(),
					saptotal = info.APTotal.ToTotal(),
					sartotal = info.ARTotal.ToTotal(),
					spreaptotal = info.PreAPTotal.ToTotal(),
					spreartotal = info.PreARTotal.ToTotal(),
					surplustotal = dataInfo.Credit < 0 ? null : (decimal?)(dataInfo.Credit + info.PreARTotal - info.ARTotal + info.APTotal - info.PreAPTotal).ToTotal()
				});
				return resultList.ToDataTable();
			}
		}
        #endregion

        public override string reportName() {
            return "客户画像-基本信息Grid";
        }
    }
}
