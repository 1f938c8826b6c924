/*
 * Loads CentChange detail rows in one stored procedure call, without paging arguments.
 * SetQueryParams copies the incoming parameters into queryParams. Query sends them to
 * web_CentChangeDetail with the session's EID and returns the resulting table. AddSummaryItems
 * names the summary columns and then defers to the base.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using JalviTec.ORM;
using AutoMapper;
using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.VIP.CentChange
{
    [Serializable]
    public class CentChangeDetailDataProvider : ReportMemoryDataSource<CentChangeDetailPageParam>
    {
        public CentChangeDetailDataProvider(CentChangeDetailPageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            // Cleared here, as in the line and birthday providers; CentChangeListDataProvider
            // leaves the base value unchanged.
            this.IsFirstSkipQuery = false;
        }

        public override void SetQueryParams(CentChangeDetailPageParam argument)
        {
            var config = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<CentChangeDetailPageParam, CentChangeDetailPageParam>();
            });
            var AutoMap = config.CreateMapper();
            // Map with a destination copies each property of argument into the object queryParams
            // already refers to, so that reference stays the same; the returned object is ignored.
            AutoMap.Map(argument, this.queryParams);
        }

        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();

            // The operator always comes from the session, never from the page parameters.
            parameters.Add("@OperatorID", SessionManager.EID);

            parameters.Add("@startdate", this.queryParams.startdate);
            parameters.Add("@enddate", this.queryParams.enddate);
            parameters.Add("@chvDID", this.queryParams.chvDID);
            parameters.Add("@chvEID", this.queryParams.chvEID);
            parameters.Add("@chvBID", this.queryParams.chvBID);
            parameters.Add("@chvKID", this.queryParams.chvKID);
            parameters.Add("@chvPID", this.queryParams.chvPID);
            parameters.Add("@chvPCID", this.queryParams.chvPCID);
            parameters.Add("@chvBrandID", this.queryParams.chvBrandID);
            parameters.Add("@chvSID", this.queryParams.chvSID);
            using (IDbContext context = this.DbContextFactory.Create())
            {

                return context.QueryDataTable("web_CentChangeDetail", parameters, commandType: System.Data.CommandType.StoredProcedure);
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("total");
            // qty and total are added first, then the base adds its own items, with both flags
            // true and the IsUseDefineTextSum setting passed through.
            base.AddSummaryItems(items, true , true,UserConfigSetting.IsUseDefineTextSum);
        }
        public override string reportName()
        {
            return "积分兑换查询";
        }
    }

}
