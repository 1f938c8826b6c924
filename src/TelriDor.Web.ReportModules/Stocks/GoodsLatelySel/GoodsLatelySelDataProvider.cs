/*
 * Supplies the near-expiry goods report as an in-memory table. SetQueryParams copies the incoming
 * page parameters onto queryParams. Query passes those filters, a fixed sort and session values to
 * the Web_QueryPTypeJXQ stored procedure. AddSummaryItems asks for totals on the qty and total
 * columns. Query's filters are therefore whatever the last SetQueryParams call left in
 * queryParams.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using System;
using System.Data;
using System.Web;
using Dapper;
using TelriDor.Web.FrameWorks;
using AutoMapper;

namespace TelriDor.Web.ReportModules.Stocks.GoodsLatelySel
{
    /// <summary>
    /// 商品近效期信息数据集
    /// </summary>
    [Serializable]
    public class GoodsLatelySelDataProvider : MemoryDataProviderBase<GoodsLatelySelPageParam>
    {
        /// <summary>
        /// 商品近效期信息数据集
        /// </summary>
        /// <param name="pageparam">GoodsLatelySelPageParam</param>
        public GoodsLatelySelDataProvider(GoodsLatelySelPageParam pageparam) : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, pageparam, true) { }


        /// <summary>
        /// 设置QueryParams
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(GoodsLatelySelPageParam argument)
        {
            // A mapping from the type onto itself is built on every call, so each property with a
            // matching name is copied.
            var config = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<GoodsLatelySelPageParam, GoodsLatelySelPageParam>();
            });
            IMapper mapper = config.CreateMapper();
            // Map with an existing destination writes argument's property values into the current
            // queryParams object instead of replacing the reference.
            var destination = mapper.Map(argument, queryParams);
        }

        /// <summary>
        /// 主查询
        /// </summary>
        /// <returns></returns>
        protected override DataTable Query()
        {
            SqlDbParameters param = new SqlDbParameters();
            // The operator comes from SessionManager.EID, not from queryParams.OperatorId.
            param.Add("@OperatorId", SessionManager.EID);
            param.Add("@KId", queryParams.Kid);
            param.Add("@PId", queryParams.Pid);
            param.Add("@PCID", queryParams.PCID);
            param.Add("@BrandID", queryParams.BrandID);
            // Sort order is fixed to ascending b.usercode here, whatever SortField or SortType
            // hold, and @isLoginHit is always 0.
            param.Add("@SortField", "b.usercode");
            param.Add("@SortType", "asc");
            param.Add("@sid", TelriDor.Web.Config.UserInfoSetting.SID);
            param.Add("@isLoginHit", 0);
            using (IDbContext db = DbContextFactory.Create())
            {
                return db.QueryDataTable(@"Web_QueryPTypeJXQ", param);
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Totals are requested for the qty and total columns of the procedure's result.
            items.Add("qty");
            items.Add("total");
        }
    }
}
