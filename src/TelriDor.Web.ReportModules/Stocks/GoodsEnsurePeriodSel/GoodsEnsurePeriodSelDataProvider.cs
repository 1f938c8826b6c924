/*
 * Memory-backed data source for the near-expiry goods warning report. SetQueryParams copies
 * incoming values onto the existing parameter object. Query calls the Web_QueryPTypeBZQ stored
 * procedure with those values and a fixed sort. AddSummaryItems names the columns to total.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using AutoMapper;
using Newtonsoft.Json.Linq;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Stocks.GoodsEnsurePeriodSel
{
	/// <summary>
	///     <list type="bullet">
	///         <listheader>
	///             <title>商品临效期预警</title>
	///         </listheader>
	///     </list>
	/// </summary>
	[Serializable]
    public class GoodsEnsurePeriodSelDataProvider : MemoryDataProviderBase<GoodsEnsurePeriodSelPageParam>
	{

		/// <summary>
		///     <list type="bullet">
		///         <listheader>
		///             <title>构造函数-商品临效期预警</title>
		///         </listheader>
		///     </list>
		/// </summary>
		public GoodsEnsurePeriodSelDataProvider(GoodsEnsurePeriodSelPageParam pageparam)
			: base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, pageparam, true)
		{
		}

		public override void SetQueryParams(GoodsEnsurePeriodSelPageParam argument)
		{

			// AutoMapper's same-type map copies each matching property of argument into the
			// existing queryParams instance rather than replacing the reference. A new
			// configuration and mapper are built on every call.
			new MapperConfiguration(cfg => cfg.CreateMap<GoodsEnsurePeriodSelPageParam, GoodsEnsurePeriodSelPageParam>())
				.CreateMapper().Map(argument, this.queryParams);
		}


        protected override DataTable Query()
        {

            SqlDbParameters sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@OperatorId", SessionManager.EID);
            sqlDbParameters.Add("@KId", queryParams.Kid);
            sqlDbParameters.Add("@PId", queryParams.Pid);
            sqlDbParameters.Add("@PCID", queryParams.PCID);
            sqlDbParameters.Add("@BrandID", queryParams.BrandID);
            // Sorting is fixed to usercode ascending. The session ID comes from
            // UserInfoSetting.SID, not queryParams.SID, and the login-hit flag is always 0.
            sqlDbParameters.Add("@SortField", "usercode");
            sqlDbParameters.Add("@SortType", "asc");
            sqlDbParameters.Add("@nType", queryParams.Lostptype);
            sqlDbParameters.Add("@TS", queryParams.TS);
            sqlDbParameters.Add("@sid", UserInfoSetting.SID);
            sqlDbParameters.Add("@isLoginHit", 0);

            // The context is disposed as soon as the table has been returned from the procedure
            // call.
            using (IDbContext db = DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_QueryPTypeBZQ", sqlDbParameters);
            }
        }


        /// <summary>
        /// Only qty and total are registered as summary columns.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("total");
        }


	}
}
