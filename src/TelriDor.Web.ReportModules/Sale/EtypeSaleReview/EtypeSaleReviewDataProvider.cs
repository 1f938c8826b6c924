/*
 * Fetches employee sales review data into memory. SetQueryParams copies the incoming page
 * parameters onto the provider's own queryParams. Query then sends those values as named SQL
 * parameters to Web_EtypeSaleReview and returns the resulting table.
 */
using System;
using System.Web;
using System.Data;
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Sale.EtypeSaleReview
{
    [Serializable]
    public class EtypeSaleReviewDataProvider : MemoryDataProviderBase<EtypeSaleReviewPagaParam>
    {
        public EtypeSaleReviewDataProvider(EtypeSaleReviewPagaParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            

        }

        public override void SetQueryParams(EtypeSaleReviewPagaParam argument)
        {
           
            // A self-map with no custom rules copies every matching public property of argument
            // onto the existing queryParams instance instead of creating a new object. The
            // configuration is rebuilt on each call.
            var config = new MapperConfiguration(cfg=> { cfg.CreateMap<EtypeSaleReviewPagaParam, EtypeSaleReviewPagaParam>(); });
            var mapper = config.CreateMapper();
            mapper.Map<EtypeSaleReviewPagaParam, EtypeSaleReviewPagaParam>(argument, queryParams);
        }

        protected override DataTable Query()
        {
            
            // Each parameter takes the queryParams value as it stands after SetQueryParams, so a
            // property never copied keeps its earlier value.
            SqlDbParameters dp = new SqlDbParameters();
            dp.Add("@OperatorId", queryParams.OperatorId);
            dp.Add("@StartDate", queryParams.StartDate);
            dp.Add("@EndDate", queryParams.EndDate);
            dp.Add("@BID", queryParams.Bid);
            dp.Add("@EID", queryParams.Eid);
            dp.Add("@DID", queryParams.Did);
            dp.Add("@Billtype", queryParams.BillType);
            dp.Add("@isAllot", queryParams.IsAllot);

            // The context is disposed as the using block exits, after the returned table has been
            // produced.
            using (IDbContext dc = DbContextFactory.Create())
            {
                return dc.QueryDataTable("Web_EtypeSaleReview", dp, null);
            }
            
        }
    }
}
