/*
 * Memory-backed grid source for the reconciliation query. SetQueryParams copies an incoming
 * parameter object onto the held queryParams. Query sends those values to the
 * Web_QueryAccountSaleNew stored procedure and returns its table. AddSummaryItems lists the
 * columns whose totals the grid shows, and adds the foreign-currency amounts only in some cases.
 */
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;
using System;
using System.Data;

namespace TelriDor.Web.ReportModules.Arap.BillDzQuery
{
    [Serializable]
    public class BillDzQueryDataProvider : MemoryDataProviderBase<BillDzQueryPageParam>
    {
        public BillDzQueryDataProvider(BillDzQueryPageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
        }

        public override void SetQueryParams(BillDzQueryPageParam argument)
        {
            // A self-map from BillDzQueryPageParam to itself copies each matching public property
            // of argument onto the existing queryParams instance rather than replacing that
            // instance. The two dates are then assigned again explicitly.
            var config = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<BillDzQueryPageParam, BillDzQueryPageParam>();
            });

            IMapper mapper = config.CreateMapper();
            mapper.Map(argument, queryParams);
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
        }

        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", this.queryParams.OperatorId);
            parameters.Add("@StartDate", this.queryParams.StartDate);
            parameters.Add("@EndDate", this.queryParams.EndDate);
            parameters.Add("@BID", this.queryParams.Bid);
            parameters.Add("@EID", this.queryParams.Eid);
            parameters.Add("@DID", this.queryParams.Did);
            parameters.Add("@SID", this.queryParams.SID);
            parameters.Add("@chrjsStyle", this.queryParams.Jsfs);
            parameters.Add("@chrjsState", this.queryParams.Jszt);
            parameters.Add("@chvSelBill", this.queryParams.BillType);
            parameters.Add("@CID", this.queryParams.Cid);
            parameters.Add("@IncludeQc", this.queryParams.IncludeQc);
            // The stored procedure receives the sales flag as the integer 1 or 0, not as a
            // boolean.
            parameters.Add("@IsSale", this.queryParams.IsSalePage ? 1 : 0);
            using (var dbContext = DbContextFactory.Create())
            {
                DataTable dt = dbContext.QueryDataTable("Web_QueryAccountSaleNew", parameters);
                return dt;
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("totalqty");
            items.Add("totalmoney");
            items.Add("preferencemoney");
            items.Add("completegoodqty");
            items.Add("completetotal");
            items.Add("nocompletegoodqty");
            items.Add("nocompleteTotal");
            items.Add("allcosttotal");
            items.Add("chargeofftotal");
            // Foreign-currency totals are summed only when a single currency is chosen or foreign
            // currency is switched off. For example, IsForeignCurrency true with Cid 0 (all
            // currencies) yields just the nine local totals above.
            if (this.queryParams.Cid != 0 || !UserConfigSetting.IsForeignCurrency)
            {
                items.Add("ntotalmoney");
                items.Add("npreferencemoney");
                items.Add("ncompletetotal");
                items.Add("nnocompleteTotal");
                items.Add("nchargeofftotal");
            }
        }
    }
}
