/*
 * Runs the CentChange query. SetQueryParams copies the incoming parameters into queryParams with a
 * self-map. Query sends them to web_CentChangeListNew with the session's EID and returns the whole
 * table. AddSummaryItems registers Qty and total.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using JalviTec.ORM;
using AutoMapper;
using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.VIP.CentChange
{
    [Serializable]
    public class CentChangeListDataProvider : MemoryDataProviderBase<CentChangeListPageParam>
    {
        /// <summary>
        /// Leaves IsFirstSkipQuery at the base value, unlike the other CentChange providers, which
        /// set it to false.
        /// </summary>
        public CentChangeListDataProvider(CentChangeListPageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            
        }

        public override void SetQueryParams(CentChangeListPageParam argument)
        {
            var config = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<CentChangeListPageParam, CentChangeListPageParam>();
            });
            var AutoMap = config.CreateMapper();
            // Copies argument's properties into the existing queryParams object; the mapper's
            // return value is discarded.
            AutoMap.Map(argument, this.queryParams);
        }
        protected override System.Data.DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();

            parameters.Add("@OperatorID", SessionManager.EID);

            parameters.Add("@startdate", this.queryParams.startdate);
            parameters.Add("@enddate", this.queryParams.enddate);

            parameters.Add("@parid", this.queryParams.parid);
            parameters.Add("@chvDID", this.queryParams.chvDID);
            parameters.Add("@chvEID", this.queryParams.chvEID);
            parameters.Add("@chvBID", this.queryParams.chvBID);
            parameters.Add("@chvKID", this.queryParams.chvKID);
            parameters.Add("@chvPID", this.queryParams.chvPID);
            // PID starts as "1" in CentChangeListPageParam, so the procedure receives "1" unless
            // something sets it. PID, PCID and BrandID pass through AsEmptyIfNull, while the chv
            // values are sent as they are.
            parameters.Add("@PId", this.queryParams.PID.AsEmptyIfNull());
            parameters.Add("@PCID", this.queryParams.PCID.AsEmptyIfNull());
            parameters.Add("@BrandID", this.queryParams.BrandID.AsEmptyIfNull());

            using (IDbContext context = this.DbContextFactory.Create())
            {
                return context.QueryDataTable("web_CentChangeListNew", parameters, commandType: System.Data.CommandType.StoredProcedure);
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("Qty");
            items.Add("total");
        }
    }

}
